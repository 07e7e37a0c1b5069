/// <summary>
/// Goal that completes once the profile owns at least numCars purchased cars; the count is checked
/// when the goal starts and again on each "NewCarPurchased" event.
/// </summary>
public class BuyNCarsGoal : Goal
{
	private int numCars = 1;
	
	public BuyNCarsGoal(DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, int exp, int drp, int buyNumCars)
		:base(gameProfile, goalId, active, completed,credits, exp, drp)
	{
		numCars = buyNumCars;
		
		// Init runs here rather than in the base constructor because it may call VerifyComplete,
		// which needs numCars to be set already.
		Init();
	}
	
	public override string Description
	{
		get
		{
			return "Purchase " + numCars + (numCars == 1 ? " car" : " cars") + ".";
		}
	}
	
	public override string Reward
	{
		get
		{
			// Joins only the non-zero parts: Credits 500, Exp 0 and Drp 20 give "500CR and 20DRP",
			// while all three at zero give an empty string.
			return (Credits > 0 ? Credits + "CR" :string.Empty) + (Exp > 0 && Credits > 0 ? " and " : string.Empty) + (Exp > 0 ? Exp + "XP" : string.Empty) + (Drp > 0 && (Credits > 0 || Exp > 0) ? " and " :string.Empty) + (Drp > 0 ? Drp + "DRP" : string.Empty);
		}
	}

	public override void Setup()
	{
		BRATEVELEventManager.Instance.AddListener(new NotificationDelegate(PurchasedCar), "NewCarPurchased");
	}
	
	public override bool VerifyComplete()
	{
		// Counts cars already owned, so a profile at or above the target finishes as soon as the
		// goal starts.
		return GameProfile.GetPurchasedCars().Count >= numCars;
	}
	
	public override void Cleanup()
	{
		BRATEVELEventManager.Instance.DetachListener(new NotificationDelegate(PurchasedCar), "NewCarPurchased");
	}
	
	private bool PurchasedCar(object sender)
	{
		if(VerifyComplete())
		{
			Finish();
		}
		
		return false;
	}
}
