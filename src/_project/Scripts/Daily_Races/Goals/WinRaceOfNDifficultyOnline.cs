using UnityEngine;

/// <summary>
/// Used to allow a player to complete a goal in which they have to win
/// a race of a certain difficulty in an online race.
/// </summary>
public class WinRaceOfNDifficultyOnline : Goal
{
	private bool hasRaceStarted = false;
	private RaceDifficultyEnum requiredDifficulty;//difficulty required to complete goal
	private bool boostNotAllowed;//used to record if boost can not be used
	private bool wasBoostUsed;//record if booost is used
	private bool isRaceComplete = false;//record if race completed
	private RaceDifficultyEnum raceDifficulty = RaceDifficultyEnum.eEasy;//difficulty of race
	
	public WinRaceOfNDifficultyOnline ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    int exp, int drp, RaceDifficultyEnum requiredDifficulty, bool boostNotAllowed) : base ( gameProfile, goalId, 
	                                    																	active, completed, credits, exp, drp  )
	{
		this.requiredDifficulty = requiredDifficulty;
		this.boostNotAllowed = boostNotAllowed;
		Init();
	}

	public override string Description
	{
		get
		{
			// Any difficulty other than easy or medium reads as three bars.
			return "Win an online race with " + (requiredDifficulty == RaceDifficultyEnum.eEasy ? "1 difficulty bar" : 
				requiredDifficulty == RaceDifficultyEnum.eMedium ? "2 difficulty bars" : "3 difficulty bars") +
				(boostNotAllowed ? " without any boost." : ".");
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
		//verify completion
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceComplete ), "InPostRaceScene");
		// Only online start events are heard, and their payload carries the race difficulty.
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( SetBoostUsed ), "nosPressed");
	}

	/// <summary>
	/// Needs a finished, won, online race at exactly the required difficulty, with no boost when
	/// boost is barred.
	/// </summary>
	public override bool VerifyComplete ()
	{
		if ( isRaceComplete )
		{
			//cannot use boost if goal restricts you from it.
			if ( boostNotAllowed && wasBoostUsed )
			{
				return false;
			}
			//record racestat information
			RaceStatsManager raceStats = ManagerFactory.Instance.RaceStatsManager;
			//check for online, not tutorial, race started, race won, and difficulty must be same as 
			//specified in goal.
			return raceStats.RaceType == eRaceType.ONLINE && raceStats.RaceType != eRaceType.TUTORIAL 
				 && hasRaceStarted && raceStats.IsRaceWon && raceDifficulty == requiredDifficulty;
		}
		return false;
	}

	public override void Cleanup ()
	{
		//remove all listeners
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceComplete ), "InPostRaceScene");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( SetBoostUsed ), "nosPressed");
	}
	
	//records difficulty and sets race started flag
	private bool RaceStarted ( object diff)
	{
		hasRaceStarted = true; 
		// The payload is unboxed as int and then converted to the enum. A boxed value of any other
		// type throws.
		raceDifficulty = (RaceDifficultyEnum)(int)diff;
		return false;
	}
	
	//records if player used boost
	private bool SetBoostUsed (object sender)
	{
		wasBoostUsed = true;
		return false;
	}
	
	//records if race is complete, verifies goal completion and resets boost used flag.
	private bool RaceComplete ( object sender )
	{
		// Set before verifying, since the check returns false until it is true.
		isRaceComplete = true;
		if ( VerifyComplete() )
		{
			Finish();
		}
		// Reset after verification, so this race's boost still counts and the next race starts
		// with none.
		wasBoostUsed = false;//sets boost to false for next race.
		return false;
	}
}
