/*
 * Loads car, wheel and single-texture car prefabs from Resources folders by name, using
 * CarDatabase to turn fake names into real ones, and destroys cars while unloading unused assets.
 * It also keeps one saved opponent car alive across scene loads, parked under this object, and
 * parks it again when endRaceEvent fires. PaintCar tints the body sprites of a car but not those
 * under window objects.
 */
using System;
using System.Collections;
using UnityEngine;

public class CarManager : MonoBehaviour
{
	[SerializeField]
	private GameObject curOpponentCar;

	public GameObject CurOpponentCar
	{
		get
		{
			return curOpponentCar;
		}
	}
	
	public int TotalPartCount
	{
		get
		{
			// Counts every value declared in CarPartsEnum and subtracts one, so an enum with 5
			// values gives 4.
			return Enum.GetValues(typeof(CarPartsEnum)).Length - 1;
		}
	}

    #region Events

    private void Start()
    {
        // Register Events
        BRATEVELEventManager.Instance.AddListener(endRaceEvent, "endRaceEvent");
    }

    void OnDestroy()
    {
		// Deregister Events
        BRATEVELEventManager.Instance.DetachListener(endRaceEvent, "endRaceEvent");
    }

    #endregion

    #region CarInfoFunctions

    /* This function creates a game object that's a car of type passed in
     * and with the attributes of car passed in 
     */
	public GameObject LoadCar(CarListEntry entry)
	{
		// The prefab path is Cars/ plus the real name, and the sprite is then rebuilt from the
		// entry's saved CarInfo.
		GameObject newCar = Instantiate(Resources.Load("Cars/" + entry.NameReal), Vector3.zero, Quaternion.identity) as GameObject;
        
        CarSprite carSprite = newCar.GetComponent<CarSprite>();
        carSprite.Deserialize(entry.CarInfo, entry.NameReal);

        CarData carData = newCar.GetComponent<CarData>();

        return newCar;
    }

    public GameObject LoadCarByName(string carName)
    {
        GameObject newCar;
        UnityEngine.Object loadedCar = Resources.Load("Cars/" + carName);
        // If no prefab exists under Cars/ for this name, an error is logged and the Aston prefab
        // is used instead, so the caller still gets a car.
        if (loadedCar == null)
        {
            Debug.LogError("Car " + carName + " could not be loaded. Please check the naming in CarDatabase and car prefab.");
            newCar = (GameObject)Instantiate(Resources.Load("Cars/" + "Aston"));
        }
        else
        {
            newCar = (GameObject)Instantiate(loadedCar);
        }
        return newCar;
    }

    public GameObject LoadCarByFakeName(string fakeName)
    {
        return this.LoadCarByName(ManagerFactory.Instance.CarDatabase.GetRealName(fakeName));
    }

    public GameObject LoadSingleTextureCar(string carName)
    {
        return Instantiate(Resources.Load("CarsSingleTexture/" + carName)) as GameObject;
    }

    public GameObject LoadWheels()
    {
        System.Collections.ArrayList wheelList = ManagerFactory.Instance.CarDatabase.getWheelList();
        // The first entry is used, and CarDatabase's initWheelInfo adds only BasicWheel to this
        // list.
        string wheelName = (string)wheelList[0];
        return Instantiate(Resources.Load("Wheels/" + wheelName)) as GameObject;
    }

	public void DestroyCar(GameObject car)
	{
		Destroy(car);
		Resources.UnloadUnusedAssets();
	}

	public void HandleSavedOpponentCar(GameObject passedOpponentCar)
	{
        // A passed car is adopted only when none is saved yet, and otherwise it is ignored. A null
        // argument just parks the current car again.
        if (curOpponentCar == null)
		{
            if (passedOpponentCar == null)
            {
                return;
            }
            curOpponentCar = passedOpponentCar;
        }

        DontDestroyOnLoad(curOpponentCar);
        curOpponentCar.transform.parent = transform;
		curOpponentCar.transform.position = new Vector3(0, 0, -1000f);
        curOpponentCar.tag = "SavedOpponentCar";
	}

    #endregion

    #region car designer functions

    public void PaintCar(GameObject car, Color carColor)
	{
		CarPart[] paintPartArray = car.GetComponentsInChildren<CarPart>();
		for (int i = 0; i < paintPartArray.Length; i++)
		{
			if (paintPartArray[i].gameObject.GetComponent<tk2dSprite> () != null && paintPartArray[i].transform.parent.name != "window" && paintPartArray[i].transform.parent.name != "windows")
				paintPartArray[i].gameObject.GetComponent<tk2dSprite>().color = carColor;
		}
	}
	#endregion


    private bool endRaceEvent(object sender)
    {
        HandleSavedOpponentCar(null);
        return false;
    }
}
