/*
 * Builds a dealership popup by adding its component to a fresh, empty GameObject.
 */
using UnityEngine;

public class PopupDealershipFactory : PopupAbstractFactory
{
	public override AbstractPopup CreatePopup()
	{
		return new GameObject("DealershipPopup").AddComponent<DealershipPopup>();
	}
}
