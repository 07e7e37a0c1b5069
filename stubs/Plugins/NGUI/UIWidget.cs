// Stand-in for NGUI's UIWidget (base of its drawn widgets); it keeps colour and depth, draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	// NGUI widgets refresh in Update; the body shop's bonus panel broadcasts it after a change.
	public void Update()
	{
	}
}
