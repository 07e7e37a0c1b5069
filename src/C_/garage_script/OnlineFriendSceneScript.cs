/*
 * Start adds the player's row from the active profile. It then builds one OnlineFriendData per
 * name in FriendsList, using the friends tables of the global time and speed leaderboards, and
 * adds them all in one call. A friend missing from a table shows "unranked" there.
 */
using System.Collections;
using Com.BRATEVEL.UnityLib.Community;
using UnityEngine;

// Root of the online friends screen (SceneEnum.ONLINE_FRIEND_SCENE): the player's row, then each friend's
// best time and top speed as the global leaderboards' friends tables give them.
public class OnlineFriendSceneScript : BRATEVELRootBase
{
	public UIScrollList scrollList;

	public GameObject myEntry;

	public GameObject friendEntry;

	private void Start()
	{
		RootStart();
		myEntry.SetActiveRecursively(false);
		friendEntry.SetActiveRecursively(false);
		ScrollListLeaderboardHelper.Instance.AddOnlineFriendEntry(scrollList, myEntry, ScrollListLeaderboardHelper.Instance.GetData(PlayerManager.ActiveProfile), true);
		ArrayList friends = new ArrayList();
		foreach (string friend in PlayerManager.ActiveProfile.FriendsList)
		{
			LeaderboardTableEntry time = FriendEntry(LeaderBoardData.GLOBAL_LEADERBOARD_TIME_ID, friend);
			LeaderboardTableEntry speed = FriendEntry(LeaderBoardData.GLOBAL_LEADERBOARD_SPEED_ID, friend);
			// The car name comes from the time row, else the speed row, else it stays empty.
			string carName = time != null ? time.EntryName : (speed != null ? speed.EntryName : string.Empty);
			// The speed value is parsed and divided by 1000, so "245500" shows as 245.5; text that
			// is not a number makes float.Parse throw.
			friends.Add(new OnlineFriendData(friend, carName, time != null ? time.Value : "unranked", speed != null ? (float.Parse(speed.Value) / 1000f).ToString() : "unranked"));
		}
		ScrollListLeaderboardHelper.Instance.AddOnlineFriendEntries(scrollList, friendEntry, friends);
	}

	private void OnDestroy()
	{
		RootOnDestroy();
	}

	/// <summary>
	/// Scans every leaderboard with the given id and returns the first Friends-ranking row with
	/// that user name, or null.
	/// </summary>
	private LeaderboardTableEntry FriendEntry(string leaderboardId, string friend)
	{
		foreach (Leaderboard leaderboard in PlayerManager.ActiveProfile.LeaderboardList)
		{
			if (leaderboard.LeaderboardId == leaderboardId)
			{
				foreach (LeaderboardTableEntry entry in leaderboard.LeaderboardTablesByRanking[Leaderboard.RankingEnum.Friends].Table)
				{
					if (entry.UserName == friend)
					{
						return entry;
					}
				}
			}
		}
		return null;
	}

	public override void BackButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadOnlineMenu(SceneEnum.ONLINE_MAIN_SCENE, SceneEnum.GARAGE_SCENE);
	}
}
