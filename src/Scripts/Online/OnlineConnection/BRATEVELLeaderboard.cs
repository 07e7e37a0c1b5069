using System.Collections.Generic;
using Com.BRATEVEL.UnityLib.Community;

// Keeps a profile's leaderboards up to date with the server's estimates for its new high scores.
public class BRATEVELLeaderboard
{
	// Replaces the profile's leaderboards that the estimates cover (same id) and adds the others.
	public static void InsertEstimatedLeaderboards(IList<Leaderboard> estimatedLeaderboards, BRATEVELOnlineGameProfile gameProfile)
	{
		List<Leaderboard> leaderboards = new List<Leaderboard>(gameProfile.LeaderboardList);
		foreach (Leaderboard estimated in estimatedLeaderboards)
		{
			int index = leaderboards.FindIndex(delegate(Leaderboard leaderboard) { return leaderboard.LeaderboardId == estimated.LeaderboardId; });
			if (index >= 0)
			{
				leaderboards[index] = estimated;
			}
			else
			{
				leaderboards.Add(estimated);
			}
		}

		JSONObject leaderboardJson = new JSONObject(JSONObject.Type.ARRAY);
		foreach (Leaderboard leaderboard in leaderboards)
		{
			leaderboardJson.Add(leaderboard.Serialize());
		}
		gameProfile.SetUpdatedLeaderboard(leaderboards, leaderboardJson.ToString());
	}
}
