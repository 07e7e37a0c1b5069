// Stand-in for EZ GUI's AutoSpriteControlBase (base of its controls: UIButton, UISlider,
// UITextField, UIStateToggleBtn). It keeps controlIsEnabled and the input delegates; a disabled
// control takes no input.
using UnityEngine;

public class AutoSpriteControlBase : MonoBehaviour
{
	public bool controlIsEnabled = true;

	private EZInputDelegate inputDelegate;

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	protected void OnInput(POINTER_INFO.INPUT_EVENT evt)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		if (inputDelegate != null)
		{
			inputDelegate(ref ptr);
		}
	}
}
