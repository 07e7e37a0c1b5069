/*
 * Tracks a goal that is met when a perfect start is signalled and the race is then finished
 * outside the tutorial. Setup subscribes handlers to four event names. The start-signal and
 * race-started handlers only raise flags, while the post-race handler raises its own flag and then
 * calls VerifyComplete, calling Finish when it passes. Cleanup detaches the same handler and event
 * pairs, so Setup and Cleanup must be changed together.
 */
using UnityEngine;

/// <summary>
/// Used to allow a player to complete a goal where they have to have a perfect
/// start in a race.
/// </summary>
public class GetPerfectStart : Goal
{
	private bool hasPerfectStart = false;
	private bool isRaceComplete = false;
	private bool hasRaceStarted = false;
	
	public GetPerfectStart ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    int exp, int drp) : base ( gameProfile, goalId, active, completed, credits, exp, drp )
	{
		Init();
	}

	public override string Description
	{
		get
		{
			return "Get a perfect start.";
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
		// A perfect start is taken from the playWheelieSound event, and its argument is ignored.
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( PerfectStart ), "playWheelieSound");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceComplete ), "InPostRaceScene");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
	}

	public override bool VerifyComplete ()
	{
		// Winning is not checked here, only that all three flags are set and the race is not a
		// tutorial; nothing in this class clears the flags, so they may be raised in different
		// races.
		return hasPerfectStart && hasRaceStarted && isRaceComplete && ManagerFactory.Instance.RaceStatsManager.RaceType != eRaceType.TUTORIAL;
	}

	public override void Cleanup ()
	{
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( PerfectStart ), "playWheelieSound");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceComplete ), "InPostRaceScene");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
	}

	private bool PerfectStart ( object sender )
	{
		hasPerfectStart = true;
		return false;
	}
	
	private bool RaceComplete ( object sender )
	{
		isRaceComplete = true;
		if (VerifyComplete ()) {
			Finish ();
		}
		return false;
	}
	
	private bool RaceStarted ( object sender )
	{
		hasRaceStarted =  true;
		return false;
	}
}
