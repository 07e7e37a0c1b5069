/*
 * Tracks a goal that is met once a change to the gear ratios is reported as tuned. Setup
 * subscribes ChangedGearRatios to the changedGearRatios event, and Cleanup detaches that same
 * pair.
 */
using UnityEngine;

using Com.BRATEVEL.UnityLib.Event;
using Com.BRATEVEL.BRATEVELLib.Networking;

/// <summary>
/// Used to allow a player to complete a goal where they have 
/// tuned their gear ratios.
/// </summary>
public class TuneGearRatios : Goal
{
	private bool gearRatiosTuned;
	
	public TuneGearRatios ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    int exp, int drp) : base ( gameProfile, goalId, active, completed, credits, exp, drp )
	{
		Init();
	}

	public override string Description
	{
		get
		{
			return "Tune your gear ratios.";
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
		BRATEVELEventManager.Instance.AddListener ( 
			new NotificationDelegate ( ChangedGearRatios ),
			"changedGearRatios"
			);
	}

	public override bool VerifyComplete ()
	{
		// Completion rests only on the latest value stored by ChangedGearRatios.
		return gearRatiosTuned;
	}

	public override void Cleanup ()
	{
		BRATEVELEventManager.Instance.DetachListener ( 
			new NotificationDelegate ( ChangedGearRatios ),
			"changedGearRatios"
			);
	}

	private bool ChangedGearRatios ( object tunedGears )
	{
		// The event argument must be a boxed bool, or the unbox throws; a false value clears the
		// flag, so only a true report leads to Finish.
		gearRatiosTuned = (bool)tunedGears;
		if ( VerifyComplete() )
		{
			Finish();
		}
		return false;
	}
}
