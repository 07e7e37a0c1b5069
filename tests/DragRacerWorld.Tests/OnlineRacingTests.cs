using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using Com.BRATEVEL.UnityLib.Community;
using UnityEngine;
using Xunit;

// Against the community server stand-in started in-process: friends, leaderboards, race wall challenges
// (ghost races) and online versus races; then the rules they rest on.
public class OnlineRacingTests : IDisposable
{
	readonly CommunityServer.Server server = new CommunityServer.Server();

	public OnlineRacingTests()
	{
		// Port 0 lets the system pick a free port, so the URL exists only after Start and is
		// handed over through the environment.
		server.Start(0);
		Environment.SetEnvironmentVariable("DRW_SERVER_URL", server.Url);
	}

	public void Dispose()
	{
		server.Stop();
		// Both variables are cleared so a later test does not start against this stopped server or
		// as the last racer signed in.
		Environment.SetEnvironmentVariable("DRW_SERVER_URL", null);
		Environment.SetEnvironmentVariable("DRW_FACEBOOK_ID", null);
	}

	static string[] Labels(GameObject root)
	{
		return root.GetComponentsInChildren<tk2dTextMesh>().Select(t => t.text).ToArray();
	}

	// A player signed in through the garage's online button and the Facebook login popup as the racer fbid/name,
	// on a fresh PlayerPrefs folder; or, with the folder of a signed-in player, that player's restart.
	static string SignIn(string prefsDir, string fbid, string racerName)
	{
		Environment.SetEnvironmentVariable("DRW_FACEBOOK_ID", fbid);
		// Logging out first keeps the previous racer's session from carrying into this boot.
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
		GameBoot.RunUntil(() => popup.nodeFacebookConnect.active, "the Facebook connect screen");
		popup.SendMessage("ConnectBtnPressed");
		GameBoot.RunUntil(() => popup.nodeDragracerName.active, "the racer name entry");
		popup.textFieldName.TypeText(racerName);
		popup.SendMessage("CreateRacerBtnPressed");
		// A closed popup is destroyed, and a destroyed Unity object compares equal to null.
		GameBoot.RunUntil(() => popup == null && GameBoot.Profile.HasValidXMGID, racerName + " signed in");
		// The racer's car is on the server before anyone else signs in, so another racer's
		// opponent info can show it.
		GameBoot.RunUntil(() => GameBoot.Profile.ItemSyncList.Count == 0, racerName + "'s car saved");
		// This folder is what the restart branch takes back.
		return GameBoot.PrefsDir;
	}

