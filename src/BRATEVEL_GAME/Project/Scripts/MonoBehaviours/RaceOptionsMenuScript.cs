/*
 * Runs the offline race setup screen. Each time it is shown, it loads the player's car, restores
 * the saved difficulty slider and generates a random opponent whose R value is scaled from the
 * player's by the slider position. Releasing the slider saves the new difficulty, recomputes the
 * computer delay and replaces the opponent. Pressing race, if the profile has fuel, records a new
 * standard race and analytics, hands the opponent to the car manager and moves to a randomly
 * chosen race scene. Awake registers the object as preloaded, and Start keeps it across scene
 * loads and deactivates it, so only later activations run the OnEnable setup.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaceOptionsMenuScript : BRATEVELRootBase
{
	public UISlider diffSlider;
	public SpriteText diffText;
	public Transform opponentCarPosition;
	public tk2dTextMesh creditsAmount;
	public Transform playerCarTransform;
	private GameObject curOpponentCar;
	private GameObject curPlayerCar;
	public StatsBarScript opponentStatsBar;
	public StatsBarScript playerStatsBar;
	/// <summary>
	/// Set by each difficulty band in GenerateOpponentCar and passed on to credits and analytics.
	/// </summary>
	private RaceDifficultyEnum curDifficulty;
	private int opponentCarRankIndex;
	private int playerCarRankIndex;
	private string playerRank;
	private bool isInit;
	private CarStats playerStats;
	/// <summary>
	/// Untuned opponent R value from the last generation, kept so RaceButtonPressed can report it
	/// to analytics.
	/// </summary>
	private float curOpponentRValue;

	private void Awake()
	{
		ManagerFactory.Instance.SceneManager.AddPreloadedScene(gameObject);
	}
	
	private void Start()
	{
		// Unity calls OnEnable before Start on the first activation, so that call sees isInit
		// false and skips setup; every later enable runs it.
		isInit = true;
		DontDestroyOnLoad(gameObject);
		gameObject.SetActiveRecursively(false);
	}

	private void OnEnable()
	{
		if (isInit)
		{
			curPlayerCar = RaceOptionsHelper.Instance.GetPlayerCar(gameObject, playerCarTransform, playerStatsBar);
			playerStats = curPlayerCar.GetComponentInChildren<CarData>().CarStats;
			playerRank = playerStats.LetterRank(false);
			playerCarRankIndex = playerStats.CarRankIndex(false);
			diffSlider.AddInputDelegate(diffSliderValueChanged);
			diffSlider.Value = PlayerManager.ActiveProfile.OfflineDifficulty;
			// Writes back the value the slider now holds, so the profile and the slider agree.
			PlayerManager.ActiveProfile.OfflineDifficulty = diffSlider.Value;
			// Maps the slider value v from OFFLINE_RACE_DELAY_MIN at v = 0 up to 1 at v = 1 and
			// raises the result to OFFLINE_RACE_DELAY_CURVE; at v = 1 the argument is always 1.
			ManagerFactory.Instance.SettingsManager.CalculateComputerDelay(Mathf.Pow(diffSlider.Value + GameParameters.OFFLINE_RACE_DELAY_MIN * (1f - diffSlider.Value), GameParameters.OFFLINE_RACE_DELAY_CURVE));
			GenerateOpponentCar();
		}
	}

	private void OnDisable()
	{
		// The player car is built again on every enable, so each showing releases its previous
		// copy.
		if (curPlayerCar != null)
		{
			Destroy(curPlayerCar);
		}
		Resources.UnloadUnusedAssets();
	}

	private void diffSliderValueChanged(ref POINTER_INFO ptr)
	{
		// Acts only on release, on or off the slider, so dragging does not regenerate the opponent
		// at every step.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			PlayerManager.ActiveProfile.OfflineDifficulty = diffSlider.Value;
			ManagerFactory.Instance.SettingsManager.CalculateComputerDelay(Mathf.Pow(diffSlider.Value + GameParameters.OFFLINE_RACE_DELAY_MIN * (1f - diffSlider.Value), GameParameters.OFFLINE_RACE_DELAY_CURVE));
			GenerateOpponentCar();
		}
	}

	/// <summary>
	/// Splits 0..1 into OFFLINE_RACE_RANK_SPREAD equal steps: the first step is one rank below the
	/// player, the second is the same rank, and step k from 3 upwards gives player index + k - 2.
	/// With a spread of 5 and a value of 0.5, the step is 0.2, 0.5 is above 0.4, so rank 3 matches
	/// and the opponent is one rank above the player.
	/// </summary>
	private void setOpponentRank(float difficultyValue)
	{
		float rankStep = 1f / GameParameters.OFFLINE_RACE_RANK_SPREAD;
		if (difficultyValue <= rankStep * 1f)
		{
			opponentCarRankIndex = playerCarRankIndex - 1;
			diffText.Text = playerRank + " VS " + playerStats.LetterRank(opponentCarRankIndex);
			curDifficulty = RaceDifficultyEnum.eEasy;
		}
		else if (difficultyValue <= rankStep * 2f)
		{
			opponentCarRankIndex = playerCarRankIndex;
			diffText.Text = playerRank + " VS " + playerStats.LetterRank(opponentCarRankIndex);
			curDifficulty = RaceDifficultyEnum.eMedium;
		}
		else
		{
			for (float rank = 3f; rank <= GameParameters.OFFLINE_RACE_RANK_SPREAD; rank += 1f)
			{
				if (difficultyValue <= rankStep * rank)
				{
					curDifficulty = (RaceDifficultyEnum)(int)(playerCarRankIndex + rank - 2f);
					opponentCarRankIndex = (int)curDifficulty;
					diffText.Text = playerRank + " VS " + playerStats.LetterRank(opponentCarRankIndex);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Picks the opponent's R value as a multiple of the player's, interpolated piecewise over
	/// three slider bands, then loads a random car of the matching rank and tunes its stats toward
	/// that value.
	/// </summary>
	private void GenerateOpponentCar()
	{
		float difficulty = diffSlider.Value;
		float opponentRValue = playerStats.RValue;
		if (difficulty <= GameParameters.OFFLINE_RACE_EASY_PERCENT)
		{
			// Slider 0 gives OFFLINE_RACE_MAX_R_MULTIPLIER and the band's top gives the easy
			// multiplier; a slider at half of OFFLINE_RACE_EASY_PERCENT lands halfway between the
			// two.
			opponentRValue = Mathf.Lerp(GameParameters.OFFLINE_RACE_MAX_R_MULTIPLIER, GameParameters.OFFLINE_RACE_EASY_R_MULTIPLIER, difficulty / GameParameters.OFFLINE_RACE_EASY_PERCENT) * playerStats.RValue;
			curDifficulty = RaceDifficultyEnum.eEasy;
		}
		else if (difficulty <= GameParameters.OFFLINE_RACE_MEDIUM_PERCENT)
		{
			opponentRValue = Mathf.Lerp(GameParameters.OFFLINE_RACE_EASY_R_MULTIPLIER, GameParameters.OFFLINE_RACE_MEDIUM_R_MULTIPLIER, (difficulty - GameParameters.OFFLINE_RACE_EASY_PERCENT) / (GameParameters.OFFLINE_RACE_MEDIUM_PERCENT - GameParameters.OFFLINE_RACE_EASY_PERCENT)) * playerStats.RValue;
			curDifficulty = RaceDifficultyEnum.eMedium;
		}
		else
		{
			opponentRValue = Mathf.Lerp(GameParameters.OFFLINE_RACE_MEDIUM_R_MULTIPLIER, GameParameters.OFFLINE_RACE_MIN_R_MULTIPLIER, (difficulty - GameParameters.OFFLINE_RACE_MEDIUM_PERCENT) / (1f - GameParameters.OFFLINE_RACE_MEDIUM_PERCENT)) * playerStats.RValue;
			curDifficulty = RaceDifficultyEnum.eHard;
		}
		curOpponentRValue = opponentRValue;
		CarDatabase carDatabase = ManagerFactory.Instance.CarDatabase;
		// Ranks are computed within the class of the player's active car, so the opponent comes
		// from the same class.
		string carClassByRealName = carDatabase.getCarClassByRealName(PlayerManager.ActiveProfile.GetActiveCar().NameReal);
		opponentCarRankIndex = ManagerFactory.Instance.CarDatabase.CalculateCarRankIndex(opponentRValue, carClassByRealName);
		diffText.Text = playerRank + " VS " + playerStats.LetterRank(opponentCarRankIndex);
		List<string> carListByRank = carDatabase.getCarListByRank(carClassByRealName, opponentCarRankIndex);
		// The int overload excludes the upper bound, so index runs from 0 to Count - 1; the list
		// must not be empty, because index 0 is read.
		int index = Random.Range(0, carListByRank.Count);
		if (curOpponentCar != null)
		{
			Destroy(curOpponentCar);
		}
		curOpponentCar = ManagerFactory.Instance.CarManager.LoadCarByName(carListByRank[index]);
		// Parenting to this object makes the opponent show and hide with the menu.
		curOpponentCar.transform.parent = base.transform;
		curOpponentCar.transform.position = opponentCarPosition.position;
		curOpponentCar.transform.localScale = opponentCarPosition.localScale;
		// One random colour is used for all body sprites. Parts without a tk2dSprite and parts
		// under a "window" or "windows" parent keep their own colour.
		Color color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
		CarPart[] carParts = curOpponentCar.GetComponentsInChildren<CarPart>();
		for (int i = 0; i < carParts.Length; i++)
		{
			if (!(carParts[i].gameObject.GetComponent<tk2dSprite>() == null) && !carParts[i].transform.parent.name.Equals("window") && !carParts[i].transform.parent.name.Equals("windows"))
			{
				carParts[i].gameObject.GetComponent<tk2dSprite>().color = color;
			}
		}
		CarData carData = curOpponentCar.GetComponent<CarData>();
		CarDataModel carDataModelByRealName = carDatabase.GetCarDataModelByRealName(carListByRank[index]);
		// Base data is copied first, so the tuning below starts from the catalogue values.
		carData.CopyData(carDataModelByRealName);
		CarStats carStats = carData.CarStats;
		// This is how far the target rank lies above the car's own rank. With a difference of 2,
		// weight drops by a random 0 to 65 below baseWt.
		int rankDifference = opponentCarRankIndex - carStats.CarRankIndex(true, carClassByRealName);
		carStats.wt = carStats.baseWt - Random.Range(0, rankDifference * 33);
		// hpShare is the horsepower fraction of hp plus torque, jittered by up to ±5%. Each of hp
		// and tq is inversely proportional to opponentRValue times the other's share, and each is
		// capped at its maximum.
		float hpShare = carStats.baseHp / (carStats.baseHp + carStats.baseTq) * Random.Range(0.95f, 1.05f);
		float tqShare = 1f - hpShare;
		float tqRatio = hpShare * opponentRValue;
		float hpRatio = tqShare * opponentRValue;
		carStats.hp = Mathf.Min(GameParameters.MAX_HP, carStats.wt * (GameParameters.CAR_RATIO_A / tqRatio));
		carStats.tq = Mathf.Min(GameParameters.MAX_TQ, carStats.wt * (GameParameters.CAR_RATIO_B / hpRatio));
		carStats.accelCoefficient = carStats.baseAccelCoefficient;
		opponentStatsBar.UpdateStatsBarSerialized(carData, carListByRank[index]);
		// Credits use the tuned car's RValue, not the target value.
		creditsAmount.text = PlayerManager.ActiveProfile.CalculateCredits(carStats.RValue, curDifficulty, diffSlider.Value).ToString();
		// tk2dTextMesh shows new text only after Commit.
		creditsAmount.Commit();
	}

	private void RaceButtonPressed()
	{
		if (PlayerManager.ActiveProfile.DoesHaveFuel())
		{
			ManagerFactory.Instance.RaceStatsManager.CreateNewRace(eRaceType.STANDARD, GameParameters.RACE_400M);
			// The event carries the rank gap between opponent and player.
			BRATEVELEventManager.Instance.TriggerEvent("OfflineRaceStarted", opponentCarRankIndex - playerCarRankIndex);
			ManagerFactory.Instance.AnalyticsManager.CreateRaceData(eRaceType.STANDARD, curDifficulty, diffSlider.Value, playerStats.RValue, curOpponentRValue);
			// The int Range returns 0 to NUM_RACE_SCENES - 1; cases 0 to 2 each pick a scene.
			switch (Random.Range(0, GameParameters.NUM_RACE_SCENES))
			{
				case 0:
					LoadDesertScene();
					break;
				case 1:
					LoadNightScene();
					break;
				case 2:
					LoadDragStripScene();
					break;
			}
		}
		else
		{
			MenuEventHandler.Instance.FuelButtonPressed(gameObject);
		}
	}

	/// <summary>
	/// Each loader first gives the opponent car to the car manager, then deactivates this menu, so
	/// OnDisable runs before the transition.
	/// </summary>
	private void LoadNightScene()
	{
		ManagerFactory.Instance.CarManager.HandleSavedOpponentCar(curOpponentCar);
		gameObject.SetActiveRecursively(false);
		ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.NIGHT_SCENE);
	}

	private void LoadDesertScene()
	{
		ManagerFactory.Instance.CarManager.HandleSavedOpponentCar(curOpponentCar);
		gameObject.SetActiveRecursively(false);
		ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.DESERT_SCENE);
	}

	private void LoadDragStripScene()
	{
		ManagerFactory.Instance.CarManager.HandleSavedOpponentCar(curOpponentCar);
		gameObject.SetActiveRecursively(false);
		ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.DRAGSTRIP_SCENE);
	}

	public override void BackButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadGarageScene();
	}
}
