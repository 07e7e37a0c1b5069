/*
 * Sets up a two-car race: the player's car and the opponent's car are attached under tagged sprite
 * anchors, and the opponent is then lined up against the player before both controllers start.
 * Awake caches the tagged objects. Start hides the shifter backgrounds, loads the player car and
 * attaches the opponent car that the car manager already holds. It then measures both cars' frame
 * sprites and bumper widths and moves the opponent anchor by half the size difference, scaled by
 * the anchor's x scale. The controllers' overrideStart calls come last, so they see cars that are
 * already placed.
 */
using UnityEngine;

public class RaceLayerScript : MonoBehaviour
{
	protected GameObject playerSprite;
	protected GameObject opponentSprite;
	protected GameObject shifterEasyBg;
	protected GameObject shifterMediumBg;

	private void Awake()
	{
		// FindWithTag gives null when no active object has the tag; only the shifter backgrounds
		// are null-checked, so the two sprite tags must exist in the scene.
		playerSprite = GameObject.FindWithTag("playerSprite");
		opponentSprite = GameObject.FindWithTag("opponentSprite");
		shifterEasyBg = GameObject.FindWithTag("shifterEasyBg");
		shifterMediumBg = GameObject.FindWithTag("shifterMediumBg");
	}

	/// <summary>
	/// Puts the active profile's car under the player anchor with unit scale and zero local
	/// position, so it sits exactly on the anchor.
	/// </summary>
	protected GameObject LoadPlayerCar ()
	{
		CarManager carMgr = ManagerFactory.Instance.CarManager;
		CarListEntry activeCar = PlayerManager.ActiveProfile.GetActiveCar();
		GameObject car = carMgr.LoadCar(activeCar);
		car.transform.parent = playerSprite.transform;
		car.transform.localScale = Vector3.one;
		car.transform.localPosition = Vector3.zero;
		return car;
	}

	private void Start ()
	{
		if (shifterEasyBg != null)
		{
			shifterEasyBg.SetActiveRecursively(false);
		}
		if (shifterMediumBg != null)
		{
			shifterMediumBg.SetActiveRecursively(false);
		}
		GameObject playerCar = LoadPlayerCar();
		// The opponent car is not loaded here, only reparented; it is placed by world position
		// rather than local position.
		GameObject oppCar = ManagerFactory.Instance.CarManager.CurOpponentCar;
		//load the opponent car.
		oppCar.transform.parent = opponentSprite.transform;
		oppCar.transform.localScale = Vector3.one;
		//determine the position of the opponent car.
		oppCar.transform.position = opponentSprite.transform.position;

		Vector3 oppCarSize = CalculateCarDiff(oppCar);
		float playerBumperOffset = CalculateBumperOffset(playerCar);
		float oppBumperOffset = CalculateBumperOffset(oppCar);
		float adjustPos = 0.0f;
		// If either car has no bumper sprite, its offset is 0 and no bumper alignment is applied.
		if (oppBumperOffset > 0.0f && playerBumperOffset > 0.0f)
		{
			//make these so they're back bumper aligned by default.
			adjustPos = playerBumperOffset - oppBumperOffset ;
		}

		Vector3 playerCarSize = CalculateCarDiff(playerCar);
		// Example: player width 4, opponent width 3, adjustPos 0.5 and anchor x scale 1 give (4 -
		// 3 + 0.5) / 2 = 0.75 along x; the height difference moves y the same way.
		Vector3 diff = (playerCarSize - oppCarSize + new Vector3(adjustPos,0.0f,0.0f))/(2.0f/(opponentSprite.transform.localScale.x));

		//put the offset back into the starting position.
		opponentSprite.transform.position+= new Vector3(diff.x,diff.y,0.0f);

		playerSprite.GetComponent<CarController>().overrideStart();
		opponentSprite.GetComponent<OpponentController>().overrideStart();
	}

	/// <summary>
	/// Returns the world-space width and height of the body/framePartList/frame sprite's renderer
	/// bounds; each car must have that hierarchy.
	/// </summary>
	private Vector3 CalculateCarDiff(GameObject carObj)
	{
		Transform car = carObj.transform.FindChild("body");
		Transform carFrame = car.FindChild("framePartList").FindChild("frame");
		Bounds size = carFrame.GetComponent<tk2dSprite>().renderer.bounds;
		float xCarSize = size.size.x;
		float yCarSize = size.size.y;
		Vector3 returnVector = new Vector3(xCarSize, yCarSize, 0.0f);
		return returnVector;
	}

	/// <summary>
	/// Returns the width of the body/fkit/fkit01 sprite, or 0 when fkit or fkit01 is absent; body
	/// itself must exist.
	/// </summary>
	private float CalculateBumperOffset(GameObject carObj)
	{
		Transform car = carObj.transform.FindChild("body");
		Transform bumper = car.FindChild("fkit");	
		Transform child;
		float bumperWidth = 0.0f;
		if(bumper != null)
		{
			child = car.FindChild("fkit").FindChild("fkit01");
			if(child != null)
			{
				Bounds size = child.GetComponent<tk2dSprite>().renderer.bounds;
				bumperWidth = size.size.x;
			}
		}
		return bumperWidth;
	}
}
