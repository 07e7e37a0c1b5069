/*
 * These tests boot to the garage through GameBoot and then play races through the race screen's
 * buttons, FingerGestures events and direct RacerScript setters, checking shift grades, start
 * bonuses, results and payouts. The helpers chain together: PressRace loads race options and
 * presses Race, RaceScreen waits for the race scene once its transition ends, and DriveRace plays
 * from there to the post-race screen. Grades are caught with listeners on BRATEVELEventManager;
 * GameBoot.Start installs a new event hub, so listeners from one test do not reach the next. Some
 * tests drive screens with Host.Execute text commands and read the text that "show" returns.
 */
using UnityEngine;
using Xunit;

public class RaceTests
{
	// Boots to the garage with a tutorial done and a car of the player's own.
	static DRWProfile BootWithCar()
	{
		// The car object is loaded only to build its data and serialized sprite for RecoverCar
		// under the id "car1"; it is destroyed afterwards, and the profile keeps the recovered
		// entry.
		GameBoot.StartTo("Garage_Scene");
		DRWProfile profile = GameBoot.Profile;
		GameObject car = ManagerFactory.Instance.CarManager.LoadCarByName("Honda Civic");
		car.GetComponent<CarData>().CopyData(ManagerFactory.Instance.CarDatabase.GetCarDataModelByRealName("Honda Civic"));
		profile.RecoverCar("Honda Civic", "Civik Type S", car.GetComponent<CarSprite>().Serialize().ToString(), "car1");
		profile.ActiveCarId = "car1";
		Object.Destroy(car);
		return profile;
	}

	static GameObject Root(string scene)
	{
		// Each screen has a root object named "Root" plus the scene name, for example
		// RootPostRace_Scene.
		return GameObject.Find("Root" + scene);
	}

	static void Press(string button)
	{
		// A press is a Hold followed by a Release, which counts as a click.
		UIButton b = GameObject.Find(button).GetComponent<UIButton>();
		b.Hold();
		b.Release();
	}

	// The race options' race button.
	static void PressRace()
	{
		GameBoot.Scenes.LoadRaceOptionsScene();
		GameBoot.RunUntilScene("RaceOptions_Scene");
		Root("RaceOptions_Scene").SendMessage("RaceButtonPressed");
	}

	internal static RaceScript QuickRace()
	{
		PressRace();
		return RaceScreen();
	}

	static RaceScript RaceScreen()
	{
		GameBoot.RunUntil(() => GameBoot.Scenes.IsRaceSceneActive() && !TransitionSceneScript.transitionInProgress, "a race screen");
		// The race logic sits on the main camera.
		return GameObject.FindWithTag("MainCamera").GetComponent<RaceScript>();
	}

	static void Swipe(float x, float fromY, float toY)
	{
		// Raises a move and then a lift of finger 0 at (x, toY). On the Easy shifter this counts
		// as a swipe up.
		FingerGestures.RaiseFingerMove(0, new Vector2(x, toY));
		FingerGestures.RaiseFingerUp(0, new Vector2(x, toY));
	}

	// Drives a race from its screen to the post-race screen: gas held to the perfect band at the lights, an up-shift
	// (a swipe up on the Easy shifter) at each blue RPM, NOS from second gear.
	internal static RaceScript DriveRace()
	{
		RaceScript race = RaceScreen();
		RacerScript player = race.PlayerScript;
		UIButton gas = GameObject.Find("gasButton").GetComponent<UIButton>();
		// While the lights run, gas is held below WHEELIE_PERFECT_RPM and let go at or above it,
		// so the RPM stays around the perfect start band when the light turns green.
		while (race.State == eRaceState.STARTING)
		{
			if (player.RPM < GameParameters.WHEELIE_PERFECT_RPM)
			{
				gas.Hold();
			}
			else
			{
				gas.Release();
			}
			PlayerLoop.Frame();
		}
		GameBoot.RunUntil(() =>
		{
			// Checked every frame: at or above the band, and below top gear, one up-shift. A
			// second swipe cannot come before the RPM climbs again.
			if (player.RPM >= GameParameters.WHEELIE_PERFECT_RPM && player.Gear < GameParameters.NUM_GEARS)
			{
				Swipe(900, 150, 200);
			}
			// Nitrous is pressed once, in second gear, if it is neither used nor held.
			if (player.Gear == 2 && !player.IsNosUsed && !player.IsNosPressed)
			{
				Press("nosButton");
			}
			return Root("PostRace_Scene") != null && !TransitionSceneScript.transitionInProgress;
		}, "the post-race screen");
		return race;
	}

