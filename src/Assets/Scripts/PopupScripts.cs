using UnityEngine;
using System.Collections;
using static Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile;

#region Purchase Success Popup
/// <summary>
/// Child renderers stay hidden except while the purchase animation plays.
/// </summary>
public class PurchaseSuccessScript : MonoBehaviour {
	
	void Start()
	{
		enableChildren(false);
	}
	
	void OnEnable()
	{
		enableChildren(false);
		// Hidden and rewound on every enable, so a reused popup starts from the first frame and
		// stays invisible until PlayAnimation.
		animation.Rewind();
	}
	
	void Update()
	{
	
	}
	
	public void PlayAnimation()
	{
		enableChildren(true);
		animation.Play();
	}
	
	public void AniComplete()
	{
		enableChildren(false);
	}
	
	void enableChildren(bool enable)
	{
		// The true argument includes inactive children, so their renderers are toggled too.
		MeshRenderer[] rendList = GetComponentsInChildren<MeshRenderer>(true);
		
		foreach(MeshRenderer m in rendList)
		{
			m.renderer.enabled = enable;
		}
	}
	
}
#endregion


#region Race Menu
/// <summary>
/// This class handles the Race Menu popup
/// </summary>
public class RaceMenuPopup : BasePopupScript {
	
	public tk2dButton onlineRaceButton;
	
	//Daily Challenge Texts
	public tk2dTextMesh dcDayCompletedText;
	public tk2dTextMesh dcDay1Text;
	public tk2dTextMesh dcDay2Text;
	public tk2dTextMesh dcDay3Text;
	public tk2dTextMesh timerText;
	public SegmentedProgressBar progBar;
	public GameObject redCircle;
	public tk2dTextMesh numChallengesText;
	
	DailyChallengeController dcController;
	
	void Awake()
	{
		dcController = ManagerFactory.Instance.DailyChallengeController;
	}
	
	void Start(){
		popupType = ePopupType.MenuPopup;
	}
	
	void OnEnable(){		
		// The labels show the completed day and the next three. For example, 4 completed gives 4,
		// 5, 6 and 7.
		int tmpDcDayComplete = dcController.DailyChallengeDayCompleted;
		dcDayCompletedText.text = tmpDcDayComplete.ToString();
		dcDayCompletedText.Commit();
		dcDay1Text.text = (tmpDcDayComplete + 1).ToString();
		dcDay1Text.Commit();
		dcDay2Text.text = (tmpDcDayComplete + 2).ToString();
		dcDay2Text.Commit();
		dcDay3Text.text = (tmpDcDayComplete + 3).ToString();
		dcDay3Text.Commit();
		numChallengesText.text = PlayerManager.ActiveProfile.NumChallenges.ToString();
		
		StartCoroutine(DisableRedNumberWaitAFrame());		
		
		// Two independent flags: IsUpToDate sets the button's disabled state, while IsOnline
		// drives its DRWButton.
		onlineRaceButton.ButtonDisabled = !PlayerManager.ActiveProfile.IsUpToDate;
		onlineRaceButton.gameObject.GetComponent<DRWButton>().SetIsEnabled(PlayerManager.ActiveProfile.IsOnline);
	}

	
	void Update()
	{
		// The timer and progress bar refresh every frame while the popup is active.
		dcController.UpdateDailyChallengeTimer(timerText, progBar);
	}
	
	IEnumerator DisableRedNumberWaitAFrame(){
		// Waiting a single frame is required to give the popup factory a chance to create
		// the default text value based on the configuration, otherwise it will retain whatever
		// was stored in the prefab, which in this case, is not valid.
		yield return null;
		// The red badge is hidden when there are zero challenges.
		redCircle.SetActiveRecursively(PlayerManager.ActiveProfile.NumChallenges != 0);
	}
	
	/// <summary>
	/// Event handlers
	/// </summary>
	
