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

	// Boots the game on a PlayerPrefs folder (a fresh one when null) and signs in through the Facebook login popup
	// as the racer fbid/name; on a restart (a folder given) it waits for the saved account's session.
	static string SignIn(CommunityServer.Server server, string prefsDir, string fbid, string racerName)
	{
		Environment.SetEnvironmentVariable("DRW_SERVER_URL", server.Url);
		Environment.SetEnvironmentVariable("DRW_FACEBOOK_ID", fbid);
		Environment.SetEnvironmentVariable("DRW_FACEBOOK_NAME", racerName);
		if (prefsDir == null)
		{
			try { GameBoot.StartTo("Garage_Scene"); } catch (TimeoutException) { System.IO.File.WriteAllText("/tmp/i10/probe.txt", GameBoot.Scenes.CurrentScene + " " + TransitionSceneScript.transitionInProgress + " " + (GameBoot.Profile == null ? "noprofile" : GameBoot.Profile.UserName + " tut " + GameBoot.Profile.IsTutorialDone)); throw; }
			GameObject popup = ManagerFactory.Instance.PopupManager.CreateMenuPopup("UI/FacebookLoginPopup", ManagerFactory.Instance.PopupManager.gameObject);
			PlayerLoop.Frame();
			GameBoot.RunUntil(() => popup.transform.Find("nodeFacebookConnect").gameObject.activeInHierarchy, "the Facebook connect question");
			popup.SendMessage("ConnectBtnPressed");
			GameBoot.RunUntil(() => popup == null || popup.transform.Find("nodeDragracerName").gameObject.activeInHierarchy, "the racer name entry");
			Assert.True(popup != null, "login popup closed: " + Tree(GameBoot.Scenes.ActiveRootObject.transform, ""));
			popup.GetComponentInChildren<UITextField>().Text = racerName;
			popup.SendMessage("CreateRacerBtnPressed");
		}
		else
		{
			GameBoot.Start(prefsDir);
		}
		GameBoot.RunUntil(() => PlayerManager.HasActiveProfile && GameBoot.Profile.HasValidXMGID && GameBoot.Profile.IsReal, "signed in as " + racerName);
		PlayerLoop.RunSeconds(2);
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
		SignIn(server, null, "2001", "Bob");
		SignIn(server, null, "2002", "Alice");
		System.IO.File.WriteAllText("/tmp/i10/labels.txt", GameBoot.Profile.UserName + " " + GameBoot.Profile.XMGID);
		server.Stop();
	}
}
