using UnityEngine;

/// <summary>
/// Used to allow a player to complete a goal where they have 
/// to buy a car of a specified class. 
/// </summary>
public class BuyCarOfClassNGoal : Goal
{
	bool boughtNewCar = false;
	string requiredCarClass = "I";
	/// <summary>
	/// A placeholder class. VerifyComplete also needs boughtNewCar, so this value alone never
	/// completes the goal.
	/// </summary>
	string carClass = "C";
	
	public BuyCarOfClassNGoal ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    int exp, int drp, string buyCarClassN) : base ( gameProfile, goalId, active, completed, 
	                                    																	credits, exp, drp)
	{
		requiredCarClass = buyCarClassN;
		Init();
	}

	public override string Description
	{
		get
		{
			return "Buy a " + requiredCarClass + " class car.";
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
		//for tracking when a car is purchased.
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( PurchasedCar ), "CarPurchaseSuccess");
	}

	public override bool VerifyComplete ()
	{
		// Uses case-sensitive ordinal equality. A null requiredCarClass throws here.
		return boughtNewCar && requiredCarClass.Equals(carClass);
	}

	public override void Cleanup ()
	{
		//remove listenters.
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( PurchasedCar ), "CarPurchaseSuccess");
	}
	
	/// <summary>
	/// This method is called when a car is purchased.
	/// </summary>
	private bool PurchasedCar ( object name )
	{
		boughtNewCar = true;
		//set the carclass of the car purchased to verify goal in VerifyComplete.
		carClass = ManagerFactory.Instance.CarDatabase.getCarClassByRealName ( (string)name );
		if ( VerifyComplete() )
		{
			Finish();
		}
		return false;
	}
}
