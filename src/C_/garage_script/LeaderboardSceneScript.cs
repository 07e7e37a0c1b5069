/*
 * Start hides the two item templates, listens for "LeaderboardSelected" and adds one item per
 * leaderboard of the active profile; OnDestroy stops listening. A selection, whose sender is the
 * leaderboard name, clears the list and fills it with that board's global ranking rows.
 */
using Com.BRATEVEL.UnityLib.Community;
using UnityEngine;

// Root of the leaderboard screen (SceneManager.LoadLeaderboardScene): lists the active profile's leaderboards;
// a selected one ("LeaderboardSelected") lists its global ranking.
public class LeaderboardSceneScript : BRATEVELRootBase
{
	public UIScrollList scrollList;

	public GameObject leaderboardListItemPrefab;

	public GameObject leaderboardEntryItemPrefab;

	private void Start()
	{
		RootStart();
		leaderboardListItemPrefab.SetActiveRecursively(false);
		leaderboardEntryItemPrefab.SetActiveRecursively(false);
		BRATEVELEventManager.Instance.AddListener(LeaderboardSelected, "LeaderboardSelected");
		foreach (Leaderboard leaderboard in PlayerManager.ActiveProfile.LeaderboardList)
		{
			ScrollListLeaderboardHelper.Instance.AddMainLeaderboardEntry(scrollList, leaderboardListItemPrefab, leaderboard.LeaderboardName);
		}
	}

	private void OnDestroy()
	{
		RootOnDestroy();
		BRATEVELEventManager.Instance.DetachListener(LeaderboardSelected, "LeaderboardSelected");
	}

	private bool LeaderboardSelected(object leaderName)
	{
		scrollList.ClearList(true);
		foreach (Leaderboard leaderboard in PlayerManager.ActiveProfile.LeaderboardList)
		{
			if (leaderboard.LeaderboardName == (string)leaderName)
			{
				// Every board with a matching name adds its rows, so two boards sharing a name
				// would both be listed.
				foreach (LeaderboardTableEntry entry in leaderboard.LeaderboardTablesByRanking[Leaderboard.RankingEnum.Global].Table)
				{
					ScrollListLeaderboardHelper.Instance.AddRankedLeaderboardEntry(scrollList, leaderboardEntryItemPrefab, entry, leaderboard.Unit, leaderboard.LeaderboardName);
				}
			}
		}
		// Returning false lets TriggerEvent go on to any later listener; true would end delivery.
		return false;
	}

	public override void BackButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadGarageScene(gameObject);
	}
}