	[Fact]
	public void OfflineRaceWallShowsTheNextCareerOpponentAndTheTutorialChallenge()
	{
		GameBoot.StartTo("Garage_Scene");
		GameBoot.Scenes.LoadRaceWall();
		GameBoot.RunUntilScene("RaceWall_Scene");
		string[] labels = Labels(GameBoot.Scenes.ActiveRootObject);
		Assert.Contains("OFFLINE RACE WALL", labels);
		Assert.Contains("Level 1", labels);
		Assert.Contains("CAREER: NEXT OPPONENT", labels);
		// Before the flow reaches RaceWall_Intro, the wall has no tutorial challenge.
		Assert.Empty(GameBoot.Scenes.ActiveRootObject.GetComponentsInChildren<TutorialChallengeListItem>());

		GameBoot.Scenes.LoadGarageScene();
		GameBoot.RunUntilScene("Garage_Scene");
		ManagerFactory.Instance.NextButtonUIFlowManager.JumpToNode(Com.BRATEVEL.UIFlow.NextButtonUIFlowEnum.RaceWall_Intro);
		GameBoot.Scenes.LoadRaceWall();
		GameBoot.RunUntilScene("RaceWall_Scene");
		// Jumping to RaceWall_Intro makes exactly one tutorial challenge appear, received from the
		// primary tutorial opponent.
		TutorialChallengeListItem tutorial = Assert.Single(GameBoot.Scenes.ActiveRootObject.GetComponentsInChildren<TutorialChallengeListItem>());
		Assert.Equal(RaceWallScript.PRIMARY_TUTORIAL_OPPONENT_NAME, tutorial.playerNameMesh.text);
		Assert.Equal(eUIChallengeStatus.RECEIVED, tutorial.opponent.status);
		Assert.Contains("CHALLENGED YOU", Labels(GameBoot.Scenes.ActiveRootObject));
		Assert.DoesNotContain("YOU WON", Labels(GameBoot.Scenes.ActiveRootObject));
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
		// An unknown racer name shows the not-exists text and adds nobody.
		GameBoot.RunUntil(() => wall.userNotExistsText.active, "the not-exists text");
		wall.fieldFriendName.Text = "Bob";
		wall.SendMessage("PressButtonAddFriendByUserName");
		GameBoot.RunUntil(() => wall.userAddedText.active, "the user-added text");
		// A later successful add hides the earlier not-exists text.
		Assert.False(wall.userNotExistsText.active);

		SignIn(bob, "2001", "Bob");
		// The request stays pending, not a friendship, until Bob accepts it.
		Assert.False(GameBoot.Profile.FriendExists("Alice"));
		BRATEVELUnityHelper.Instance.NetworkManager.AcceptFriendRequest("Alice");
		GameBoot.RunUntil(() => GameBoot.Profile.FriendExists("Alice"), "Alice in Bob's friends");
		GameBoot.Scenes.LoadScene(SceneEnum.ONLINE_FRIEND_SCENE);
		GameBoot.RunUntilScene("OnlineFriend_Scene");
		// The list holds the player's own entry first, then the friend.
		Assert.Equal(new[] { "Bob", "Alice" }, GameBoot.Scenes.ActiveRootObject.GetComponentsInChildren<OnlineFriendListItem>().Select(i => i.playerNameMesh.text));

		SignIn(null, "2003", "Carol");
		BRATEVELUnityHelper.Instance.NetworkManager.GetAllFriends();
		PlayerLoop.RunSeconds(1);
		// A new racer has no friends until a request is accepted.
		Assert.Empty(GameBoot.Profile.FriendsList);
		// a request declined makes no friend
		BRATEVELUnityHelper.Instance.NetworkManager.AddFriendByUser("Bob");
		PlayerLoop.RunSeconds(1);
		SignIn(bob, "2001", "Bob");
		BRATEVELUnityHelper.Instance.NetworkManager.RejectFriendRequest("Carol");
		PlayerLoop.RunSeconds(1);
		// Rejecting the request leaves neither side a friend.
		Assert.False(GameBoot.Profile.FriendExists("Carol"));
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
		// Compared to 3 decimal places.
		Assert.Equal(time, BRATEVELSocialGamingManager.Instance.GetTopTimeFromLeaderboard(), 3);

		SignIn(null, "2002", "Bob");
		// Two boards: Global Time and Global Speed.
		GameBoot.RunUntil(() => GameBoot.Profile.LeaderboardList.Count == 2, "the boards");
		GameBoot.Scenes.LoadLeaderboardScene();
		GameBoot.RunUntilScene("Leaderboard_Scene");
		GameObject screen = GameBoot.Scenes.ActiveRootObject;
		// Sorting on Contains("Time") descending puts Time first (true after false), whatever
		// order the server gave.
		Assert.Equal(new[] { "Global Time", "Global Speed" }, screen.GetComponentsInChildren<LeaderboardListItemScript>().Select(i => i.leaderNameMesh.text).OrderByDescending(n => n.Contains("Time")));
		screen.GetComponentsInChildren<LeaderboardListItemScript>().First(i => i.leaderNameMesh.text == "Global Time").SendMessage("LeaderboardButtonPressed");
		PlayerLoop.Frame();
		PlayerLoop.Frame();
		LeaderboardEntryItemScript entry = Assert.Single(screen.GetComponentsInChildren<LeaderboardEntryItemScript>());
		Assert.Equal("1", entry.rankMesh.text);
		Assert.Equal("Alice", entry.userNameMesh.text);
		// The board keeps whole milliseconds: 12.3456 s is stored as 12345 and shown as "12.345".
		Assert.Equal(((long)(time * 1000) / 1000f).ToString(), entry.scoreMesh.text);
	}

