/*
 * Drives the tutorial race as a state machine stepped in Update. Start freezes time, shows the gas
 * prompt, prepares hidden popups, disables boost and grants one nitrous if the profile has none.
 * The first gas tap unfreezes time and begins ACCEL_PRESSED. Update then prompts for shifting at
 * blue and red RPM and asks for boost once the player reaches fifth gear. After boost, it waits
 * RACE_FINISH_TIME seconds before marking the tutorial done and loading the post-race scene.
 * OnDisable detaches the listeners and restores boost and the original nitrous count, whether the
 * tutorial ends or is skipped.
 */
using UnityEngine;

public class TutorialScript : MonoBehaviour 
{
    private const float RACE_FINISH_TIME = 4.0f;
    private const float TIME_TO_HIDE = 3.0f;

    private float endTimer = 0;
    public Transform shiftArrowTransform;
    
    
    private GameObject perfectShiftPopup;
    private float hideTimer;
    private bool isShiftPopupActive;
    
    private GameObject arrowPopup;
    
    private GameObject accelPopup;
    
    private GameObject nosPopup;

    public DRWButton nosButton;
    public DRWButton gasButton;
    public DRWButton shiftButton;
    
    private int playerStartingNos;

    private eTutorialState tutorialState;
    private RaceScript raceScript;
    private RacerScript racerScript;
    
    public eTutorialState TutorialState
    {
        get { return tutorialState; }
    }

	// Use this for initialization
	void Start () {
        raceScript = GetComponentInChildren<RaceScript>();
        // Set before CreateNewRace so the recorded race uses the same length.
        raceScript.Length = GameParameters.RACE_INFINITY;

        ManagerFactory.Instance.RaceStatsManager.CreateNewRace(eRaceType.TUTORIAL, raceScript.Length);
        ManagerFactory.Instance.PopupManager.DoNotDisplayPopups = true;

        racerScript = raceScript.PlayerScript;
        // Freezes scaled time until TutorialGasPedalTapped sets it back to 1.
        Time.timeScale = 0;
        BRATEVELEventManager.Instance.AddListener(TutorialGasPedalTapped, "tutorialGasPedalTapped");
		BRATEVELEventManager.Instance.AddListener(NosPressed, "nosPressed");
        tutorialState = eTutorialState.STARTING;
        
        ManagerFactory.Instance.AnalyticsManager.Tutorial(eTutorialState.STARTING);
        
        
        perfectShiftPopup = ManagerFactory.Instance.PopupManager.CreateNoButtonPopup(
            "Shift up", 
            "The perfect time to shift is when the RPM gauge turns blue.");

        perfectShiftPopup.transform.parent = this.gameObject.transform;
        perfectShiftPopup.SetActiveRecursively(false);
        isShiftPopupActive = false;
        

        arrowPopup = ManagerFactory.Instance.PopupManager.CreateArrowPopup();
        arrowPopup.transform.position = shiftArrowTransform.position;
        arrowPopup.transform.parent = this.gameObject.transform;
        arrowPopup.SetActiveRecursively(false);

        nosPopup = ManagerFactory.Instance.PopupManager.CreateNoButtonPopup(
            "Press boost!", 
            "Press the boost button for a quick win!");
        nosPopup.transform.parent = this.gameObject.transform;
        nosPopup.SetActiveRecursively(false);

        

        //Disable NOS
        racerScript.IsNosEnabled = false;
        // The original count is kept so OnDisable can restore it, and a profile with none gets one
        // so the boost step can be done.
        playerStartingNos = PlayerManager.ActiveProfile.NitrousCount;
        if (playerStartingNos == 0)
        {
            PlayerManager.ActiveProfile.NitrousCount = 1;
        }


        // Unlike the other popups, this one is left visible as the first prompt.
        accelPopup = ManagerFactory.Instance.PopupManager.CreateNoButtonPopup(
            "Press Gas",
            "Press and hold the accelerator and watch the RPM gauge.");
		
        accelPopup.transform.parent = this.gameObject.transform;
	}
    void OnDisable()
    {
        BRATEVELEventManager.Instance.DetachListener(TutorialGasPedalTapped, "tutorialGasPedalTapped");
        BRATEVELEventManager.Instance.DetachListener(NosPressed, "nosPressed");
        //Enable NOS
        racerScript.IsNosEnabled = true;
        // Also runs when EndOfTutorialLoading or PauseButtonPressed deactivates this object, so
        // the grant of one nitrous is undone either way.
        PlayerManager.ActiveProfile.NitrousCount = playerStartingNos;
    }

