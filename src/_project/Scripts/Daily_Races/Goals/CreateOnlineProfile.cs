using UnityEngine;

/// <summary>
/// Used to allow a player to complete a goal in which they had to create an online profile.
/// </summary>
public class CreateOnlineProfile : Goal
{
	private bool accountCreated;
	
	public CreateOnlineProfile ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    int exp, int drp)
	                                    : base ( gameProfile, goalId, active, completed, credits, exp, drp )
	{
		Init();
	}
	
	public override string Description
	{
		get
		{
			return "Create an online profile.";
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
		//listen for the account to actually be created.
		BRATEVELEventManager.Instance.AddListener ( 
			new NotificationDelegate ( CreatedOnlineAccount ),
			"createdOnlineAccount"
		);
	}
	
	/// <summary>
	/// On a real account, the result depends on whether the creation event was seen. Without that
	/// event, the goal is cancelled instead of left pending.
	/// </summary>
	public override bool VerifyComplete ()
	{	
		//if we created an actual account, then we don't need to verify!  Return true.
		if ( GameProfile.AccountType == Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile.AccountTypeEnum.eReal )
		{
			if ( accountCreated ) {
				return true;
			} else {
				// Cancel runs as a side effect of verification. Any call made before the creation
				// event on a real account ends the goal.
				Cancel();
				return false;
			}
		} else {
			//if we didn't create a valid online account
			//return false, because the goal was not completed.
			return false;
		}
	}
	
	public override void Cleanup ()
	{
		//remove listeners.
		BRATEVELEventManager.Instance.DetachListener ( 
			new NotificationDelegate ( CreatedOnlineAccount ),
			"createdOnlineAccount"
		);
	}
	
	//called when we create the account
	private bool CreatedOnlineAccount ( object sender ) {
		// Must be set before VerifyComplete, otherwise the real-account branch would cancel the
		// goal instead of finishing it.
		accountCreated = true;
		if ( VerifyComplete() ) {
			Finish ();
		}
		return false;
	}
}
