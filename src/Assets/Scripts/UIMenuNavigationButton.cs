/*
 * When clicked, asks its owner through an assigned callback to navigate to the configured submenu.
 */
using System;
using UnityEngine;

public class UIMenuNavigationButton : MonoBehaviour 
{
	[SerializeField]
	public SubMenu TargetSubMenu;

	public Action<SubMenu> NavigateToSubMenuAction;
	
	void OnClick()
	{
		NavigateToSubMenuAction(TargetSubMenu);
	}
}
