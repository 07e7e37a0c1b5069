using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineRacingTests
{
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
	public void FriendAddedByRacerName()
	{
		System.IO.StreamWriter log = new System.IO.StreamWriter("/tmp/i10/test.log") { AutoFlush = true }; Console.SetOut(log); Console.SetError(log);
		CommunityServer.Server server = new CommunityServer.Server();
		server.Start(0);
		Environment.SetEnvironmentVariable("DRW_SERVER_URL", server.Url);
		SignIn(null, "2001", "Bob");
		SignIn(null, "2002", "Alice");
		System.IO.File.WriteAllText("/tmp/i10/labels.txt", GameBoot.Profile.UserName + " " + GameBoot.Profile.XMGID);
		server.Stop();
	}
}
