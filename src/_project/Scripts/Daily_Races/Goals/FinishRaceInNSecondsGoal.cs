using UnityEngine;

/// <summary>
/// Used to allow a player to complete goal of finishing a race 
/// in a specified amount of seconds.
/// </summary>
public class FinishRaceInNSecondsGoal : Goal
{
	/// <summary>
	/// Whole seconds only. RacerTime is compared against it directly.
	/// </summary>
	private int seconds;//number of seconds need in order to finish a race in.
	//These two flags are used to verify goal completion.
	private bool hasRaceStarted = false;
	private bool isRaceComplete = false;
	
	public FinishRaceInNSecondsGoal ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    int exp, int drp, int finishRaceInNumSeconds) : base ( gameProfile, goalId, active, completed, 
	                                    																	credits, exp, drp)
	{
		seconds = finishRaceInNumSeconds;
		Init();
	}

	public override string Description
	{
		get
		{
			// The text always names a quarter mile, but the check only uses the time.
			return "Finish a 1/4 mile in " + seconds + " seconds.";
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
		//for verifying completion of goal
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( FinishRace ), "InPostRaceScene");
		// Online and offline starts both count toward this goal.
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
	}

	/// <summary>
	/// The race must be won, and the time must be strictly below the limit. With a limit of 10, a
	/// time of 10.0 fails and 9.99 passes.
	/// </summary>
	public override bool VerifyComplete ()
	{
		RaceStatsManager raceStats = ManagerFactory.Instance.RaceStatsManager;
		//have to "win" race, race has to be complete also beat the number of seconds and complete
		//goal in normal circumstance.(race type!=tutorial)
		return isRaceComplete && hasRaceStarted && raceStats.IsRaceWon && raceStats.RaceType != eRaceType.TUTORIAL 
			&& raceStats.RacerTime < seconds;
	}

	public override void Cleanup ()
	{
		//remove listeners.
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( FinishRace ), "InPostRaceScene");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
	}
	
	//sets isRaceComlete flag
	private bool FinishRace ( object sender )
	{
		// Set before verifying, since the check requires it.
		isRaceComplete = true;
		if ( VerifyComplete() )
		{
			Finish();
		}
		return false;
	}
	//set hasRaceStarted flag
	private bool RaceStarted ( object sender )
	{
		hasRaceStarted = true;
		return false;
	}
}
