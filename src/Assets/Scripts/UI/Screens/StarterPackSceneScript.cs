/*
 * Fills a scroll list with starter pack offers and handles buying them. Start registers a listener
 * for the "StarterPackOK" event, adds every shown pack from the IAP manager's sorted list, and
 * subscribes to purchase and restore callbacks. OnDestroy detaches each of those. A buy button
 * stores its product id in buttonSender. StarterPackOK later reads that id, whether it runs
 * straight away or from the confirmation popup's event. Free packs are granted through
 * ConfirmPurchase, and paid packs go through IAPManager.PurchaseIAP. When the profile reports an
 * added starter pack, the scene leaves for the garage and advances the UI flow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Com.BRATEVEL.UIFlow;
using Com.BRATEVEL.Utility;

public class StarterPackSceneScript : BRATEVELRootBase {
	
	[SerializeField]
	private UIScrollList scrollList;
	[SerializeField]
	private GameObject starterPackPrefab;
	[SerializeField]
	private GameObject backButton;

	private string buttonSender;
	
	private void Start() {
		BRATEVELEventManager.Instance.AddListener(StarterPackOK, "StarterPackOK");
        // The back button is only offered to a profile that has already seen the starter packs.
        backButton.SetActiveRecursively(PlayerManager.ActiveProfile.HasSeenStarterPacks);
		List<StarterPackIAP> starterPacks =  ManagerFactory.Instance.IAPManager.starterPackIaps;
		// List.Sort reorders the manager's own list in place, since starterPacks is the same list
		// object.
		starterPacks.Sort();
		for(int i =0; i < starterPacks.Count; ++i) {
			//if this is a hidden starter pack, don't show
			if (starterPacks[i].Show)
			{
				//if we are in tutorial mode, don't show free IAP
				if (ManagerFactory.Instance.NextButtonUIFlowManager.CurrentNodeEnum == NextButtonUIFlowEnum.StarterPack_BuyIn &&
				    starterPacks[i].IsFree)
				{
						// While the flow is on the StarterPack_BuyIn node, free packs are left out
						// of the list.
						continue;
				}

				Debug.Log("Adding starter pack: " + starterPacks[i].carName);
				AddStarterPack(starterPacks[i]);
			}
		}
		InitRestorePurchasesButtonCallbacks();
		InitPurchasesCallbacks();
	}
	
	
	private void OnDestroy() {
		BRATEVELEventManager.Instance.DetachListener(StarterPackOK, "StarterPackOK");
		ClearRestorePurchasesButtonCallbacks();
		ClearPurchasesCallbacks();
	}
	
	private void AddStarterPack(StarterPackIAP starter) {
		StarterPackController item = scrollList.CreateItem(starterPackPrefab).gameObject.GetComponent<StarterPackController>();
		item.gameObject.transform.localScale = new Vector3(0.85f, 0.90f, 1.0f);
		StarterPack a = new StarterPack(starter);
		item.SetModel(a);
		// One "displayed" analytics event is sent per pack that is actually added to the list.
		ManagerFactory.Instance.AnalyticsManager.StarterPackDisplayed(starter.iapId);
	}
	
	private void InitPurchasesCallbacks() {
		PlayerManager.ActiveProfile.AddedStarterPackIAPAction += OnAddStarterPackIAP;
	}
	
	private void ClearPurchasesCallbacks() {
		PlayerManager.ActiveProfile.AddedStarterPackIAPAction -= OnAddStarterPackIAP;
	}
	
	private void OnAddStarterPackIAP() {
		Debug.Log ("OnAddStarterPackIAP in StarterPackSceneScript");
		ExitToGarageScene();
	}
	
	//We have this having sender pass the starter pack ID, as we can not encode MonoBehaviours for tk2d button callbacks
	private void BuyStarterPackButtonPressed(object sender) {
		// The id is kept in a field because StarterPackOK may run later from the popup's event,
		// which carries no sender.
		buttonSender = ((tk2dButtonWithSender)sender).senderTag;
		IAPManager iapManager = ManagerFactory.Instance.IAPManager;
		StarterPackIAP iap = iapManager.GetStarterPackIAPByProductId(buttonSender);

		// A price of "FREE" first asks for confirmation; the popup's OK raises "StarterPackOK",
		// which the listener from Start routes to StarterPackOK. Any other price goes straight
		// through.
		if (iap.Price.Equals("FREE"))
		{
			ManagerFactory.Instance.PopupManager.CreateGenericPopup("Confirm purchase","Are you sure you want this starter pack?","StarterPackOK","");
		}
		else
		{
			StarterPackOK(null);
		}

		StarterPackIAP currentIap = iapManager.GetStarterPackIAPByProductId(buttonSender);
		ManagerFactory.Instance.AnalyticsManager.StarterPackSelected(currentIap.iapId);
	}
	
	/// <summary>
	/// Does nothing while a purchase is already in progress. Otherwise it shows the loading popup,
	/// then grants a free pack directly or starts the store purchase with ConfirmPurchase as its
	/// callback. It always returns false.
	/// </summary>
	private bool StarterPackOK(System.Object obj)
	{
		IAPManager iapManager = ManagerFactory.Instance.IAPManager;
		StarterPackIAP iap = iapManager.GetStarterPackIAPByProductId(buttonSender);
		if (!ManagerFactory.Instance.IAPManager.IsPurchasing)
		{
			PopupManagerHelper.Instance.ShowLoadingPopup(false);
			if (iap.IsFree)
			{
				ConfirmPurchase(true, iap);
			}
			else
			{
				ManagerFactory.Instance.IAPManager.PurchaseIAP(iap.iapId, ConfirmPurchase);
			}
		}
        
		return false;
	}

	/// <summary>
	/// Clears the loading popup. Only a successful free pack is added here and reported as true. In
	/// every other case on Android or iPhone, false is reported when iap is not null.
	/// </summary>
	private void ConfirmPurchase(bool success, IAP iap){
        AnalyticsManager analyticsManager = ManagerFactory.Instance.AnalyticsManager;
		PopupManagerHelper.Instance.ClearLoadingPopup();
		if (success && iap.IsFree) {
			PlayerManager.ActiveProfile.AddStarterPackIAP(iap);
            analyticsManager.StarterPackPurchase(iap.iapId, true);
		}
		else if(Application.platform.Equals( RuntimePlatform.Android) || Application.platform.Equals(RuntimePlatform.IPhonePlayer))
		{
			if(iap != null)
				analyticsManager.StarterPackPurchase(iap.iapId, false);
		}
	}
	
	private void RestorePurchasesButtonPressed() {
		// Results arrive through the static events subscribed in
		// InitRestorePurchasesButtonCallbacks.
		IABAndroid.restoreTransactions();
	}
	
	private void BackButtonPressed() {
		NextButtonUIFlowManager uiFlowManager = ManagerFactory.Instance.NextButtonUIFlowManager;
		uiFlowManager.LoadRaceWallFromNode(NextButtonUIFlowEnum.StarterPack_BuyIn);
	}
	
	private void InitRestorePurchasesButtonCallbacks() {
		// These events are static, so the handlers stay referenced until
		// ClearRestorePurchasesButtonCallbacks removes them in OnDestroy.
		IABAndroidManager.transactionsRestoredEvent += OnRestorePurchasesSuccess;
		IABAndroidManager.transactionRestoreFailedEvent += OnRestorePurchasesFail;
	}
	
	private void ClearRestorePurchasesButtonCallbacks() {
		IABAndroidManager.transactionsRestoredEvent -= OnRestorePurchasesSuccess;
		IABAndroidManager.transactionRestoreFailedEvent -= OnRestorePurchasesFail;
	}
	
	private void OnRestorePurchasesSuccess() {
		Debug.Log("OnRestorePurchasesSuccess");
		PopupManagerHelper.Instance.ClearLoadingPopup();

        ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Restore Success", "All of your purchases have been successfully restored.");
	}
	
	private void OnRestorePurchasesFail(string error) {
		Debug.Log("OnRestorePurchasesFail " + error);
		PopupManagerHelper.Instance.ClearLoadingPopup();
		
		// The plugin's error text is only logged; the player sees this fixed message instead.
		error = "There was a problem restoring your purchase. Please try again or contact us at support@gamehouse.example with details of your purchase for assistance.";
        
        ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Restore Fail", error);
	}
	
	private void ExitToGarageScene() {
		// The scene stays open if the profile still owns no cars.
		if (!PlayerManager.ActiveProfile.HasCars) {
            return;
		}
        
        PopupManagerHelper.Instance.ClearLoadingPopup();
        
		ManagerFactory.Instance.SceneManager.LoadGarageSceneAndDestroyPrevious();
        
		NextButtonUIFlowManager uiFlowManager = ManagerFactory.Instance.NextButtonUIFlowManager;
		// From either starter pack node the flow just advances. From any other node it is advanced
		// explicitly to StarterPack_Intro.
		if (uiFlowManager.CurrentNodeEnum == NextButtonUIFlowEnum.StarterPack_Intro ||
			uiFlowManager.CurrentNodeEnum == NextButtonUIFlowEnum.StarterPack_BuyIn) {
			uiFlowManager.TransitionToNextNode();
		}
		else {
			Debug.LogWarning("Transitioning outside of Starter Pack scene while starting on an invalid UI flow node.");
			uiFlowManager.TransitionToNextNode(NextButtonUIFlowEnum.StarterPack_Intro);
		}
	}
}
