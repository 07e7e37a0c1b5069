/*
 * Prepares an online race against an opponent. Start shows the race credits and opponent name,
 * fires "RacingFriends" when the opponent is a friend, and shows difficulty bars. It then builds
 * the player's car and the opponent's car from the static serialized data. The Next button needs
 * fuel; it creates the race, reports it, hands the opponent car to the car manager and moves to a
 * random race scene.
 */
using UnityEngine;

public class RootOnlineVsScript : BRATEVELRootBase 
{
	private GameObject curOpponentCar;
	public GameObject medBar;
	public GameObject hardBar;
	public tk2dTextMesh credits;
	public tk2dTextMesh opponentNameMesh;
	public Transform playerCarPos;
	public Transform opponentCarPos;
	public StatsBarScript opponentStatsBar;
	public StatsBarScript playerStatsBar;
	
	/// <summary>
	/// Static, so it is set before this scene starts and read once in Start to build the opponent
	/// car.
	/// </summary>
	static private string opponentSerializedData;
	static public string OpponentSerializedData 
	{
		get {
			return opponentSerializedData;
		}
		set {
			opponentSerializedData = value;
		}
	}
	
	/// <summary>
	/// The opponent car's R value, set in GenerateOpponentCar and sent with the race analytics in
	/// NextButtonPressed.
	/// </summary>
	private float opponentRValue;
	
	void Awake()
	{
		// Moves the Next-button flow to the online AI node before any Start runs.
		ManagerFactory.Instance.NextButtonUIFlowManager.JumpToNode(Com.BRATEVEL.UIFlow.NextButtonUIFlowEnum.OnlineAI);
	}
	
	// Use this for initialization
	void Start () 
	{
		RaceData raceData = PlayerManager.ActiveProfile.CurrentRaceData;
		credits.text = raceData.credits.ToString();
		credits.Commit();
		
		OpponentInfo currInfo = PlayerManager.ActiveProfile.CurrentOpponentInfo;
		opponentNameMesh.text = currInfo.userName;
		opponentNameMesh.Commit();
		
		if (PlayerManager.ActiveProfile.FriendsList.Contains(currInfo.userName))
			BRATEVELEventManager.Instance.TriggerEvent("RacingFriends");
			
		// Easy hides the medium and hard bars, medium hides only the hard bar, and any other
		// difficulty leaves all bars visible.
		if (raceData.diff == RaceDifficultyEnum.eEasy) {
			medBar.transform.localScale = Vector3.zero;
			hardBar.transform.localScale = Vector3.zero;
		}
		else if (raceData.diff == RaceDifficultyEnum.eMedium)
			hardBar.transform.localScale = Vector3.zero;

		
		// setup player car
		RaceOptionsHelper.Instance.GetPlayerCar(this.gameObject, playerCarPos, playerStatsBar);
		
		// setup opponent car
		GenerateOpponentCar(OpponentSerializedData);
	}
	
	public void NextButtonPressed()
	{
		// Without fuel, the fuel popup opens and no race is created.
		if (PlayerManager.ActiveProfile.DoesHaveFuel() == true) {
			ManagerFactory.Instance.RaceStatsManager.CreateNewRace(eRaceType.ONLINE, GameParameters.RACE_400M);
			BRATEVELEventManager.Instance.TriggerEvent("OnlineRaceStarted", PlayerManager.ActiveProfile.CurrentRaceData.diff);	
			ManagerFactory.Instance.AnalyticsManager.CreateRaceData
			(eRaceType.ONLINE, PlayerManager.ActiveProfile.CurrentRaceData.diff, PlayerManager.ActiveProfile.GetActiveCar().CarStats.RValue, opponentRValue);
			loadRaceScene();
			ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
		}
		else {
			MenuEventHandler.Instance.FuelButtonPressed(this.gameObject);
		}
	}
	
	/// <summary>
	/// Replaces any existing opponent car. It resolves the real car name from the fake one in the
	/// car database and writes it back into the opponent info. The car is then loaded from the
	/// serialized data, placed at the opponent marker, and its stats feed the stats bar and
	/// opponentRValue.
	/// </summary>
	void GenerateOpponentCar(string carSerializedData)
	{
		CarDatabase entryDB = ManagerFactory.Instance.CarDatabase;
		
		if (curOpponentCar != null) {
			Destroy(curOpponentCar);
		}
		
		// get the car from database
		OpponentInfo currInfo = PlayerManager.ActiveProfile.CurrentOpponentInfo;
		currInfo.itemNameReal = entryDB.GetRealName(currInfo.itemNameFake);	
		CarListEntry curCarEntry = new CarListEntry(currInfo.itemID, currInfo.itemNameReal, currInfo.itemNameFake, carSerializedData);
		 
		curOpponentCar = ManagerFactory.Instance.CarManager.LoadCar(curCarEntry);
		curOpponentCar.transform.parent = this.transform;
		curOpponentCar.transform.position = opponentCarPos.position;
		curOpponentCar.transform.localScale = opponentCarPos.localScale;
		
		CarData carData = curOpponentCar.GetComponent<CarData>();
		opponentStatsBar.UpdateStatsBarSerialized(carData, currInfo.itemNameFake);
		opponentRValue = carData.CarStats.RValue;
	}
	
 	void loadRaceScene()
	{
		// The opponent car is handed to the car manager before this object and its children are
		// deactivated.
		ManagerFactory.Instance.CarManager.HandleSavedOpponentCar(curOpponentCar);		
		this.gameObject.SetActiveRecursively(false);
		
		// use a random number to select which scene to load next!
		int randRaceScene = Random.Range(0, GameParameters.NUM_RACE_SCENES);

		switch(randRaceScene)
		{
		case 0:
			ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.DESERT_SCENE);
			break;
		case 1:
			ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.NIGHT_SCENE);
			break;
		case 2:
			ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.DRAGSTRIP_SCENE);
			break;
		}
	}
	
	public override void BackButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadRaceWall();
	}
}