	[Fact]
	public void QuickRaceWonWithGoodShiftsPaysCreditsAndXpAndUsesFuel()
	{
		DRWProfile profile = BootWithCar();
		int credits = profile.GameCredits;
		int xp = profile.ExperiencePoints;
		// Goals met during the race pay their own credits, and the before and after values of
		// CrEarnedAchievements account for them.
		int goalCredits = profile.CrEarnedAchievements;
		profile.OfflineDifficulty = 0.5f;
		PressRace();
		string shifts = "";
		foreach (string grade in new[] { "earlyShift", "goodShift", "perfectShift", "lateShift", "badShift" })
		{
			// The lambda captures the foreach variable, which is new on each pass, so each
			// listener appends its own grade name.
			BRATEVELEventManager.Instance.AddListener(sender => { shifts += grade + " "; return false; }, grade);
		}

		DriveRace();

		// Only perfect shifts, between three and five of them; any other grade breaks the pattern.
		Assert.Matches("^(perfectShift ){3,5}$", shifts);
		Assert.True(ManagerFactory.Instance.RaceStatsManager.IsRaceWon);
		Assert.True(profile.CurrentRaceData.credits > 0);
		Assert.Equal(credits + profile.CurrentRaceData.credits + profile.CrEarnedAchievements - goalCredits, profile.GameCredits);
		// BASE_XP 100 + XP_MULTIPLIER 25 x level 1; a goal met on the way may add its own XP
		Assert.Equal(125, profile.CurrentRaceData.xp);
		Assert.True(profile.ExperiencePoints >= xp + 125);
		// The profile starts with a full tank of 100, so one race leaves 100 - FUEL_PER_RACE.
		Assert.Equal(100 - GameParameters.FUEL_PER_RACE, profile.FuelPercentage);
		Assert.Equal(profile.CurrentRaceData.credits.ToString(), GameObject.Find("RootPostRace_Scene/crEarned").GetComponent<tk2dTextMesh>().text);
	}

	static tk2dButtonWithIndex CareerIcon(int index)
	{
		// Returns the first icon with this index, or null when none matches.
		foreach (tk2dButtonWithIndex icon in Root("CareerMode_Scene").GetComponentsInChildren<tk2dButtonWithIndex>())
		{
			if (icon.index == index)
			{
				return icon;
			}
		}
		return null;
	}

	[Fact]
	public void CareerWinOverOpponentOneUnlocksTwoAndLockedOpponentsAreRefused()
	{
		DRWProfile profile = BootWithCar();
		// the race wall's career entry: its NEXT opens the career screen on the next opponent, and the wall goes off
		GameBoot.Scenes.LoadRaceWall();
		GameBoot.RunUntilScene("RaceWall_Scene");
		// Host commands name an event and an object; NEXT on the race wall opens the career screen
		// on the next opponent.
		Host.Execute("send OnClick Next button");
		GameBoot.RunUntilScene("CareerMode_Scene");
		string screen = Host.Execute("show");
		Assert.Contains("opponentNameText: Rookie Rick", screen);
		// The first opponent's info is shown, and the wall's "Next opponent" entry is gone.
		Assert.DoesNotContain("Next opponent", screen);
		Root("CareerMode_Scene").SendMessage("RaceButtonOpponentInfoPressed");
		Root("CareerMode_Scene").SendMessage("RaceButtonRacerVsOpponentPressed");
		DriveRace();

		Assert.True(ManagerFactory.Instance.RaceStatsManager.IsRaceWon);
		// The win moves the career progress from opponent 1 to 2.
		Assert.Equal(2, profile.CareerModeOpponentProgressNumber);
		Root("PostRace_Scene").SendMessage("CareerModeButtonPressed");
		GameBoot.RunUntilScene("CareerMode_Scene");
		// Only the next opponent is unlocked: icon 2 is enabled and icon 3 is still disabled.
		Assert.False(CareerIcon(2).ButtonDisabled);
		Assert.True(CareerIcon(3).ButtonDisabled);
	}

