// Stand-in for EZ GUI's UIListItemContainer (a list item holding other controls). It knows its
// place in its list; it has no size, and hiding (clipping) shows nothing.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public int Index { get; set; }
	public bool Clipped { get; set; }
	public Rect ClippingRect { get; set; }

	public bool Managed
	{
		get { return false; }
	}

	public virtual Vector2 TopLeftEdge
	{
		get { return Vector2.zero; }
	}

	public virtual Vector2 BottomRightEdge
	{
		get { return Vector2.zero; }
	}

	public virtual void Hide(bool tf)
	{
	}
}
