/*
 * Declares a parameterless void delegate type for UI flow node callbacks.
 */
namespace Com.BRATEVEL.UIFlow
{	
	public delegate void UIFlowNodeDelegate();
}