	/// <summary>
	/// Pressed online race button
	/// </summary>
	void OnlineRaceButtonPressed(){
		ManagerFactory.Instance.SceneManager.LoadRaceWall();
	}
	
	/// <summary>
	/// Pressed offline race button
	/// </summary>
	void OfflineRaceButtonPressed(){
		ManagerFactory managerFactory = ManagerFactory.Instance;
		// The active popup is removed before the scene load starts.
		managerFactory.PopupManager.DestroyActivePopup();
		managerFactory.SceneManager.LoadCareerModeScene(SceneEnum.GARAGE_SCENE);
	}
	
	void DailyChallengeButtonPressed(){
		//NOTE: It should be impossible to have Daily Challenge be enabled/selectable while the game is offline
		if(PlayerManager.ActiveProfile.IsUpToDate) {
			// GetDailyChallengeFromServer needs reference to this object to update the timer
			ManagerFactory.Instance.PopupManager.DestroyActivePopup();
			// Unity defers Destroy to the end of the frame, so gameObject is still valid for the
			// calls below.
			Destroy(gameObject);
			
			ManagerFactory managerFactory = ManagerFactory.Instance;
			dcController.GetDailyChallengeFromServer(gameObject, true, true);
			
			managerFactory.AnalyticsManager.DailyChallengeAccessedFrom(gameObject);
		}
	}
}
#endregion

#region Store Menu Popup
/// <summary>
/// Store Menu popup
/// </summary>
public class StoreMenuPopup : BasePopupScript {
	private int fuelCost;
	
	void Start(){
		popupType = ePopupType.MenuPopup;
		// All three listeners are detached in OnDestroy.
		BRATEVELEventManager.Instance.AddListener(OKFuelButtonPressed, "OKFuelButtonPressed");
		BRATEVELEventManager.Instance.AddListener(CancelFuelButtonPressed, "CancelFuelButtonPressed");	
		BRATEVELEventManager.Instance.AddListener(BuyMoreDRPButtonPressedInStoreMenuPopup, "BuyMoreDRPButtonPressedInStoreMenuPopup");	
	}
	
	void OnDestroy(){
		BRATEVELEventManager.Instance.DetachListener(OKFuelButtonPressed, "OKFuelButtonPressed");
		BRATEVELEventManager.Instance.DetachListener(CancelFuelButtonPressed, "CancelFuelButtonPressed");	
		BRATEVELEventManager.Instance.DetachListener(BuyMoreDRPButtonPressedInStoreMenuPopup, "BuyMoreDRPButtonPressedInStoreMenuPopup");	
	}
	
	void UpdateTopBar(){
		BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
	}
	
	bool OKFuelButtonPressed(object sender){
		//check to see if we have enough credits
		if(ManagerFactory.Instance.PurchaseManager.TryAndDoPurchase(fuelCost, eCurrencyType.Premium)){
			BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
			PlayerManager.ActiveProfile.FuelPercentage += fuelCost*GameParameters.FUEL_PER_RACE;
		} else {
			// Send user a message that they don't have enough funds
			ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreDRP(fuelCost.ToString() + "CR", "BuyMoreDRPButtonPressedInStoreMenuPopup");
		}	
		
		return false;
	}
	
	bool CancelFuelButtonPressed(object sender){
		//do nothing
		return false;
	}
	
	bool BuyMoreDRPButtonPressedInStoreMenuPopup(object obj){
		return false;
	}
}
#endregion

#region Text Dialog
/// <summary>
/// Text dialog script, controls title and body text of the dialog popup
/// </summary>
public class TextDialogScript : BasePopupScript {
	public tk2dTextMesh bodyText;
	public SpriteText titleText;
	
	public void SetText(string title, string message) {
		if(!string.IsNullOrEmpty(message)) {
			bodyText.text = TextWrapper.Wrap(message, 28);
			bodyText.Commit();
		}
		// A null or empty title or message leaves the prefab text unchanged.
		if(!string.IsNullOrEmpty(title)) {
			titleText.Text = title;
		}
	}
}
#endregion
