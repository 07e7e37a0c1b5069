/*
 * Calls the shared root startup and hooks an input handler to the offline button.
 */
using UnityEngine;

public class RootNetworkFailScript : BRATEVELRootBase 
{
	public UIButton buttonOffline;
	
	// Use this for initialization
	void Start () 
	{
		RootStart();
		buttonOffline.AddInputDelegate(pressButtonOffline);
	}
	
	void pressButtonOffline(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{}
		else if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{}							
	}
}
