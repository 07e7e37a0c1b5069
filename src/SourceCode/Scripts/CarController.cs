/*
 * Drives a racer car's visuals each frame from RacerScript's values: wheel spin, body tilt,
 * wheelie angle and smoke. overrideStart gathers the sibling components, initialises physics,
 * racer and particles in that order, places the smoke at the left wheel and subscribes to race
 * state and result events. Update first runs updateRacer, which plays the wheelie and burnout
 * sounds once each and holds the car at its start position, then drawRacer, which picks the
 * drawing path from the current race state and burnout flag. Event handlers only store the latest
 * state and result for those two methods to read.
 */
using UnityEngine;

public class CarController : MonoBehaviour {
	
	protected RacerScript racerScript;
	protected CarSprite carSprite;
	protected RacePhysicsScript physicsScript;
	private ParticleController particleController;

	protected Vector3 startPos;
	float wheelRotationSpeed = 15;
	private bool playWheelie  = false;
	private bool playBurnout = false;
	protected float pixelsPerMeter;
	
	protected eRaceState curRaceState;
	protected eRaceResult curRaceResult;
	
	public virtual void overrideStart()
	{
		racerScript = GetComponent<RacerScript>() as RacerScript;
		carSprite = GetComponentInChildren<CarSprite>() as CarSprite;
		physicsScript = GetComponent<RacePhysicsScript>() as RacePhysicsScript;
		physicsScript.Init();
		racerScript.Init();
		particleController = GetComponent<ParticleController>() as ParticleController;
		particleController.Init();

		Vector3 wheelPosition = carSprite.CarLeftWheel.transform.position;
		// Half the wheel sprite's height is used as its radius so the smoke sits at the tyre's
		// edge.
		float wheelRadius = carSprite.CarLeftWheel.GetComponentInChildren<tk2dSprite>().renderer.bounds.size.y/2;
		particleController.setParticlesPosition(wheelPosition, wheelRadius);
		
		startPos = this.transform.position;
		
		pixelsPerMeter = GameParameters.PIXELS_PER_METER;
		playWheelie = false;
		playBurnout = false;
		// OnDestroy removes these same two listeners.
		BRATEVELEventManager.Instance.AddListener(raceStateChanged, "raceStateChanged");
		BRATEVELEventManager.Instance.AddListener(raceResultChanged, "raceResultChanged");
		
	}
	
	private void overrideOnDestroy()
	{
		BRATEVELEventManager.Instance.DetachListener(raceStateChanged, "raceStateChanged");
		BRATEVELEventManager.Instance.DetachListener(raceResultChanged, "raceResultChanged");
	}
	
	protected void OnDestroy(){
		overrideOnDestroy();
	}
	
	protected void Update()
	{
		updateRacer();
		drawRacer();		

	}
	
	protected void drawRacer(){
		float carBody_startingRotation = 5;
		// While the race state is STARTED, only the left wheel spins, in proportion to RPM, and
		// smoke is emitted.
		if(curRaceState == eRaceState.STARTED)
		{
			float particleRotationSpeed = wheelRotationSpeed*racerScript.RPM;
			carSprite.rotateLeftWheel((-particleRotationSpeed));
			particleController.emitSmoke(racerScript.RPM);
		}
		else {
			if(racerScript.IsBurnout())
			{ 
					if(particleController.SmokeEmitting)
					{
						particleController.stopEmit();
					}
					// Example: RPM 3 gives 3 × (−5/3) = −5, and the body is set to +5; the left
					// wheel turns a fixed 20 and the right wheel by velocity × 15.
					float carBody_Rotation = (racerScript.RPM *(-carBody_startingRotation/3));
					carSprite.setBodyRotation(-carBody_Rotation);
					//rotate Left wheel
					float wheelRotation = 20;
					carSprite.rotateLeftWheel(-wheelRotation);
					
					//rotate right wheel
					wheelRotation = (racerScript.RacerVelocity * wheelRotationSpeed);
					carSprite.rotateRightWheel(-wheelRotation);
			}
			else
			{
				if(particleController.SmokeEmitting){
						particleController.stopEmit();
					}
				float wheelRotation = racerScript.RacerVelocity * wheelRotationSpeed;
				// Capped just under 45 degrees per call; the step is then added to the left
				// wheel's current angle and wrapped to 0–359 as a whole number.
				if(wheelRotation > 45)
				{
					wheelRotation = 44.99f;
				}
				float currentWheelRotation = -carSprite.CarLeftWheel.transform.eulerAngles.z;
				wheelRotation = currentWheelRotation + wheelRotation;
				wheelRotation = (int)wheelRotation % 360;

				carSprite.rotateWholeCar(-racerScript.WheelieAngle);
				carSprite.setBodyRotation(-racerScript.BounceAngle);
				if(carSprite.transform.eulerAngles.z > -0.1)
				{
					// −99 is checked as a marker value; in that case the body bounce is computed
					// from gear and RPM instead.
					if(racerScript.BounceAngle == -99f)
					{
						float carBody_Rotation = 0;
						if(racerScript.Gear == 1){
							carBody_Rotation = carBody_startingRotation/2;
						}
						else{
							// Gear 1 uses 5/2 = 2.5; otherwise 5/gear. Example: gear 2, RPM 0.8
							// gives 0.8 × (−2.5) + 1 = −1, so the body is set to 1.
							carBody_Rotation = carBody_startingRotation/racerScript.Gear;
						}
						float carBody_Bounce = (racerScript.RPM *(-carBody_Rotation))+1;
						carSprite.setBodyRotation(-carBody_Bounce);
					}
					carSprite.RotateAroundZ(carSprite.CarRightWheel,-wheelRotation);
				}
				carSprite.RotateAroundZ(carSprite.CarLeftWheel,-wheelRotation);
			}
		}
	}
	protected virtual void updateRacer(){
		// The flags are cleared only in overrideStart, so each sound fires at most once after
		// setup.
		if(racerScript.IsWheelie() && !playWheelie)
		{
			BRATEVELEventManager.Instance.TriggerEvent("playWheelieSound");
			playWheelie = true;
		}
		if(racerScript.IsBurnout() && !playBurnout)
		{
			BRATEVELEventManager.Instance.TriggerEvent("playBurnoutSound");
			playBurnout = true;
		}
		// Both branches put the car back at startPos every frame, so this object never moves from
		// where it started.
		if(curRaceState == eRaceState.OVER)
		{
			transform.position = startPos;
		}
		else {
			transform.position = startPos;			
		}
	}
	
	bool raceStateChanged(object sender){
		// Casts the event payload directly, so any sender that is not an eRaceState throws an
		// InvalidCastException.
		eRaceState state = (eRaceState)sender;
		curRaceState = state;
		
		return false;
	}
	
	bool raceResultChanged(object sender){
		eRaceResult result = (eRaceResult)sender;
		curRaceResult = result;
		
		return false;
	}
}
