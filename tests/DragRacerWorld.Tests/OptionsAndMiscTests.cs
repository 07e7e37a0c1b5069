using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class OptionsAndMiscTests
{
	[Fact]
	public void OptionsAreSavedInTheProfileAndComeBackAfterARestart()
	{
		// The profile starts on the Easy shifter, so the Med press below makes a visible change.
		GameBoot.StartTo("Garage_Scene");
		GameBoot.Scenes.LoadOptionsScene();
		GameBoot.RunUntilScene("Options_Scene");
		Assert.Equal(eShiftStyle.Easy, GameBoot.Profile.ShiftStyle);
		// The "On" buttons show the current state: pressing SoundOn mutes the listener and
		// pressing AlertsOn brings up the AlertsOff button.
		Press("ShifterMedButton");
		Press("SoundOnButton");
		Press("AlertsOnButton");
		Assert.Equal(eShiftStyle.Med, GameBoot.Profile.ShiftStyle);
		Assert.Equal(0f, AudioListener.volume);
		Assert.NotNull(GameObject.Find("AlertsOffButton"));
		// Start(PrefsDir) boots again on the same prefs directory, so the checks after it see only
		// what the profile saved.
		PlayerLoop.Quit();

		GameBoot.Start(GameBoot.PrefsDir);
		// Volume is put back to 1 so that the later check for 0 proves the saved sound-off setting
		// is applied again at start, not left over from before.
		AudioListener.volume = 1f;
		GameBoot.RunUntilScene("Garage_Scene");
		Assert.Equal(eShiftStyle.Med, GameBoot.Profile.ShiftStyle);
		Assert.False(GameBoot.Profile.IsSoundOn);
		Assert.False(GameBoot.Profile.IsAlertsOn);
		Assert.Equal(0f, AudioListener.volume);
		GameBoot.Scenes.LoadOptionsScene();
		GameBoot.RunUntilScene("Options_Scene");
		Assert.NotNull(GameObject.Find("SoundOffButton"));
		Assert.Null(GameObject.Find("SoundOnButton"));
		// Sprite id 1 on the medium button and 0 on the easy one show the restored selection.
		Assert.Equal(1, GameObject.Find("ShifterMedButton").GetComponent<tk2dSprite>().spriteId);
		Assert.Equal(0, GameObject.Find("ShifterEasyButton").GetComponent<tk2dSprite>().spriteId);

		// the next race shows the medium shifter
		Press("BackButton");
		GameBoot.RunUntilScene("Garage_Scene");
		GameBoot.Scenes.LoadRaceOptionsScene();
		GameBoot.RunUntilScene("RaceOptions_Scene");
		// SendMessage calls the root's handler directly, without going through a button.
		GameObject.Find("RootRaceOptions_Scene").SendMessage("RaceButtonPressed");
		GameBoot.RunUntil(() => GameBoot.Scenes.IsRaceSceneActive() && !TransitionSceneScript.transitionInProgress, "a race");
		RaceScript race = GameObject.FindWithTag("MainCamera").GetComponent<RaceScript>();
		GameBoot.RunUntil(() => race.State == eRaceState.STARTED, "the start");
		// One more frame after STARTED lets the GUI switch on the shifter background being
		// checked.
		PlayerLoop.Frame();
		GuiLayer gui = Object.FindObjectOfType<GuiLayer>();
		Assert.True(gui.shifterMediumBg.active);
		Assert.False(gui.shifterEasyBg.active);
	}

	[Fact]
	public void CachedSwrveItemsAreAppliedAtStart_GameParametersAndIAPs()
	{
		// A fresh temporary prefs directory keeps this test apart from the others; Reload makes
		// PlayerPrefs read from it.
		string prefs = Directory.CreateTempSubdirectory("drw-swrve").FullName;
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_DIR", prefs);
		PlayerPrefs.Reload();
		// The cached items are one Config entry setting START_CREDITS to 5000 and one IAP entry
		// with drp 60. If they are applied at start, the new profile has 5000 credits and the
		// first drp IAP reports 60.
		BRATEVELSaveLoadUtils.Instance.SaveEncryptedField("SWRVE.AB_RESOURCES.DATA",
			"[{\"uid\":\"Config.GameParameters\",\"item_class\":\"Config\",\"START_CREDITS\":\"5000\"}," +
			"{\"uid\":\"drw.drp.50\",\"item_class\":\"IAP\",\"drp\":\"60\"}]");
		try
		{
			GameBoot.Start(prefs);
			GameBoot.RunUntil(() => PlayerManager.HasActiveProfile, "a profile");
			Assert.Equal(5000, GameBoot.Profile.GameCredits);
			Assert.Equal(60, ManagerFactory.Instance.IAPManager.drpIaps[0].drp);
		}
		finally
		{
			// START_CREDITS and SwrveWrapper's private static swrveResources dictionary outlive
			// the test, so both are reset here, the dictionary through reflection.
			GameParameters.START_CREDITS = 3500;
			((System.Collections.IDictionary)typeof(SwrveWrapper).GetField("swrveResources", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
		}
	}

	// A race's fuel sets the local notification of a full tank while alerts are on (as they start); none once the
	// options switched them off.
	[Fact]
	public void UsingFuelRegistersTheFuelNotificationOnlyWithAlertsOn()
	{
		// The first pass keeps alerts on as they start; the second turns them off in the options
		// before racing.
		foreach (bool alerts in new[] { true, false })
		{
			GameBoot.StartTo("Garage_Scene");
			if (!alerts)
			{
				GameBoot.Scenes.LoadOptionsScene();
				GameBoot.RunUntilScene("Options_Scene");
				Press("AlertsOnButton");
			}
			// Logged captures the log during the race, and the notification call is detected by
			// its logged name.
			string log = GameBoot.Logged(() => RaceTests.QuickRace());
			// The race starts on a full tank, so it ends at 100 minus FUEL_PER_RACE.
			Assert.Equal(100 - GameParameters.FUEL_PER_RACE, GameBoot.Profile.FuelPercentage);
			Assert.Equal(alerts, log.Contains("BRATEVELLocalNotification.Instance.RegisterNotification"));
		}
	}

	// The back key in the garage asks to quit: Cancel keeps the garage, OK ends the game.
	[Fact]
	public void QuitPopupCancelKeepsTheGarageAndOKEndsTheGame()
	{
		GameBoot.StartTo("Garage_Scene");
		// Host.Execute takes text commands: "send" delivers a message or click, and "show" returns
		// the screen's text.
		Host.Execute("send BackButtonPressed");
		Assert.Contains("Are you sure you want to quit?", Host.Execute("show"));
		Host.Execute("send OnClick Cancel button");
		Assert.DoesNotContain("quit", Host.Execute("show"));
		Assert.Equal("Garage_Scene", GameBoot.Scenes.CurrentScene);

		Host.Execute("send BackButtonPressed");
		Host.Execute("send OnClick OK button");
		// OK only requests the quit; the test checks that flag rather than a scene.
		Assert.True(PlayerLoop.QuitRequested);
	}

	// A level-up asks for a rating from level 5 on.
	[Fact]
	public void ALevelUpAsksForARatingFromLevelFiveOn()
	{
		GameBoot.StartTo("Garage_Scene");
		DRWProfile profile = GameBoot.Profile;
		int[] levels = ManagerFactory.Instance.LevelsData.levelsList;
		// levels[k] is the threshold for level k. With levels[4]-1 XP, adding 1 reaches level 4
		// and gets no prompt; topping up to levels[5] reaches level 5, which prompts.
		profile.ExperiencePoints = levels[4] - 1;
		profile.RecalculateLevel();
		Assert.DoesNotContain("askForReviewNow", GameBoot.Logged(() => profile.AddBonusExperience(1)));
		Assert.Contains("askForReviewNow", GameBoot.Logged(() => profile.AddBonusExperience(levels[5] - profile.ExperiencePoints)));
		Assert.Equal(5, profile.PlayerLevel);
	}

	/// <summary>
	/// Clicks the tk2d button, then runs a frame so whatever the click started can take effect
	/// before the next check.
	/// </summary>
	static void Press(string button)
	{
		GameObject.Find(button).GetComponent<tk2dButton>().OnClick();
		PlayerLoop.Frame();
	}

	[Fact]
	public void SimulatorRacesItsPlayerPrefsStats_StrongerCarsFinishSooner()
	{
		// Nothing is booted here, so prefs, the loop and the event hub are reset by hand.
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_DIR", Directory.CreateTempSubdirectory("drw-sim").FullName);
		PlayerPrefs.Reload();
		PlayerLoop.Reset();
		GameBoot.NewEventHub();
		// The simulator reads its starting stats and per-run changes from these keys.
		PlayerPrefs.SetInt("carHP", 300);
		PlayerPrefs.SetInt("carTQ", 280);
		PlayerPrefs.SetInt("carWT", 3000);
		PlayerPrefs.SetInt("carCL", 1);
		PlayerPrefs.SetInt("hpIncrement", 50);
		PlayerPrefs.SetInt("tqIncrement", 40);
		PlayerPrefs.SetInt("wtIncrement", -100);
		PlayerPrefs.SetFloat("accelCoefficient", 1f);
		PlayerPrefs.SetFloat("accelIncrement", 0.1f);
		PlayerPrefs.SetFloat("racerDelay", 0.1f);
		PlayerPrefs.SetInt("numSimulationRuns", 3);
		List<float> times = new List<float>();
		// Records the opponent's RacerT at each race end; returning false lets the event go on to
		// any other listeners.
		BRATEVELEventManager.Instance.AddListener(race => { times.Add(((RaceScript)race).OpponentScript.RacerT); return false; }, "endRaceEvent");

		Application.LoadLevel("RaceSimulation");
		PlayerLoop.Run(20);

		// The increments are applied between runs, twice over three runs: 300+2×50=400 HP,
		// 280+2×40=360 torque, 3000−2×100=2800 weight, 1+2×0.1=1.2 accel. numSimulationRuns counts
		// down to 1.
		Assert.Equal(3, times.Count);
		Assert.True(times[0] > times[1] && times[1] > times[2], string.Join(", ", times));
		Assert.Equal(400, PlayerPrefs.GetInt("carHP"));
		Assert.Equal(360, PlayerPrefs.GetInt("carTQ"));
		Assert.Equal(2800, PlayerPrefs.GetInt("carWT"));
		Assert.Equal(1.2f, PlayerPrefs.GetFloat("accelCoefficient"), 3);
		Assert.Equal(1, PlayerPrefs.GetInt("numSimulationRuns"));
	}
}
