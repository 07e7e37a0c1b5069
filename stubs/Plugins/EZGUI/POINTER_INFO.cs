// Stand-in for EZ GUI's POINTER_INFO (the pointer/touch event given to input delegates) and its
// EZInputDelegate type.
public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		PRESS,
		RELEASE,
		RELEASE_OFF,
		TAP
	}

	public INPUT_EVENT evt;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