	// The ladder's icons pressed through the host: the third (locked) opens nothing to race, the first its opponent.
	[Fact]
	public void LockedCareerOpponentPressedOpensNoRace()
	{
		GameBoot.StartTo("Garage_Scene");
		GameBoot.Scenes.LoadCareerModeScene(SceneEnum.GARAGE_SCENE);
		GameBoot.RunUntilScene("CareerMode_Scene");

		// Host confirms the click on the third icon, but no opponent info appears afterwards.
		Assert.Equal("sent OnClick to racer 1(Clone).tk2dButtonWithIndex", Host.Execute("send OnClick racer 1(Clone)#3"));
		Assert.DoesNotContain("opponentNameText", Host.Execute("show"));
		Host.Execute("send OnClick racer 1(Clone)#1");
		Assert.Contains("opponentNameText: Rookie Rick", Host.Execute("show"));
	}

	[Fact]
	public void TutorialPromptsGasShiftAndNosThenEndsDone()
	{
		// Without flags, the new profile has not done the tutorial, so the splash leads into it.
		GameBoot.Start();
		GameBoot.RunUntilScene("Tutorial_Scene");
		RaceScript race = GameObject.FindWithTag("MainCamera").GetComponent<RaceScript>();
		TutorialScript tutorial = race.GetComponent<TutorialScript>();
		// Time is stopped while the first prompt waits for gas.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Press Gas", GameObject.Find("SimplePopup(Clone)/MessageBoxTitle").GetComponent<SpriteText>().Text);

		Press("gasButton");
		GameBoot.RunUntil(() => GameObject.FindWithTag("shifterEasyKnob") != null, "the green light and the shifter");
		PlayerLoop.Frame();
		// The test swipes once per frame until fifth gear.
		while (race.PlayerScript.Gear < 5)
		{
			Swipe(900, 150, 200);
			PlayerLoop.Frame();
		}
		GameBoot.RunUntil(() => tutorial.TutorialState == eTutorialState.NOS_PRESSING, "the boost prompt");
		Press("nosButton");
		GameBoot.RunUntil(() => Root("PostRace_Scene") != null && !TransitionSceneScript.transitionInProgress, "the post-race screen");

		Assert.True(GameBoot.Profile.IsTutorialDone);
		// The tutorial pays nothing beyond the starting credits.
		Assert.Equal(GameParameters.START_CREDITS, GameBoot.Profile.GameCredits);
	}

	[Fact]
	public void LevelUpAtTheThresholdAddsTheBonusAndShowsThePopup()
	{
		DRWProfile profile = BootWithCar();
		// One XP below the level-2 threshold, with half a tank, so the refill to 100 shows.
		profile.ExperiencePoints = ManagerFactory.Instance.LevelsData.levelsList[2] - 1;
		profile.FuelPercentage = 50;
		int nos = profile.NitrousCount;
		int drp = profile.PremiumCredits;

		profile.AddExperience();
		PlayerLoop.Frame();

		Assert.Equal(2, profile.PlayerLevel);
		Assert.Equal(nos + GameParameters.LEVEL_UP_NITROUS, profile.NitrousCount);
		Assert.Equal(drp + GameParameters.LEVEL_UP_DRP, profile.PremiumCredits);
		Assert.Equal(100, profile.FuelPercentage);
		Assert.Equal("2", GameObject.Find("LevelUp(Clone)/levelNumberLabel").GetComponent<tk2dTextMesh>().text);
	}

	// The player's racer of a quick race screen (the race scene's racer with the starter car under it), before the lights.
	static RacerScript Racer()
	{
		return QuickRace().PlayerScript;
	}

