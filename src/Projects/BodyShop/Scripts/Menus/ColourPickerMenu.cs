/*
 * Lets the player pick a colour for one part or the whole car and previews it at once through
 * CarPaintManager. The bonus panel shows the colour's CR cost and XP bonus, and the player is
 * charged through PaintPurchasedAction when the panel's CR purchase button is pressed. Choosing a
 * colour locks this node, so leaving calls BreakLock and shows a discard popup; confirming
 * restores the saved colours. CurrentPart, CarPaintManager, IAPData and ExcludedPartCount must be
 * set before Activate, since Activate reads all of them.
 */
using System;
using Com.BRATEVEL.DRW.BodyShop;
using UnityEngine;

public class ColourPickerMenu : BSSubMenu {
    
    // Serialized DI Fields
    [SerializeField] private UIColourPicker colourPickerScript;
     
    // Fields
    private int totalPartCount;
    /// <summary>
    /// Set by the part selector menu before navigation; it lowers the whole-car XP bonus.
    /// </summary>
    private int excludedPartCount;
    private float xpBonus;
    private Color[] partInitialColour;
    /// <summary>
    /// Colour of the part when the menu opened; for wholeCar this is the frame colour.
    /// </summary>
    private Color oldPaint;
    private Color selectedColour;
    /// <summary>
    /// Index of the picked colour; only its x value is sent to analytics.
    /// </summary>
    private Vector2 selectedColourIndex;
    
    // Game objects
    private GameObject currentCar;
    
    // Properties
    public CarPaintManager CarPaintManager { get; set; }
    
    public Transform CarTransform { get; set; }
    
    public CarPartsEnum CurrentPart { get; set; }
    
    public BodyShopIAP IAPData { get; set; }
    
    private int CRCost { get { return IAPData.crCost; } }
    /// <summary>
    /// Example: a crCost of 50 with 8 parts makes the whole car cost 400.
    /// </summary>
    private int MaxCRCost { get { return CRCost * totalPartCount; } }
    private int GetCRCost(CarPartsEnum part) {
        if (part == CarPartsEnum.wholeCar) {
            return MaxCRCost;
        } else {
            return CRCost;
        }
    }
    
    private float MaxXPBonus { get { return IAPData.xpBonus; } }
    /// <summary>
    /// Example: an xpBonus of 0.4 spread over 8 parts gives 0.05 per part.
    /// </summary>
    private float PartXPBonus { get { return MaxXPBonus / totalPartCount; } }
    private float GetXPBonus(CarPartsEnum part) {
        if (part == CarPartsEnum.wholeCar) {
            // Example: with 8 parts and 2 excluded, the whole car earns 0.05 × 6 = 0.3 instead of
            // 0.4.
            if (AvailablePartCount < totalPartCount) {
                return PartXPBonus * AvailablePartCount;
            } else {
                return MaxXPBonus;
            }
        } else {
            return PartXPBonus;
        }   
    }
    
    public int ExcludedPartCount {
        get { return excludedPartCount; }
        set { excludedPartCount = value; }
    }
            
    public int AvailablePartCount {
        get {
            int availablePartCount = totalPartCount - excludedPartCount;
            // Clamped so that a large excluded count never yields a negative count.
            if (availablePartCount < 0) { availablePartCount = 0; }
            return availablePartCount;
        }
    }
    
    // Delegates
    public BodyShopPurchaseDelegate PaintPurchasedAction;
    
    // Methods
    public override void Initialize() {
        VerifySerializedFields();
        colourPickerScript.ColourSelectedAction += PaintSelected;
        totalPartCount = ManagerFactory.Instance.CarManager.TotalPartCount;
    }
    
    private void VerifySerializedFields() {
        DebugUtils.Assert(colourPickerScript != null, "ColourPickerMenu does not have its colourPickerScript set!");
    }
    
    public override void Activate() {
        base.Activate();
        AttachListeners();
        // Computed once per activation and reused by PaintSelected.
        xpBonus = GetXPBonus(CurrentPart);
        BonusInfoPanelScript.ConfigureViewForXPBonus(xpBonus);
        // The snapshot is taken before any preview, so a discard restores the colour shown on
        // entry.
        CarPaintManager.SaveInitialPartColour(CurrentPart);
        oldPaint = CarPaintManager.GetPartColour(CurrentPart);
        selectedColour = Color.white;
    }
    
    public override void Deactivate() {
        base.Deactivate();
        DetachListeners();
        selectedColour = Color.white;
    }
    
    private void AttachListeners() {
        BonusInfoPanelScript.PurchaseButtonCRPressedAction += PaintPurchased;
    }
    
    private void DetachListeners() {
        BonusInfoPanelScript.PurchaseButtonCRPressedAction -= PaintPurchased;
    }
    
