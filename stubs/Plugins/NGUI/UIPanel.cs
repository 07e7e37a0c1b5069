// Stand-in for NGUI's UIPanel (draws and clips its widgets); it keeps its clip range.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
}
