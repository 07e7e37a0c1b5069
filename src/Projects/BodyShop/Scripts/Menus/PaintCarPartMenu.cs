/*
 * Lists the paintable car parts, leaving out parts absent from the scene and a wing the car lacks.
 * When a part is pressed, it hands the chosen part and name to the colour picker menu and
 * navigates there. Activate also passes the excluded count to the colour picker, which uses it to
 * scale the whole-car XP bonus.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaintCarPartMenu : BSSubMenu {
    
    // Serialized DI fields
    [SerializeField] private UICarPartSelector carPartSelectorScript;
    [SerializeField] private ColourPickerMenu colourPickerMenu;
    
    // Properties
    public CarPartsEnum CurrentPart { get; set; }
    public string TargetMenuName { get; set; }
    public IList<CarPartsEnum> ExcludedCarParts { get; set; }
    
    // Methods
    public void SelectCarPart(CarPartsEnum type, string name) {
        CurrentPart = type;
        TargetMenuName = name;
        // Set before navigating, because the picker's Activate, run by the navigation, reads
        // CurrentPart.
        colourPickerMenu.Name = name;
        colourPickerMenu.CurrentPart = type;
        NavigateToSubMenu(colourPickerMenu);
    }
    
    private void VerifySerializedFields() {
        DebugUtils.Assert(carPartSelectorScript != null, "PaintCarPartMenu does not have its carPartSelectorScript set!");
        DebugUtils.Assert(colourPickerMenu != null, "PaintCarPartMenu does not have its targetSubMenu set!");
    }
    
    private void InitializeButtonsCallback(UICarPartSelectorButton buttonScript) {
        buttonScript.OnPressAction += SelectCarPart;
    }
    
    private void Awake() {
        VerifySerializedFields();
    }
    
    public override void Activate() {
        base.Activate();
        IList<CarPartsEnum> excludedCarParts = GetExcludedCarParts();
        carPartSelectorScript.Initialize(excludedCarParts, InitializeButtonsCallback);
        // Example: 8 parts with 2 excluded leaves 6 shares of the whole-car XP bonus.
        colourPickerMenu.ExcludedPartCount = excludedCarParts.Count;
        BonusInfoPanelScript.ConfigureViewForXPBonus(CarData.PaintXPBonus);
        
        ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent("BodyShop_Paint");
    }
    
    protected override void DeactivateMenuView() {
        base.DeactivateMenuView();
        // The selector buttons are set up in each Activate and torn down here, which keeps the two
        // paired.
        carPartSelectorScript.Deinitialize();
    }
    
    private IList<CarPartsEnum> GetExcludedCarParts() {
        List<CarPartsEnum> excludedCarParts = new List<CarPartsEnum>();
        for (int i = 0; i < ManagerFactory.Instance.CarManager.TotalPartCount; i++) {
            CarPartsEnum part = (CarPartsEnum) i;
            string partId = ((CarPartsEnum) i).ToString();
            // Looked up by enum name, so a part whose scene object has another name counts as
            // excluded.
            GameObject carPart = GameObject.Find(partId);
            if (carPart == null) {
                excludedCarParts.Add(part);
            }
        }
        // The wing is added separately whenever the car has none.
        if (!CarData.HasWing) {
            excludedCarParts.Add(CarPartsEnum.wing);
        }
        return excludedCarParts;
    }
}
