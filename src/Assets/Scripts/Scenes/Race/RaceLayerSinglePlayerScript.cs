/*
 * Runs a race with the player's car alone and records what the player does so it can be sent as a
 * challenge. Start loads the car, finds its RacerScript and subscribes to race events. The gear,
 * nitrous and snapshot handlers stamp the racer's current time and distance on an event record and
 * queue it. The race-start handler keeps the starting RPM. On the first race-won event, the
 * opponent name, starting RPM, buy-in credits, queued events and active car are packed into a
 * challenge and sent through the community service; success stores the returned id, and failure
 * shows a popup and logs the error.
 */
using UnityEngine;
using Com.BRATEVEL.UnityLib.Community;
using System.Collections.Generic;

public class RaceLayerSinglePlayerScript : MonoBehaviour 
{
	protected GameObject playerSprite;
	protected GameObject opponentSprite;
	protected GameObject shifterEasyBg;
	protected GameObject shifterMediumBg;
	
	private RacerScript playerScript;
	
	/// <summary>
	/// Events stay in arrival order, and the whole queue is handed to the challenge when the race
	/// is won.
	/// </summary>
	Queue<ChallengeEventData> raceEventsQueue = new Queue<ChallengeEventData>();
	
	/// <summary>
	/// Makes sure only the first race-won event builds and sends a challenge.
	/// </summary>
	private bool hasBeenCalled = false;
	/// <summary>
	/// Set from the playerRaceStarted event; it stays 0 if that event does not fire before the
	/// finish.
	/// </summary>
	private float startRPM = 0f;
	
	private void Awake()
	{
		playerSprite = GameObject.FindWithTag("playerSprite");
		opponentSprite = GameObject.FindWithTag("opponentSprite");
		shifterEasyBg = GameObject.FindWithTag("shifterEasyBg");
		shifterMediumBg = GameObject.FindWithTag("shifterMediumBg");
		
		// The opponent anchor is disabled because no opponent races in this mode.
		opponentSprite.SetActiveRecursively(false);
	}
	
	private void Start()
	{		
		if (shifterEasyBg != null)
		{
			shifterEasyBg.SetActiveRecursively(false);
		}
		if (shifterMediumBg != null)
		{
			shifterMediumBg.SetActiveRecursively(false);
		}
		CarManager carMgr = ManagerFactory.Instance.CarManager;
		CarListEntry activeCar = PlayerManager.ActiveProfile.GetActiveCar();
		GameObject playerCar = carMgr.LoadCar(activeCar);
		playerCar.transform.parent = playerSprite.transform;
		playerCar.transform.localScale = Vector3.one;
		playerCar.transform.localPosition = Vector3.zero;
		
		playerSprite.GetComponent<CarController>().overrideStart();
		
		// Every recording handler reads RacerT and RacerDistance from this script.
		playerScript = playerSprite.GetComponentInChildren<RacerScript>();
		
		BRATEVELEventManager.Instance.AddListener(GearValueChanged, "timeTrialGearValue");
		BRATEVELEventManager.Instance.AddListener(NosPressed, "nosPressed");
		BRATEVELEventManager.Instance.AddListener(RaceFinished, "raceWonEvent");
		BRATEVELEventManager.Instance.AddListener(PlayerRaceStarted, "playerRaceStarted");
		BRATEVELEventManager.Instance.AddListener(SnapshotTaken, "snapshotTaken");
	}
	
	bool SnapshotTaken(object sender)
	{
		ChallengeEventData data = new ChallengeEventData();
		data.eventType = DRWChallenge.EVENT_TYPE_SNAPSHOT_STRING;
		data.time = playerScript.RacerT;
		data.distance = playerScript.RacerDistance;

		this.raceEventsQueue.Enqueue(data);
		
		return false;
	}
	
	bool PlayerRaceStarted(object sender)
	{
		// The sender must be a boxed float; any other boxed type throws on this cast.
		this.startRPM = (float)sender;
		return false;
	}
	
	bool GearValueChanged(object sender)
	{
		// The record sent with the event is filled in and queued itself, so any other fields it
		// carries come from the sender.
		ChallengeEventData data = (ChallengeEventData)sender;
		data.time = playerScript.RacerT;
		data.distance = playerScript.RacerDistance;
		data.eventType = DRWChallenge.EVENT_TYPE_GEAR_SHIFT_STRING;

		this.raceEventsQueue.Enqueue(data);

		return false;
	}
	
	bool NosPressed(object sender)
	{
		ChallengeEventData data = new ChallengeEventData();
		data.time = playerScript.RacerT;
		data.distance = playerScript.RacerDistance;
		data.eventType = DRWChallenge.EVENT_TYPE_NOS_PRESS_STRING;

		this.raceEventsQueue.Enqueue(data);

		return false;
	}
	
	bool RaceFinished(object sender)
	{
		if (!hasBeenCalled)
		{
			// The flag is set before the tutorial check, so a tutorial finish also blocks later
			// submissions.
			hasBeenCalled = true;
			if (ManagerFactory.Instance.NextButtonUIFlowManager.CurrentNodeEnum == Com.BRATEVEL.UIFlow.NextButtonUIFlowEnum.Race_SendChallenge_Intro) {
				return false; //don't submit tutorial challenge attempts
			}
			// The challengeOpponent and challengeCredits parameters must already be stored in the
			// race stats manager with these types.
			OpponentInfo oppData = (OpponentInfo) ManagerFactory.Instance.RaceStatsManager.GetParameter("challengeOpponent");
			string oppId = oppData.userName;
			int buyInAmount = (int) ManagerFactory.Instance.RaceStatsManager.GetParameter("challengeCredits");
			
			DRWChallenge data = new DRWChallenge(oppId, this.startRPM, buyInAmount, this.raceEventsQueue, PlayerManager.ActiveProfile.GetActiveCar());

			// Failure callback
			ChallengesFailDelegate failed = delegate(ChallengesError error, string message)
			{
				ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Error", "There was an error sending your challenge to the DRW servers. Please check your internet connection or try again.");
				Debug.LogError("Add Challenge fail: " + error.ToString() + ": " + message.ToString());
			};
			
			AddChallengeSuccessDelegate success = delegate(string challengeId) 
			{
				Debug.Log("Add challenge success!");
				
				// The success callback writes the server's id onto the challenge object captured
				// above.
				data.ChallengeId = challengeId;
			};
			
			// The call returns before the outcome is known; the result arrives only through the
			// success or failure delegate.
			BRATEVELUnityHelper.Instance.NetworkManager.Community.AddChallenge(oppId, data.Serialize(), success, failed);
		}
		return false;
	}
}
