using UnityEngine;

/// <summary>
/// This class scales the popup down if your resolution is lower than our minimum, instead of just stretching it.
/// </summary>
[AddComponentMenu("BRATEVEL/NoScaleSprite")]
public class NoScaleSprite : MonoBehaviour {
	
	float nativeAspectRatio;
	float nativeWidth = GameParameters.DEFAULT_SCREEN_WIDTH;
	float nativeHeight = GameParameters.DEFAULT_SCREEN_HEIGHT;
	
	// Use this for initialization
	void Start() {
		//Define our native aspect ratio
		nativeAspectRatio = nativeWidth / nativeHeight;
		
		//Compare to the actual screen width
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		
		// Determine the difference between screen aspect and native aspect
		float scaleHeight = aspectRatio / nativeAspectRatio;
		// Both axes use the same factor, so the shape is kept. With a native 1.5, a 1.0 screen
		// gives about 0.67, and a screen wider than native enlarges the sprite instead.
		transform.localScale = new Vector3(scaleHeight * transform.localScale.x, scaleHeight * transform.localScale.y, 1.0f);
	}
}
