// Stand-in for NGUI's UIDraggablePanel (a panel scrolled by dragging); its panel is the UIPanel
// on the same object (added if missing, as NGUI requires one). No dragging.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public UIPanel panel
	{
		get
		{
			UIPanel p = GetComponent<UIPanel>();
			return p != null ? p : gameObject.AddComponent<UIPanel>();
		}
	}
}
