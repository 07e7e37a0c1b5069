using UnityEngine;

public class PixelPerfectRatioSprite : MonoBehaviour
{
	private float nativeAspectRatio; //The relationship between the original and designed resolution

	//The resolution our visual layout is optimized to.
	private float nativeWidth = GameParameters.DEFAULT_SCREEN_WIDTH;
	private float nativeHeight = GameParameters.DEFAULT_SCREEN_HEIGHT;

	void Start()
	{
		nativeAspectRatio = nativeWidth / nativeHeight;

		//Adjust the scale based on device vs in-editor resolution
		float currentAspectRatio = (float)Screen.width / Screen.height;
		// The scale only ever shrinks. With a 16:9 layout (1.78) on a 4:3 screen (1.33) the ratio
		// is 0.75, so x and y are scaled by 0.75. Wider screens keep their scale, and z is set to
		// 1 only when shrinking.
		float deviceToNativeAspectRatio = currentAspectRatio / nativeAspectRatio;
		if (deviceToNativeAspectRatio < 1) {
			transform.localScale = new Vector3(deviceToNativeAspectRatio*transform.localScale.x, deviceToNativeAspectRatio*transform.localScale.y, 1);
		}
	}
}
