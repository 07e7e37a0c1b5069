// Stand-in for 2D Toolkit's tk2dTextMesh (a text label). It keeps its text so the host can print
// the screen; Commit (which rebuilds the mesh) does nothing and the mesh has no size.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public Bounds meshBounds
	{
		get { return new Bounds(); }
	}

	public void Commit()
	{
	}
}
