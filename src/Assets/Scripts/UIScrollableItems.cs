/*
 * Base class for scrolling lists. Items are parented under a draggable panel and laid out in a
 * line along listDirection, spaced by the configured item size plus padding. Subclasses supply the
 * item objects, pass them to AddListItem in display order, and clear them with RemoveAllListItems.
 * Awake must run before AddListItem, because Awake creates the item list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-item layout settings edited in the inspector: the prefab, the item size and the gap between
/// items.
/// </summary>
[Serializable]
public class UIScrollableItemConfig
{
	[SerializeField]
	private GameObject prefab;
	public GameObject Prefab { get { return prefab; } }
	
	[SerializeField]
	private Vector2 size;
	public Vector2 Size { get { return size; } }
	
	[SerializeField]
	private float padding;
	public float Padding { get { return padding; } }
	
}

public class UIScrollableItems : MonoBehaviour 
{

	[SerializeField]
	protected UIDraggablePanel draggablePanelUIScript;
	
	[SerializeField]
	protected UIScrollableItemConfig itemConfig;
	
	[SerializeField]
	protected Vector3 listDirection;
	
	/// <summary>
	/// The panel's visible width and height, taken from its clip range.
	/// </summary>
	protected Vector3 size;
	
	protected IList<GameObject> items;
	
	private void Initialize()
	{
		VerifySerializedFields();
		items = new List<GameObject>();
		Vector4 clipRange = draggablePanelUIScript.panel.clipRange;
		// Only the z and w components of the clip range are kept, as width and height.
		size = new Vector2(clipRange.z, clipRange.w);
	}
	
	private void VerifySerializedFields()
	{
		DebugUtils.Assert(draggablePanelUIScript != null,
			"UIDraggableSelectorList does not have its draggablePanelUIScript set!");
	
		DebugUtils.Assert(itemConfig.Prefab != null,
			"UIDraggableSelectorList does not have its button prefab set!");
	}
	
	protected virtual void Awake()
	{
		Initialize();
	}
	
	protected void AddListItem(GameObject item)
	{
		item.transform.parent = draggablePanelUIScript.transform;
		item.transform.localScale = Vector3.one;
		
		// The number of items already added decides this item's slot, so call order becomes screen
		// order.
		int numItems = items.Count;
		
		// Only the four axis directions are matched. Any other direction leaves this at zero, so
		// items are then spaced by padding alone.
		float offsetMeasurement = 0;
		
		//use width if it's right or left..
		if (listDirection.Equals(Vector3.right) || listDirection.Equals(Vector3.left))
		{
			offsetMeasurement = itemConfig.Size.x;
		}
		//use height if it's up or down..
		else if (listDirection.Equals(Vector3.up) || listDirection.Equals(Vector3.down))
		{
			offsetMeasurement = itemConfig.Size.y;
		}
		
		// Example: going right with width 100 and padding 10, the third item (two already present)
		// lands at x = 220.
		item.transform.localPosition = listDirection * ((offsetMeasurement + itemConfig.Padding) * numItems);
		
		//add reference..
		items.Add(item);
	}
	
	protected void RemoveAllListItems()
	{
		foreach (GameObject item in items)
		{
			Destroy(item);
		}
		
		// After the old objects are queued for destruction, a fresh list replaces the old one, so
		// the next item starts again at slot zero.
		items = new List<GameObject>();
	}
}
