using UnityEngine;

public class AspectRatioSprite : MonoBehaviour {
	
	float nativeAspectRatio;
	float nativeWidth = GameParameters.DEFAULT_SCREEN_WIDTH;
	float nativeHeight = GameParameters.DEFAULT_SCREEN_HEIGHT;
	
	// Use this for initialization
	void Start () {
		
		//Define our native aspect ratio
		nativeAspectRatio = nativeWidth / nativeHeight;
		//Compare to the actual screen width
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		
		// Determine the difference between screen aspect and native aspect
		float scaleHeight = aspectRatio / nativeAspectRatio;
		// x takes the raw ratio and y the ratio clamped to at most 1. For example, with a native
		// 1.5 on a 2.0 screen, x scales by about 1.33 and y by 1. On a 1.0 screen both scale by
		// about 0.67.
		float scaleWidth = Mathf.Clamp(scaleHeight, 0.0f, 1.0f);
		transform.localScale = new Vector3(scaleHeight*transform.localScale.x, scaleWidth*transform.localScale.y, 1.0f);
		
		tk2dTextMesh[] tmList = gameObject.GetComponentsInChildren<tk2dTextMesh>();
		
		foreach(tk2dTextMesh tm in tmList)
		{
			Vector3 tmScale = tm.transform.localScale;
			// Text gets the inverse of the parent's new x scale so it is not stretched sideways. y
			// is left alone.
			tm.transform.localScale = new Vector3(1.0f/transform.localScale.x, tmScale.y, tmScale.z);
		}
	}
}
