// Stand-in for EZ GUI's IUIObject and IUIListObject (a control; an item of a UIScrollList).
using UnityEngine;

public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
}

public interface IUIListObject : IUIObject
{
	int Index { get; set; }
	bool Managed { get; }
	bool Clipped { get; set; }
	Rect ClippingRect { get; set; }
	Vector2 TopLeftEdge { get; }
	Vector2 BottomRightEdge { get; }
	void Hide(bool tf);
}
