/*
 * Manages a car sprite's child parts. It finds the leftWheel, rightWheel, body and base children
 * by name on first use and caches them. It attaches wheel objects to the wheel anchors and rotates
 * the whole car, the body and base, or each wheel about Z. It also converts the car to and from
 * JSON, combining every CarPartList under the body with the CarData under the car and the real
 * name looked up from the fake name.
 */
using System.Collections;
using UnityEngine;

public class CarSprite : MonoBehaviour {
	private int carWins, carLosses;
	private float m400, m1000, m2500;
	private bool isDrivable = false;
	
	private GameObject carLeftWheel;

	public GameObject CarLeftWheel	{
		get    	{
	        // The child is looked up lazily and cached. If no child named leftWheel exists,
	        // FindChild returns null and reading gameObject throws. The other three part
	        // properties follow the same pattern.
	        if (carLeftWheel == null) {
				carLeftWheel = transform.FindChild("leftWheel").gameObject;
			}

			return carLeftWheel;
		}
	    private set    {
	        carLeftWheel = value;
	    }
	}
	
	private GameObject carRightWheel;
	public GameObject CarRightWheel {
		get {		
			if(carRightWheel == null) {
				carRightWheel = transform.FindChild("rightWheel").gameObject;
			}
			return carRightWheel;
		}
		private set {
			carRightWheel = value;
		}
	}
	
	private GameObject carBody;
	public GameObject CarBody {
		get {
			if(carBody == null) {
				carBody = transform.FindChild("body").gameObject;
			}
			return carBody;
		}
	}
	
	private GameObject carBase;
	public GameObject CarBase {
		get {
			if(carBase == null) {
				carBase = transform.FindChild("base").gameObject;
			}
			return carBase;
		}
	}
	
	protected float carWidth;
	public float CarWidth { 
		get	{ 
			return carWidth; 
		} 
	}
	

	void Awake () {
	}

	void Start () {
	}
	
	public void addLeftWheel(GameObject leftW) {
		leftW.transform.parent = CarLeftWheel.transform;
		leftW.transform.position = CarLeftWheel.transform.position;
		// Setting the parent keeps world scale, so local scale is reset to one to take on the
		// anchor's scale; the wheel is also moved onto the anchor's world position.
		leftW.transform.localScale = Vector3.one;
	}
	
	public void addRightWheel(GameObject rightW) {
		rightW.transform.parent = CarRightWheel.transform;
		rightW.transform.position = CarRightWheel.transform.position;
		rightW.transform.localScale = Vector3.one;
	}
	
	public JSONObject Serialize() {
		var car = new JSONObject(JSONObject.Type.OBJECT);
        var carBodyParts = new JSONObject(JSONObject.Type.ARRAY);
		
		var l = new System.Collections.ArrayList();
	    l.AddRange(this.CarBody.GetComponentsInChildren<CarPartList>());
		
		foreach (CarPartList cpl in l) {
		    carBodyParts.Add(cpl.Serialize());
		}
		
        car.AddField(DRWProtocol.CAR_BODY_PARTS, carBodyParts);
		
		CarData carData = this.transform.GetComponentInChildren<CarData>();
		car.AddField(DRWProtocol.CAR_DATA, carData.Serialize());
		
		car.AddField(DRWProtocol.CAR_NAME_REAL, ManagerFactory.Instance.CarDatabase.GetRealName(carData.FakeName));
		
		return car;
	}
	
	public void Deserialize(string carStr, string realCarName) {
		// An empty string leaves the car unchanged. Any other string is expected to parse to JSON
		// holding CAR_DATA and CAR_BODY_PARTS fields.
		if (!carStr.Equals(string.Empty)) {
		    System.Collections.ArrayList l = new System.Collections.ArrayList();
		    l.AddRange(this.CarBody.GetComponentsInChildren<CarPartList>());
			
			// There's some bug in the profile where some car's begins and ends with "
			carStr = carStr.TrimStart(new char[]{'\"'}).TrimEnd(new char[]{'\"'});
			
			JSONObject carJson = new JSONObject(carStr);
			JSONObject carDataJson = carJson.GetField(DRWProtocol.CAR_DATA);
			
			CarData carData = this.transform.GetComponentInChildren<CarData>();
			carData.Deserialize(carDataJson, realCarName);

			JSONObject carBodyPartsJson = carJson.GetField(DRWProtocol.CAR_BODY_PARTS);
			
			// Each serialized part list goes to the first CarPartList under the body whose
			// ListName matches. Entries with no match are skipped, and part lists with no entry
			// keep their current state.
			foreach(JSONObject bodyPartJson in carBodyPartsJson.list) {
				string listName = bodyPartJson.GetField(DRWProtocol.CAR_PART_LIST_NAME).str;
				
				// Find the object that match the correct bodypart
				foreach(CarPartList bodyPart in l) {
					if(listName.Equals(bodyPart.ListName)) {
						bodyPart.Deserialize(bodyPartJson);
						break;
					}
				}
			}
		}
	}
	
	public void RotateAroundZ(GameObject obj, float deg) {
		Vector3 correctRotation = obj.transform.eulerAngles;
		correctRotation.z = deg;
		obj.transform.eulerAngles = correctRotation;
	}
	
	private void RotateAroundZIncrementally(GameObject obj, float deg) {
		Vector3 correctRotation = obj.transform.eulerAngles;
		correctRotation.z += deg;
		// Wraps the sum, e.g. 350 + 20 = 370 becomes 10. C# % keeps the sign, so a negative sum
		// such as 10 - 30 = -20 stays -20.
		correctRotation.z = correctRotation.z % 360;
		obj.transform.eulerAngles = correctRotation;
	}
	
	public void rotateWholeCar(float deg) {
		RotateAroundZ(gameObject, deg);
	}
	
	public void setBodyRotation(float deg) {
		//added these two lines for the top speed issue, as the rotation of the entire car
		//does not seem to correlate to the rotation of the axis of each car
		RotateAroundZ(CarBody, deg);
		RotateAroundZ(CarBase, deg);
	}
	
	public void rotateLeftWheel(float deg) {
		RotateAroundZIncrementally(CarLeftWheel, deg);
	}
	
	public void rotateRightWheel(float deg ) {
		RotateAroundZIncrementally(CarRightWheel, deg);
	}		
} 
