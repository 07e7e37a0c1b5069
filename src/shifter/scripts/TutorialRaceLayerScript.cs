/*
 * Sets up the tutorial race cars. It loads a player car and an opponent car by name, attaches each
 * under its sprite and runs its controller's overrideStart. It then copies the player's hp, tq and
 * wt onto the opponent so those stats match, and recolors both cars.
 */
using UnityEngine;

public class TutorialRaceLayerScript : RaceLayerScript
{
	
	void Start()
	{
	    CarManager carManager = ManagerFactory.Instance.CarManager;
	    GameObject playerCarPrefab = carManager.LoadCarByName("Lamborghini Gallardo");
	    // Parenting the car, moving it to the sprite's position and resetting its scale places it
	    // exactly on its sprite.
	    playerCarPrefab.transform.parent = playerSprite.transform;
	    playerCarPrefab.transform.position = playerSprite.transform.position;
	    playerCarPrefab.transform.localScale = Vector3.one;
	    playerSprite.GetComponent<CarController>().overrideStart();
	
	    GameObject opponentCarPrefab = carManager.LoadCarByName("Dodge Viper");
	    opponentCarPrefab.transform.parent = opponentSprite.transform;
	    opponentCarPrefab.transform.position = opponentSprite.transform.position;
	    opponentCarPrefab.transform.localScale = Vector3.one;
	    opponentSprite.GetComponent<OpponentController>().overrideStart();
	
	    // Set hp, tq and weight of opponent to player values
	    CarData playerData = playerSprite.GetComponentInChildren<CarData>();
	    CarStats playerStats = playerData.CarStats;
	    CarData opponentData = opponentSprite.GetComponentInChildren<CarData>();
	    CarStats opponentStats = opponentData.CarStats;
	    opponentStats.hp = playerStats.hp;
	    opponentStats.tq = playerStats.tq;
	    opponentStats.wt = playerStats.wt;
	
	    // Turn the opponent Dodge Viper different color
	    CarPart[] opponentCarParts = opponentCarPrefab.GetComponentsInChildren<CarPart>();
	    foreach (CarPart part in opponentCarParts)
	    {
	        part.gameObject.GetComponent<tk2dSprite>().color = Color.yellow;
	    }
	
	    // Turn the windows color to gray
	    GameObject playerWindow = GameObject.Find("RootBg/Opponent/Dodge Viper(Clone)/body/window/window");
	    // The path must match the opponent car's hierarchy, or Find returns null and this line
	    // throws. This runs after the yellow loop, so the window ends gray even if it is also a
	    // car part.
	    tk2dSprite spriteWindow = playerWindow.GetComponentInChildren<tk2dSprite>();
	    spriteWindow.color = Color.gray;
	
	    // Turn the player Lamborghini to red
	    CarPart[] playerCarParts = playerCarPrefab.GetComponentsInChildren<CarPart>();
	    foreach (CarPart part in playerCarParts)
	    {
	        part.gameObject.GetComponent<tk2dSprite>().color = Color.red;
	    }
	}
}
