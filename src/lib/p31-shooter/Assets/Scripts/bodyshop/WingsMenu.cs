/*
 * Body-shop sub-menu for choosing and buying a car wing. Awake maps IAPData by id, and Activate
 * lists the car's wings that have an entry and records the current wing as oldWingId. Selecting a
 * wing previews it on CarData, shows its bonuses and price, and locks the sub-menu unless it is
 * the wing already held. A purchase goes through WingPurchasedAction, and only when that succeeds
 * are the wing's bonuses kept and paint stripped from the old wing. BreakLock raises a discard
 * popup, and confirming it restores the old wing and goes to the requested menu.
 */
using Com.BRATEVEL.DRW.BodyShop;
using Com.BRATEVEL.BRATEVELLib.Networking;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root Object for the Wings BodyShop Sub-Menu
/// </summary>
public class WingsMenu : BSSubMenu
{
    [SerializeField] private UIWingSelector wingSelectorScript = null;

    /// <summary>
    /// IAP entries keyed by id: its keys decide which wings get buttons, and every selected id is
    /// looked up here. It is built once in Awake, so later changes to IAPData are not seen.
    /// </summary>
    private IDictionary<string, BodyShopIAP> iapMapping;
    /// <summary>
    /// Wing held at activation or last bought; selections are compared with it to spot a wing
    /// already owned, and a discard restores it.
    /// </summary>
    private string oldWingId;
    /// <summary>
    /// Last selected wing, the one WingPurchased charges for.
    /// </summary>
    private string newWingId;

    /// <summary>
    /// Menu asked for while the selection was locked, kept until the discard popup is confirmed.
    /// </summary>
    private SubMenu targetExitMenu;

    public BodyShopPurchaseDelegate WingPurchasedAction;

    /// <summary>
    /// Only one button shows as selected at a time; the previous one is deselected on each new
    /// selection.
    /// </summary>
    private UIWingSelectorButton selectedButton;

    #region Public Methods

    public Com.BRATEVEL.DRW.BodyShop.CarPaintManager CarPaintManager
    {
        get;
        set;
    }

    public IList<BodyShopIAP> IAPData
    {
        get;
        set;
    }

    #endregion

    #region Private Methods

    private void VerifySerializedFields()
    {
        DebugUtils.Assert(wingSelectorScript != null, "WingsMenu does not have its wingSelectorScript set!");
    }
    
    private void InitializeWingsCallback(UIWingSelectorButton wingScript)
    {
        wingScript.OnPressAction += SelectWing;
    }

    private void InitializeIAPs()
    {
        iapMapping = BodyShopRoot.GetBodyShopIAPIdMapping(IAPData);
    }

    #endregion

    #region MonoBehaviour Lifecycle

    private void Awake()
    {
        VerifySerializedFields();
        InitializeIAPs();
    }
    #endregion

    public override void Activate()
    {
        base.Activate();

        AttachListeners();
        // Passing the IAP keys means wings without an IAP entry get no button.
        wingSelectorScript.Initialize(iapMapping.Keys, CarData.GetWingTransforms(), InitializeWingsCallback);
        // Shows the car's current wing bonuses until a selection replaces them.
        BonusInfoPanelScript.ConfigureViewForXPAndCRBonus(CarData.WingXPBonus, CarData.WingCRBonus);

        oldWingId = CarData.WingId;
        newWingId = oldWingId;
    }

    protected override void DeactivateMenuView()
    {
        base.DeactivateMenuView();

        // Pairs with AttachListeners in Activate, so repeated activations don't stack
        // WingPurchased handlers.
        DetachListeners();
        wingSelectorScript.Deinitialize();

        oldWingId = null;
        newWingId = null;
    }

    private void AttachListeners()
    {
        // If purchase button is pressed, attempt a purchase
        BonusInfoPanelScript.PurchaseButtonDRPPressedAction += WingPurchased;
        // Both currency buttons lead to one handler, which picks the currency from the IAP's
        // costs.
        BonusInfoPanelScript.PurchaseButtonCRPressedAction += WingPurchased;
    }

    private void DetachListeners()
    {
        BonusInfoPanelScript.PurchaseButtonDRPPressedAction -= WingPurchased;
        BonusInfoPanelScript.PurchaseButtonCRPressedAction -= WingPurchased;
    }

    public override void BreakLock(SubMenu target)
    {
        base.BreakLock(target);

        targetExitMenu = target;
        
        // The popup raises the event named "OnDiscardChangesOK" on confirmation, and the handler
        // detaches itself once it runs with a target set.
        BRATEVELEventManager.Instance.AddListener(this.OnDiscardChangesOK, "OnDiscardChangesOK");

        ManagerFactory.Instance.PopupManager.CreateGenericPopup("Discard Wing Selection?",
                                                                "Are you sure you want to discard your selection?",
                                                                "OnDiscardChangesOK", string.Empty);

    }