	// The race wall, once the player's challenges and friends are on it; its list item for a racer.
	static RaceWallScript RaceWall()
	{
		GameBoot.Scenes.LoadRaceWall();
		GameBoot.RunUntilScene("RaceWall_Scene");
		RaceWallScript wall = GameBoot.Scenes.ActiveRootObject.GetComponent<RaceWallScript>();
		// The wall's private flag is read by reflection; it turns true once the server answered
		// with the challenges.
		FieldInfo challengesReturned = typeof(RaceWallScript).GetField("challengesReturnedFromServer", BindingFlags.NonPublic | BindingFlags.Instance);
		GameBoot.RunUntil(() => (bool)challengesReturned.GetValue(wall), "the race wall's challenges");
		// The two seconds after the flag let the list items be built from the answer.
		PlayerLoop.RunSeconds(2);
		return wall;
	}

	static OpponentSelectEnemyItem Item(string user)
	{
		// Single fails the test when the racer has no item or more than one.
		return GameBoot.Scenes.ActiveRootObject.GetComponent<RaceWallScript>().scrollList.GetComponentsInChildren<OpponentSelectEnemyItem>().Single(i => i.opponent.userName == user);
	}

	// A challenge sent to a racer from the race wall: the preview, then the recorded time trial.
	static void SendChallenge(string user)
	{
		RaceWall();
		// READY means no open challenge with this racer, so a new one can be sent.
		Assert.Equal(eUIChallengeStatus.READY, Item(user).opponent.status);
		Item(user).SendMessage("ChallengeButtonPressed");
		GameBoot.RunUntilScene("ChallengePreview_Scene");
		GameBoot.Scenes.ActiveRootObject.SendMessage("NextButtonPressed");
		RaceTests.DriveRace();
		// Sending a challenge is raced as a time trial whose recording becomes the challenge.
		Assert.Equal(eRaceType.TIME_TRIAL, ManagerFactory.Instance.RaceStatsManager.RaceType);
		PlayerLoop.RunSeconds(1);
	}

