/*
 * Relays this object's click to an optional callback that its owner assigns.
 */
using System;
using UnityEngine;

public class UIBodyShopGarageButton : MonoBehaviour 
{
	public Action OnPressAction;
	
	void OnClick()
	{
		if (OnPressAction == null)
		{
			return;
		}
		
		OnPressAction();
	}
}
