/*
 * A singleton, created eagerly through a private constructor and a static field, builds the
 * player's car for the race options screen. GetPlayerCar loads the active profile car, parents it
 * under the root, copies the marker's world position and local scale, and refreshes the stats bar
 * from the car's CarData and real name.
 */
using UnityEngine;

public class RaceOptionsHelper
{
	/// the singleton instance
    private RaceOptionsHelper() {}
    private static RaceOptionsHelper _instance = new RaceOptionsHelper();
    public static RaceOptionsHelper Instance
    {
        get { return _instance; }
    }
	
	public GameObject GetPlayerCar(GameObject rootObject, Transform playerCarTransform, StatsBarScript playerStatsBar)
    {
		// create and place the player car
        DRWProfile profile = PlayerManager.ActiveProfile;
		CarListEntry playerCarEntry = profile.GetActiveCar();
		GameObject playerCar = ManagerFactory.Instance.CarManager.LoadCar(playerCarEntry);
		playerCar.transform.parent = rootObject.transform;
		playerCar.transform.position = new Vector3(playerCarTransform.position.x, playerCarTransform.position.y, playerCarTransform.position.z);
		// Set after parenting, so the marker's local scale becomes the car's scale relative to the
		// root.
		playerCar.transform.localScale = playerCarTransform.localScale;
        playerStatsBar.UpdateStatsBarSerialized(playerCar.GetComponentInChildren<CarData>(), playerCarEntry.NameReal );

        return playerCar;
    }
}
