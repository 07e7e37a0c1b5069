/// <summary>
/// Goal that completes after a won race, ignoring tutorial races and, when rewardForOnlineOnly is
/// set, any race that is not ONLINE. It reads the result from the shared RaceStatsManager each time
/// an "InPostRaceScene" event arrives.
/// </summary>
public class WinFirstRaceGoal : Goal
{
	private bool rewardForOnlineOnly;
	/// <summary>
	/// Not passed in and starts false, so the check Init makes when the goal starts cannot complete
	/// it; only an InPostRaceScene event can.
	/// </summary>
	private bool isRaceComplete;
	
	public WinFirstRaceGoal(DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, int exp, int drp, bool rewardForOnlineOnly)
		:base(gameProfile, goalId, active, completed,credits, exp, drp)
	{
		this.rewardForOnlineOnly = rewardForOnlineOnly;
		
		Init();
	}
	
	public override string Description
	{
		get
		{
			return "Win your first " + (rewardForOnlineOnly ? "online" : string.Empty) + " race.";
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
		BRATEVELEventManager.Instance.AddListener(new NotificationDelegate(raceComplete), "InPostRaceScene");
	}
	
	public override bool VerifyComplete()
	{
		RaceStatsManager manager = ManagerFactory.Instance.RaceStatsManager;
		bool isRaceWon = false;
		if(manager.RaceType != eRaceType.TUTORIAL)
		{
			isRaceWon = manager.IsRaceWon;
		}
		
		// Example: with rewardForOnlineOnly true, a won race whose type is not ONLINE gives false
		// and the listener stays attached; a later won ONLINE race then finishes the goal.
		return isRaceComplete && isRaceWon && manager.RaceType != eRaceType.TUTORIAL && (!rewardForOnlineOnly || (rewardForOnlineOnly && manager.RaceType == eRaceType.ONLINE));
	}
	
	public override void Cleanup()
	{
		BRATEVELEventManager.Instance.DetachListener(new NotificationDelegate(raceComplete), "InPostRaceScene");
	}
	
	private bool raceComplete(object sender)
	{
		// Stays true after the first event, so later checks depend only on the current race
		// result.
		isRaceComplete = true;
		if(VerifyComplete())
		{
			Finish();
		}
		
		return false;
	}
}
