using UnityEngine;

public class RaceAINoPlayer : RaceAIScript {

	private void Awake()
	{
		opponentSprite = GameObject.FindWithTag("opponentSprite");		
		aiRacer = opponentSprite.GetComponent<RacerScript>();
	}
	
	// Use this for initialization
	void Start () {
			
		shiftNext = false;
		nextEvent = 0;
		shift_rpm = GameParameters.RACE_OPTIMAL_RPM;
		aiRacer.RPM = 0;
	}

	public override void update(){
		
		// Counts down by frame time, and the AI acts only once this falls below zero.
		nextEvent -= Time.deltaTime;
		
		//only executes once per delay
		if(nextEvent < 0){
						
			
			//make sure ai has gas pressed
			if(!aiRacer.IsGasPressed)
			{
				// Returning here means pressing gas uses up this tick.
				aiRacer.pressGas();
				return;
			}

			
			if(shiftNext)
			{	
				shiftNext = false;				
				
				//on next time around, shift
				aiRacer.setGear(aiRacer.Gear + 1);
				
				//wait has to wait to shift
				nextEvent = getDelay();
				return;
			}
			
			//if it is at opt rpms
			
			if(aiRacer.RPM > shift_rpm && aiRacer.Gear < GameParameters.NUM_GEARS)
			{
				shiftNext = true;
				nextEvent = getDelay();
				return;
			}
		}
	}
}
