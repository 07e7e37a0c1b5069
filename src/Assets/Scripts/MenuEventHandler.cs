using UnityEngine;

/// <summary>
/// Handlers of buttons that several menus share.
/// </summary>
public class MenuEventHandler
{
	private const string BRATEVEL_URL = "http://games.example";
	private const string FORUM_URL = "http://games.example/forum";

	private static MenuEventHandler instance = new MenuEventHandler();

	public static MenuEventHandler Instance
	{
		get
		{
			return instance;
		}
	}

	public void BRATEVELButtonPressed()
	{
		BRATEVELShowWebPage.ShowWebPage(BRATEVEL_URL, true);
	}

	public void ForumButtonPressed()
	{
		BRATEVELShowWebPage.ShowWebPage(FORUM_URL, true);
	}

	/// <summary>
	/// Out of fuel: the fuel page of the store, coming back to the caller's screen.
	/// </summary>
	public void FuelButtonPressed(GameObject callerRoot)
	{
		ManagerFactory.Instance.SceneManager.LoadStoreScene(callerRoot, StoreScrollListTag.Fuel);
	}

	/// <summary>
	/// Seconds until the next fuel recharge (0 with a full tank).
	/// </summary>
	public float GetTimeRemaining()
	{
		DRWProfile profile = PlayerManager.ActiveProfile;
		if (profile.IsTankFull)
		{
			return 0f;
		}
		return (float)(GameParameters.FUEL_RECHARGE_TIME - profile.GetFuelScheduleDiff().TotalSeconds);
	}
}
