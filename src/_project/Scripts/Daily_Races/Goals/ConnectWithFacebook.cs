using UnityEngine;

/// <summary>
/// Used to allow a player to complete a goal where they have had to
/// connect their profile with facebook.
/// </summary>
public class ConnectWithFacebook : Goal
{
	private bool justLoggedIn = false;
	
	public ConnectWithFacebook ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    int exp, int drp) : base ( gameProfile, goalId, active, completed, credits, exp, drp )
	{
		Init();
	}
	
	public override string Description
	{
		get
		{
			return "Connect your profile with facebook";
		}
	}
	
	public override string Reward
	{
		get
		{
			return (Credits > 0 ? Credits + "CR" : string.Empty) + ((Exp > 0 && Credits > 0 && Drp > 0) ? " and " : string.Empty) + ((Exp > 0 && Credits > 0) ? " and " : string.Empty) + (Exp > 0 ? Exp + "XP" : string.Empty) + ((Drp > 0 && (Credits > 0 || Exp > 0)) ? " and " : string.Empty) + (Drp > 0 ? Drp + "DRP" : string.Empty);
		}
	}
	
	public override void Setup ()
	{
		//to know when we have logged in.
		BRATEVELEventManager.Instance.AddListener ( 
			new NotificationDelegate ( FacebookLogin ),
			"facebookLogin"
		);
	}
	
	/// <summary>
	/// A profile that already has a Facebook ID counts as done, even if no login event arrived
	/// since Setup.
	/// </summary>
	public override bool VerifyComplete ()
	{	
		//complete if the profile already has a facebook id or we just logged in.
		return GameProfile.HasFacebookID || justLoggedIn;
	}
	
	public override void Cleanup ()
	{
		//remove listeners.
		BRATEVELEventManager.Instance.DetachListener ( 
			new NotificationDelegate ( FacebookLogin ),
			"facebookLogin"
		);
	}
	
	//called when we have logged into facebook.
	private bool FacebookLogin ( object sender )
	{
		// Set before VerifyComplete so that this login alone satisfies it, whatever HasFacebookID
		// reports.
		justLoggedIn = true;
		if ( VerifyComplete () ) {
			Finish();
		}
		return false;
	}
}
