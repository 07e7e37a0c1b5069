/// <summary>
/// Goal that completes when the profile's PlayerLevel reaches levelToReach; the level is checked
/// when the goal starts and after each "leveledUp" event.
/// </summary>
public class ReachLevelNGoal : Goal
{
	private int levelToReach;
	
	public ReachLevelNGoal(DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, int exp, int drp, int reachLevelNum)
		:base(gameProfile, goalId, active, completed,credits, exp, drp)
	{
		levelToReach = reachLevelNum;
		
		// Called after levelToReach is set, since Init may call VerifyComplete.
		Init();
	}
	
	public override string Description
	{
		get
		{
			return "Reach level " + levelToReach + ".";
		}
	}
	
	public override string Reward
	{
		get
		{
			return (Credits > 0 ? Credits + "CR" :string.Empty) + (Exp > 0 && Credits > 0 ? " and " : string.Empty) + (Exp > 0 ? Exp + "XP" : string.Empty) + (Drp > 0 && (Credits > 0 || Exp > 0) ? " and " :string.Empty) + (Drp > 0 ? Drp + "DRP" : string.Empty);
		}
	}

	public override void Setup()
	{
		BRATEVELEventManager.Instance.AddListener(new NotificationDelegate(LevelUp), "leveledUp");
	}
	
	public override bool VerifyComplete()
	{
		// Uses >=, so with levelToReach 5 a profile already at level 7 completes on start, and a
		// jump from 4 straight past 5 still counts.
		return GameProfile.PlayerLevel >= levelToReach;
	}
	
	public override void Cleanup()
	{
		BRATEVELEventManager.Instance.DetachListener(new NotificationDelegate(LevelUp), "leveledUp");
	}
	
	private bool LevelUp(object sender)
	{
		if(VerifyComplete())
		{
			Finish();
		}
		
		return false;
	}
}
