/*
 * Prepares a daily challenge race when the scene starts. It reports the race start to the
 * challenge controller and analytics, and loads the challenge car twice by its fake name, one copy
 * under the player sprite and one under the opponent sprite. It gives both copies the same base
 * stats from the car database before starting their controllers. The player's copy gets the
 * challenge color and the opponent's a random one, and the AI delay comes from the challenge
 * discount.
 */
using UnityEngine;

public class DailyChallengeRace : RaceLayerScript {

	private void Start () {

		CarManager carManager = ManagerFactory.Instance.CarManager;
		DailyChallengeController dailyChallengeController =	ManagerFactory.Instance.DailyChallengeController;

		dailyChallengeController.DailyChallengeRaceStarted();
		ManagerFactory.Instance.AnalyticsManager.DailyChallengeRaceStarted();

		DailyChallenge currentDailyChallenge = dailyChallengeController.CurrentChallenge;
		string challengeCarName = currentDailyChallenge.CarName;
		Color challengeCarColor	= currentDailyChallenge.CarColor;
		
		GameObject playerCar = carManager.LoadCarByFakeName(challengeCarName);
		playerCar.transform.parent = playerSprite.transform;
		playerCar.transform.position = playerSprite.transform.position;
		playerCar.transform.localScale = Vector3.one;

		GameObject opponentCar = carManager.LoadCarByFakeName(challengeCarName);
		opponentCar.transform.parent = opponentSprite.transform;
		opponentCar.transform.position = opponentSprite.transform.position;
		opponentCar.transform.localScale = Vector3.one;

		// GetComponentInChildren finds the CarData of the car just parented under each sprite, so
		// the parenting above has to come first.
		CarData playerCarData = playerSprite.GetComponentInChildren<CarData>();
		CarData opponentCarData = opponentSprite.GetComponentInChildren<CarData>();

		CarDataModel dataModel = ManagerFactory.Instance.CarDatabase.GetCarDataModelByFakeName(challengeCarName);

		playerCarData.CopyData(dataModel);
		opponentCarData.CopyData(dataModel);
		// Both cars get the model's base hp, torque, weight and acceleration coefficient, so the
		// two racers end up with identical stats.
		playerCarData.CarStats.hp = opponentCarData.CarStats.hp = dataModel.CarStats.baseHp;
		playerCarData.CarStats.tq = opponentCarData.CarStats.tq = dataModel.CarStats.baseTq;
		playerCarData.CarStats.wt = opponentCarData.CarStats.wt = dataModel.CarStats.baseWt;
		playerCarData.CarStats.accelCoefficient = opponentCarData.CarStats.accelCoefficient = dataModel.CarStats.baseAccelCoefficient;
		
		playerSprite.GetComponent<CarController>().overrideStart();
		opponentSprite.GetComponent<OpponentController>().overrideStart();

		carManager.PaintCar(playerCar, challengeCarColor);

		Color randomOpponentColor = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
		carManager.PaintCar(opponentCar, randomOpponentColor);

		// With a discount of 0 the modifier is (20 + 0) / 100 = 0.2; with 80, the value of
		// DAILY_CHALLENGE_DISCOUNT_CAP, it is 1.0.
		float modifier = (20 + dailyChallengeController.DailyChallengeDiscount) / 100.0f;
		GetComponentInChildren<RaceAIScript>().Delay = ManagerFactory.Instance.SettingsManager.CalculateComputerDelay(modifier);
	}
}
