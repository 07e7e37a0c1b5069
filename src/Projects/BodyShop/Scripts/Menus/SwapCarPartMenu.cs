/*
 * Rims-and-wings menu whose two buttons navigate through this sub menu's node, with RimsMenu and
 * WingsMenu as their target types. On activation it shows the car's overall XP and CR bonuses and
 * logs a screen visit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SwapCarPartMenu : BSSubMenu {
    
    // Serialized DI fields
    [SerializeField] private UIMenuNavigationButton uiRimsButtonScript;
    [SerializeField] private UIMenuNavigationButton uiWingsButtonScript;
    
    // Delegates
    public Action<SubMenu> NavigateToSubMenuAction;
    
    public override void Initialize()
    {
        // Base setup runs first, then the checks and wiring; both buttons must be assigned in the
        // inspector.
        base.Initialize();
        VerifySerializedFields();
        InitializeButtonNavigation();
    }
    
    private void VerifySerializedFields() {
        DebugUtils.Assert(uiRimsButtonScript != null, "SwapCarPartMenu does not have its uiRimsButtonScript set!");
        DebugUtils.Assert(uiWingsButtonScript != null, "SwapCarPartMenu does not have its uiWingsButtonScript set!");
    }

    private void InitializeButtonNavigation() {
        uiRimsButtonScript.NavigateToSubMenuAction += NavigateToSubMenu;
        uiWingsButtonScript.NavigateToSubMenuAction += NavigateToSubMenu;

        // Maps each button to its target menu type for AssignTargetSubMenuToButtons.
        IDictionary<UIMenuNavigationButton, Type> buttonToTargetMenuMap = new Dictionary<UIMenuNavigationButton, Type>();
        buttonToTargetMenuMap.Add(uiRimsButtonScript, typeof(RimsMenu));
        buttonToTargetMenuMap.Add(uiWingsButtonScript, typeof(WingsMenu));

        AssignTargetSubMenuToButtons(buttonToTargetMenuMap);
    }
    
    public override void Activate() {
        base.Activate();
        BonusInfoPanelScript.ConfigureViewForXPAndCRBonus(CarData.XPBonus, CarData.CRBonus);
        ManagerFactory.Instance.AnalyticsManager.ScreenVisitEvent("BodyShop_Body");
    }
}
