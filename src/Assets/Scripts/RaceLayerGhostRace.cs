using UnityEngine;

public class RaceLayerGhostRace : RaceLayerScript
{

	// Use this for initialization
	void Start ()
	{
		LoadPlayerCar();
		
		//Load Car object from race manager data
		CarListEntry ghostCar = (CarListEntry)ManagerFactory.Instance.RaceStatsManager.GetParameter ("challengeCarEntry");
		
		
		// The player car is set up before the opponent car is loaded.
		playerSprite.GetComponent<CarController> ().overrideStart ();
		
		GameObject loadedOpponentCar = ManagerFactory.Instance.CarManager.LoadCar (ghostCar);
		// Parented first, then the scale is reset and the world position copied, so the car sits
		// exactly on the opponent sprite.
		loadedOpponentCar.transform.parent = opponentSprite.transform;
		loadedOpponentCar.transform.localScale = Vector3.one;
		loadedOpponentCar.transform.position = opponentSprite.transform.position;

		// Remove the race ai and add the ghost race ai
		opponentSprite.GetComponent<RaceAIScript>().enabled = false;
		opponentSprite.GetComponent<GhostRaceAI>().enabled = true;

		OpponentController oc = opponentSprite.GetComponent<OpponentController>();
		// The ghost flag is set before overrideStart is called.
		oc.IsGhostRace = true;
		oc.overrideStart ();
	}
}