	[Fact]
	public void ChallengeSentNudgedAcceptedRacedAgainstTheGhostAndCollected_OthersDeletedAndDeclined()
	{
		string bob = SignIn(null, "2001", "Bob");
		string carol = SignIn(null, "2003", "Carol");
		string alice = SignIn(null, "2002", "Alice");
		BRATEVELUnityHelper.Instance.NetworkManager.AddFriendByUser("Bob");
		BRATEVELUnityHelper.Instance.NetworkManager.AddFriendByUser("Carol");
		PlayerLoop.RunSeconds(1);
		BRATEVELUnityHelper.Instance.NetworkManager.GetAllFriends();
		GameBoot.RunUntil(() => GameBoot.Profile.FriendsList.Count == 2, "Alice's friends");
		SendChallenge("Bob");
		SendChallenge("Carol");
		RaceWall();
		OpponentSelectEnemyItem toBob = Item("Bob");
		Assert.Equal(eUIChallengeStatus.SENT, toBob.opponent.status);
		Assert.True(toBob.nudgeButton.active);
		toBob.SendMessage("NudgeButtonPressed");
		Assert.True(toBob.nudgeButtonSent.active);
		Item("Carol").SendMessage("DeleteRacerButtonPressed");
		// Deleting a sent challenge puts the racer back to READY, which is why a second one can go
		// to Carol.
		GameBoot.RunUntil(() => Item("Carol").opponent.status == eUIChallengeStatus.READY, "the challenge to Carol deleted");
		SendChallenge("Carol");

		SignIn(carol, "2003", "Carol");
		RaceWall();
		Assert.Equal(eUIChallengeStatus.RECEIVED, Item("Alice").opponent.status);
		Item("Alice").SendMessage("AcceptChallengeButtonPressed");
		GameBoot.RunUntilScene("ChallengePreview_Scene");
		// Declining from the preview leaves no challenge behind.
		GameBoot.Scenes.ActiveRootObject.SendMessage("DeclineButtonPressed");
		GameBoot.RunUntilScene("RaceWall_Scene");
		Assert.Empty(GameBoot.Profile.ChallengesDict);
		RaceWall();
		// After a reload from the server the declined challenge is still gone.
		Assert.Empty(GameBoot.Profile.ChallengesDict);

		SignIn(bob, "2001", "Bob");
		RaceWall();
		OpponentSelectEnemyItem fromAlice = Item("Alice");
		Assert.Equal(eUIChallengeStatus.RECEIVED, fromAlice.opponent.status);
		// A list item's challengeId is its key in ChallengesDict.
		DRWChallenge received = GameBoot.Profile.ChallengesDict[fromAlice.opponent.challengeId];
		Assert.True(received.HasBeenNudged);
		// The recording carries gear shifts, NOS presses and snapshots; the ghost replays them.
		Assert.Contains(received.GhostRaceQueue, e => e.eventType == DRWChallenge.EVENT_TYPE_GEAR_SHIFT_STRING);
		Assert.Contains(received.GhostRaceQueue, e => e.eventType == DRWChallenge.EVENT_TYPE_NOS_PRESS_STRING);
		Assert.Contains(received.GhostRaceQueue, e => e.eventType == DRWChallenge.EVENT_TYPE_SNAPSHOT_STRING);
		fromAlice.SendMessage("AcceptChallengeButtonPressed");
		GameBoot.RunUntilScene("ChallengePreview_Scene");
		GameBoot.Scenes.ActiveRootObject.SendMessage("NextButtonPressed");
		RaceScript race = RaceTests.DriveRace();
		Assert.Equal(eRaceType.CHALLENGE, ManagerFactory.Instance.RaceStatsManager.RaceType);
		// the ghost drove Alice's recorded race (the result is decided by her recorded end time)
		Assert.IsType<GhostRaceAI>(race.RaceAIScript);
		// More than 90% of the 400 m strip shows the ghost really drove.
		Assert.True(race.OpponentScript.RacerDistance > 0.9f * GameParameters.RACE_400M, "ghost at " + race.OpponentScript.RacerDistance);
		// A tie goes to Bob: he wins when his time is at most Alice's recorded end time.
		bool bobWon = race.PlayerScript.RacerT <= received.RaceEndTime;
		Assert.Equal(bobWon, ManagerFactory.Instance.RaceStatsManager.IsRaceWon);
		PlayerLoop.RunSeconds(1);
		RaceWall();
		Assert.Equal(bobWon ? eUIChallengeStatus.WIN : eUIChallengeStatus.LOSE, Item("Alice").opponent.status);

		SignIn(alice, "2002", "Alice");
		RaceWall();
		// Alice sees the mirror of Bob's result.
		Assert.Equal(bobWon ? eUIChallengeStatus.LOSE : eUIChallengeStatus.WIN, Item("Bob").opponent.status);
		// Only the winner can collect, so Bob signs back in when he won.
		if (bobWon)
		{
			SignIn(bob, "2001", "Bob");
			RaceWall();
		}
		OpponentSelectEnemyItem winner = Item(bobWon ? "Alice" : "Bob");
		int credits = GameBoot.Profile.GameCredits;
		// The prize is read before collecting, because collecting resets the item to READY.
		int prize = GameBoot.Profile.ChallengesDict[winner.opponent.challengeId].Credits;
		Assert.True(prize > 0);
		winner.SendMessage("CollectCreditsButtonPressed");
		GameBoot.RunUntil(() => winner.opponent.status == eUIChallengeStatus.READY, "the credits collected");
		Assert.Equal(credits + prize, GameBoot.Profile.GameCredits);
		RaceWall();
		Assert.Equal(eUIChallengeStatus.READY, Item(bobWon ? "Alice" : "Bob").opponent.status);
		// Only when Alice won is she the one signed in; Carol declined her second challenge, so
		// Carol is READY again.
		if (!bobWon)
		{
			Assert.Equal(eUIChallengeStatus.READY, Item("Carol").opponent.status);
		}
	}

