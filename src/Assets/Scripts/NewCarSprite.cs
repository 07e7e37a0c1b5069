/*
 * Gives access to a car's child parts named leftWheel, rightWheel and body, each looked up on
 * first use and then cached, and turns them about the Z axis. The body is set to an absolute
 * angle, while the wheels are rotated by increments. Wheel objects passed to addLeftWheel or
 * addRightWheel are parented under these child parts.
 */
using UnityEngine;

public class NewCarSprite : MonoBehaviour {
	private GameObject carLeftWheel = null;
	public GameObject CarLeftWheel {
		get {
			// FindChild returns null for a missing child, so reading gameObject from it throws; a
			// car needs all three children.
			if(carLeftWheel == null)
			{
				carLeftWheel = transform.FindChild("leftWheel").gameObject;
				
			}
			return carLeftWheel;
		}
		private set {
			carLeftWheel = value;
		}
	}
	
	private GameObject carRightWheel = null;
	public GameObject CarRightWheel {
		get {
			if(carRightWheel == null)
			{
				carRightWheel = transform.FindChild("rightWheel").gameObject;				
			}
			return carRightWheel;
		}
		private set {
			carRightWheel = value;
		}
	}
	
	private GameObject carBody = null;
	public GameObject CarBody {
		get {
			if(carBody == null)
			{
				carBody = transform.FindChild("body").gameObject;
			}
			return carBody;
		}
	}
	
	
	protected float carWidth;
	public float CarWidth {
		get {
			return carWidth;
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	public void addLeftWheel(GameObject leftW)
	{
		// The parent is set first, then the wheel is moved to the child part's world position.
		leftW.transform.parent = CarLeftWheel.transform;
		leftW.transform.position = CarLeftWheel.transform.position;
		leftW.transform.localScale = CarLeftWheel.transform.localScale;
	}
	
	public void addRightWheel(GameObject rightW)
	{
		rightW.transform.parent = CarRightWheel.transform;
		rightW.transform.position = CarRightWheel.transform.position;
		rightW.transform.localScale = CarRightWheel.transform.localScale;
	}
	
	public void RotateAroundZ(GameObject obj, float deg)
	{
		// Only z is replaced; the x and y Euler angles are kept.
		Vector3 euler = obj.transform.eulerAngles;
		euler.z = deg;
		obj.transform.eulerAngles = euler;
	}
	
	private void RotateAroundZIncrementally(GameObject obj, float deg)
	{
		Vector3 euler = obj.transform.eulerAngles;
		// The sum wraps with %, which keeps the sign in C#: 350 + 20 = 370 becomes 10, while -30
		// stays -30.
		euler.z +=deg;
		euler.z = euler.z%360;
		obj.transform.eulerAngles = euler;
	}
	
	public void rotateWholeCar(float deg)
	{
	}
	
	public void setBodyRotation(float deg)
	{
		RotateAroundZ(CarBody, deg);
	}
	
	public void rotateLeftWheel(float deg)
	{
		RotateAroundZIncrementally(CarLeftWheel, deg);
	}
	
	public void rotateRightWheel(float deg)
	{
		RotateAroundZIncrementally(CarRightWheel, deg);
	}
	
	
	
}
