/*
 * Holds the list item that owns this object.
 */
using UnityEngine;


public class ListObjectParent : MonoBehaviour
{
	public UIListItem listItemParent;
}
