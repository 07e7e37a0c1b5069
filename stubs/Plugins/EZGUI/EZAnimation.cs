// Stand-in for EZ GUI's EZAnimation, for its easing type (no animation runs).
public class EZAnimation
{
	public enum EASING_TYPE
	{
		Default
	}
}
