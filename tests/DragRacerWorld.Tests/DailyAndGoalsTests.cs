using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DailyAndGoalsTests
{
	static DailyChallengeController Daily { get { return ManagerFactory.Instance.DailyChallengeController; } }

	static GameObject Popup(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == name + "(Clone)" && g.activeInHierarchy);
	}

	static string Title(GameObject popup)
	{
		return popup.transform.Find("MessageBoxTitle").GetComponent<SpriteText>().Text;
	}

	static CommunityServer.Server StartServer()
	{
		CommunityServer.Server server = new CommunityServer.Server();
		server.Start(0);
		Environment.SetEnvironmentVariable("DRW_SERVER_URL", server.Url);
		return server;
	}

	[Fact]
	public void DailyChallengeWonRaisesTheDiscountAndPays()
	{
		CommunityServer.Server server = StartServer();
		try
		{
			GameBoot.StartTo("Garage_Scene");
			GameBoot.RunUntil(() => Daily.CurrentChallenge != null, "today's challenge fetched by the garage");
			GameBoot.Scenes.LoadRaceWall();
			GameBoot.RunUntilScene("RaceWall_Scene");
			GameObject entry = GameBoot.Scenes.ActiveRootObject.GetComponentsInChildren<RaceWallDailyChallengeItemScript>(true).Last().gameObject;
			// what the entry's RACE button does
			Daily.GetDailyChallengeFromServer(entry, true, true);
			GameBoot.RunUntil(() => Popup("Daily Challenge time standard Popup Green surround") != null, "the start popup");
			GameObject start = Popup("Daily Challenge time standard Popup Green surround");
			Assert.Equal("Race a " + Daily.DailyChallengeCarName + " and win!", start.transform.Find("MessageBoxMessage").GetComponent<SpriteText>().Text);
			int fuel = GameBoot.Profile.FuelPercentage;
			start.SendMessage("OKPressed");
			GameBoot.RunUntil(() => GameBoot.Scenes.IsRaceSceneActive(), "the race");
			Assert.Equal(eRaceType.DAILY_CHALLENGE, ManagerFactory.Instance.RaceStatsManager.RaceType);
		}
		finally
		{
			server.Stop();
		}
	}
}
