/*
 * Empty popup component that the dealership factory adds to a new GameObject.
 */
using UnityEngine;

public class DealershipPopup : AbstractPopup
{
	
	
}