	[Fact]
	public void UpShiftsAreGradedByTheRpmBands()
	{
		GameBoot.StartTo("Garage_Scene");
		RacerScript racer = Racer();
		string grade = null;
		foreach (string name in new[] { "earlyShift", "goodShift", "perfectShift", "lateShift", "badShift", "downShift" })
		{
			string n = name;
			BRATEVELEventManager.Instance.AddListener(sender => { grade = n; return false; }, n);
		}
		// Up-shift bands, read from the table: up to 0.75 early, 0.76 good, 0.8 and 0.81 perfect,
		// 0.82 to 0.91 late, 0.93 bad.
		float[] rpms = { 0.5f, 0.75f, 0.76f, 0.8f, 0.81f, 0.82f, 0.91f, 0.93f };
		string[] grades = { "earlyShift", "earlyShift", "goodShift", "perfectShift", "perfectShift", "lateShift", "lateShift", "badShift" };
		for (int i = 0; i < rpms.Length; i++)
		{
			racer.RPM = rpms[i];
			// Going from first to second gear grades an up-shift. Going back to first raises
			// downShift and resets the gear for the next case.
			racer.setGear(2);
			Assert.Equal(grades[i] + " at " + rpms[i], grade + " at " + rpms[i]);
			racer.setGear(1);
			Assert.Equal("downShift", grade);
		}
	}

	[Fact]
	public void TheStartBonusFollowsTheRpmAtGreen()
	{
		GameBoot.StartTo("Garage_Scene");
		// Start bands, read from the table: up to 0.75 Okay, 0.76 and 0.8 Good, 0.81 and 0.82
		// Perfect, 0.83 and above BurnOut.
		float[] rpms = { 0.5f, 0.75f, 0.76f, 0.8f, 0.81f, 0.82f, 0.83f, 1f };
		RacerScript.RaceStartType[] bonuses =
		{
			RacerScript.RaceStartType.Okay, RacerScript.RaceStartType.Okay, RacerScript.RaceStartType.Good, RacerScript.RaceStartType.Good,
			RacerScript.RaceStartType.Perfect, RacerScript.RaceStartType.Perfect, RacerScript.RaceStartType.BurnOut, RacerScript.RaceStartType.BurnOut
		};
		RacerScript racer = Racer();
		for (int i = 0; i < rpms.Length; i++)
		{
			racer.RPM = rpms[i];
			racer.checkStartBonus();
			Assert.Equal(bonuses[i] + " at " + rpms[i], racer.RaceStartBonus + " at " + rpms[i]);
			// Only a burnout sets BonusAccel to BURNOUT_ACCEL_BONUS.
			Assert.Equal(bonuses[i] == RacerScript.RaceStartType.BurnOut, racer.BonusAccel == GameParameters.BURNOUT_ACCEL_BONUS);
		}
	}

	[Fact]
	public void TheRacerFurtherDownTheStripWinsEvenWhenBothCross()
	{
		DRWProfile profile = BootWithCar();
		int credits = profile.GameCredits;
		RaceScript race = QuickRace();
		GameBoot.RunUntil(() => race.State == eRaceState.STARTED, "the green light");

		// Both racers are past the finish line; the result goes by distance, and the opponent is
		// one unit further.
		race.PlayerScript.RacerDistance = race.Length + 1;
		race.OpponentScript.RacerDistance = race.Length + 2;
		GameBoot.RunUntil(() => Root("PostRace_Scene") != null && !TransitionSceneScript.transitionInProgress, "the post-race screen");

		Assert.Equal(eRaceResult.LOST_RACE, race.Result);
		Assert.False(ManagerFactory.Instance.RaceStatsManager.IsRaceWon);
		// Achievements are not counted here; the test checks that a loss still adds its own race
		// credits.
		Assert.Equal(credits + profile.CurrentRaceData.credits, profile.GameCredits);
		Assert.Equal("--.---", GameObject.Find("RootPostRace_Scene/timeandSpeed/timeAndSpeedObj/raceTimeLabel").GetComponent<tk2dTextMesh>().text);
	}

