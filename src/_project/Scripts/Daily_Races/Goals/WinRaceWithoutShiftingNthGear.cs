using UnityEngine;

/// <summary>
/// Used to allow a player to complete a goal in which they
/// need to win a race without shifting into n gear.
/// </summary>
public class WinRaceWithoutShiftingNthGear : Goal
{
	private bool hasShiftedIntoNthGear;
	private bool hasRaceStarted = false;
	private int gearNum = 0;//specified gear
	
	public WinRaceWithoutShiftingNthGear ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    int exp, int drp, int gearNum) : base ( gameProfile, goalId, active, completed, credits, exp, drp )
	{
		this.gearNum = gearNum;
		Init();
	}

	public override string Description
	{
		get
		{
			// Suffixes are "st" for 1, "nd" for 2, "rd" for 3, and "th" for every other value.
			return "Win a race without shifting into " + gearNum + (gearNum == 1 ? "st" : gearNum == 2 ? "nd" : gearNum == 3 ? "rd" : "th") + " gear.";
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
	/// Online and offline starts both count toward this goal.
	/// </summary>
	public override void Setup ()
	{
		//used to keep track if particlar gear is used.
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( ShiftedGear ), "gearValueChanged");
		//to check for successful completion of goal.
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( InPostRaceScene ), "InPostRaceScene");
		//to check if race started.
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
	}
	
	public override void Cleanup ()
	{
		//remove all listeners
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( ShiftedGear ), "gearValueChanged");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( InPostRaceScene ), "InPostRaceScene");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
	}
	
	//see if you have shifted into specified gear to record it for 
	//goal completion later
	private bool ShiftedGear ( object gearObj)
	{
		// The payload must be a boxed int gear number.
		int gearShiftedInto = (int)gearObj;
		if ( gearShiftedInto == gearNum )
		{
			hasShiftedIntoNthGear = true;
		}
		return false;
	}
	//verify goal completion
	public override bool VerifyComplete ()
	{
		// The race must be won, must have started, and must not have shifted into the given gear.
		return ManagerFactory.Instance.RaceStatsManager.IsRaceWon && !hasShiftedIntoNthGear 
			&& hasRaceStarted;
	}
	
	//verify goal completion and reset race started/gear shift flags.
	private bool InPostRaceScene (object sender)
	{
		// Checked before the flags are cleared. Resetting first would make every race fail the
		// started test.
		if ( VerifyComplete() )
		{
			Finish();
		}
		// Cleared for the next race, so a shift into the barred gear in this race does not carry
		// over.
		hasRaceStarted = false;
		hasShiftedIntoNthGear = false;
		return false;
	}
	
	//set the race started flag.
	public bool RaceStarted ( object sender )
	{
		hasRaceStarted = true;
		return false;
	}
}
