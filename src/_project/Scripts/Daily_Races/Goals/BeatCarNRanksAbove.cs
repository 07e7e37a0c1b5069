using UnityEngine;

/// <summary>
/// Used to allow a player to complete a goal in which they have to beat a car 
/// in the amount of a rank above them
/// </summary>
public class BeatCarNRanksAbove : Goal
{
	private int rankDifference;//amount of ranks above you that your opponent is
	/// <summary>
	/// This default is always replaced by the constructor argument.
	/// </summary>
	int requiredRankDifference = 2;//amount of ranks above you required to complete goal
	private bool hasRaceStarted = false;
	private bool boostNotAllowed;//set in constructor to if you can use boost in this race or not
	private bool wasBoostUsed;//check if boost is used
	private bool isRaceComplete = false;
	
	public BeatCarNRanksAbove ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    	int exp, int drp, int requiredRankDifference, bool boostNotAllowed) : base ( gameProfile, goalId, 
	                                    							active, completed, credits, exp, drp )
	{
		this.requiredRankDifference = requiredRankDifference;
		this.boostNotAllowed = boostNotAllowed;
		Init();
	}

	public override string Description
	{
		get
		{
			// Only 0, 1 and 2 get their own wording. Any other value, including a negative one,
			// reads as three ranks above.
			return "Beat an opponent " + (requiredRankDifference == 0 ? "in your rank" : requiredRankDifference == 1 ? 
				"a rank above you" : requiredRankDifference == 2 ? "two ranks above you" : "three ranks above you") +
				", offline" + (boostNotAllowed ? " without any boost." : ".");
		}
	}
	
	public override string Reward
	{
		get
		{
			return (Credits > 0 ? Credits + "CR" : string.Empty) + ((Exp > 0 && Credits > 0 && Drp > 0) ? " and " : string.Empty) + ((Exp > 0 && Credits > 0) ? " and " : string.Empty) + (Exp > 0 ? Exp + "XP" : string.Empty) + ((Drp > 0 && (Credits > 0 || Exp > 0)) ? " and " : string.Empty) + (Drp > 0 ? Drp + "DRP" : string.Empty);
		}
	}

	/// <summary>
	/// Only the offline start event is heard, so a rank difference is only recorded for offline
	/// races.
	/// </summary>
	public override void Setup ()
	{
		//listener for race complete
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( raceComplete ), "InPostRaceScene");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( SetBoostUsed ), "nosPressed");
	}

	/// <summary>
	/// The rank difference must match exactly. Beating an opponent three ranks above does not meet
	/// a goal that asks for two.
	/// </summary>
	public override bool VerifyComplete ()
	{
		//can only verify after race is complete.
		if ( isRaceComplete )
		{
			//if goal calls for boost not being used but boost was used
			//do not verify goal.
			if ( boostNotAllowed && wasBoostUsed )
			{
				return false;
			}
			RaceStatsManager raceStats = ManagerFactory.Instance.RaceStatsManager;
			//rule out online, tutorial, race started, race won and is the difference in rank the same as 
			//in the goal required for goal completion?
			return raceStats.RaceType != eRaceType.ONLINE && raceStats.RaceType != eRaceType.TUTORIAL 
				&& hasRaceStarted && raceStats.IsRaceWon && requiredRankDifference == rankDifference;
		}
		return false;
	}

	public override void Cleanup ()
	{
		//remove all listeners
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( raceComplete ), "InPostRaceScene");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( SetBoostUsed ), "nosPressed");
	}

	
	//record rank difference and sets race started flag
	private bool RaceStarted ( object rankDiff )
	{
		hasRaceStarted = true; 
		// The start event's payload must be a boxed int. Any other type throws on this cast.
		rankDifference = (int)rankDiff;
		return false;
	}
	
	//used to record when boost is used
	private bool SetBoostUsed (object sender)
	{
		wasBoostUsed = true;
		return false;
	}
	
	//sets race completed flag, verifies goal completion and resets boost used flag.
	private bool raceComplete ( object sender )
	{
		// Set before verifying, because VerifyComplete returns false until this flag is true.
		isRaceComplete = true;
		if ( VerifyComplete() )
		{
			Finish();
		}
		// Cleared only after verification, so a boost from this race still counts against it, and
		// the next race starts clean.
		wasBoostUsed = false;
		return false;
	}
}
