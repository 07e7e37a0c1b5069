/*
 * Lets the player try rims from the IAP list, applying each pick to CarData at once as a preview
 * and showing its bonuses and price. The player is charged through RimPurchasedAction when a
 * purchase button is pressed. oldRimId holds the rim owned on entry or last bought, newRimId holds
 * the rim on show, and a discard writes oldRimId back. Selecting a rim other than oldRimId locks
 * the node, so leaving goes through the discard popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RimsMenu : BSSubMenu {
    
    // Serialized DI fields
    [SerializeField] private UIRimSelector rimSelectorScript;

    // Fields
    private IDictionary<string, BodyShopIAP> iapMapping;
    /// <summary>
    /// Rim the car had on entry or bought most recently; it is restored on discard and compared
    /// against to show the already-purchased state.
    /// </summary>
    private string oldRimId;
    private string newRimId;
    private SubMenu targetExitMenu;
    /// <summary>
    /// Kept so that the previous button can be deselected on the next pick.
    /// </summary>
    private UIRimSelectorButton selectedButton;
    
    // Delegates
    public BodyShopPurchaseDelegate RimPurchasedAction;
    
    // Properties
    public IList<BodyShopIAP> IAPData { get; set; }
    
    // Methods
    private void VerifySerializedFields() {
        DebugUtils.Assert(rimSelectorScript != null, "RimsMenu does not have its rimSelectorScript set!");
    }
    
    private void InitializeRimsCallback(UIRimSelectorButton rimScript) {
        rimScript.OnPressAction += SelectRim;
    }
    
    private void InitializeIAPs() {
        // Built in Awake, so IAPData must already be assigned when Awake runs; the mapping's keys
        // are the rim ids the selector shows.
        iapMapping = BodyShopRoot.GetBodyShopIAPIdMapping(IAPData);
    }
    
    private void Awake() {
        VerifySerializedFields();
        InitializeIAPs();
    }
    
    public override void Activate() {
        base.Activate();
        AttachListeners();
        // Only rims present in the mapping get buttons.
        rimSelectorScript.Initialize(iapMapping.Keys, InitializeRimsCallback);
        BonusInfoPanelScript.ConfigureViewForXPAndCRBonus(CarData.RimXPBonus, CarData.RimCRBonus);
        oldRimId = CarData.RimId;
        newRimId = oldRimId;
    }
    
    protected override void DeactivateMenuView() {
        base.DeactivateMenuView();
        DetachListeners();
        rimSelectorScript.Deinitialize();
        // Both ids are cleared on leaving; Activate sets them again from CarData.
        oldRimId = null;
        newRimId = null;
    }
    
    private void AttachListeners() {
        BonusInfoPanelScript.PurchaseButtonDRPPressedAction += RimPurchased;
        // Both buttons reach the same handler; the currency comes from the rim's IAP data, not
        // from which button was pressed.
        BonusInfoPanelScript.PurchaseButtonCRPressedAction += RimPurchased;
    }
    
    private void DetachListeners() {
        BonusInfoPanelScript.PurchaseButtonDRPPressedAction -= RimPurchased;
        BonusInfoPanelScript.PurchaseButtonCRPressedAction -= RimPurchased;
    }
    
    public override void BreakLock(SubMenu target) {
        base.BreakLock(target);
        targetExitMenu = target;
        BRATEVELEventManager.Instance.AddListener(OnDiscardChangesOK, "OnDiscardChangesOK");
        ManagerFactory.Instance.PopupManager.CreateGenericPopup("Discard Rim Selection?",
            "Are you sure you want to discard your selection?",
            "OnDiscardChangesOK", string.Empty);
    }
    
    public void SelectRim(UIRimSelectorButton button) {
        if (button == null) {
            DebugUtils.Assert(false, "UIRimSelectorButton provided is null.");
            return;
        }
        if (selectedButton != null) {
            selectedButton.Deselect();
        }
        button.Select();
        selectedButton = button;
        string selectedRimId = button.RimId;
        // Applied to the car before any payment as a preview; OnDiscardChangesOK reverts it.
        CarData.RimId = selectedRimId;
        newRimId = selectedRimId;
        
        // An unknown id still stays on the car and in newRimId, but the node is not locked and the
        // panel is left as it was.
        if (!iapMapping.ContainsKey(selectedRimId)) {
            DebugUtils.Assert(false, "Cannot set bonus info bar data for a non-existent rim identifier");
            return;
        }
        
        SubMenuNode.IsLocked = true;
        
        BodyShopIAP iapData = iapMapping[selectedRimId];
        int crPurchaseCost = iapData.crCost;
        int drpPurchaseCost = iapData.drpCost;
        float xpBonus = iapData.xpBonus;
        float crBonus = iapData.crBonus;

        // Panel layout: with no CR bonus only XP is shown, with no XP bonus only CR is shown, and
        // with both the full IAP view appears on the medium background. If both are zero, the
        // first branch shows an XP bonus of zero.
        if (crBonus == 0) {
            BonusInfoPanelScript.ConfigureViewForXPBonus(xpBonus);
            BonusInfoPanelScript.ConfigureSmallPanelBg();
        } else if (xpBonus == 0) {
            BonusInfoPanelScript.ConfigureViewForCRBonus(crBonus);
			BonusInfoPanelScript.ConfigureSmallPanelBg();
        } else {
            BonusInfoPanelScript.ConfigureViewForIAPData(iapData);
			BonusInfoPanelScript.ConfigureMediumPanelBg();
        }
        
        // The premium price is shown whenever drpCost is positive; otherwise the CR price is
        // shown.
        if (drpPurchaseCost > 0) {
            BonusInfoPanelScript.ConfigureViewForDRPPurchase(drpPurchaseCost);
        } else {
            BonusInfoPanelScript.ConfigureViewForCRPurchase(crPurchaseCost);
        }
        
        // Picking the rim already owned shows it as purchased and unlocks the node, so leaving
        // needs no confirmation.
        if (!string.IsNullOrEmpty(oldRimId) && oldRimId.Equals(selectedRimId)) {
            BonusInfoPanelScript.ConfigureViewForAlreadyPurchased();
            SubMenuNode.IsLocked = false;
        }
    }

    public void RimPurchased() {
        // newRimId must be a key of iapMapping; the dictionary indexer throws otherwise.
        BodyShopIAP iapData = iapMapping[newRimId];
        int crPurchaseCost = iapData.crCost;
        int drpPurchaseCost = iapData.drpCost;
        float xpBonus = iapData.xpBonus;
        float crBonus = iapData.crBonus;
        float oldXpBonus = CarData.RimXPBonus;
        float oldCrBonus = CarData.RimCRBonus;
        
        // The bonuses are written before the charge and rolled back below if it fails.
        CarData.RimCRBonus = crBonus;
        CarData.RimXPBonus = xpBonus;
        
        bool success = false;
        if (RimPurchasedAction == null) {
            DebugUtils.Assert(false, "RimPurchasedAction is not set in RimsMenu!");
        } else if (crPurchaseCost != 0) {
            success = RimPurchasedAction(crPurchaseCost, Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile.eCurrencyType.Regular, "rim");
        } else if (drpPurchaseCost != 0) {
            success = RimPurchasedAction(drpPurchaseCost, Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile.eCurrencyType.Premium, "rim");
        }

        if (!success) {
            CarData.RimCRBonus = oldCrBonus;
            CarData.RimXPBonus = oldXpBonus;
        } else {
            BodyShopAnalytics.PurchasedRim(newRimId);

            SubMenuNode.IsLocked = false;
            BonusInfoPanelScript.ConfigureViewForAlreadyPurchased();
            // The bought rim becomes the baseline for later discards and already-purchased checks.
            oldRimId = newRimId;
        }
    }
    
    public bool OnDiscardChangesOK(object obj) {
        if (targetExitMenu == null) { return false; }
        // Unlocks first, since SubMenuManager calls BreakLock instead of navigating while the
        // current node is locked.
        SubMenuNode.IsLocked = false;
        NavigateToSubMenu(targetExitMenu);
        targetExitMenu = null;
        CarData.RimId = oldRimId;
        BRATEVELEventManager.Instance.DetachListener(OnDiscardChangesOK, "OnDiscardChangesOK");
        return false;
    }
}
