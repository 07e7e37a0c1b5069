using UnityEngine;

/// <summary>
/// A popup that slides onto the screen. ResetAnimation puts it back at the start of its slide, off screen by
/// offScreenOffset from where the scene placed it; PlayAnimation slides it in (at once: the stand-in has no tweening).
/// </summary>
public class AnimatedPopupScript : MonoBehaviour
{
	public delegate void CloseButtonDelegate();

	public Vector3 offScreenOffset = new Vector3(0f, 1000f, 0f);

	private Vector3 onScreenPosition;
	private bool isOnScreen = false;
	private CloseButtonDelegate closeButtonDelegate;

	public bool IsOnScreen
	{
		get
		{
			return isOnScreen;
		}
	}

	private void Awake()
	{
		onScreenPosition = transform.localPosition;
	}

	public void ResetAnimation()
	{
		isOnScreen = false;
		transform.localPosition = onScreenPosition + offScreenOffset;
	}

	public void PlayAnimation()
	{
		isOnScreen = true;
		transform.localPosition = onScreenPosition;
	}

	public void AddCloseButtonDelegate(CloseButtonDelegate closeDelegate)
	{
		closeButtonDelegate += closeDelegate;
	}

	/// <summary>
	/// The popup's close button.
	/// </summary>
	public void CloseButtonPressed()
	{
		ResetAnimation();
		if (closeButtonDelegate != null)
		{
			closeButtonDelegate();
		}
	}
}
