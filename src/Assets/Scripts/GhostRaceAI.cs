using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Uses challenge object nd time to determine when NOS is pressed and when shifts are performed
public class GhostRaceAI : RaceAIScript
{
	private float totalTime;
	private float raceStartTime;
	private DRWChallenge challenge;
	ChallengeEventData current;
	private static Dictionary<string,int> ev;
	/// <summary>
	/// The race clock starts once this counts up past zero, so -4 gives about four seconds of frame
	/// time before the start bonus check.
	/// </summary>
	private float countDownTime = -4f;	//random number, just needs to start below 0
	private bool raceStarting = true;
	
	/// <summary>
	/// Replaces the base setup, so humanPlayer and Delay are never set here. The ghost starts at
	/// the challenge's RPM rather than the base 0.5.
	/// </summary>
	protected override void OverrideStart()
	{
		
		//Grab Challenge once, prevents mulitple calls to race manager
		challenge = (DRWChallenge)ManagerFactory.Instance.RaceStatsManager.GetParameter ("currentChallenge");		
		
		aiRacer = opponentSprite.GetComponent<RacerScript>();
		aiRacer.RPM = challenge.StartRPM;
		aiRacer.NOS = GameParameters.NOS_MAX_AMOUNT_AI;
		
		
		
	}
	
	void Update()
	{
		//When RaceStarting
		if(raceStarting)
		{
			// Counts scaled frame time. The race clock set below uses realtimeSinceStartup, which
			// ignores Time.timeScale.
			countDownTime += Time.deltaTime;
			
			if(countDownTime > 0)
			{
				aiRacer.checkStartBonus();
				raceStarting = false;
				// Event times in the queue are compared against unscaled seconds since this
				// moment.
				totalTime = Time.realtimeSinceStartup;
				raceStartTime = totalTime;
			}
		}
	}
	
	public override void update()
	{
		
		if(!aiRacer.IsGasPressed){
			aiRacer.IsGasPressed = true;
		}
		
		float time = Time.realtimeSinceStartup - raceStartTime;
		Queue<ChallengeEventData> q = challenge.GhostRaceQueue;
		
		//Deque and set current if we need to
		bool dequeued = false;
		if(q.Count > 0)
		{
			// Only one due event is taken per call. If several fall due in one frame, they are
			// consumed one per frame.
			if(time >= q.Peek().time)
			{
				current = q.Dequeue();
				dequeued = true;
			}
		}
		
		//Peek for next goal
		ChallengeEventData next = new ChallengeEventData();
		// When no next event remains, the ghost's distance is no longer driven from here.
		if(q.Count>0)
		{
			next = q.Peek();
		}else
		{
			
			//END OF RACE
			return;
		}
		
		//Update Progress since last data point
		float percentBetweenEvents = (time - current.time)/(next.time - current.time);
		float currentDistance = aiRacer.RacerDistance;
		float correctDistance = Mathf.Lerp(current.distance, next.distance,percentBetweenEvents);
		// Only ever moves the ghost forward, never pulls it back.
		if(correctDistance > currentDistance)
		{
			aiRacer.RacerDistance = correctDistance;
		}
		
		//Check for shift  event,NOS pres
		if(dequeued && current.eventType == DRWChallenge.EVENT_TYPE_GEAR_SHIFT_STRING)
		{
			if(aiRacer.Gear < GameParameters.NUM_GEARS){
				aiRacer.setGear(current.gear);
				string eventName = string.Empty;
				// Maps recorded shift quality onto the opponent event names GuiLayer listens for.
				switch (current.shiftType)
				{
				case "badShift":
					eventName = "badOpponentShift";
					break;
					
				case "earlyShift":
					eventName = "earlyOpponentShift";
					break;
					
				case "goodShift":
					eventName = "goodOpponentShift";
					break;
					
				case "lateShift":
					eventName = "lateOpponentShift";	
					break;
					
				case "okayShift":
					eventName = "okayOpponentShift";
					break;
					
				case "perfectShift":
					eventName = "perfectOpponentShift";
					break;
					
				case "downShift":
					eventName = "downOpponentShift";
					break;
				}
				BRATEVELEventManager.Instance.TriggerEvent(eventName);
			}
		}else if (dequeued && current.eventType.Equals(DRWChallenge.EVENT_TYPE_NOS_PRESS_STRING))
			{
			
			//Show Nitrous Animation
			aiRacer.gameObject.GetComponent<ParticleController> ().playNitrousAnimation ();
			
			
			//play sound
			BRATEVELEventManager.Instance.TriggerEvent("playBoostSound");
		}
	}
}
