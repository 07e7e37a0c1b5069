// Stand-in for EZ GUI's UIButton. The host presses it: Hold() (controlState ACTIVE, input PRESS),
// Release() (input TAP), or
// OnClick() (the OnClick message: both). A control that is not enabled takes no press.
using UnityEngine;

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		ACTIVE
	}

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
	}

	public void OnClick()
	{
		Hold();
		Release();
	}
}