	// Update is called once per frame
	void Update () 
	{
       // ACCEL_PRESSED, BLUE_AREA_HIT and RED_AREA_HIT each jump to PRESS_NOS once the gear
       // reaches 5. When both checks succeed in one frame here, PRESS_NOS wins because it is
       // assigned last.
       if (tutorialState == eTutorialState.ACCEL_PRESSED)
        {
            if (racerScript.IsBlueRPM())
            {
                perfectShiftPopup.SetActiveRecursively(true);
                isShiftPopupActive = true;
                tutorialState = eTutorialState.BLUE_AREA_HIT;
            }
            if (racerScript.Gear >= 5)
            {
                tutorialState = eTutorialState.PRESS_NOS;
                nosButton.ContinuousPulse = true;
            }
            // Reported on every frame spent in this state.
            ManagerFactory.Instance.AnalyticsManager.Tutorial(eTutorialState.ACCEL_PRESSED);
        }
        else if (tutorialState == eTutorialState.BLUE_AREA_HIT)
        {
            if (raceScript.State == eRaceState.STARTED && racerScript.IsRedRPM())
            {
                tutorialState = eTutorialState.RED_AREA_HIT;
            }
            if (racerScript.Gear >= 5)
            {
                tutorialState = eTutorialState.PRESS_NOS;
                nosButton.ContinuousPulse = true;
            }
        }
        else if (tutorialState == eTutorialState.RED_AREA_HIT)
        {
            // While RPM is in the red below fifth gear, the arrow and the shift pulse are shown;
            // any other frame hides them again.
            if (raceScript.State == eRaceState.STARTED && racerScript.IsRedRPM() && racerScript.Gear < 5)
            {
                arrowPopup.SetActiveRecursively(true);
                shiftButton.ContinuousPulse = true;
            }
            else
            {
                arrowPopup.SetActiveRecursively(false);
                shiftButton.ContinuousPulse = false;
                if (racerScript.Gear >= 5)
                {
                    tutorialState = eTutorialState.PRESS_NOS;
                    nosButton.ContinuousPulse = true;
                }
            }
        }
        else if (tutorialState == eTutorialState.PRESS_NOS)
        {
                
                // PRESS_NOS lasts a single frame: it enables boost, swaps the shift popup for the
                // boost popup, and moves on to NOS_PRESSING, which waits for NosPressed.
                racerScript.IsNosEnabled = true;
                perfectShiftPopup.SetActiveRecursively(false);
                isShiftPopupActive = false;
                nosPopup.SetActiveRecursively(true);
                shiftButton.ContinuousPulse = false;
            tutorialState = eTutorialState.NOS_PRESSING;
        }
        else if (tutorialState == eTutorialState.NOS_PRESSED)
        {
            nosPopup.SetActiveRecursively(false);
            tutorialState = eTutorialState.FINISHED_RACE;
            nosButton.ContinuousPulse = false;
            ManagerFactory.Instance.AnalyticsManager.Tutorial(eTutorialState.NOS_PRESSED);
        }
        else if (tutorialState == eTutorialState.FINISHED_RACE)
        {
            // Counts scaled seconds; with RACE_FINISH_TIME at 4, the scene loads about 4 seconds
            // after boost is pressed.
            endTimer += Time.deltaTime;
            if (endTimer >= RACE_FINISH_TIME)
            {
                tutorialState = eTutorialState.TRANSITION_TO_ANOTHER_SCENE;
                ManagerFactory.Instance.AnalyticsManager.Tutorial(eTutorialState.FINISHED_RACE);
                EndOfTutorialLoading();
            }
        }

        // Checked every frame regardless of state: the shift hint closes once the player is beyond
        // second gear.
        if (racerScript.Gear > 2 && isShiftPopupActive)
        {
            perfectShiftPopup.SetActiveRecursively(false);
            isShiftPopupActive = false;
        }
	}

    private void EndOfTutorialLoading()
    {
        ManagerFactory.Instance.PopupManager.DoNotDisplayPopups = false;
        PlayerManager.ActiveProfile.IsTutorialDone = true;
        // Deactivating this object triggers OnDisable, which restores the boost settings before
        // the next scene loads.
        this.gameObject.SetActiveRecursively(false);
        ManagerFactory.Instance.SceneManager.LoadPostRaceScene(
            gameObject.transform.parent.gameObject);
    }

    private bool TutorialGasPedalTapped(object sender)
    {
        accelPopup.SetActiveRecursively(false);
        // Sets the state regardless of the current one, and returns true, unlike the other
        // listeners.
        tutorialState = eTutorialState.ACCEL_PRESSED;
        Time.timeScale = 1;
        return true;
    }

    private bool NosPressed(object sender)
    {
		// Presses before NOS_PRESSING are ignored, so boost counts only after the prompt appears.
		if (tutorialState == eTutorialState.NOS_PRESSING)
		{
			tutorialState = eTutorialState.NOS_PRESSED;
		}
        return false;
    }

    /// <summary>
    /// Skips the tutorial: it unfreezes time, marks the tutorial done, reports the skip and
    /// deactivates this object, which runs OnDisable. It then loads the starter pack scene if not
    /// yet viewed and moves the UI flow on.
    /// </summary>
    void PauseButtonPressed()
    {
        Time.timeScale = 1.0f;
        tutorialState = eTutorialState.TRANSITION_TO_ANOTHER_SCENE;
        PlayerManager.ActiveProfile.IsTutorialDone = true;
        ManagerFactory.Instance.AnalyticsManager.Tutorial("Skip");
        this.gameObject.SetActiveRecursively(false);
        ManagerFactory.Instance.PopupManager.DoNotDisplayPopups = false;
        
        ManagerFactory.Instance.SceneManager.LoadStarterPackSceneIfNotAlreadyViewed(this.gameObject.transform.parent.gameObject);
		ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode(Com.BRATEVEL.UIFlow.NextButtonUIFlowEnum.Tutorial_Complete);
        
    }
}
