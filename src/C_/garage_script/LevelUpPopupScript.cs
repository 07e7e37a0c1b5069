/*
 * Fills the level-up popup in Awake from the active profile: level, XP progress, the fixed
 * level-up rewards and the cars unlocked at this level. Start points its button at the popup
 * camera, and the back button destroys the popup.
 */
using System.Collections;
using Com.BRATEVEL.ACR;
using Com.BRATEVEL.ACR.Ads;
using UnityEngine;


public class LevelUpPopupScript : BasePopupScript
{
	public tk2dTextMesh levelNumberLabel;

	public tk2dTextMesh drpNumber;

	public tk2dTextMesh boostLabel;

	public tk2dTextMesh boostNumber;

	public SegmentedProgressBar xpBar;

	public tk2dTextMesh xpLabel;

	public tk2dTextMesh unlockText;

	public UIScrollList scrollList;

	public GameObject listEntry;

	private ArrayList carUnlockNameList = new ArrayList();

	private void Awake()
	{
		string text = PlayerManager.ActiveProfile.PlayerLevel.ToString();
		levelNumberLabel.text = text;
		levelNumberLabel.Commit();
		// Reaching level 2 triggers the sponsor callback on the advertisement manager.
		if (PlayerManager.ActiveProfile.PlayerLevel == 2)
		{
			ManagerFactory.Instance.AdvertisementManager.SendSponsorPayCallback();
		}
		xpBar.Value = PlayerManager.ActiveProfile.GetPercentToNextLevel();
		drpNumber.text = GameParameters.LEVEL_UP_DRP.ToString();
		drpNumber.Commit();
		boostNumber.text = GameParameters.LEVEL_UP_NITROUS.ToString();
		boostNumber.Commit();
		xpLabel.text = string.Empty;
		xpLabel.Commit();
		scrollList.ClearList(false);
		carUnlockNameList = ManagerFactory.Instance.CarDatabase.getCarListByLevel(PlayerManager.ActiveProfile.PlayerLevel);
		for (int i = 0; i < carUnlockNameList.Count; i++)
		{
			// The second argument runs 10, 20, 30 for the first, second and third cars.
			IUIListObject iUIListObject = scrollList.CreateItem(listEntry, (i + 1) * 10);
			GameObject gameObject = ((Component)(IUIObject)iUIListObject).transform.gameObject;
			gameObject.SetActiveRecursively(true);
			gameObject.GetComponentInChildren<SpriteText>().Text = carUnlockNameList[i].ToString();
			// Only the first four entries (i 0 to 3) stay active; later ones are created and then
			// deactivated.
			if (i > 3)
			{
				gameObject.SetActiveRecursively(false);
			}
		}
		// With no unlocked cars, the list stays empty and the text says so.
		if (carUnlockNameList.Count == 0)
		{
			unlockText.text = "No new cars unlocked";
			unlockText.Commit();
		}
	}

	private void Start()
	{
		tk2dButton componentInChildren = GetComponentInChildren<tk2dButton>();
		componentInChildren.viewCamera = ManagerFactory.Instance.PopupManager.popupCamera;
	}

	private void backButtonPressed()
	{
		Destroy(gameObject);
	}
}
