// Stand-in for EZ GUI's UIScrollList (the project's version, with DIRECTION.LEFT_TO_RIGHT).
// It really holds its items, in order, each knowing its Index: made from a prefab (CreateItem),
// added, inserted, removed (destroyed, or else deactivated and unparented) and cleared. Items already under the
// list in the scene (below its "Mover" child, or the list itself) are taken as its first items.
// Scrolling lands at once: ScrollToItem calls the item-snapped delegates straight away. There is
// no layout, so no mover and no clipping.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public enum ORIENTATION
	{
		HORIZONTAL,
		VERTICAL
	}

	public enum DIRECTION
	{
		LEFT_TO_RIGHT
	}

	public delegate void ItemSnappedDelegate(IUIListObject item);

	public ORIENTATION orientation;
	public DIRECTION direction;
	public bool clipContents = true;
	public Vector2 viewableArea;
	public bool controlIsEnabled = true;

	protected List<IUIListObject> items = new List<IUIListObject>();
	protected List<IUIListObject> visibleItems = new List<IUIListObject>();
	protected List<IUIListObject> tempVisItems = new List<IUIListObject>();
	protected GameObject mover;
	protected bool isScrolling;
	protected bool autoScrolling;
	protected float scrollPos;
	protected float autoScrollPos;
	protected Vector2 viewableAreaActual;
	protected Rect clientClippingRect;

	private ItemSnappedDelegate itemSnappedDelegate;
	private bool sceneItemsRead;

	public Camera renderCamera { get; set; }

	public IUIListObject SelectedItem { get; set; }

	public int Count
	{
		get { return Items.Count; }
	}

	public float ScrollPosition
	{
		get { return scrollPos; }
	}

	private List<IUIListObject> Items
	{
		get
		{
			ReadSceneItems();
			return items;
		}
	}

	private Transform ItemParent
	{
		get
		{
			Transform moverTransform = transform.FindChild("Mover");
			return moverTransform != null ? moverTransform : transform;
		}
	}

	void Start()
	{
		ReadSceneItems();
	}

	private void ReadSceneItems()
	{
		if (sceneItemsRead)
		{
			return;
		}
		sceneItemsRead = true;
		foreach (Transform child in ItemParent)
		{
			IUIListObject item = child.GetComponent(typeof(IUIListObject)) as IUIListObject;
			if (item != null && !items.Contains(item))
			{
				items.Add(item);
			}
		}
		Reindex();
	}

	public IUIListObject GetItem(int index)
	{
		return (index >= 0 && index < Items.Count) ? Items[index] : null;
	}

	public IUIListObject CreateItem(GameObject prefab)
	{
		return CreateItem(prefab, Items.Count);
	}

	public IUIListObject CreateItem(GameObject prefab, int position)
	{
		GameObject go = (GameObject)Instantiate(prefab);
		go.SetActiveRecursively(true); // the game hides its item templates in the scene and lists their copies
		IUIListObject item = ListObjectOf(go);
		InsertItem(item, position);
		return item;
	}

	public void AddItem(GameObject itemGO)
	{
		InsertItem(ListObjectOf(itemGO), Items.Count);
	}

	public void InsertItem(IUIListObject item, int position)
	{
		ReadSceneItems();
		item.transform.parent = ItemParent;
		items.Insert(Mathf.Clamp(position, 0, items.Count), item);
		Reindex();
	}

	public void RemoveItem(int index, bool doNotDestroy)
	{
		RemoveItem(GetItem(index), doNotDestroy);
	}

	public void RemoveItem(IUIListObject item, bool doNotDestroy)
	{
		if (item == null || !Items.Remove(item))
		{
			return;
		}
		DropItem(item, !doNotDestroy);
		Reindex();
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in Items)
		{
			DropItem(item, destroy);
		}
		items.Clear();
		visibleItems.Clear();
		ScrollListTo_Internal(0f);
	}

	public void SetSelectedItem(int index)
	{
		SelectedItem = GetItem(index);
	}

	public void AddItemSnappedDelegate(ItemSnappedDelegate del)
	{
		itemSnappedDelegate += del;
	}

	public void ScrollListTo(float pos)
	{
		ScrollListTo_Internal(pos);
	}

	public void ScrollToItem(int index, float scrollTime)
	{
		IUIListObject item = GetItem(index);
		if (item != null)
		{
			ScrollToItem(item, scrollTime, EZAnimation.EASING_TYPE.Default);
		}
	}

	/// <summary>
	/// scrollTime and easing are ignored and the position is set at once, unlike EZ GUI, which
	/// tweens the list to the item over scrollTime with the given easing.
	/// </summary>
	public virtual void ScrollToItem(IUIListObject item, float scrollTime, EZAnimation.EASING_TYPE easing)
	{
		ScrollListTo_Internal(Items.Count > 1 ? (float)item.Index / (items.Count - 1) : 0f);
		if (itemSnappedDelegate != null)
		{
			itemSnappedDelegate(item);
		}
	}

	protected void ScrollListTo_Internal(float pos)
	{
		scrollPos = autoScrollPos = pos;
	}

	protected virtual void ClipItems()
	{
	}

	protected void LateUpdate()
	{
	}

	public virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}

	private void Reindex()
	{
		for (int i = 0; i < items.Count; i++)
		{
			items[i].Index = i;
		}
		if (SelectedItem != null && !items.Contains(SelectedItem))
		{
			SelectedItem = null;
		}
	}

	private static IUIListObject ListObjectOf(GameObject go)
	{
		IUIListObject item = go.GetComponent(typeof(IUIListObject)) as IUIListObject;
		return item != null ? item : go.AddComponent<UIListItemContainer>();
	}

	private static void DropItem(IUIListObject item, bool destroy)
	{
		if (destroy)
		{
			Destroy(item.gameObject);
		}
		else
		{
			item.gameObject.SetActiveRecursively(false);
			item.transform.parent = null;
		}
	}
}