	[Fact]
	public void TooLittleFuelOpensTheFuelStoreAndNosWithNoneLeftDoesNothing()
	{
		DRWProfile profile = BootWithCar();
		profile.FuelPercentage = GameParameters.FUEL_PER_RACE - 1;
		PressRace();
		// Fuel one short of a race: after 60 frames the store is open instead of a race, and no
		// fuel was taken.
		PlayerLoop.Run(60);
		Assert.NotNull(Root("Store_Scene"));
		Assert.False(GameBoot.Scenes.IsRaceSceneActive());
		Assert.Equal(GameParameters.FUEL_PER_RACE - 1, profile.FuelPercentage);

		profile.FuelPercentage = 100;
		profile.NitrousCount = 0;
		RaceScript race = QuickRace();
		GameBoot.RunUntil(() => race.State == eRaceState.STARTED && GameObject.FindWithTag("shifterEasyKnob") != null, "the green light");
		PlayerLoop.Frame();
		Swipe(900, 150, 200);
		// The swipe went through: second gear, so the nitrous press is made where it would
		// otherwise work.
		Assert.Equal(2, race.PlayerScript.Gear);
		Press("nosButton");
		Assert.False(race.PlayerScript.IsNosPressed);
		Assert.Equal(0, profile.NitrousCount);
	}

	[Fact]
	public void MediumShifterFollowsTheHPattern()
	{
		// The Med style is set on the profile that BootWithCar returns, before the race screen is
		// built.
		BootWithCar().ShiftStyle = eShiftStyle.Med;
		RaceScript race = QuickRace();
		GameBoot.RunUntil(() => GameObject.FindWithTag("shifterMediumKnob") != null, "the green light and the shifter");
		PlayerLoop.Frame();
		// knob at (880, 300): down, up-right, down, up-right, down; then up again from sixth is fifth
		float[] xs = { 880, 930, 930, 980, 980, 980 }, ys = { 250, 320, 250, 320, 250, 320 };
		int[] gears = { 2, 3, 4, 5, 6, 5 };
		for (int i = 0; i < xs.Length; i++)
		{
			FingerGestures.RaiseFingerMove(0, new Vector2(xs[i], ys[i]));
			FingerGestures.RaiseFingerUp(0, new Vector2(xs[i], ys[i]));
			Assert.Equal(gears[i], race.PlayerScript.Gear);
		}
	}

	[Fact]
	public void TheComputerBehindThePlayerFromThirdGearUsesItsNitrousAndAheadReleasesIt()
	{
		BootWithCar();
		RaceScript race = QuickRace();
		GameBoot.RunUntil(() => race.State == eRaceState.STARTED, "the green light");
		RacerScript computer = race.OpponentScript;
		GameBoot.RunUntil(() =>
		{
			// The player is placed 100 ahead on every frame until the computer presses nitrous.
			race.PlayerScript.RacerDistance = computer.RacerDistance + 100; // the player ahead
			return computer.IsNosPressed;
		}, "the computer's nitrous");
		Assert.True(computer.Gear > 2);

		GameBoot.RunUntil(() =>
		{
			// The computer is then placed ahead on every frame until it lets go.
			race.PlayerScript.RacerDistance = computer.RacerDistance - 100; // the computer ahead
			return !computer.IsNosPressed;
		}, "the computer's nitrous released");
		Assert.True(computer.NOS > 0); // released with some left, not burnt out
	}

	[Fact]
	public void LostRaceShowsItsOwnThirtyPercentXp()
	{
		DRWProfile profile = BootWithCar();
		// This AddExperience call adds the level-1 win of 125 XP, which the post-race screen must
		// not show for this race.
		profile.AddExperience(); // a won race's 125 XP, shown before
		RaceScript race = QuickRace();
		GameBoot.RunUntil(() => race.State == eRaceState.STARTED, "the green light");

		race.OpponentScript.RacerDistance = race.Length + 1;
		GameBoot.RunUntil(() => Root("PostRace_Scene") != null && !TransitionSceneScript.transitionInProgress, "the post-race screen");

		Assert.False(ManagerFactory.Instance.RaceStatsManager.IsRaceWon);
		// A loss earns 30 percent of 125, which is 37.5, shown as 37.
		Assert.Equal("37", GameObject.Find("RootPostRace_Scene/xpEarned").GetComponent<tk2dTextMesh>().text);
	}
}
