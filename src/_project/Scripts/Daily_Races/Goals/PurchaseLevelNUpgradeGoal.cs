using UnityEngine;

/// <summary>
/// Used to let player complete a goal where they have to buy level n 
/// upgrade.
/// </summary>
public class PurchaseLevelNUpgradeGoal : Goal
{
	private int upgradeLevelNum = 0;//the level of the upgrade purchased.
	/// <summary>
	/// This default is always replaced by the constructor argument.
	/// </summary>
	private int upgradeLevelNeeded = 1;//the level of the upgrade needed to complete goal.
	
	public PurchaseLevelNUpgradeGoal( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    int exp, int drp, int buyLevelNumUpgrade) : base ( gameProfile, goalId, active, completed, 
	                                    																	credits, exp, drp)
	{
		upgradeLevelNeeded = buyLevelNumUpgrade;
		Init();
	}

	public override string Description
	{
		get
		{
			return "Purchase a level " + upgradeLevelNeeded + " upgrade.";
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
		//to track weather an upgrade has been purchased.
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( PurchasedUpgrade ), "purchasedUpgrade");
	}

	public override bool VerifyComplete ()
	{
		// Exact match only. Buying a higher level than needed does not complete the goal.
		return upgradeLevelNum == upgradeLevelNeeded;
	}

	public override void Cleanup ()
	{
		//remove listeners
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( PurchasedUpgrade ), "purchasedUpgrade");
	}
	
	/// <summary>
	/// This method is used when an upgrade was purchased.
	/// </summary>
	private bool PurchasedUpgrade ( object level )
	{
		// The payload must be a boxed int holding the purchased level.
		upgradeLevelNum = (int)level;
		if ( VerifyComplete() )
		{
			Finish();
		}
		return false;
	}
}
