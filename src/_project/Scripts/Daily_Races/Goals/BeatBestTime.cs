using UnityEngine;

/// <summary>
/// Used to allow a player to complete a goal in which they need to beat 
/// their best time.
/// </summary>
public class BeatBestTime : Goal
{
	/// <summary>
	/// Set by the post-race event. VerifyComplete gives false until it is true, and nothing in this
	/// class clears it again.
	/// </summary>
	private bool raceComplete;
	private bool hasRaceStarted = false;
	
	
	public BeatBestTime ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    int exp, int drp) : base ( gameProfile, goalId, active, completed, credits, exp, drp )
	{
		Init();
	}

	public override string Description
	{
		get
		{
			return "Beat your best time.";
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
	/// Online and offline start events both feed the same flag, so either kind of race can satisfy
	/// this goal.
	/// </summary>
	public override void Setup ()
	{
		//setup for listening for completion of goal.
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( FinishRace ), "InPostRaceScene");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
	}

	/// <summary>
	/// Needs a finished, won, non-tutorial race that has started. RacerTime is multiplied by 1000
	/// before it is compared with BestTime, so a time of 11.25 is tested as 11250.
	/// </summary>
	public override bool VerifyComplete ()
	{
		RaceStatsManager raceStats = ManagerFactory.Instance.RaceStatsManager;
		//race complete
		//race won
		//race is complete (we have completed a normal race, and the time is less 
		//than that of the best time)
		return raceComplete && raceStats.IsRaceWon && raceStats.RaceType != eRaceType.TUTORIAL && hasRaceStarted && 
			(raceStats.RacerTime*1000f) < GameProfile.BestTime;
	}
	
	/// <summary>
	/// Each detach builds a new delegate. It equals the one added in Setup because both wrap the
	/// same method on this instance.
	/// </summary>
	public override void Cleanup ()
	{
		//remove event listeners
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( FinishRace ), "InPostRaceScene");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
	}

	//record if race is complete and verify goal completion
	private bool FinishRace ( object sender )
	{
		// Must be set before VerifyComplete runs, because the completion check includes this flag.
		raceComplete = true;
		if ( VerifyComplete() )
		{
			Finish();
		}
		return false;
	}
	//record if race started
	private bool RaceStarted ( object sender )
	{
		hasRaceStarted = true;
		return false;
	}
}
