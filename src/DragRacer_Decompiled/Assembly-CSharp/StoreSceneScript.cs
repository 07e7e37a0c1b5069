/*
 * Runs the in-game store screen, which holds five scroll lists (CR, DRP, Boosts, Fuel and free-DRP
 * offers), one shown at a time under a title and switched by radio buttons or by events from
 * elsewhere. Each list item's labels are filled from the IAP manager's catalog, and the Boost and
 * CR handlers later parse those same labels to learn what to charge and give, so the label text
 * format is part of the purchase path. Boosts, CR and fuel are paid in premium currency through
 * the purchase manager, while DRP packs go through a platform purchase with a loading popup held
 * until PurchaseCallback runs. Awake registers the object as a preloaded scene, Start fills
 * everything and deactivates it, and later activations refresh the labels. curScrollList and
 * prevScrollList track the visible list and must stay in step so the old list gets hidden on a
 * switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Com.BRATEVEL.BRATEVELLib;
using Com.BRATEVEL.BRATEVELLib.Networking;
using Prime31;

public class StoreSceneScript : BRATEVELRootBase
{  
	
	/// <summary>
	/// Item i of each of these lists is bound to entry i of the matching IAP manager collection
	/// (crIaps, drpIaps, nitrousIaps); the fuel list uses fixed positions 0 to 2 instead.
	/// </summary>
	public UIScrollList CRScrollList;
	public UIScrollList DRPScrollList;
	public UIScrollList BoostScrollList;
	public UIScrollList FuelScrollList;
	public UIScrollList EarnDRPScrollList;
	/// <summary>
	/// Title above the visible list, rewritten and committed on every switch in
	/// PurchaseButtonPressed.
	/// </summary>
	public tk2dTextMesh dealershipTitle;
	
	/// <summary>
	/// Radio buttons used by the buy-more-DRP and buy-more-CR event handlers to jump to those lists
	/// and show the matching button as pressed.
	/// </summary>
	public StoreRadioButton DRPPurchaseButton;
	public StoreRadioButton CRPurchaseButton;
	public tk2dRadioButtonsScript RadioButtonsScript;
	
	/// <summary>
	/// Set in Start; OnEnable refreshes right away only once this is true, otherwise it defers the
	/// refresh by a frame.
	/// </summary>
	bool	isInit;
	/// <summary>
	/// The list currently shown; UpdateCurrentList refreshes only this one.
	/// </summary>
	UIScrollList curScrollList;
	/// <summary>
	/// The list to hide on the next switch; set equal to curScrollList after each switch.
	/// </summary>
	UIScrollList prevScrollList;
	/// <summary>
	/// Loading popup shown while a DRP purchase is in flight; PurchaseCallback removes, destroys
	/// and clears it.
	/// </summary>
	GameObject purchaseLoadingPopup;
	
	/// <summary>
	/// Every list, filled in Start; OnEnable walks it to deactivate all lists but the current one.
	/// </summary>
	ArrayList scrollListArray = new ArrayList();		
	/// <summary>
	/// Unity calls OnEnable right after Awake and before Start, so this flag makes that first call
	/// return early, before the list array and listeners exist.
	/// </summary>
	bool isPreloading = true;
	
	private void Awake()
	{
		// Registers this object with the scene manager as a preloaded scene; BackButtonPressed
		// later hands the same object back to leave the store.
		ManagerFactory.Instance.SceneManager.AddPreloadedScene(this.gameObject);
	}

    /// <summary>
    /// Writes price and count labels for each boost item from nitrousIaps, pairing item i with
    /// entry i; a missing item is skipped and items beyond the IAP count are left as they are.
    /// </summary>
    void UpdateBoosts()
	{
		for (int i = 0; i < ManagerFactory.Instance.IAPManager.nitrousIaps.Count; i++)
		{
            var nitrous = ManagerFactory.Instance.IAPManager.nitrousIaps[i].nitrous;
            var drpPrice = ManagerFactory.Instance.IAPManager.nitrousIaps[i].drp;
            var promoImage = ManagerFactory.Instance.IAPManager.nitrousIaps[i].promo_image;
            // Singular only for exactly one, e.g. 1 gives '1 Boost' and 5 gives '5 Boosts';
            // BoostButtonPressed strips these words back off to parse the count.
            var itemCount = (nitrous == 1) ? "Boost" : "Boosts";
			UIListItemContainer item = (UIListItemContainer)BoostScrollList.GetItem(i);
			if (item != null)
			{
				tk2dButtonWithSender button = item.transform.GetComponentInChildren<tk2dButtonWithSender>();
                SetListElementPriceAndCount(button, drpPrice, nitrous, itemCount);

                // Items without a PromoImageController simply get no promo text.
                PromoImageController promoImageController = item.GetComponentInChildren<PromoImageController>();
                if (promoImageController != null)
                {
                    promoImageController.ParsePromoImageText(promoImage);
                }
			}
		}

	}
	
	/// <summary>
	/// Same as UpdateBoosts for crIaps, with the count label always ending in ' CR', e.g. '2500
	/// CR', which CRButtonPressed parses back.
	/// </summary>
	void UpdateCR()
	{
        for (int i = 0; i < ManagerFactory.Instance.IAPManager.crIaps.Count; i++)
		{
            var cr = ManagerFactory.Instance.IAPManager.crIaps[i].cr;
            var drpPrice = ManagerFactory.Instance.IAPManager.crIaps[i].drp;
            var promoImage = ManagerFactory.Instance.IAPManager.crIaps[i].promo_image;
            UIListItemContainer item = (UIListItemContainer)CRScrollList.GetItem(i);
			if (item != null)
			{
				tk2dButtonWithSender button = item.transform.GetComponentInChildren<tk2dButtonWithSender>();
                SetListElementPriceAndCount(button, drpPrice, cr, "CR");

                PromoImageController promoImageController = item.GetComponentInChildren<PromoImageController>();
                if (promoImageController != null)
                {
                    promoImageController.ParsePromoImageText(promoImage);
                }
			}
		}
	}
	
	
    /// <summary>
    /// Used only for DRP packs: the price label shows the given caption instead of a number and the
    /// count label shows e.g. '500 DRP', so DRPButtonPressed looks the pack up by list index rather
    /// than parsing labels.
    /// </summary>
    void SetDrpElementPrice(tk2dButtonWithSender button, string refName, int count)
    {
        if (button == null)
        {
            return;
        }

        tk2dTextMesh label = FindPriceLabelText(button);
        label.text = refName;
        label.Commit();
        tk2dTextMesh countLabel = FindCountLabelText(button);
        countLabel.text = count.ToString() + " DRP";
        countLabel.Commit();
    }

    /// <summary>
    /// Writes a numeric price into the price label and 'count itemName' into the count label, e.g.
    /// price 30, count 5 and 'Boosts' give '30' and '5 Boosts'; a null button leaves both labels
    /// untouched.
    /// </summary>
    void SetListElementPriceAndCount(tk2dButtonWithSender button, int price, int count, string itemName)
    {
        if (button == null)
        {
            return;
        }

        tk2dTextMesh priceLabel = FindPriceLabelText(button);
        priceLabel.text = price.ToString();
        priceLabel.Commit();
        tk2dTextMesh countLabel = FindCountLabelText(button); 
        countLabel.text = count.ToString() + " " + itemName;
        countLabel.Commit();
    }
    /// <summary>
    /// The price label lives at button/backing_shape/priceLabel; a null button returns null, which
    /// UpdateFuelInfo checks for.
    /// </summary>
    tk2dTextMesh FindPriceLabelText(tk2dButtonWithSender button)
    {
        if (button == null)
        {
            return null;
        }
        Transform backingShape = button.transform.FindChild("backing_shape");
        return backingShape.FindChild("priceLabel").GetComponent<tk2dTextMesh>();
    }

    /// <summary>
    /// The count label is the sibling 'TextMesh0' under the button's parent, the list item
    /// container.
    /// </summary>
    tk2dTextMesh FindCountLabelText(tk2dButtonWithSender button)
    {
        Transform btnListContainer = button.transform.parent;
        return btnListContainer.FindChild("TextMesh0").GetComponent<tk2dTextMesh>();
    }

	
	/// <summary>
	/// Runs after the first OnEnable; it builds the list array, hooks the event handlers, fills all
	/// labels once and then deactivates the whole store until it is shown.
	/// </summary>
	void Start()
	{
		isInit = true;
		RootStart();

		scrollListArray.Add(CRScrollList);
		scrollListArray.Add(DRPScrollList);
		scrollListArray.Add(FuelScrollList);
		scrollListArray.Add(BoostScrollList);
		scrollListArray.Add(EarnDRPScrollList);
				
		// Boosts is the starting list, so it is the one left active when the store is first
		// enabled.
		curScrollList = prevScrollList = BoostScrollList;
				
		// Two event names reach the same handler, and the purchase handlers' fail popups fire
		// 'BuyMoreDRPButtonPressed', so confirming such a popup switches to the DRP list.
		BRATEVELEventManager.Instance.AddListener( BuyMoreDRPButtonPressed, "BuyMoreDRPButtonPressed" );
		BRATEVELEventManager.Instance.AddListener( BuyMoreDRPButtonPressed, "BuyMoreDRPInStore" );
		BRATEVELEventManager.Instance.AddListener( BuyMoreCRInStore, "BuyMoreCRInStore" );
		UpdateStoreInfo();
		// Deactivating here triggers OnDisable, and reactivating later runs OnEnable with isInit
		// already set.
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// On every activation after the preload one, attaches the fuel listener (paired with the
	/// detach in OnDisable), refreshes all labels, hides every list except the current one and
	/// refreshes that list again.
	/// </summary>
	void OnEnable()
	{
		RootOnEnable();	
			
		if(isPreloading){
			isPreloading = false;
			return;	
		}
		
		if(isInit){
			
			BRATEVELEventManager.Instance.AddListener(FuelPercentageChanged, "FuelPercentageChanged");
		
			UpdateStoreInfo();
			foreach(UIScrollList list in scrollListArray){
			if(!list.Equals(curScrollList)) list.gameObject.SetActiveRecursively(false);
			}
			UpdateCurrentList();
		}else{
			// Reached only if the store is enabled again before Start has run; the refresh waits
			// one frame.
			StartCoroutine(WaitAFrameUpdateUI());
 		}

	}
	
	void OnDisable()
	{
		// Detaches the fuel listener attached in OnEnable, so fuel changes are not tracked while
		// the store is hidden.
		BRATEVELEventManager.Instance.DetachListener( FuelPercentageChanged, "FuelPercentageChanged" );
	}

    /// <summary>
    /// yield return null resumes on the next frame.
    /// </summary>
    IEnumerator WaitAFrameUpdateUI()
    {
        yield return null;
		UpdateStoreInfo();
    }

    /// <summary>
    /// Used after a list switch so the refresh runs a frame after the list object was activated.
    /// </summary>
    IEnumerator WaitAFrameUpdateList()
    {
        yield return null;
		UpdateCurrentList();
    }

    /// <summary>
    /// Refreshes every purchasable list; the free-DRP list is rebuilt in PurchaseButtonPressed
    /// instead.
    /// </summary>
    void UpdateStoreInfo()
    {
		UpdateBoosts();
        UpdateDRPInfo();
		UpdateCR();
		UpdateFuelInfo();
    }
	
	/// <summary>
	/// Refreshes only the visible list; when the free-DRP list is current, no branch matches and
	/// nothing is done.
	/// </summary>
	void UpdateCurrentList()
	{
		if(curScrollList == FuelScrollList) UpdateFuelInfo();
		if(curScrollList == CRScrollList) UpdateCR();
		if(curScrollList == BoostScrollList) UpdateBoosts();
		if(curScrollList == DRPScrollList) UpdateDRPInfo();
	}

    /// <summary>
    /// Fills the DRP pack list from drpIaps, showing valid packs and hiding invalid ones by scaling
    /// their item to zero rather than removing it, so item i still lines up with drpIaps[i] for
    /// DRPButtonPressed.
    /// </summary>
    void UpdateDRPInfo()
    {
        Debug.Log("Store - Updating UI");
        int disabledCount = 0;

        for (int i = 0; i < ManagerFactory.Instance.IAPManager.drpIaps.Count; i++)
        {
            DRPIAP iapInfo = ManagerFactory.Instance.IAPManager.drpIaps[i];

            if (iapInfo.IsValid)
            {
                UIListItemContainer item = (UIListItemContainer)DRPScrollList.GetItem(i);
                // Resetting the scale restores a pack hidden on an earlier pass if it has since
                // become valid.
                item.transform.localScale = new Vector3(1, 1, 1);
                tk2dButtonWithSender button = item.transform.GetComponentInChildren<tk2dButtonWithSender>();
                SetDrpElementPrice(button, "PURCHASE", iapInfo.drp);
                
                PromoImageController promoImageController = item.transform.GetComponentInChildren<PromoImageController>();
                if (promoImageController != null)
                {
                    promoImageController.ParsePromoImageText(iapInfo.promo_image);
                }
            }
            else
            {
                Debug.LogWarning("IAP '" + iapInfo.iapId + "' is marked as invalid. Removing from the store.");
                UIListItemContainer item = (UIListItemContainer)DRPScrollList.GetItem(i);
                item.transform.localScale = new Vector3(0, 0, 0);
                disabledCount++;
            }
        }
    }
    /// <summary>
    /// Fills the two fuel items: item 0 sells FUEL_PER_RACE percent for the fuel IAP's DRP price,
    /// item 1 refills the tank for a computed price; both buttons are then enabled unless the tank
    /// is full.
    /// </summary>
    void UpdateFuelInfo()
    {
		var promoImage = ManagerFactory.Instance.IAPManager.fuelIap.promo_image;
        UIListItemContainer fillItem = (UIListItemContainer)FuelScrollList.GetItem(0);
		tk2dButtonWithSender fillButton = fillItem.transform.GetComponentInChildren<tk2dButtonWithSender>();
        // The count label reads e.g. '25 %' for a per-race amount of 25.
        SetListElementPriceAndCount(fillButton, ManagerFactory.Instance.IAPManager.fuelIap.drp, GameParameters.FUEL_PER_RACE, "%");
        PromoImageController promoImageController = fillItem.GetComponentInChildren<PromoImageController>();
        if(promoImageController != null)
        {
            promoImageController.ParsePromoImageText(promoImage);
        }
        

		
		// Example: at 40% fuel the refill is 60, and CalculateFuelCost prices it as 60 /
		// FUEL_PER_RACE portions of the per-race price, times FILL_TANK_COST_MULTIPLIER.
		int tankRefillAmount = CalculateTankRefillAmount();
		int fuelCost = CalculateFuelCost(tankRefillAmount);
		UIListItemContainer tankItem = (UIListItemContainer)FuelScrollList.GetItem(1);
		tk2dButtonWithSender tankFillButton = tankItem.transform.GetComponentInChildren<tk2dButtonWithSender>();
		tk2dTextMesh tankPriceLabel = FindPriceLabelText(tankFillButton);
        promoImageController = tankItem.GetComponentInChildren<PromoImageController>();
        if (promoImageController != null)
        {
            promoImageController.ParsePromoImageText(promoImage);
        }
		// If the tank item has no price label the method stops here, leaving both buttons' enabled
		// state as it was.
		if (tankPriceLabel == null)
		{
			return;
		}
		tankPriceLabel.text = fuelCost.ToString();
		tankPriceLabel.Commit();
		
		// Enable first, then disable on a full tank, so a tank that was full earlier and is not
		// now gets its buttons back.
		if(fillButton != null)  fillButton.buttonDisabled = false;
		if(tankFillButton != null)  tankFillButton.buttonDisabled = false;
		
		if (PlayerManager.ActiveProfile.IsTankFull)
		{
			if(fillButton != null) 		fillButton.buttonDisabled = true;
			if(tankFillButton != null) 	tankFillButton.buttonDisabled = true;
		}
    }
	
	/// <summary>
	/// Public entry for showing a given list from outside: switches the list, then presses the
	/// radio button whose storeTag matches, falling back to the first button if none matches.
	/// </summary>
	public void PressStoreButton(StoreScrollListTag storeTag){
		PurchaseButtonPressed(storeTag);
		
		tk2dButton[] buttons = RadioButtonsScript.buttons;
		// Every entry in buttons is cast to StoreRadioButton, so the radio group is expected to
		// hold only that type.
		StoreRadioButton newBtn = (StoreRadioButton)buttons[0];
			
		foreach(StoreRadioButton btn in buttons){		
			if(btn.storeTag.Equals(storeTag)) newBtn = btn;	
		}
		
		RadioButtonsScript.PressButton(newBtn);
	}
	
	/// <summary>
	/// Fires 'ExitStore' before asking the scene manager to go back, so listeners hear of the exit
	/// before the scene change starts.
	/// </summary>
	public override void BackButtonPressed(){
		BRATEVELEventManager.Instance.TriggerEvent("ExitStore");
		ManagerFactory.Instance.SceneManager.LoadPreviousSceneFromStore(this.gameObject);	
	}
		
	/// <summary>
	/// Radio button callback: the sender is the pressed StoreRadioButton and its tag picks the
	/// list.
	/// </summary>
	void PurchaseButtonPressed(object sender){		
		StoreRadioButton newBtn = (StoreRadioButton)sender;	
		PurchaseButtonPressed(newBtn.storeTag);
	}
	
	/// <summary>
	/// Switches the visible list: hides the previous one, picks list, title and analytics screen
	/// name by tag, shows the new list and schedules its refresh a frame later. A tag with no case
	/// leaves curScrollList as it was, so the old list is simply reactivated.
	/// </summary>
	void PurchaseButtonPressed(StoreScrollListTag storeTag){
		
		prevScrollList.gameObject.SetActiveRecursively(false);	
		
		switch (storeTag) {
		case StoreScrollListTag.CR:
			curScrollList = CRScrollList;
			dealershipTitle.text = "PURCHASE CR"; 
			ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent("Store_CR");
			break;
		case StoreScrollListTag.DRP:
			curScrollList = DRPScrollList;
            dealershipTitle.text = "PURCHASE DRP";
			ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent("Store_Purchase_DRP");
            break;
		case StoreScrollListTag.Boost:
            curScrollList = BoostScrollList;
			dealershipTitle.text = "PURCHASE Boosts"; 
			ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent("Store_Boost");
            break;
		case StoreScrollListTag.Fuel:
            curScrollList = FuelScrollList;
			dealershipTitle.text = "PURCHASE Fuel"; 
			ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent("Store_Fuel");
            break;
		case StoreScrollListTag.EarnDRP:
			curScrollList = EarnDRPScrollList;
		dealershipTitle.text = "Get FREE DRP";
		ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent("Store_Earn_DRP");
			break;
		}
		
		dealershipTitle.Commit();
		
		// Record the new list so the next switch hides it.
		prevScrollList = curScrollList;
		curScrollList.gameObject.SetActiveRecursively(true);	
	
	
		StartCoroutine(WaitAFrameUpdateList());
		
		// The free-DRP list is rebuilt on each visit: the first item looked up under 'Mover' is
		// always taken out, and each social item is either removed once its reward is claimed or
		// relabelled with its reward.
		if(curScrollList == EarnDRPScrollList){
			
			Transform vunglePiece = EarnDRPScrollList.transform.FindChild("Mover").FindChild("Vungle");
			
			if(vunglePiece != null){
				UIListItemContainer con = vunglePiece.gameObject.GetComponent<UIListItemContainer>();
				if(con != null)  curScrollList.RemoveItem(con, false);
				vunglePiece.gameObject.SetActiveRecursively(false);
			}
					
		}
		
		if(curScrollList == EarnDRPScrollList){

			Transform fbPiece = EarnDRPScrollList.transform.FindChild("Mover").FindChild("Facebook");
			
			// Once the Facebook like was rewarded the item is removed from the list and
			// deactivated; otherwise its label shows the reward, e.g. '50 DRP' for a reward of 50.
			if (PlayerManager.ActiveProfile.HasFacebookLike){
				if(fbPiece != null){
					UIListItemContainer con = fbPiece.gameObject.GetComponent<UIListItemContainer>();				
					if(con != null)  curScrollList.RemoveItem(con, false);
					fbPiece.gameObject.SetActiveRecursively(false);
				}
			} else {
				tk2dTextMesh fbText = fbPiece.FindChild("UI_Short_Price_button").FindChild("FBTextMesh").GetComponent<tk2dTextMesh>();
				fbText.text = GameParameters.SOCIAL_REWARD_FACEBOOK_LIKE+ " DRP";
				fbText.Commit();
			}
			
			Transform twPiece = EarnDRPScrollList.transform.FindChild("Mover").FindChild("Twitter");
			
			// Same rule for the Twitter item, keyed on HasTwitterFollow, which EarnDRPTwitter
			// sets.
			if (PlayerManager.ActiveProfile.HasTwitterFollow){
				if(twPiece != null){			
					UIListItemContainer con = twPiece.gameObject.GetComponent<UIListItemContainer>();				
					if(con != null)  curScrollList.RemoveItem(con, false);
					twPiece.gameObject.SetActiveRecursively(false);
				}
			} else {
				tk2dTextMesh twText = twPiece.FindChild("UI_Short_Price_button").FindChild("TWTextMesh").GetComponent<tk2dTextMesh>();
				twText.text = GameParameters.SOCIAL_REWARD_TWITTER_FOLLOW + " DRP";
				twText.Commit();
			}
			
			Transform ytPiece = EarnDRPScrollList.transform.FindChild("Mover").FindChild("Youtube");
			
			// Same rule for the YouTube item, keyed on HasYoutubeSubscribe, which EarnDRPYoutube
			// sets.
			if (PlayerManager.ActiveProfile.HasYoutubeSubscribe){
				if(ytPiece != null){
					UIListItemContainer con = ytPiece.gameObject.GetComponent<UIListItemContainer>();				
					if(con != null)  curScrollList.RemoveItem(con, false);
					ytPiece.gameObject.SetActiveRecursively(false);
					
				}
			} else {
				tk2dTextMesh ytText = ytPiece.FindChild("UI_Short_Price_button").FindChild("YTTextMesh").GetComponent<tk2dTextMesh>();
				ytText.text = GameParameters.SOCIAL_REWARD_YOUTUBE_SUBSCRIBE+ " DRP";
				ytText.Commit();
			}
		
				
		}
		
		
	}
	
	/// <summary>
	/// Buys boosts with premium currency, taking the price and amount from the pressed item's
	/// labels rather than from the IAP entry, which is used only for analytics.
	/// </summary>
	void BoostButtonPressed(object sender)
	{
        tk2dButtonWithSender button = (tk2dButtonWithSender)sender;
        Transform backingShape = button.transform.FindChild("backing_shape");
        tk2dTextMesh priceLabel = backingShape.FindChild("priceLabel").GetComponent<tk2dTextMesh>();
        int drpPrice = int.Parse(priceLabel.text);
         
        // find the total nitrous amount to give to player
        Transform btnListContainer = button.transform.parent;
        tk2dTextMesh itemCount = btnListContainer.FindChild("TextMesh0").GetComponent<tk2dTextMesh>();
        // Strips words and spaces from the count label, e.g. '5 Boosts' becomes '5 s', then '5s',
        // then '5'; any other label text makes int.Parse throw.
        var textCount = itemCount.text.Replace("Boost", string.Empty).Replace("boost", string.Empty).Replace(" ", string.Empty).Replace("s", string.Empty);
        int nitrous = int.Parse(textCount);
		int listIndex = btnListContainer.GetComponent<UIListItemContainer>().Index;
        // The item's list Index selects the nitrousIaps entry, matching the pairing made in
        // UpdateBoosts.
        var boost = ManagerFactory.Instance.IAPManager.nitrousIaps[listIndex];

        // The attempt is logged before charging; the success events follow only when the charge
        // goes through.
        ManagerFactory.Instance.AnalyticsManager.NewPurchase("Boost", boost.nId, drpPrice);
        // Only a true result grants the boosts, saves the profile and queues a top-bar refresh;
        // false shows the buy-more-DRP popup instead.
        if (ManagerFactory.Instance.PurchaseManager.TryAndDoPurchase(drpPrice, BRATEVELOnlineGameProfile.eCurrencyType.Premium))
        {
            PlayerManager.ActiveProfile.NitrousCount += nitrous;
			ManagerFactory.Instance.AnalyticsManager.PurchaseItem(boost);
            ManagerFactory.Instance.AnalyticsManager.PurchaseSuccess();
            PlayerManager.ActiveProfile.StorePurchase();
            BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
        }
        else
        {
            ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreDRP(nitrous.ToString() + " Boosts", "BuyMoreDRPButtonPressed", "DontBuyMoreDRPButtonPressed");
        }
	}
	
	/// <summary>
	/// Same flow as BoostButtonPressed for game credits, additionally adding to
	/// TotalGameCreditsPurchased and reporting the new total.
	/// </summary>
	void CRButtonPressed(object sender)
	{
        tk2dButtonWithSender button = (tk2dButtonWithSender)sender;
        Transform backingShape = button.transform.FindChild("backing_shape");
        tk2dTextMesh priceLabel = backingShape.FindChild("priceLabel").GetComponent<tk2dTextMesh>();
        int drpPrice = int.Parse(priceLabel.text);

        // find the total cr amount to give to player
        Transform btnListContainer = button.transform.parent;
        tk2dTextMesh itemCount = btnListContainer.FindChild("TextMesh0").GetComponent<tk2dTextMesh>();
        // E.g. '2500 CR' becomes '2500 ' and then '2500'.
        var textCount = itemCount.text.Replace("CR", string.Empty).Replace("cr", string.Empty).Replace(" ", string.Empty);
        int credits = int.Parse(textCount);
        int listIndex = btnListContainer.GetComponent<UIListItemContainer>().Index;
        var cr = ManagerFactory.Instance.IAPManager.crIaps[listIndex];

        ManagerFactory.Instance.AnalyticsManager.NewPurchase("CR", cr.crId, drpPrice);
        if (ManagerFactory.Instance.PurchaseManager.TryAndDoPurchase(drpPrice, BRATEVELOnlineGameProfile.eCurrencyType.Premium))
        {
            PlayerManager.ActiveProfile.GameCredits += credits;
            PlayerManager.ActiveProfile.TotalGameCreditsPurchased += credits;
            ManagerFactory.Instance.AnalyticsManager.CRPurchased(PlayerManager.ActiveProfile.TotalGameCreditsPurchased);
			ManagerFactory.Instance.AnalyticsManager.PurchaseItem(cr);
            ManagerFactory.Instance.AnalyticsManager.PurchaseSuccess();
            PlayerManager.ActiveProfile.StorePurchase();
            BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
        }
        else
        {
            ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreDRP(credits.ToString() + " CR", "BuyMoreDRPButtonPressed", "DontBuyMoreDRPButtonPressed");
        }
	}
	
	/// <summary>
	/// Starts a platform purchase for the DRP pack at this item's index; nothing starts while the
	/// IAP manager reports a purchase in progress, though the analytics event is still sent.
	/// </summary>
	void DRPButtonPressed(object sender)
	{
		tk2dButtonWithSender button = (tk2dButtonWithSender)sender;
 		int index = button.transform.parent.GetComponent<UIListItemContainer>().Index;		
		DRPIAP iapInfo = ManagerFactory.Instance.IAPManager.drpIaps[index];
        
		ManagerFactory.Instance.AnalyticsManager.NewIAP(iapInfo.iapId, iapInfo.drp, iapInfo.PriceAsFloat(), "USD");
		
        Debug.Log(iapInfo.PriceAsFloat());
        Debug.Log(iapInfo.Price);
		if (!ManagerFactory.Instance.IAPManager.IsPurchasing)
		{
			// The popup is kept in a field so PurchaseCallback can take it down when the purchase
			// ends.
			purchaseLoadingPopup = (GameObject)Instantiate(Resources.Load("UI/LoadingPopup"));
			ManagerFactory.Instance.PopupManager.AddPopup(purchaseLoadingPopup, false);
			ManagerFactory.Instance.IAPManager.PurchaseIAP(iapInfo.iapId, PurchaseCallback);
		}
	}
	
	/// <summary>
	/// Sells fuel for premium currency when the tank is below 100%; item 0 is one race's worth at
	/// the fuel IAP price, item 1 the rest of the tank, and item 2 as much as the balance covers.
	/// Any other index leaves price and amount at 0.
	/// </summary>
	void FuelButtonPressed(object sender)
	{
		tk2dButtonWithSender button = (tk2dButtonWithSender)sender;
		int index = button.transform.parent.GetComponent<UIListItemContainer>().Index;
		int drpPrice = 0;
		int fuelAmount = 0;
		if (PlayerManager.ActiveProfile.FuelPercentage < 100)
		{
			if (index == 0)
			{
				fuelAmount = GameParameters.FUEL_PER_RACE;
				drpPrice = ManagerFactory.Instance.IAPManager.fuelIap.drp;
			}
			else if (index == 1)
			{
				// Example at 70% fuel: fuelAmount is 30 and the price is CalculateFuelCost(30).
				fuelAmount = CalculateTankRefillAmount();
				drpPrice = CalculateFuelCost(fuelAmount);
			}
			else if(index == 2)
			{
				fuelAmount = CalculateTankRefillAmountAvailable();
				drpPrice = CalculateFuelCost(fuelAmount);
			}
			
			ManagerFactory.Instance.AnalyticsManager.NewPurchase(PlayerManager.ActiveProfile.FuelPercentage, drpPrice, index);
			
			if (ManagerFactory.Instance.PurchaseManager.TryAndDoPurchase(drpPrice, BRATEVELOnlineGameProfile.eCurrencyType.Premium))
			{
				ManagerFactory.Instance.AnalyticsManager.PurchaseSuccess();
				PlayerManager.ActiveProfile.FuelPercentage += fuelAmount;
				// Refresh the prices right away, since the refill amount and the full-tank state
				// have changed.
				UpdateFuelInfo();
				BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
				// The quantity is whole race portions by integer division, e.g. 30 / 25 gives 1.
				ManagerFactory.Instance.AnalyticsManager.PurchaseItem("fuel", "drp", ManagerFactory.Instance.IAPManager.fuelIap.drp, fuelAmount / GameParameters.FUEL_PER_RACE) ;
				PlayerManager.ActiveProfile.StorePurchase();
			}
			else
			{
				ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreDRP(fuelAmount.ToString() + " % Fuel for " + drpPrice + " DRP", "BuyMoreDRPButtonPressed", "DontBuyMoreDRPButtonPressed");
			}
		}
	}
	
	/// <summary>
	/// Opens the offer catalog through the advertisement manager and logs the choice.
	/// </summary>
	void OpenSponsorPay(){
		ManagerFactory.Instance.AdvertisementManager.OpenSponsorPayCatalog(); 
		ManagerFactory.Instance.AnalyticsManager.FreeDRPDealSelected("Sponsor_Pay_Catalog");
	}
	
	/// <summary>
	/// Item 0 opens an offer wall; item 1 opens the catalog when the profile has a valid ID,
	/// otherwise asks the player to sign in (only if they own a car) and waits for the
	/// 'OnlineSignInStep' event, handled by OnlineSignInStepSponsorPay.
	/// </summary>
	void EarnDRPButtonPressed(object sender)
	{
		tk2dButtonWithSender button = (tk2dButtonWithSender)sender;
		int index = button.transform.parent.GetComponent<UIListItemContainer>().Index;
		if (index == 0) 
		{
			ManagerFactory.Instance.AdvertisementManager.ShowTapjoyOfferWall();
			ManagerFactory.Instance.AnalyticsManager.FreeDRPDealSelected("Tapjoy_Offer");
			return;
		}
		else if (index == 1) 
        {
            if (PlayerManager.ActiveProfile.HasValidXMGID)
            {
				OpenSponsorPay();
            }
            else if (PlayerManager.ActiveProfile.HasCars)
            {
                BRATEVELEventManager.Instance.AddListener(OnlineSignInStepSponsorPay, "OnlineSignInStep");
                ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Log In", "You need to sign in to the BRATEVEL Community before doing the offer.", "OnlineSignInStep");
            }
            else
            {
                ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("You need a car", "You must purchase a car before you can log in to Facebook and the BRATEVEL Community.");
            }
			return;
		}
		
	}

	/// <summary>
	/// Same gate as item 1 in EarnDRPButtonPressed, but the signed-in action is ShowFacebookLike
	/// and the sign-in continues in OnlineSignInStepFacebook.
	/// </summary>
	void EarnDRPFacebook(object sender)
    {
        Debug.Log("Earn DRP Facebook");
		ManagerFactory.Instance.AnalyticsManager.FreeDRPDealSelected("Facebook");
        if (PlayerManager.ActiveProfile.HasValidXMGID)
        {
            ShowFacebookLike();
        }
        else if (PlayerManager.ActiveProfile.HasCars)
        {
            BRATEVELEventManager.Instance.AddListener(OnlineSignInStepFacebook, "OnlineSignInStep");
            ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Log In", "You need to sign in to the BRATEVEL Community before doing the offer.", "OnlineSignInStep");
        }
        else
        {
            ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("You need a car", "You must purchase a car before you can log in to Facebook and the BRATEVEL Community.");
        }
    }
	
	/// <summary>
	/// Detaches itself first so it handles a single sign-in event; if online, it opens the Facebook
	/// login and on success shows the like page unless the like was already rewarded, then fires
	/// 'RefreshGarageFacebookLogin'. Being offline or a failed login does nothing.
	/// </summary>
	bool OnlineSignInStepFacebook(object obj)
    {
        BRATEVELEventManager.Instance.DetachListener(OnlineSignInStepFacebook, "OnlineSignInStep");
        if (BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet())
        {
            FacebookLoginPopup.IsAutomaticLogin = true;
            ManagerFactory.Instance.PopupManager.CreateFacebookLoginPopup(
                ManagerFactory.Instance.PopupManager.gameObject,
                (didLogin) =>
                {
                    if (didLogin)
                    {
                        if (!PlayerManager.ActiveProfile.HasFacebookLike)
                        {
                            ShowFacebookLike();
                        }
                        BRATEVELEventManager.Instance.TriggerEvent("RefreshGarageFacebookLogin");
                    }
                    else
                    {
                    }
                }
            );
        }
        return false;
    }
	
	/// <summary>
	/// One-shot sign-in handler like OnlineSignInStepFacebook, but a successful login opens the
	/// offer catalog.
	/// </summary>
	bool OnlineSignInStepSponsorPay(object obj)
    {
        BRATEVELEventManager.Instance.DetachListener(OnlineSignInStepSponsorPay, "OnlineSignInStep");
        if (BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet())
        {
            FacebookLoginPopup.IsAutomaticLogin = true;
            ManagerFactory.Instance.PopupManager.CreateFacebookLoginPopup(
                ManagerFactory.Instance.PopupManager.gameObject,
                (didLogin) =>
                {
                    if (didLogin)
                    {
                        OpenSponsorPay();
                        BRATEVELEventManager.Instance.TriggerEvent("RefreshGarageFacebookLogin");
                    }
                    else
                    {
                    }
                }
            );
        }
        return false;
    }

    /// <summary>
    /// Opens the page in a web view and sets isLikingPage so that the resume handled in
    /// OnApplicationPause checks whether the like happened.
    /// </summary>
    private void ShowFacebookLike()
    {
        isLikingPage = true;
        BRATEVELShowWebPage.ShowWebPage("http://www.facebook.com/example_game", true);
    }
	
	bool isLikingPage = false;
    /// <summary>
    /// On resume after the like page was opened, asks the Facebook API for the user's like of the
    /// page; a non-empty data array counts as liked, grants the reward, sets HasFacebookLike and
    /// rebuilds the free-DRP list so the item disappears.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
		Debug.Log("@@@@@@ Application pause "+pause);
		Debug.Log("@@@@@@ is liking fb page = "+isLikingPage);
        if (!pause && isLikingPage)
        {
            Facebook.instance.get("me/likes/YOUR_FACEBOOK_PAGE_ID", (error, result) =>
                {
                    // An error, a null result or a non-Hashtable result only logs a warning, with
                    // no reward and no popup.
                    if (error != null || result == null || !(result is Hashtable))
                    {
                        if (error != null)
                        {
                            Debug.LogWarning("There was a problem connecting to Facebook: " + error);
                        }
                        else
                        {
                            Debug.LogWarning("There was a problem connecting to Facebook.");
                        }
                    }
                    else
                    {
                        Hashtable json = result as Hashtable;
                        ArrayList data = json["data"] as ArrayList;
                        Debug.Log("Likes retured : " + data + " ------- ( "+(data != null ? data.Count : 0) + " ---( " +json["data"]);
                        // Any entry in data counts; its contents are not inspected.
                        if (data != null && data.Count > 0)
                        {
                            ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Thanks!", "You've earned " + GameParameters.SOCIAL_REWARD_FACEBOOK_LIKE + " DRP!");
                            PlayerManager.ActiveProfile.EarnedDRP(GameParameters.SOCIAL_REWARD_FACEBOOK_LIKE, AdvertisingMethod.FacebookLike);
                            PlayerManager.ActiveProfile.HasFacebookLike = true;
							PurchaseButtonPressed(StoreScrollListTag.EarnDRP);
                        }
                        else
                        {
                            ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Sorry", "You need to Like the Drag Racer World page!");
                        }
                    }
					// Cleared once the response arrives, whatever it held, so later resumes no
					// longer check.
					isLikingPage = false;
                }
            );
        }
    }
	
	/// <summary>
	/// Opens the follow page externally and grants the reward as soon as it is opened, marks it
	/// claimed and rebuilds the free-DRP list so the item goes away; the popup waits webViewDelay
	/// seconds.
	/// </summary>
	void EarnDRPTwitter(object sender)
	{
		Debug.Log("Earn DRP Twitter");
		tk2dButtonWithSender button = (tk2dButtonWithSender)sender;		
		int index = button.transform.parent.GetComponent<UIListItemContainer>().Index;		
		ManagerFactory.Instance.AnalyticsManager.FreeDRPDealSelected("Twitter");
        Application.OpenURL("https://mobile.twitter.com/example_studio");
    	PlayerManager.ActiveProfile.EarnedDRP(GameParameters.SOCIAL_REWARD_TWITTER_FOLLOW, AdvertisingMethod.TwitterFollow);
		PlayerManager.ActiveProfile.HasTwitterFollow = true;
        PurchaseButtonPressed(StoreScrollListTag.EarnDRP);
		StartCoroutine(ShowPopupWithDelay("DRP Earned!", "You have earned " + GameParameters.SOCIAL_REWARD_TWITTER_FOLLOW +" DRP.", webViewDelay));

	}
	
	/// <summary>
	/// Same as EarnDRPTwitter for the YouTube subscription, except the page opens in a web view.
	/// </summary>
	void  EarnDRPYoutube(object sender)
	{
		Debug.Log("Earn DRP Youtube");
		tk2dButtonWithSender button = (tk2dButtonWithSender)sender;		
		int index = button.transform.parent.GetComponent<UIListItemContainer>().Index;
		ManagerFactory.Instance.AnalyticsManager.FreeDRPDealSelected("YouTube");
		BRATEVELShowWebPage.ShowWebPage("http://youtube.com/example_studio", true);
		PlayerManager.ActiveProfile.EarnedDRP(GameParameters.SOCIAL_REWARD_YOUTUBE_SUBSCRIBE, AdvertisingMethod.YoutubeSubscribe);
		PlayerManager.ActiveProfile.HasYoutubeSubscribe = true;
		
		StartCoroutine(ShowPopupWithDelay("DRP Earned!", "You have earned "+ GameParameters.SOCIAL_REWARD_YOUTUBE_SUBSCRIBE +" DRP.", webViewDelay));
		 PurchaseButtonPressed(StoreScrollListTag.EarnDRP);
		
	}
	
	/// <summary>
	/// Delay in seconds before ShowPopupWithDelay shows the reward popup.
	/// </summary>
	float webViewDelay = 1;
	
    /// <summary>
    /// Prices fuel as race portions, which may be fractional, times the per-race DRP price times
    /// FILL_TANK_COST_MULTIPLIER, truncated; e.g. with 25 per race, price 10 and multiplier 0.8, an
    /// amount of 60 costs 60/25*10*0.8 = 19.2, so 19.
    /// </summary>
    int CalculateFuelCost(int fuelAmount)
    {
		return (int)(fuelAmount / (float)GameParameters.FUEL_PER_RACE * ManagerFactory.Instance.IAPManager.fuelIap.drp * GameParameters.FILL_TANK_COST_MULTIPLIER);
	}
	/// <summary>
	/// Gives the full refill if the premium balance covers its cost; otherwise the balance divided
	/// by the per-race price, rounded down, times FUEL_PER_RACE, e.g. balance 23 and price 10 give
	/// 2 portions. Only item 2 in FuelButtonPressed uses this.
	/// </summary>
	int CalculateTankRefillAmountAvailable()
    {
		DRWProfile profile = PlayerManager.ActiveProfile;
		int tankRefillAmount = 100 - profile.FuelPercentage;
		int fuelCost = CalculateFuelCost(tankRefillAmount);
		if (profile.PremiumCredits < fuelCost)
		{
			tankRefillAmount = (int)(profile.PremiumCredits / ManagerFactory.Instance.IAPManager.fuelIap.drp) * GameParameters.FUEL_PER_RACE;
		}
		return tankRefillAmount;
	}
	/// <summary>
	/// Percentage points missing from a full tank, e.g. 100 - 35 = 65; 0 when full.
	/// </summary>
	int CalculateTankRefillAmount()
    {
		return 100 - PlayerManager.ActiveProfile.FuelPercentage;
	}
	
	/// <summary>
	/// Coroutine that shows a no-cancel popup after the given delay in seconds.
	/// </summary>
	IEnumerator ShowPopupWithDelay( string popupTitle, string popupText, float delay )
	{
		yield return new WaitForSeconds(delay);
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel(popupTitle, popupText);
	}
	/// <summary>
	/// Listener for both buy-more-DRP event names: switches to the DRP list and marks its radio
	/// button pressed.
	/// </summary>
	bool BuyMoreDRPButtonPressed( object sender )
	{
		
		PurchaseButtonPressed((object)DRPPurchaseButton);
		RadioButtonsScript.PressButton(DRPPurchaseButton);
		return true;
	}
	/// <summary>
	/// Listener for 'BuyMoreCRInStore', doing the same for the CR list.
	/// </summary>
	bool BuyMoreCRInStore( object sender )
	{
		
		PurchaseButtonPressed((object)CRPurchaseButton);
		RadioButtonsScript.PressButton(CRPurchaseButton);
		return true;
	}
    /// <summary>
    /// Attached only while the store is active; keeps the fuel prices and full-tank state current.
    /// </summary>
    bool FuelPercentageChanged(object sender)
    {
        UpdateFuelInfo();
        return false;
    }
    /// <summary>
    /// Ends a DRP purchase started in DRPButtonPressed: on success it credits the pack's DRP, adds
    /// to the purchased total, records the IAP on the profile and shows a success popup; on failure
    /// it only reports analytics. The loading popup is removed either way.
    /// </summary>
    void PurchaseCallback(bool success, IAP iap)
    {
        Debug.Log("IAP success - " + success);
		// The cast holds because DRPButtonPressed is the only place here that starts a purchase
		// with this callback.
		DRPIAP iapInfo = (DRPIAP)iap;
        if (success)
        {
			int drpValue = iapInfo.drp;
            PlayerManager.ActiveProfile.PremiumCredits += drpValue;
            PlayerManager.ActiveProfile.TotalPremiumCreditsPurchased += drpValue;
            PlayerManager.ActiveProfile.DRPIAP(iapInfo.PriceAsFloat(), drpValue);
            ManagerFactory.Instance.PopupManager.CreateSuccessPopup(drpValue.ToString() + " DRP");
            BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
        }
        else
        {
            ManagerFactory.Instance.AnalyticsManager.CompleteDRPIAP(false);
        }
		
        if (purchaseLoadingPopup != null)
        {
            ManagerFactory.Instance.PopupManager.RemovePopupFromList(purchaseLoadingPopup);
            purchaseLoadingPopup.SetActiveRecursively(false);
            Destroy(purchaseLoadingPopup);
            // Cleared so a later callback skips this cleanup.
            purchaseLoadingPopup = null;
        }
    }	
	
}