    private SubMenu targetExitMenu;
    public override void BreakLock(SubMenu target) {
        base.BreakLock(target);
        targetExitMenu = target;
        BRATEVELEventManager.Instance.AddListener(OnDiscardChangesOK, "OnDiscardChangesOK");
        ManagerFactory.Instance.PopupManager.CreateGenericPopup("Discard Paint Selection?",
            "Are you sure you want to discard your selection?",
            "OnDiscardChangesOK", string.Empty);
    }
    
    public bool OnDiscardChangesOK(object obj) {
        if (targetExitMenu == null) { return false; }
        // Unlocks first, because SubMenuManager calls BreakLock instead of navigating while the
        // current node is locked.
        SubMenuNode.IsLocked = false;
        NavigateToSubMenu(targetExitMenu);
        // Cleared so that a repeated event returns early.
        targetExitMenu = null;
        CarPaintManager.RestorePaintToPart(CurrentPart);
        BRATEVELEventManager.Instance.DetachListener(OnDiscardChangesOK, "OnDiscardChangesOK");
        return false;
    }
    
    private void PaintSelected(Color colour, Vector2 colourPickerIndex) {
        // Locks at once, so any navigation now asks before discarding the preview.
        SubMenuNode.IsLocked = true;
        selectedColour = colour;
        selectedColourIndex = colourPickerIndex;
        bool isBonusColour = CarPaintManager.IsBonusColour(colour);
        
        BonusInfoPanelScript.ConfigureViewForXPBonus(isBonusColour ? xpBonus : 0);
        // Picking the colour a painted part already has needs no purchase, so the lock is lifted.
        if (CarPaintManager.IsPainted(CurrentPart) && oldPaint.Equals(colour)) {
            BonusInfoPanelScript.ConfigureViewForAlreadyPurchased();
            SubMenuNode.IsLocked = false;
        } else {
            // White costs nothing; any other colour costs one part's CR or the whole car's.
            int purchaseCost = isBonusColour ? GetCRCost(CurrentPart) : 0;
            BonusInfoPanelScript.ConfigureViewForCRPurchase(purchaseCost);
        }
        PaintCurrentPart(colour);
    }

    private void PaintPurchased() {
        // Kept so that a refused charge can roll the bonus back.
        float oldPaintXPBonus = CarData.PaintXPBonus;
        bool isBonusColour = CarPaintManager.IsBonusColour(selectedColour);
        int purchaseCost = isBonusColour ? GetCRCost(CurrentPart) : 0;
        
        // For the whole car, a bonus colour sets the total bonus directly, while white drops it to
        // zero and forgets every painted part.
        if (CurrentPart == CarPartsEnum.wholeCar) {
            float wholeCarBonus = GetXPBonus(CarPartsEnum.wholeCar);
            if (isBonusColour) {
                CarData.PaintXPBonus = wholeCarBonus;
            } else {
                CarData.PaintXPBonus = 0;
                CarPaintManager.RemoveAllPaintedParts();
            }
        } else {
            // For a single part, the bonus grows by one share only when a bonus colour goes on an
            // unpainted part, and shrinks by one share only when white replaces a painted part.
            // Recolouring an already painted part leaves the bonus unchanged.
            if (CarPaintManager.IsPainted(CurrentPart)) {
                if (!isBonusColour) {
                    CarData.PaintXPBonus -= PartXPBonus;
                    CarPaintManager.RemovePaintedPart(CurrentPart);
                }
            } else {
                if (isBonusColour) {
                    CarData.PaintXPBonus += PartXPBonus;
                }
            }
        }
        
        if (PaintPurchasedAction == null) {
            DebugUtils.Assert(false, "PaintPurchasedAction is not set in ColourPickerMenu!");
        } else if (!PaintPurchasedAction(purchaseCost, Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile.eCurrencyType.Regular, "paint")) {
            CarData.PaintXPBonus = oldPaintXPBonus;
            return; // return early if not enough money
        }
        
        BodyShopAnalytics.PurchasedPaint(selectedColourIndex.x.ToString());
        
        SubMenuNode.IsLocked = false;
        if (isBonusColour) {
            CarPaintManager.AddPaintedPart(CurrentPart.ToString());
            // The bought colour becomes the new snapshot, so a later discard returns to it instead
            // of the earlier colour.
            CarPaintManager.SaveInitialPartColour(CurrentPart, selectedColour);
        }
        BonusInfoPanelScript.ConfigureViewForAlreadyPurchased();
        // Returns to the parent menu; the node was unlocked above, so this navigation goes
        // through.
        NavigateToSubMenu(SubMenuNode.Parent.SubMenuScript);
    }
    
    private void PaintCurrentPart(Color colour) {
        if (CurrentPart == CarPartsEnum.wholeCar) {
            CarPaintManager.PaintCar(colour);
        } else {
            CarPaintManager.PaintPart(colour, CurrentPart);
        }   
    }
}