	[Fact]
	public void OnlineVersusRaceAgainstTheOpponentsStoredCarIsRecordedAsAnOnlineResult()
	{
		SignIn(null, "2001", "Bob");
		CarListEntry bobsCar = GameBoot.Profile.GetActiveCar();
		SignIn(null, "2002", "Alice");
		BRATEVELUnityHelper.Instance.NetworkManager.AddFriendByUser("Bob");
		PlayerLoop.RunSeconds(1);
		BRATEVELUnityHelper.Instance.NetworkManager.GetAllFriends();
		GameBoot.RunUntil(() => GameBoot.Profile.FriendsList.Count == 1, "Alice's friend");
		SendChallenge("Bob");
		RaceWall();
		Assert.Equal(eUIChallengeStatus.SENT, Item("Bob").opponent.status);
		Item("Bob").SendMessage("OpponentButtonPressed");
		GameBoot.RunUntilScene("OnlineVs_Scene");
		Assert.Equal("Bob", GameBoot.Profile.CurrentOpponentInfo.userName);
		// The opponent info comes from the challenged racer's stored active car.
		Assert.Equal(bobsCar.Id, GameBoot.Profile.CurrentOpponentInfo.itemID);
		Assert.Equal(bobsCar.NameFake, GameBoot.Profile.CurrentOpponentInfo.itemNameFake);
		// Counts before the race; the result must add to the online ones only.
		int wins = GameBoot.Profile.OnlineWins, losses = GameBoot.Profile.OnlineLosses, offline = GameBoot.Profile.OfflineWins + GameBoot.Profile.OfflineLosses;
		GameBoot.Scenes.ActiveRootObject.SendMessage("NextButtonPressed");
		Assert.Equal(bobsCar.NameFake, ManagerFactory.Instance.CarManager.CurOpponentCar.GetComponent<CarData>().FakeName);
		RaceTests.DriveRace();
		Assert.Equal(eRaceType.ONLINE, ManagerFactory.Instance.RaceStatsManager.RaceType);
		bool won = ManagerFactory.Instance.RaceStatsManager.IsRaceWon;
		Assert.Equal(wins + (won ? 1 : 0), GameBoot.Profile.OnlineWins);
		Assert.Equal(losses + (won ? 0 : 1), GameBoot.Profile.OnlineLosses);
		Assert.Equal(offline, GameBoot.Profile.OfflineWins + GameBoot.Profile.OfflineLosses);
	}

