/*
 * Sets up the simulated opponent from stats stored in PlayerPrefs. Each physics step, it moves
 * this object along x to match the RacerScript distance on the object tagged opponentSprite.
 */
using UnityEngine;

public class SimulationOpponentController : MonoBehaviour 
{
	private RacePhysicsScript physicsScript;
	private GameObject opponentSprite;
	private RacePhysicsScript playerPhysics;
	private RacerScript opponentScript;
	private RaceAIScript raceAIScript;
	private Vector3 startPos;

	// Use this for initialization
	void Start()
	{
		// Here we start the setup stuff
		opponentSprite = GameObject.FindWithTag("opponentSprite");
		opponentScript = opponentSprite.GetComponent<RacerScript>();
		playerPhysics	= opponentSprite.GetComponent<RacePhysicsScript>();
		physicsScript	= GetComponent<RacePhysicsScript>();
		raceAIScript	= GetComponent<RaceAIScript>();
		raceAIScript.Delay = PlayerPrefs.GetFloat("racerDelay");	
		
		startPos = this.transform.position;
		
		// Stats are overwritten before InitTuningValues and the Init calls below, so those calls
		// start from the stored values.
		CarStats cStats = GetComponent<CarData>().CarStats;
		cStats.hp = PlayerPrefs.GetInt("carHP");
		cStats.tq = PlayerPrefs.GetInt("carTQ");
		cStats.cl = PlayerPrefs.GetInt("carCL");
		cStats.wt = PlayerPrefs.GetInt("carWT");
		cStats.accelCoefficient = PlayerPrefs.GetFloat("accelCoefficient");
		cStats.carTuning.InitTuningValues();
		
		opponentScript.Init();
		playerPhysics.Init();
		physicsScript.Init();
	}

	void FixedUpdate()
	{
		updateRacer();
	}

	protected void updateRacer()
	{
		Vector3 opponentPos = transform.position;
		// Only x changes, measured from the start position captured in Start; y and z keep their
		// current values.
		opponentPos.x = opponentScript.RacerDistance * GameParameters.PIXELS_PER_METER * GameParameters.RACE_SUSPENSE + startPos.x;
		transform.position = opponentPos;
	}
}
