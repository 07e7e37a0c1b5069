/*
 * Tests daily challenge rewards and discounts, and how goals are paid, saved and replaced. Tests
 * that need today's challenge start a CommunityServer.Server in process, hand its Url to the game
 * through DRW_SERVER_URL, and in finally stop it and clear the variable, so no later test is
 * pointed at a stopped server. Goal tests read active and completed ids from the profile's
 * GoalController, sorted so list order does not matter. Popups are found by their clone names and
 * closed by sending OKPressed, with a frame run between popups so the next one can come up.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DailyAndGoalsTests
{
	/// <summary>
	/// Read through ManagerFactory.Instance on each use, so it follows whatever instance the
	/// current boot made.
	/// </summary>
	static DailyChallengeController Daily { get { return ManagerFactory.Instance.DailyChallengeController; } }

	static GameObject Popup(string name)
	{
		// The first object named with the "(Clone)" suffix, or null, so callers can poll it with
		// RunUntil.
		return UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == name + "(Clone)");
	}

	static string Title(GameObject popup)
	{
		return popup.transform.Find("MessageBoxTitle").GetComponent<SpriteText>().Text;
	}

	static CommunityServer.Server StartServer()
	{
		CommunityServer.Server server = new CommunityServer.Server();
		server.Start(0);
		// The Url is read after Start and handed to the game, which reads DRW_SERVER_URL.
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
			// Opening the garage fetches today's challenge. The loop gives up after MAX_FRAMES.
			GameBoot.RunUntil(() => Daily.CurrentChallenge != null, "today's challenge fetched by the garage");
			GameBoot.Scenes.LoadRaceWall();
			GameBoot.RunUntilScene("RaceWall_Scene");
			// GetComponentsInChildren with true includes inactive items. The last daily challenge
			// item on the race wall is used.
			GameObject entry = GameBoot.Scenes.ActiveRootObject.GetComponentsInChildren<RaceWallDailyChallengeItemScript>(true).Last().gameObject;
			// what the entry's RACE button does
			Daily.GetDailyChallengeFromServer(entry, true, true);
			GameBoot.RunUntil(() => Popup("Daily Challenge time standard Popup Green surround") != null, "the start popup");
			GameObject start = Popup("Daily Challenge time standard Popup Green surround");
			Assert.Equal("Race a " + Daily.DailyChallengeCarName + " and win!", start.transform.Find("MessageBoxMessage").GetComponent<SpriteText>().Text);
			// Fuel is read before the race. It is equal afterwards, so a daily challenge race
			// costs no fuel.
			int fuel = GameBoot.Profile.FuelPercentage;
			PlayerLoop.Frame();
			start.SendMessage("OKPressed");
			// OK on the start popup sets the race type at once, before any frame runs.
			Assert.Equal(eRaceType.DAILY_CHALLENGE, ManagerFactory.Instance.RaceStatsManager.RaceType);
			int credits = GameBoot.Profile.GameCredits;
			RaceTests.DriveRace();
			Assert.True(ManagerFactory.Instance.RaceStatsManager.IsRaceWon);
			Assert.Equal(fuel, GameBoot.Profile.FuelPercentage);
			// A first win raises the discount from 0 to 10.
			Assert.Equal(10, Daily.DailyChallengeDiscount);
			// day 2 of the challenge now: 2 x 100 CR, and 50 CR for the goal "Win your first race."
			Assert.Equal(credits + GameParameters.DAILY_CHALLENGE_CR_REWARD * 2 + 50, GameBoot.Profile.GameCredits);

			// the win popup offers the car at 10% off
			PlayerLoop.Frame();
			GameObject win = Popup("Daily Challenge Popup Green surround");
			Assert.Equal("Daily Challenge Complete", Title(win));
			Assert.Equal("10%", win.transform.Find("percentageOff").GetComponent<tk2dTextMesh>().text);
			// Both currencies are set to 1000000 by the chained assignment, so the offer cannot
			// fail on funds.
			GameBoot.Profile.GameCredits = GameBoot.Profile.PremiumCredits = 1000000;
			win.SendMessage("OKPressed");
			PlayerLoop.Frame();
			// the race's goal popup was queued behind it, the purchase offer comes next
			GameObject goal = Popup("PopupDialogNoCancel");
			Assert.Equal("Goal Completed!", Title(goal));
			goal.SendMessage("OKPressed");
			PlayerLoop.Frame();
			GameObject offer = Popup("Daily Challenge Popup");
			CarStats stats = ManagerFactory.Instance.CarDatabase.GetCarDataModelByFakeName(Daily.DailyChallengeCarName).CarStats;
			// For example, a cost of 20000 gives 0.9 × 20000 = 18000, and the cast drops any
			// fraction.
			int price = (int)(0.9f * stats.CalculateCostIfCarHigherLevelThanPlayer());
			Assert.StartsWith("Would you like to purchase " + Daily.DailyChallengeCarName + " for " + price, Title(offer));
			PlayerLoop.Frame();
			offer.SendMessage("OKPressed");
			// the game takes the offer's price in CR, whatever the car's currency
			Assert.Equal(1000000 - price, GameBoot.Profile.GameCredits);
			Assert.Equal(2, GameBoot.Profile.GetPurchasedCars().Count);
			// Buying the car resets the discount to 0.
			Assert.Equal(0, Daily.DailyChallengeDiscount);
		}
		finally
		{
			server.Stop();
			// Cleared so later tests do not keep pointing at a stopped server.
			Environment.SetEnvironmentVariable("DRW_SERVER_URL", null);
		}
	}

	static string[] ActiveGoals()
	{
		// Sorted by id, so the assertions compare sets of goals regardless of order.
		return GameBoot.Profile.GoalController.ActiveGoals.Select(g => g.Id).OrderBy(id => id).ToArray();
	}

	[Fact]
	public void GoalCompletedPaysAndIsSaved()
	{
		// Start is used instead of StartTo so the "Goal Completed!" popup is not closed
		// automatically. With seenStarterPacks false, the starter pack screen comes up and the
		// free pack is taken.
		GameBoot.Start(null, true, false, GameBoot.FREE_STARTER_PACK);
		GameBoot.RunUntilScene("Garage_Scene");
		PlayerLoop.Frame();
		// One frame in the garage lets the goal popup become the active one.
		GameObject popup = ManagerFactory.Instance.PopupManager.ActivePopup;
		Assert.Equal("Goal Completed!", Title(popup));
		Assert.Equal("Purchase 1 car.\n\nYou earned 50CR and 50XP!!", popup.transform.Find("MessageBoxMessage").GetComponent<SpriteText>().Text);
		Assert.Equal(50, GameBoot.Profile.CrEarnedAchievements);
		Assert.Equal(50, GameBoot.Profile.ExperiencePoints);
		// The completed id is written into the serialized game data, the data a restart reads
		// back.
		Assert.Equal("Buy1Car", JSONObject.GetString(GameBoot.Profile.SerializeGameData().GetField(DRWProtocol.GOALS_COMPLETED)));
	}

	[Fact]
	public void CompletedGoalsStayCompletedAfterARestartAndThreeOthersRun()
	{
		GameBoot.StartTo("Garage_Scene");
		Assert.Equal(new[] { "PurchaseLevel1Upgrade", "ReachLevel2", "WinFirstRace" }, ActiveGoals());
		int credits = GameBoot.Profile.GameCredits;

		PlayerLoop.Quit();
		// A restart on the same folder. No goal reset is expected: the active and completed ids
		// come back unchanged.
		GameBoot.Start(GameBoot.PrefsDir);
		GameBoot.RunUntilScene("Garage_Scene");
		Assert.Equal(new[] { "PurchaseLevel1Upgrade", "ReachLevel2", "WinFirstRace" }, ActiveGoals());
		Assert.Equal("Buy1Car", GameBoot.Profile.GoalController.GetCompletedIds());
		// a new car does not pay Buy1Car again
		BRATEVELEventManager.Instance.TriggerEvent("NewCarPurchased", "Dodge Viper");
		// Firing NewCarPurchased again leaves the credits unchanged, so a completed goal does not
		// pay twice.
		Assert.Equal(credits, GameBoot.Profile.GameCredits);
	}

	[Fact]
	public void DailyChallengeDiscountStopsAt80()
	{
		CommunityServer.Server server = StartServer();
		try
		{
			GameBoot.StartTo("Garage_Scene");
			GameBoot.RunUntil(() => Daily.CurrentChallenge != null, "today's challenge fetched by the garage");
			// Nine wins give discounts of 10, 20, up to 80, then 80 again, since Math.Min caps 90
			// at 80.
			for (int win = 1; win <= 9; win++)
			{
				Daily.Complete(true);
				Assert.Equal(Math.Min(10 * win, 80), Daily.DailyChallengeDiscount);
			}
			// The day counter counts all nine wins even though the discount stopped at 80.
			Assert.Equal(9, Daily.DailyChallengeDayCompleted);
			// A lost challenge leaves the capped discount at 80.
			Daily.Complete(false);
			Assert.Equal(80, Daily.DailyChallengeDiscount);
		}
		finally
		{
			server.Stop();
			Environment.SetEnvironmentVariable("DRW_SERVER_URL", null);
		}
	}

	[Fact]
	public void ThreeGoalsRunAndTheNextStartsWhenOneIsCompleted()
	{
		GameBoot.StartTo("Garage_Scene");
		// the starter car completed Buy1Car: the next goal in the list took its place
		Assert.Equal(new[] { "PurchaseLevel1Upgrade", "ReachLevel2", "WinFirstRace" }, ActiveGoals());
		Assert.Equal(3, GameBoot.Profile.GoalController.NumActiveGoals);

		// a level up completes ReachLevel2 (and the XP of its bonus does not complete ReachLevel5)
		GameBoot.Profile.AddBonusExperience(ManagerFactory.Instance.LevelsData.levelsList[2] - GameBoot.Profile.ExperiencePoints);
		// Three frames let the level-up complete ReachLevel2 and start BeatBestTime in its place.
		PlayerLoop.Run(3);
		Assert.Equal(new[] { "BeatBestTime", "PurchaseLevel1Upgrade", "WinFirstRace" }, ActiveGoals());
		// The completed ids are split, sorted and joined, so the order in which goals completed
		// does not matter.
		Assert.Equal("Buy1Car,ReachLevel2", string.Join(",", GameBoot.Profile.GoalController.GetCompletedIds().Split(',').OrderBy(id => id)));
	}

	[Fact]
	public void BackFromTheStoreAfterTheDailyChallengePaysNothingAndItsPopupComesBack()
	{
		CommunityServer.Server server = StartServer();
		try
		{
			GameBoot.StartTo("Garage_Scene");
			GameBoot.RunUntil(() => Daily.CurrentChallenge != null, "today's challenge fetched by the garage");
			// Shows the start popup directly instead of going through the race wall.
			Daily.ShowDailyChallengePopup();
			PlayerLoop.Frame();
			Popup("Daily Challenge time standard Popup Green surround").SendMessage("OKPressed");
			RaceTests.DriveRace();
			// Credits are read after the race, so the equality later shows the trip to the store
			// and back pays nothing more.
			int credits = GameBoot.Profile.GameCredits;
			PlayerLoop.Frame();
			// Buy Car, the goal's OK, then Get DRP: not enough DRP for the car
			Popup("Daily Challenge Popup Green surround").SendMessage("OKPressed");
			PlayerLoop.Frame();
			Popup("PopupDialogNoCancel").SendMessage("OKPressed");
			PlayerLoop.Frame();
			// Not enough DRP for the car gives "Purchase Failed", whose OK leads to the store.
			Assert.Equal("Purchase Failed", Title(Popup("PopupDialog")));
			Popup("PopupDialog").SendMessage("OKPressed");
			GameBoot.RunUntilScene("Store_Scene");

			GameObject.Find("RootStore_Scene").SendMessage("BackButtonPressed");
			PlayerLoop.Frame();
			// Back from the store lands on PostRace_Scene after one frame, with the discount still
			// 10 and the win popup shown again.
			Assert.Equal("PostRace_Scene", GameBoot.Scenes.CurrentScene);
			Assert.Equal(credits, GameBoot.Profile.GameCredits);
			Assert.Equal(10, Daily.DailyChallengeDiscount);
			Assert.Equal("Daily Challenge Complete", Title(Popup("Daily Challenge Popup Green surround")));
		}
		finally
		{
			server.Stop();
			Environment.SetEnvironmentVariable("DRW_SERVER_URL", null);
		}
	}
}
