// Stand-in for EZ GUI's UIListItem (a button that is an item of a list); as UIListItemContainer.
using UnityEngine;

public class UIListItem : UIButton, IUIListObject
{
	public int Index { get; set; }
	public bool Clipped { get; set; }
	public Rect ClippingRect { get; set; }

	public bool Managed
	{
		get { return false; }
	}

	public Vector2 TopLeftEdge
	{
		get { return Vector2.zero; }
	}

	public Vector2 BottomRightEdge
	{
		get { return Vector2.zero; }
	}

	public void Hide(bool tf)
	{
	}
}
