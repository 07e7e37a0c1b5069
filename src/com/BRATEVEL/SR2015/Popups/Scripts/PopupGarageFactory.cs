/*
 * Loads the GaragePopupName prefab and returns its first AbstractPopup, searching children too;
 * null if none.
 */
using UnityEngine;

public class PopupGarageFactory : PopupAbstractFactory
{
	public override AbstractPopup CreatePopup()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load(GaragePopupName));
		return go.GetComponentInChildren<AbstractPopup>();
	}
}
