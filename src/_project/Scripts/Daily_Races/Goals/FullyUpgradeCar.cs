using UnityEngine;

/// <summary>
/// Used to allow a player to complete a goal where they have
/// to fully upgrade a car.
/// </summary>
public class FullyUpgradeCar : Goal
{
	private bool isFullyUpgraded;
	private int curUpgradeLevel;
	//stats of the active car holding how much each
	//upgrade is upgraded to.
	private CarStats curCarStats;
	//the level that the car must be fully upgraded to.
	private int maxUpgradeLevel = 15;
	public FullyUpgradeCar ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    int exp, int drp) : base ( gameProfile, goalId, active, completed, credits, exp, drp )
	{
		Init();
	}

	public override string Description
	{
		get
		{
			return "Fully upgrade a car.";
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
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( PurchasedUpgrade ), "purchasedUpgrade");
	}

	public override bool VerifyComplete ()
	{
		// The per-slot scan only runs when the level just bought equals maxUpgradeLevel (15).
		// Other purchases skip it.
		if ( curUpgradeLevel == maxUpgradeLevel )
		{
			curCarStats = PlayerManager.ActiveProfile.GetActiveCar().CarStats;
			isFullyUpgraded = true;
			// Every upgrade slot of the active car must be at 15. The first lower slot stops the
			// scan.
			for ( int i= 0; i < CarUpgrade.GetUpgradeCount(); i++ )
			{
				if ( curCarStats.GetCurrentUpgradeLevel (i) != maxUpgradeLevel )
				{
					isFullyUpgraded = false;
					break;
				}
			}
		}
		// When the scan is skipped, the value left by the previous call is returned.
		return isFullyUpgraded;
	}

	public override void Cleanup ()
	{
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( PurchasedUpgrade ), "purchasedUpgrade");
	}

	private bool PurchasedUpgrade ( object level )
	{
		// The payload must be a boxed int holding the purchased level.
		curUpgradeLevel = (int)level;
		if ( VerifyComplete() )
		{
			Finish();
		}
		return false;
	}
}
