/*
 * Drives the post-race screen for career races. Enabling it updates opponent progress, shows the
 * career button, logs analytics and moves the next-button flow to the career node. The next
 * button, which works only after enabling, restarts a lost race or leaves for the race wall after
 * a win. In both cases it fires an event that switches off every listening post-race script. A
 * static field holds the scene to return to during the race-wall trip and restores it on the next
 * enable.
 */
using System;
using UnityEngine;
using Com.BRATEVEL.UIFlow;

public class PostRaceCareerMode : MonoBehaviour, IPostRaceScript
{
    public GameObject careerModeButton;
    public GameObject raceAgainButton;

	/// <summary>
	/// Static so it outlives this object; it is set when leaving for the race wall after a win.
	/// </summary>
	private static SceneEnum? previousCareerScene = null;

	/// <summary>
	/// True only between OverrideEnable and the invalidate event; the next button is gated on it.
	/// </summary>
	private bool isOverrideEnabled = false;
	private PostRaceMenuScript postRaceMenuScript;

    private void Awake()
    {
		BRATEVELEventManager.Instance.AddListener(this.OnInvalidatePostRaceOverrideEnabled, "InvalidatePostRaceOverrideEnable");
    }
    
	public bool OnInvalidatePostRaceOverrideEnabled(object obj)
	{
		this.isOverrideEnabled = false;
		return false;
	}
    

    public void OverrideEnable()
    {
        if (previousCareerScene != null)
        {
            BRATEVELRootBase.PreviousRootScene = previousCareerScene.Value;
            previousCareerScene = null;
        }
		BRATEVELEventManager.Instance.TriggerEvent("InPostRaceScene");

		ManagerFactory mf = ManagerFactory.Instance;
		RaceStatsManager rsm = mf.RaceStatsManager;
		DRWProfile profile = PlayerManager.ActiveProfile;
		bool isRaceWon = rsm.IsRaceWon;
		int indexUserJustFought  = (int)rsm.GetParameter("currentOpponentIndex");

		// Opponent indexes are one-based, hence the minus one: beating opponent 3 with progress 3
		// moves progress to 4 and sets tries entry 2 to 1. Beating an earlier opponent leaves
		// progress unchanged.
		if (isRaceWon && indexUserJustFought >= profile.CareerModeOpponentProgressNumber)
		{
			profile.CareerModeOpponentProgressNumber++;
			profile.CareerModeNumberOfTriesArray[indexUserJustFought-1] = 1;
		}

        this.careerModeButton.SetActiveRecursively(true);

        mf.AnalyticsManager.CareerModeLogRaceInfo(indexUserJustFought, rsm.RacerTime,
            isRaceWon, profile.CareerModeNumberOfTriesArray[indexUserJustFought - 1]);
		ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode(NextButtonUIFlowEnum.Race_Career);

		postRaceMenuScript = this.gameObject.GetComponent<PostRaceMenuScript>();
		this.isOverrideEnabled = true;
    }

    private void CareerModeButtonPressed()
    {
        PostRaceMenuScript.DestroyOpponentCar();
        ManagerFactory.Instance.SceneManager.LoadCareerModeScene(SceneEnum.POST_RACE_SCENE);
    }

    private void RaceWallButtonPressed()
    {
        PostRaceMenuScript.DestroyOpponentCar();
        ManagerFactory.Instance.SceneManager.LoadRaceWall();
    }

    private void NextButtonPressed()
    {
		if(!this.isOverrideEnabled){
			return;
		}

		NextButtonUIFlowManager nbMgr = ManagerFactory.Instance.NextButtonUIFlowManager;
		NextButtonUIFlowEnum nextNodeEnum = nbMgr.CurrentNodeEnum;

		// The current node is the one reached by OverrideEnable's transition.
		if (nextNodeEnum.Equals(NextButtonUIFlowEnum.Race_Lost_Career)) 
		{
			this.postRaceMenuScript.RaceAgainPressed();
			nbMgr.TransitionToNextNode ();
		} 
		else if (nextNodeEnum.Equals(NextButtonUIFlowEnum.Race_Won_Career))
		{
			PostRaceMenuScript.DestroyOpponentCar();
			previousCareerScene = (SceneEnum?)BRATEVELRootBase.PreviousRootScene;
			nbMgr.LoadRaceWallFromNode(NextButtonUIFlowEnum.Race_Won_Career);
		}
		BRATEVELEventManager.Instance.TriggerEvent("InvalidatePostRaceOverrideEnable");
    }
}
