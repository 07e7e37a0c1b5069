using UnityEngine;
using Xunit;

public class RaceTests
{
	// Boots to the garage with a tutorial done and a car of the player's own.
	static DRWProfile BootWithCar()
	{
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
		return GameObject.Find("Root" + scene);
	}

	static void Press(string button)
	{
		UIButton b = GameObject.Find(button).GetComponent<UIButton>();
		b.Hold();
		b.Release();
	}

	static void Swipe(float x, float fromY, float toY)
	{
		FingerGestures.RaiseFingerMove(0, new Vector2(x, toY));
		FingerGestures.RaiseFingerUp(0, new Vector2(x, toY));
	}

	// Drives a race from its screen to the post-race screen: gas held to the perfect band at the lights, an up-shift
	// (a swipe up on the Easy shifter) at each blue RPM, NOS from second gear.
	internal static RaceScript DriveRace()
	{
		GameBoot.RunUntil(() => GameBoot.Scenes.IsRaceSceneActive() && !TransitionSceneScript.transitionInProgress, "a race screen");
		RaceScript race = GameObject.FindWithTag("MainCamera").GetComponent<RaceScript>();
		RacerScript player = race.PlayerScript;
		UIButton gas = GameObject.Find("gasButton").GetComponent<UIButton>();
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
			if (player.RPM >= GameParameters.WHEELIE_PERFECT_RPM && player.Gear < GameParameters.NUM_GEARS)
			{
				Swipe(900, 150, 200);
			}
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
		int goalCredits = profile.CrEarnedAchievements;
		profile.OfflineDifficulty = 0.5f;
		GameBoot.Scenes.LoadRaceOptionsScene();
		GameBoot.RunUntilScene("RaceOptions_Scene");
		Root("RaceOptions_Scene").SendMessage("RaceButtonPressed");
		string shifts = "";
		foreach (string grade in new[] { "earlyShift", "goodShift", "perfectShift", "lateShift", "badShift" })
		{
			BRATEVELEventManager.Instance.AddListener(sender => { shifts += grade + " "; return false; }, grade);
		}

		DriveRace();

		Assert.Matches("^(perfectShift ){3,5}$", shifts);
		Assert.True(ManagerFactory.Instance.RaceStatsManager.IsRaceWon);
		Assert.True(profile.CurrentRaceData.credits > 0);
		Assert.Equal(credits + profile.CurrentRaceData.credits + profile.CrEarnedAchievements - goalCredits, profile.GameCredits);
		// BASE_XP 100 + XP_MULTIPLIER 25 x level 1; a goal met on the way may add its own XP
		Assert.Equal(125, profile.CurrentRaceData.xp);
		Assert.True(profile.ExperiencePoints >= xp + 125);
		Assert.Equal(100 - GameParameters.FUEL_PER_RACE, profile.FuelPercentage);
		Assert.Equal(profile.CurrentRaceData.credits.ToString(), GameObject.Find("RootPostRace_Scene/crEarned").GetComponent<tk2dTextMesh>().text);
	}
}
