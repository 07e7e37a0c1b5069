// Stand-in for EZ GUI's UIButton. The host presses it: Hold() (controlState ACTIVE, input PRESS),
// Release() (input TAP, then methodToInvoke is invoked on scriptWithMethodToInvoke), or
// OnClick() (the OnClick message: both). A control that is not enabled takes no press.
using UnityEngine;

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		ACTIVE
	}

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	public CONTROL_STATE controlState { get; private set; }

	public void Hold()
	{
		if (!controlIsEnabled)
		{
			return;
		}
		controlState = CONTROL_STATE.ACTIVE;
		OnInput(POINTER_INFO.INPUT_EVENT.PRESS);
	}

	public void Release()
	{
		if (controlState != CONTROL_STATE.ACTIVE)
		{
			return;
		}
		controlState = CONTROL_STATE.NORMAL;
		OnInput(POINTER_INFO.INPUT_EVENT.TAP);
		if (scriptWithMethodToInvoke != null && methodToInvoke.Length > 0)
		{
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
		}
	}

	public void OnClick()
	{
		Hold();
		Release();
	}
}
