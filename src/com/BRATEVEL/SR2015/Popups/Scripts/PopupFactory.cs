/*
 * Base popup factory holding the Resources path the garage factory loads; CreatePopup is left to
 * subclasses.
 */
using UnityEngine;



public abstract class PopupAbstractFactory : MonoBehaviour
{
	public string GaragePopupName = "UI/popup menu center buttons";

	public abstract AbstractPopup CreatePopup();
}