    public void SelectWing(UIWingSelectorButton button)
    {
        if (button == null)
        {
            DebugUtils.Assert(false, "UIWingSelectorButton provided is null.");
            return;
        }

        if (selectedButton != null)
        {
            selectedButton.Deselect();
        }

        button.Select();
        selectedButton = button;

        string selectedWingId = button.WingId;

        // CarData changes at once so the wing is previewed before purchase; OnDiscardChangesOK
        // puts oldWingId back.
        CarData.WingId = selectedWingId;
        newWingId = selectedWingId;
        
        if (!iapMapping.ContainsKey(selectedWingId))
        {
            DebugUtils.Assert(false, "Cannot set bonus info bar data for a non-existent wing identifier");
            return;
        }

        // Stays locked until the wing is bought or turns out to be the one already held, so
        // leaving goes through BreakLock.
        SubMenuNode.IsLocked = true;

        // iap 
        BodyShopIAP iap = iapMapping[selectedWingId];
        
        // costs
        int crCost = iap.crCost;
        int drpCost = iap.drpCost;
        
        // multipliers
        float xpMultiplier = iap.xpBonus;
        float crMultiplier = iap.crBonus;
        
        #region Configure BonusInfoPanelScript multipliers

        // A zero multiplier hides that bonus: xpBonus 0.1 with crBonus 0 shows only XP on the
        // small panel, and two non-zero values use the medium panel.
        if (crMultiplier == 0f)
        {
            BonusInfoPanelScript.ConfigureViewForXPBonus(xpMultiplier);
            BonusInfoPanelScript.ConfigureSmallPanelBg();
        }
        else if (xpMultiplier == 0f)
        {
            BonusInfoPanelScript.ConfigureViewForCRBonus(crMultiplier);
            BonusInfoPanelScript.ConfigureSmallPanelBg();
        }
        else
        {
            BonusInfoPanelScript.ConfigureViewForXPAndCRBonus(xpMultiplier, crMultiplier);
            BonusInfoPanelScript.ConfigureMediumPanelBg();
        }

        #endregion

        // Configure the BonusInfoPanelscript's price
        if(drpCost > 0)
        {
            BonusInfoPanelScript.ConfigureViewForDRPPurchase(drpCost);
        }
        else
        {
            BonusInfoPanelScript.ConfigureViewForCRPurchase(crCost);
        }


        // Reselecting the wing held at activation or last bought shows it as owned and unlocks,
        // since there is nothing to buy.
        if (!string.IsNullOrEmpty(oldWingId) && oldWingId.Equals(selectedWingId))
        {
            BonusInfoPanelScript.ConfigureViewForAlreadyPurchased();
            SubMenuNode.IsLocked = false;
        }
    }
    
    public void WingPurchased()
    {
        BodyShopIAP iap = iapMapping[newWingId];
        
        // costs
        int crCost = iap.crCost;
        int drpCost = iap.drpCost;
        
        // multipliers
        float xpMultiplier = iap.xpBonus;
        float crMultiplier = iap.crBonus;

        // Bonuses are written to CarData before WingPurchasedAction is asked, and these saved
        // values restore them if it returns false.
        float oldXPBonus = CarData.WingXPBonus;
        float oldCRBonus = CarData.WingCRBonus;

        CarData.WingCRBonus = crMultiplier;
        CarData.WingXPBonus = xpMultiplier;

        bool purchased = false;

        if (WingPurchasedAction == null)
        {
            DebugUtils.Assert(false, "WingPurchasedAction is not set in WingsMenu!");
        }
        // If this wing uses CR...
        else if (crCost != 0)
        {
            purchased = WingPurchasedAction(crCost, BRATEVELOnlineGameProfile.eCurrencyType.Regular, "wing");
        }
        // If this wing uses DRP...
        else if (drpCost != 0)
        {
            purchased = WingPurchasedAction(drpCost, BRATEVELOnlineGameProfile.eCurrencyType.Premium, "wing");
        }

        if (!purchased)
        {
            CarData.WingXPBonus = oldXPBonus;
            CarData.WingCRBonus = oldCRBonus;
            return;
        }

        BodyShopAnalytics.PurchasedWing(newWingId);

        SubMenuNode.IsLocked = false;

        // Paint on the old wing does not carry over: it is removed and the car loses that part's
        // share of the paint XP bonus, e.g. a paint xpBonus of 0.5 over 10 parts takes 0.05 off
        // PaintXPBonus.
        if(!string.IsNullOrEmpty(oldWingId) && CarPaintManager.IsPainted(CarPartsEnum.wing))
        {
            CarPaintManager.RemovePaintFromPart(oldWingId);
            IAPManager iapManager = ManagerFactory.Instance.IAPManager;
            CarManager carManager = ManagerFactory.Instance.CarManager;

            float paintUsageXPCost = iapManager.paintIap.xpBonus / carManager.TotalPartCount;
            CarData.PaintXPBonus -= paintUsageXPCost;
            CarPaintManager.RemovePaintedPart(CarPartsEnum.wing);
        }
        
        BonusInfoPanelScript.ConfigureViewForAlreadyPurchased();

        // The bought wing becomes the baseline that later selections and discards compare against.
        oldWingId = newWingId;
    }

    /// <summary>
    /// Returns false on every path; with no pending target it does nothing and stays subscribed.
    /// </summary>
    public bool OnDiscardChangesOK(object obj)
    {
        if (targetExitMenu == null)
        {
            return false;
        }

        SubMenuNode.IsLocked = false;
        NavigateToSubMenu(targetExitMenu);
        targetExitMenu = null;
        // Puts back the wing from before the unbought selection.
        CarData.WingId = oldWingId;

        BRATEVELEventManager.Instance.DetachListener(this.OnDiscardChangesOK, "OnDiscardChangesOK");

        return false;
    }
}
