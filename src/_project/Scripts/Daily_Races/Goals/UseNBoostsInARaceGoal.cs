using UnityEngine;

/// <summary>
/// This is used to let a player complete a goal where they need to use
/// boost in a race.
/// </summary>
public class UseNBoostsInARaceGoal : Goal
{
	//variable to verify you race has started before you start.
	private bool hasRaceStarted = false;
	//varaible to record the number of boosts used.  Is set to zero 
	//after the race is complete.
	private int numBoostsUsed = 0;
	//variable to check the number of required boosts used.
	private int numBoostsNeeded = 1;
	
	public UseNBoostsInARaceGoal ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits,
	                              int exp, int drp, int useNumBoosts) : base ( gameProfile, goalId, active, completed, credits, exp, drp )
	{
		// A value of zero or less is met by any started non-tutorial race.
		numBoostsNeeded = useNumBoosts;
		Init();
	}

	public override string Description
	{
		get
		{
			return "Use " + numBoostsNeeded + (numBoostsNeeded == 1 ? " boost" : " boosts") + " in a race.";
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
		//used to keep track of boosts used while race is running.
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( nosPressed ), "nosPressed");
		//used to keep track of when the race has completed.
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( raceComplete ), "InPostRaceScene");
		//used to keep track of when the race starts to verify completion.
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
	}
	/// <summary>
	/// Winning is not required. The count is "at least", so with 2 needed, 3 boosts pass.
	/// </summary>
	public override bool VerifyComplete ()
	{
		return ManagerFactory.Instance.RaceStatsManager.RaceType != eRaceType.TUTORIAL && hasRaceStarted && numBoostsUsed >= numBoostsNeeded;
	}

	public override void Cleanup ()
	{
		//remove all listeners.
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( nosPressed ), "nosPressed");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( raceComplete ), "InPostRaceScene");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
	}

	//used to track if boost is pressed to verify goal completion.
	private bool nosPressed (object sender)
	{
		// Every press is counted, including presses between races, until the next post-race reset.
		numBoostsUsed++;
		return false;
	}
	
	//used to verify goal completion. 
	//also resets boost used to 0 to prep goal for later race completion.
	private bool raceComplete ( object sender )
	{
		// Verified before the reset. Clearing first would always leave zero boosts.
		if ( VerifyComplete() )
		{
			Finish ();
		}
		// Only the counter starts over. hasRaceStarted stays true.
		numBoostsUsed = 0;
		return false;
	}
	//sets the hasRaceStarted flag
	private bool RaceStarted ( object sender )
	{
		hasRaceStarted = true;
		return false;
	}
}
