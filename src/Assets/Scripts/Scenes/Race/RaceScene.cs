/*
 * Acts as the race scene root: it adds the race-layer component that matches the current race
 * type, charges fuel and moves to the post-race scene when the race ends. Awake turns off popups
 * for the race and adds one layer per type; a type not listed gets no layer. Start charges fuel
 * for every type except tutorial and daily challenge, then listens for endRaceEvent, which
 * OnDestroy detaches. EndRace reports to analytics, loads the post-race scene and turns popups
 * back on.
 */
using Com.BRATEVEL.UnityLib.Community;
using UnityEngine;

public class RaceScene : BRATEVELRootBase {
	
	RaceScript race;
	eRaceType raceType;
	
	private void Awake()
	{
		ManagerFactory.Instance.PopupManager.DoNotDisplayPopups = true;
		raceType = ManagerFactory.Instance.RaceStatsManager.RaceType;
		if (raceType == eRaceType.STANDARD || raceType == eRaceType.CAREER_MODE || raceType == eRaceType.ONLINE || raceType == eRaceType.TUTORIAL_CHALLENGE_RECEIVE)
		{
			gameObject.AddComponent<RaceLayerScript>();
		}
		else if (raceType == eRaceType.TUTORIAL)
		{
			gameObject.AddComponent<TutorialRaceLayerScript>();
		}
		else if (raceType == eRaceType.DAILY_CHALLENGE)
        {
			gameObject.AddComponent<DailyChallengeRace>();
		}
		else if(raceType == eRaceType.TIME_TRIAL || raceType == eRaceType.TUTORIAL_CHALLENGE_SEND)
		{
			gameObject.AddComponent<RaceLayerSinglePlayerScript>();
		}
		else if (raceType == eRaceType.CHALLENGE)
		{
			gameObject.AddComponent<RaceLayerGhostRace>();
		}
	}
	
	private void Start()
	{
		RootStart();
		if (raceType != eRaceType.TUTORIAL && raceType != eRaceType.DAILY_CHALLENGE) {
			PlayerManager.ActiveProfile.ConsumeFuel();
		}
		// Looked up in children after RootStart; EndRace passes this reference to analytics.
		race = GetComponentInChildren<RaceScript>();
		BRATEVELEventManager.Instance.AddListener(EndRace, "endRaceEvent");
	}
	
	private void OnDestroy()
	{
		RootOnDestroy();
		BRATEVELEventManager.Instance.DetachListener(EndRace, "endRaceEvent");
	}
	
	bool EndRace(object sender)
	{
		ManagerFactory.Instance.AnalyticsManager.RaceComplete(race);
		TransitionToPostRaceScreen();
		// Popups are turned back on only after the post-race scene load has been requested.
		ManagerFactory.Instance.PopupManager.DoNotDisplayPopups = false;
		return false;
	}

	private void TransitionToPostRaceScreen()
	{
		ManagerFactory.Instance.SceneManager.LoadPostRaceScene(gameObject);
	}
}
