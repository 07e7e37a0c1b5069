// Stand-in for NGUI's UIDragPanelContents (lets a widget drag its UIDraggablePanel); no dragging.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
}
