using UnityEngine;

public class RaceAIScript : MonoBehaviour {
	
	public float Delay = 0;
		
	private GameObject playerSprite;
	protected GameObject opponentSprite;
	
	//!Controller Components!
	protected RacerScript aiRacer;
	protected RacerScript humanPlayer;
	
	//instance variables
	protected float nextEvent = 0;
	protected bool shiftNext = false;
	protected float shift_rpm;	

	private void Awake()
	{
		playerSprite = GameObject.FindWithTag("playerSprite");
		opponentSprite = GameObject.FindWithTag("opponentSprite");
	}
	
	// Use this for initialization
	void Start () {	
		OverrideStart();
	}
	
	protected virtual void OverrideStart(){
		humanPlayer = playerSprite.GetComponent<RacerScript>();
		aiRacer = opponentSprite.GetComponent<RacerScript>();

		Delay = ManagerFactory.Instance.SettingsManager.ComputerDelay;

		shiftNext = false;
		nextEvent = 0;
		shift_rpm = GameParameters.RACE_OPTIMAL_RPM - 0.05f;
		aiRacer.RPM = 0.5f;

		aiRacer.NOS = GameParameters.NOS_MAX_AMOUNT_AI;
	}
	
	public virtual void update(){
		
		nextEvent -= Time.deltaTime;
		
		//only executes once per delay
		if(nextEvent < 0){
						
			
			//make sure ai has gas pressed
			if(!aiRacer.IsGasPressed)
			{
				aiRacer.pressGas();
			}
			else
			{
				//first wait for things to be shifted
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
						
						
			
			//now compune use of Nitrous
			
			//first case where the ai is statistically competetive and not using another nitro
			if(!aiRacer.IsNosPressed && humanPlayer.RacerDistance > aiRacer.RacerDistance 
				&& aiRacer.Gear > 2 && aiRacer.NOS > 0)
			{
				aiRacer.pressNos();
				nextEvent = getDelay();
				return;
				
			}
			
			if(aiRacer.IsNosPressed && humanPlayer.RacerDistance < aiRacer.RacerDistance
				&& aiRacer.Gear > 2)
			{
				aiRacer.releaseNos();
				nextEvent = getDelay();
				return;
								
			}
			
		}
		
	}
	
	public float getDelay(){
		float randFloat = (float)Random.Range(0,99) / 100.0f;
		randFloat = .5f + randFloat;
		return Delay * randFloat;
	}
}
