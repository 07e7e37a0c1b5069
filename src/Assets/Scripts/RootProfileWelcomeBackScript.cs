/*
 * Welcome-back screen that shows the active profile's user name and wires two buttons: Continue
 * loads the garage, Back queues a LoadLastScene event.
 */
using UnityEngine;
using static Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile; 

public class RootProfileWelcomeBackScript : BRATEVELRootBase {
	
	public UIButton buttonContinue;
	public UIButton buttonBack;
	public SpriteText welcomeText;
	public SpriteText backText;
	
	public SpriteText gamerNameText;					
	// Use this for initialization
  void Awake () 
  { 
    // Set in Awake, so the name is in place before Start and before the first frame.
    gamerNameText.Text = PlayerManager.ActiveProfile.UserName;
  }
  
	void Start () 
	{
		RootStart();
		
		buttonContinue.AddInputDelegate( this.pressButtonContinue );
		buttonBack.AddInputDelegate( this.pressButtonBack );
	}
	
	void pressButtonContinue( ref POINTER_INFO ptr )
	{
		
		// Both a tap and a release count as a press.
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{
      ManagerFactory.Instance.SceneManager.LoadGarageScene(GameObject.Find("RootUI_ProfileWelcomeBack"));
		}
	}
	
	void pressButtonBack( ref POINTER_INFO ptr )
	{
		
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{
			BRATEVELEventManager.Instance.QueueEvent( "LoadLastScene" ); 
		}
	}
}
