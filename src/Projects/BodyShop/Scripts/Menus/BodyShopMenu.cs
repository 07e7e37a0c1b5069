/*
 * Top body shop menu. Its paint and rims-and-wings buttons navigate through this sub menu's node,
 * and each button is mapped to the menu type it opens. On activation it shows the car's total XP
 * and CR bonus and logs a screen visit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BodyShopMenu : BSSubMenu {
    
    // Serialized DI fields
    [SerializeField] private UIMenuNavigationButton uiPaintButtonScript;
    [SerializeField] private UIMenuNavigationButton uiRimsAndWingsButtonScript;
    
    // Delegates
    public Action<SubMenu> NavigateToSubMenuAction;

    public override void Initialize()
    {
        // Base setup runs first, then the serialized buttons are checked before they are wired.
        base.Initialize();
        VerifySerializedFields();
        InitializeButtonNavigation();
    }
    
    private void VerifySerializedFields() {
        DebugUtils.Assert(uiPaintButtonScript != null, "BodyShopMenu does not have its uiPaintButtonScript set!");
        DebugUtils.Assert(uiRimsAndWingsButtonScript != null, "BodyShopMenu does not have its uiRimsAndWingsButtonScript set!");
    }
    
    private void InitializeButtonNavigation() {
        uiPaintButtonScript.NavigateToSubMenuAction += NavigateToSubMenu;
        uiRimsAndWingsButtonScript.NavigateToSubMenuAction += NavigateToSubMenu;

        // Maps each button to the menu type it opens; the map is handed to
        // AssignTargetSubMenuToButtons.
        IDictionary<UIMenuNavigationButton, Type> buttonToTargetMenuMap = new Dictionary<UIMenuNavigationButton, Type>();
        buttonToTargetMenuMap.Add(uiPaintButtonScript, typeof(PaintCarPartMenu));
        buttonToTargetMenuMap.Add(uiRimsAndWingsButtonScript, typeof(SwapCarPartMenu));

        AssignTargetSubMenuToButtons(buttonToTargetMenuMap);
    }

    public override void Activate() {
        base.Activate();
        // The panel shows the car's overall bonuses rather than those of any single part.
        BonusInfoPanelScript.ConfigureViewForXPAndCRBonus(CarData.XPBonus, CarData.CRBonus);
        ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent("BodyShop");
    }
}