	[Fact]
	public void ChallengeStatusFollowsTheServerStatusAndASentChallengeExpiresAfterFiveDays()
	{
		GameBoot.StartTo("Garage_Scene");
		DRWProfile me = GameBoot.Profile;
		Queue<ChallengeEventData> events = new Queue<ChallengeEventData>();
		events.Enqueue(new ChallengeEventData { time = 9.5f, distance = 2501f, eventType = DRWChallenge.EVENT_TYPE_SNAPSHOT_STRING });
		string cdata = new DRWChallenge("Rival", 0.8f, 300, events, me.GetActiveCar()).Serialize().ToString();
		// A fixed now makes each challenge's age exact: modified is now minus daysOld.
		DateTime now = new DateTime(2026, 12, 10, 12, 0, 0);
		// The server sends the status as the string of its number.
		Func<string, eServerChallengeStatus, double, Challenge> challenge = (id, status, daysOld) => new Challenge(new JSONObject(
			"{\"cid\":\"" + id + "\",\"user\":\"Rival\",\"status\":\"" + (int)status + "\",\"notified\":\"0\",\"modified\":\""
			+ now.AddDays(-daysOld).ToString("yyyy-MM-dd HH:mm:ss") + "\",\"cdata\":" + cdata + "}"));
		List<Challenge> sent = new List<Challenge>
		{
			challenge("s-pending", eServerChallengeStatus.PENDING, 1),
			challenge("s-accepted", eServerChallengeStatus.ACCEPTED, 4.9),
			challenge("s-old", eServerChallengeStatus.PENDING, 5.1),
			challenge("s-old-accepted", eServerChallengeStatus.ACCEPTED, 6),
			challenge("s-won", eServerChallengeStatus.CHALLENGER_WON, 9),
			challenge("s-lost", eServerChallengeStatus.CHALLENGEE_WON, 1),
			challenge("s-invalid", eServerChallengeStatus.INVALID, 1)
		};
		List<Challenge> received = new List<Challenge>
		{
			challenge("r-pending", eServerChallengeStatus.PENDING, 9),
			challenge("r-lost", eServerChallengeStatus.CHALLENGER_WON, 1),
			challenge("r-won", eServerChallengeStatus.CHALLENGEE_WON, 1)
		};

		DRWChallenge.SaveChallengesFromServer(sent, received, now);

		Dictionary<string, eUIChallengeStatus> expected = new Dictionary<string, eUIChallengeStatus>
		{
			{ "s-pending", eUIChallengeStatus.SENT }, { "s-accepted", eUIChallengeStatus.SENT },
			{ "s-old", eUIChallengeStatus.DECLINED }, { "s-old-accepted", eUIChallengeStatus.DECLINED },
			{ "s-won", eUIChallengeStatus.WIN }, { "s-lost", eUIChallengeStatus.LOSE },
			{ "r-pending", eUIChallengeStatus.RECEIVED }, { "r-lost", eUIChallengeStatus.LOSE }, { "r-won", eUIChallengeStatus.WIN }
		};
		Assert.Equal(expected.Keys.OrderBy(k => k), me.ChallengesDict.Keys.OrderBy(k => k));
		foreach (KeyValuePair<string, eUIChallengeStatus> pair in expected)
		{
			Assert.True(pair.Value == me.ChallengesDict[pair.Key].Opponent.status, pair.Key + ": " + me.ChallengesDict[pair.Key].Opponent.status);
		}
		// 10 challenges from the server, less the invalid one.
		Assert.Equal(9, me.NumChallenges);
		// The end time comes from the last snapshot at 9.5 s; the credits are the 300 given to the
		// DRWChallenge.
		Assert.Equal(9.5f, me.ChallengesDict["r-pending"].RaceEndTime);
		Assert.Equal(300, me.ChallengesDict["r-pending"].Credits);
	}

