/*
 * Base for body shop submenus that slide their MenuView in from the right on Activate and out to
 * the left on Deactivate using iTween. UIAnchor objects are switched off during each move. Timed
 * Invoke calls finish each transition after menuTransitionTime: Anchor re-enables the anchors
 * after entry, and DeactivateMenuView hides the view after exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Com.BRATEVEL.DRW.BodyShop;

/// <summary>
/// All the BodyShop submenus should extend this menu.
/// </summary>
public class BSSubMenu : SubMenu {
    private const float OFF_SCREEN_DISTANCE = 1000f;

    [SerializeField]
    private float menuTransitionTime = 1f;

    public UIBSBonusInfoPanel BonusInfoPanelScript { get; set; }
    public CarData CarData { get; set; }
    public BodyShopAnalytics BodyShopAnalytics { get; set; }

    /// <summary>
    /// For every child node and every mapped button, a button gets a child's script only when that
    /// script's runtime type exactly equals the mapped type. Subclasses don't match, and if two
    /// children share a type the later one wins.
    /// </summary>
    protected void AssignTargetSubMenuToButtons(IDictionary<UIMenuNavigationButton, Type> navMapping) {
        SubMenuNode[] childNodes = SubMenuNode.Children;

        foreach (SubMenuNode childNode in childNodes) {
            foreach (UIMenuNavigationButton navButton in navMapping.Keys) {
                AssignTargetSubMenuToButton(navButton, childNode.SubMenuScript, navMapping[navButton]);
            }
        }
    }

    private void AssignTargetSubMenuToButton(UIMenuNavigationButton button, SubMenu subMenu, Type subMenuType) {
        if (subMenu.GetType().Equals(subMenuType)) {
            button.TargetSubMenu = subMenu; 
        }
    }

    public override void Activate() {
        BonusInfoPanelScript.ConfigureViewForMenu(gameObject.name);
        // Starts 1000 local units to the right so the tween below slides the view in to the
        // origin.
        MenuView.transform.localPosition = Vector3.right * OFF_SCREEN_DISTANCE;
        MenuView.SetActiveRecursively( true );

        Unanchor();
        iTween.MoveTo(MenuView, iTween.Hash(
            "time", menuTransitionTime,
            "position", Vector3.zero,
            "easetype", iTween.EaseType.easeInOutSine,
            "islocal", true
        ));
        // Invoke finds the method by its name string, so renaming Anchor or DeactivateMenuView
        // requires updating these strings too.
        Invoke( "Anchor", menuTransitionTime );
    }

    public override void Deactivate() {
        Unanchor();
        iTween.MoveTo(MenuView, iTween.Hash(
            "time", menuTransitionTime,
            "position", Vector3.left * OFF_SCREEN_DISTANCE,
            "easetype", iTween.EaseType.easeInOutSine,
            "islocal", true
        ));
        Invoke( "DeactivateMenuView", menuTransitionTime );
    }

    private void Unanchor() {
        UIAnchor[] anchors = MenuView.GetComponentsInChildren<UIAnchor>();
        for ( int i = 0; i < anchors.Length; ++i ) {
            anchors[i].gameObject.active = false;
        }
    }
    private void Anchor() {
        UIAnchor[] anchors = MenuView.GetComponentsInChildren<UIAnchor>();
        for ( int i = 0; i < anchors.Length; ++i ) {
            anchors[i].gameObject.active = true;
        }
    }

    protected virtual void DeactivateMenuView() {
        MenuView.SetActiveRecursively(false);
    }

}
