using Com.BRATEVEL.UnityLib.Community;
using UnityEngine;

/// <summary>
/// The player's place on the global leaderboards: posts race results as the active profile's high scores
/// (sent to the community server with the next profile save) and reads the player's recorded best back.
/// Game Center leaderboards exist on iOS only; this is the Android game.
/// </summary>
public class BRATEVELSocialGamingManager
{
	private static BRATEVELSocialGamingManager instance;

	public static BRATEVELSocialGamingManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new BRATEVELSocialGamingManager();
			}
			return instance;
		}
	}

	public bool IsGameCenterAvailable
	{
		get { return Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	public void ShowGameCenterLeaderboards()
	{
		Debug.Log("Game Center is not available on this device.");
	}

	// Leaderboard values are kept x 1000; times rank ascending, speeds descending.
	public void PostToLeaderboard(LeaderBoardData data)
	{
		DRWProfile profile = PlayerManager.ActiveProfile;
		string carName = profile.GetActiveCar().NameFake;
		profile.SetLeaderboardListEntry(LeaderBoardData.GLOBAL_LEADERBOARD_TIME_ID, (long)(data.time * 1000), carName, BRATEVELOnlineGameProfile.SortingOrderEnum.eAscending);
		profile.SetLeaderboardListEntry(LeaderBoardData.GLOBAL_LEADERBOARD_SPEED_ID, (long)(data.speed * 1000), carName, BRATEVELOnlineGameProfile.SortingOrderEnum.eDescending);
	}

	public float GetTopTimeFromLeaderboard()
	{
		return GetMyBest(LeaderBoardData.GLOBAL_LEADERBOARD_TIME_ID);
	}

	public float GetTopSpeedFromLeaderboard()
	{
		return GetMyBest(LeaderBoardData.GLOBAL_LEADERBOARD_SPEED_ID);
	}

	// The player's value on that leaderboard as last fetched from the server, or -1 if there is none.
	private float GetMyBest(string leaderboardId)
	{
		foreach (Leaderboard leaderboard in PlayerManager.ActiveProfile.LeaderboardList)
		{
			if (leaderboard.LeaderboardId == leaderboardId && leaderboard.MyEntry != null && !string.IsNullOrEmpty(leaderboard.MyEntry.Value))
			{
				return float.Parse(leaderboard.MyEntry.Value) / 1000f;
			}
		}
		return -1f;
	}
}