	[Fact]
	public void AnEstimatedBestIsRankedIntoTheBoardsWhichKeepTheirSize()
	{
		// Time: lower is better; Speed: higher is better.
		foreach (string[] racer in new[] { new[] { "Ann", "10000", "250000" }, new[] { "Ben", "12000", "200000" }, new[] { "Cid", "14000", "150000" } })
		{
			// These three racers are created over HTTP, with no client of their own.
			Post("create_profile_fb", "fbid=fb" + racer[0] + "&at=t&user=" + racer[0]);
			// bratevel_id is the session the board update is posted with.
			string session = (string)JsonNode.Parse(Post("authenticate_fb", "fbid=fb" + racer[0] + "&at=t"))["bratevel_id"];
			Post("set_all_leaderboards", "bratevel_id=" + session + "&leaderboards=" + Uri.EscapeDataString(
				"{\"leaderboards\":[{\"id\":\"Global Time\",\"oval\":\"" + racer[1] + "\",\"oname\":\"Civik\"},{\"id\":\"Global Speed\",\"oval\":\"" + racer[2] + "\",\"oname\":\"Civik\"}]}"));
		}
		SignIn(null, "2001", "Dee");

		// 11000 falls between Ann's 10000 and Ben's 12000, so Dee is second and Cid drops off the
		// three-entry table.
		Assert.Equal(new[] { "Ann 1", "Dee 2", "Ben 3" }, Estimate("Global Time", "11000"));
		Assert.Equal(new[] { "Ann 1", "Dee 2", "Ben 3" }, Estimate("Global Speed", "210000"));
		// 300000 beats Ann's 250000 and takes first.
		Assert.Equal(new[] { "Dee 1", "Ann 2", "Ben 3" }, Estimate("Global Speed", "300000"));
		// 20000 is worse than all three, so the table is unchanged.
		Assert.Equal(new[] { "Ann 1", "Ben 2", "Cid 3" }, Estimate("Global Time", "20000"));
	}

	// The global table of the board as the client estimates it with the player's new best: "user rank" in order.
	static string[] Estimate(string board, string value)
	{
		List<LeaderboardTableEntry> mine = new List<LeaderboardTableEntry> { new LeaderboardTableEntry(board, board, "Civik", "", value, GameBoot.Profile.UserName) };
		IList<Leaderboard> estimated = null;
		// A failure callback fails the test at once instead of leaving the wait to time out.
		BRATEVELUnityHelper.Instance.NetworkManager.Community.GetEstimatedLeaderboardsByIds(mine, boards => estimated = boards, (error, message) => Assert.Fail(error + " " + message));
		GameBoot.RunUntil(() => estimated != null, "the estimate");
		return Assert.Single(estimated).LeaderboardTablesByRanking[Leaderboard.RankingEnum.Global].Table.Select(e => e.UserName + " " + e.Rank).ToArray();
	}

	string Post(string function, string form)
	{
		using (HttpClient client = new HttpClient())
		{
			StringContent content = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
			// Blocks on the response; the server runs in this process.
			return client.PostAsync(server.Url + function, content).Result.Content.ReadAsStringAsync().Result;
		}
	}

	[Fact]
	public void TutorialChallengeAcceptedFromTheRaceWallIsWonWithGoodInput()
	{
		GameBoot.StartTo("Garage_Scene");
		ManagerFactory.Instance.NextButtonUIFlowManager.JumpToNode(Com.BRATEVEL.UIFlow.NextButtonUIFlowEnum.RaceWall_Intro);
		GameBoot.Scenes.LoadRaceWall();
		GameBoot.RunUntilScene("RaceWall_Scene");
		// OnClick goes straight to the item's next button.
		GameBoot.Scenes.ActiveRootObject.GetComponentInChildren<TutorialChallengeListItem>().nextButton.GetComponent<tk2dButton>().OnClick();
		GameBoot.RunUntilScene("ChallengePreview_Scene");
		// RACE shows the "Connecting..." popup; the race screen must not be left under it
		GameBoot.Scenes.ActiveRootObject.transform.Find("Race button").GetComponent<tk2dButton>().OnClick();
		RaceTests.DriveRace();
		Assert.Equal(eRaceType.TUTORIAL_CHALLENGE_RECEIVE, ManagerFactory.Instance.RaceStatsManager.RaceType);
		Assert.True(ManagerFactory.Instance.RaceStatsManager.IsRaceWon);
		// Once the race is over, no "Connecting..." popup is left.
		Assert.Null(GameObject.Find("Loading online Popup(Clone)"));
	}
}
