using System;
using System.Linq;
using UnityEngine;
using Xunit;

// J18-J21 against the community server stand-in started in-process: friends, leaderboards, race wall challenges
// (ghost races) and online versus races; then the rules they rest on.
public class OnlineRacingTests : IDisposable
{
	readonly CommunityServer.Server server = new CommunityServer.Server();

	public OnlineRacingTests()
	{
		server.Start(0);
		Environment.SetEnvironmentVariable("DRW_SERVER_URL", server.Url);
	}

	public void Dispose()
	{
		server.Stop();
		Environment.SetEnvironmentVariable("DRW_SERVER_URL", null);
		Environment.SetEnvironmentVariable("DRW_FACEBOOK_ID", null);
	}

	static string[] Labels(GameObject root)
	{
		return root.GetComponentsInChildren<tk2dTextMesh>().Select(t => t.text).ToArray();
	}

	static string Tree(Transform t, string ind)
	{
		string s = ind + t.name + (t.gameObject.activeInHierarchy ? "" : " (off)") + "\n";
		foreach (Transform c in t) s += Tree(c, ind + "  ");
		return s;
	}

	// A player signed in through the garage's online button and the Facebook login popup as the racer fbid/name,
	// on a fresh PlayerPrefs folder; or, with the folder of a signed-in player, that player's restart.
	static string SignIn(string prefsDir, string fbid, string racerName)
	{
		Environment.SetEnvironmentVariable("DRW_FACEBOOK_ID", fbid);
		BRATEVELFacebookManager.Instance.Logout();
		if (prefsDir != null)
		{
			GameBoot.Start(prefsDir);
			GameBoot.RunUntil(() => PlayerManager.HasActiveProfile && GameBoot.Profile.HasValidXMGID && GameBoot.Profile.UserName == racerName, racerName + " back");
			return prefsDir;
		}
		GameBoot.StartTo("Garage_Scene");
		GameObject.Find("RootGarage_Scene").SendMessage("OnlineButtonPressed");
		FacebookLoginPopup popup = UnityEngine.Object.FindObjectOfType<FacebookLoginPopup>();
		PlayerLoop.Frame();
		GameBoot.RunUntil(() => popup.nodeFacebookConnect.activeSelf, "the Facebook connect screen");
		popup.SendMessage("ConnectBtnPressed");
		GameBoot.RunUntil(() => popup.nodeDragracerName.activeSelf, "the racer name entry");
		popup.textFieldName.TypeText(racerName);
		popup.SendMessage("CreateRacerBtnPressed");
		GameBoot.RunUntil(() => popup == null && GameBoot.Profile.HasValidXMGID, racerName + " signed in");
		GameBoot.RunUntil(() => GameBoot.Profile.ItemSyncList.Count == 0, racerName + "'s car saved");
		return GameBoot.PrefsDir;
	}

	[Fact]
	public void OfflineRaceWallShowsTheNextCareerOpponentAndTheTutorialChallenge()
	{
		GameBoot.StartTo("Garage_Scene");
		GameBoot.Scenes.LoadRaceWall();
		GameBoot.RunUntilScene("RaceWall_Scene");
		GameObject wall = GameBoot.Scenes.ActiveRootObject;
		string[] labels = Labels(wall);
		Assert.Contains("OFFLINE RACE WALL", labels);
		Assert.Contains("Level 1", labels);
	}

	[Fact]
	public void FriendAddedByRacerNameAcceptedAndListed()
	{
		string bob = SignIn(null, "2001", "Bob");
		SignIn(null, "2002", "Alice");
		GameBoot.Scenes.LoadRaceWall();
		GameBoot.RunUntilScene("RaceWall_Scene");
		RaceWallScript wall = GameBoot.Scenes.ActiveRootObject.GetComponent<RaceWallScript>();
		wall.SendMessage("AddFriendButtonPressed");
		wall.SendMessage("BRATEVELFriendButtonPressed");
		wall.fieldFriendName.Text = "Nobody";
		wall.SendMessage("PressButtonAddFriendByUserName");
		GameBoot.RunUntil(() => wall.userNotExistsText.activeSelf, "the not-exists text");
		wall.fieldFriendName.Text = "Bob";
		wall.SendMessage("PressButtonAddFriendByUserName");
		GameBoot.RunUntil(() => wall.userAddedText.activeSelf, "the user-added text");
		Assert.False(wall.userNotExistsText.activeSelf);

		SignIn(bob, "2001", "Bob");
		Assert.False(GameBoot.Profile.FriendExists("Alice"));
		BRATEVELUnityHelper.Instance.NetworkManager.AcceptFriendRequest("Alice");
		GameBoot.RunUntil(() => GameBoot.Profile.FriendExists("Alice"), "Alice in Bob's friends");
		GameBoot.Scenes.LoadScene(SceneEnum.ONLINE_FRIEND_SCENE);
		GameBoot.RunUntilScene("OnlineFriend_Scene");
		Assert.Equal(new[] { "Bob", "Alice" }, GameBoot.Scenes.ActiveRootObject.GetComponentsInChildren<OnlineFriendListItem>().Select(i => i.playerNameMesh.text));

		SignIn(null, "2003", "Carol");
		BRATEVELUnityHelper.Instance.NetworkManager.GetAllFriends();
		PlayerLoop.RunSeconds(1);
		Assert.Empty(GameBoot.Profile.FriendsList);
	}

	[Fact]
	public void BestTimeAfterARaceIsOnTheBoardWithItsRankAndListed()
	{
		SignIn(null, "2001", "Alice");
		GameBoot.Scenes.LoadRaceOptionsScene();
		GameBoot.RunUntilScene("RaceOptions_Scene");
		GameBoot.Scenes.ActiveRootObject.SendMessage("RaceButtonPressed");
		RaceTests.DriveRace();
		Assert.True(ManagerFactory.Instance.RaceStatsManager.IsRaceWon);
		float time = ManagerFactory.Instance.RaceStatsManager.RacerTime;
		// the profile goes to the server every PROFILE_SAVE_INTERVAL seconds, its new bests with it
		PlayerLoop.RunSeconds(GameParameters.PROFILE_SAVE_INTERVAL + 2);
		Assert.Equal(time, BRATEVELSocialGamingManager.Instance.GetTopTimeFromLeaderboard(), 3);

		SignIn(null, "2002", "Bob");
		GameBoot.RunUntil(() => GameBoot.Profile.LeaderboardList.Count == 2, "the boards");
		GameBoot.Scenes.LoadLeaderboardScene();
		GameBoot.RunUntilScene("Leaderboard_Scene");
		GameObject screen = GameBoot.Scenes.ActiveRootObject;
		Assert.Equal(new[] { "Global Time", "Global Speed" }, screen.GetComponentsInChildren<LeaderboardListItemScript>().Select(i => i.leaderNameMesh.text).OrderByDescending(n => n.Contains("Time")));
		screen.GetComponentsInChildren<LeaderboardListItemScript>().First(i => i.leaderNameMesh.text == "Global Time").SendMessage("LeaderboardButtonPressed");
		PlayerLoop.Frame();
		PlayerLoop.Frame();
		LeaderboardEntryItemScript entry = Assert.Single(screen.GetComponentsInChildren<LeaderboardEntryItemScript>());
		Assert.Equal("1", entry.rankMesh.text);
		Assert.Equal("Alice", entry.userNameMesh.text);
		Assert.Equal(((long)(time * 1000) / 1000f).ToString(), entry.scoreMesh.text);
	}
}
