/*
 * Empty MonoBehaviour base type that the popup factories return from CreatePopup.
 */
using UnityEngine;

public abstract class AbstractPopup : MonoBehaviour
{
	
}
