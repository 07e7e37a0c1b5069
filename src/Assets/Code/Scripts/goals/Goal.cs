/*
 * Base for goals tied to one profile. A subclass sets its own fields and then calls Init, which
 * starts an active goal: Setup registers its listeners, and VerifyComplete is checked at once so
 * an already met goal finishes immediately. Finish adds the credit, experience and DRP bonuses and
 * informs the profile's GoalController only when that profile is the active one; otherwise it just
 * calls Cleanup. Cancel ends the goal the same way but adds no bonuses.
 */
using System;

public abstract class Goal
{
	private DRWProfile gameProfile;
	
	private string id;
	private bool isActive;
	private bool isCompleted;
	private int credits;
	private int exp;
	private int drp;
	
	public Goal(DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, int exp, int drp)
	{
		id = goalId;
		isActive = active;
		isCompleted = completed;
		
		this.gameProfile = gameProfile;
		
		this.exp = exp;
		this.credits = credits;
		this.drp = drp;
		
		// A goal loaded as both completed and active is made inactive, so Init will not start it.
		if(isCompleted && isActive)
		{
			isActive = false;
		}
	}

	protected DRWProfile GameProfile
	{
		get
		{
			return gameProfile;
		}
	}
	
	public string Id
	{
		get
		{
			return id;
		}
	}
	
	public bool IsActive
	{
		get
		{
			return isActive;
		}
	}
	
	public bool IsCompleted
	{
		get
		{
			return isCompleted;
		}
	}

	public int Credits
	{
		get
		{
			return credits;
		}
	}
	
	public int Exp
	{
		get
		{
			return exp;
		}
	}
	
	public int Drp
	{
		get
		{
			return drp;
		}
	}
	
	public abstract string Description
	{
		get;
	}
	
	public abstract string Reward
	{
		get;
	}

	public abstract void Setup();
	public abstract bool VerifyComplete();
	public abstract void Cleanup();
	
	protected virtual void Init()
	{
		if(isActive)
		{
			Start();
		}
	}
	
	public void Start()
	{
		isActive = true;
		
		Setup();
		if(VerifyComplete())
		{
			Finish();
		}
	}
	
	public void Finish()
	{
		// When another profile is active, the listeners are removed but both flags stay as they
		// were.
		if(PlayerManager.HasActiveProfile && GameProfile.Equals(PlayerManager.ActiveProfile))
		{
			isActive = false;
			isCompleted = true;
			GameProfile.AddBonusExperience(exp);
			GameProfile.AddBonusCR(credits);
			GameProfile.AddBonusDRP(drp);
			
			BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
			
			// Cleanup runs before GoalComplete, so the listeners are already detached by the time
			// the controller is told.
			Cleanup();
			
			GameProfile.GoalController.GoalComplete(this);
		}
		else{
			Cleanup();

		}
	}
	
	public void Cancel()
	{
		if(GameProfile.Equals(PlayerManager.ActiveProfile))
		{
			isActive = false;
			// A cancelled goal is marked completed too, but no bonus is added.
			isCompleted = true;
			
			Cleanup(); 
			GameProfile.GoalController.GoalCanceled(this);
		}
		else{
			Cleanup();
		}
	}
}
