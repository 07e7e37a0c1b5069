// Stand-in for EZ GUI's EZScreenPlacement (places an object relative to the screen); no layout.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
	public Camera RenderCamera { get; set; }

	public void SetCamera()
	{
	}
}
