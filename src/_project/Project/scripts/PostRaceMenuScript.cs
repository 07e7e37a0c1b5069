/*
 * Runs the post-race results screen. Awake registers the object as a preloaded scene. The first
 * OnEnable, which Unity runs before Start, only clears isPreloading, and Start then deactivates
 * the hierarchy, so the real setup runs only when the screen is later re-enabled. Each setup hides
 * the optional buttons, lets the component for the race type run OverrideEnable, picks the win,
 * lose or finished panels, records the result, fills the reward and time/speed labels, may post to
 * the leaderboard, rolls the free-DRP and upgrade button chances and saves the profile. The static
 * upgradeSceneVisited flag keeps earlier rolls when the player comes back from the upgrade scene.
 */
using System;
using System.Collections;
using Com.BRATEVEL.UIFlow;
using Com.BRATEVEL.BRATEVELLib.Networking;
using UnityEngine;


public class PostRaceMenuScript : BRATEVELRootBase, INextButtonHandler
{
	// To handle the ad display logic (pressing for total drp on right)
    private static float freeDrpButtonChance = 0f;
    private static float upgradeButtonChance = 0f;
    // the official label displayed for this race
    public tk2dTextMesh raceTimeLabel;
    public tk2dTextMesh maxSpeedLabel;
    public tk2dTextMesh bestTimeLabel;
    public tk2dTextMesh topSpeedLabel;
    public tk2dTextMesh crEarned;
    public tk2dTextMesh xpEarned;
	public GameObject winSprite;
	public GameObject loseSprite;
	public GameObject finishedSprite;
	public GameObject winScreen;
	public GameObject loseScreen;
	public GameObject finishedScreen;
	public GameObject storeButton;
	public GameObject friendButton;
	public GameObject timeandSpeed;
	public GameObject raceAgainButton;
	public GameObject careerModeButton;
	public GameObject timeAndSpeedObj;
	public GameObject timeAndSpeedBestObj;
	public GameObject tutorialCompleteButton;
	public GameObject completeChallengeButton;
	public GameObject challengeSentButton;
	public GameObject garageButton;
    public GameObject freeDRPButtonLeft;
    public GameObject freeDRPButtonRight;
    public GameObject upgradeButton;
	/// <summary>
	/// Set only by UpgradeButtonPressed, reset on every full OnEnable, and read by OnDisable to
	/// decide whether upgradeSceneVisited is kept.
	/// </summary>
	private bool goingToUpgradeScene = false;
	/// <summary>
	/// Becomes true in Start; any enable before that stops before touching the race stats.
	/// </summary>
	bool isInit = false;
	private bool isPreloading = true;


	/// <summary>
	/// For Results scene transition
	/// </summary>
    private static bool upgradeSceneVisited = false;

    /// <summary>
    /// When Post Race is entered it doesn't show (has no effect) until update is called, didn't
    /// define update so each time tto get scene in background state (i.e. UI off), disable reenable
    /// so its hidden behind black screen while loading in background.
    /// </summary>
    private void Awake()
    {
        ManagerFactory.Instance.SceneManager.AddPreloadedScene(gameObject);
    }

    void Start()
    {
        isInit = true;
        RootStart();
        // After RootStart, the whole hierarchy is switched off so the screen stays hidden until it
        // is shown for a finished race.
        gameObject.SetActiveRecursively(false);
    }

    void OnEnable()
    {
        RootOnEnable();

        // This branch catches the enable that Unity runs before Start, so no race data is read
        // during preloading.
        if (isPreloading)
        {
            isPreloading = false;
            return;
        }

        DateTime currentTime = System.DateTime.Now;
        // Reseeds Unity's random generator from the clock's current second, 0 to 59, before the
        // chance rolls further down.
        UnityEngine.Random.seed = currentTime.Second;
		goingToUpgradeScene = false;

		if (!isInit)
		{
			return;
		}
		
		RaceStatsManager raceStats = ManagerFactory.Instance.RaceStatsManager;
		
		// Every optional button starts hidden; the race-type component and the checks below turn
		// on only the ones they need.
		careerModeButton.SetActiveRecursively(false);
		garageButton.SetActiveRecursively(false);
		raceAgainButton.SetActiveRecursively(false);
		completeChallengeButton.SetActiveRecursively(false);
		challengeSentButton.SetActiveRecursively(false);
		upgradeButton.SetActiveRecursively(false);
		freeDRPButtonLeft.SetActiveRecursively(false);
		freeDRPButtonRight.SetActiveRecursively(false);

        // The matching component must sit on this same GameObject. TUTORIAL and DAILY-less types
        // not listed here get no extra component call.
        if (raceStats.RaceType == eRaceType.DAILY_CHALLENGE)
        {
            gameObject.GetComponent<PostRaceDailyChallenge>().OverrideEnable();
        }
        else if (raceStats.RaceType == eRaceType.CAREER_MODE)
        {
            gameObject.GetComponent<PostRaceCareerMode>().OverrideEnable();
        }
        else if (raceStats.RaceType == eRaceType.TIME_TRIAL)
        {
            gameObject.GetComponent<PostRaceTimeTrial>().OverrideEnable();
        }
        else if (raceStats.RaceType == eRaceType.ONLINE)
        {
            gameObject.GetComponent<PostRaceOnline>().OverrideEnable();
        }
        else if (raceStats.RaceType == eRaceType.CHALLENGE)
        {
            gameObject.GetComponent<PostRaceChallenge>().OverrideEnable();
        }
        else if(raceStats.RaceType == eRaceType.TUTORIAL_CHALLENGE_RECEIVE || raceStats.RaceType == eRaceType.TUTORIAL_CHALLENGE_SEND)
        {
            gameObject.GetComponent<PostRaceTutorialChallenge>().OverrideEnable();
        }

		bool racerWon;
        // Tutorial races always count as a win for the display, so the lose panel never appears
        // there.
        if (raceStats.RaceType == eRaceType.TUTORIAL)
		{
			// skip tutorial results screen on tutorial both wins and loses
			racerWon = true;
		}
		else
		{
			racerWon = raceStats.IsRaceWon;
		}

		// Time trials show only the finished panel; every other type hides it and keeps just one
		// of win or lose.
		if(raceStats.RaceType == eRaceType.TIME_TRIAL)
		{
			loseSprite.SetActiveRecursively(false);
			loseScreen.SetActiveRecursively(false);
			
			winSprite.SetActiveRecursively(false);
			winScreen.SetActiveRecursively(false);
		}
		else
		{
			finishedScreen.SetActiveRecursively(false);
			finishedSprite.SetActiveRecursively(false);
			
			if(racerWon || raceStats.RaceType == eRaceType.TUTORIAL)
			{
				loseSprite.SetActiveRecursively(false);
				loseScreen.SetActiveRecursively(false);
			}
			else
			{
				winSprite.SetActiveRecursively(false);
				winScreen.SetActiveRecursively(false);
			}
		}
		
		// Record the win
        if (raceStats.RaceType != eRaceType.TUTORIAL)
        {
            // Uses the real IsRaceWon, not racerWon. The second flag is true only for ONLINE and
            // TUTORIAL_CHALLENGE_RECEIVE races.
            PlayerManager.ActiveProfile.SetRaceRecord(raceStats.IsRaceWon,
                raceStats.RaceType == eRaceType.ONLINE || raceStats.RaceType == eRaceType.TUTORIAL_CHALLENGE_RECEIVE);
            tutorialCompleteButton.SetActiveRecursively(false);
        }
			
		if( raceStats.RaceType == eRaceType.TUTORIAL )
		{
			storeButton.SetActiveRecursively(false);
			timeandSpeed.SetActiveRecursively(false);
			
			raceAgainButton.SetActiveRecursively(false);
		}

        // If I already have this person as a friend or today's opponent is one of my friends
        if (PlayerManager.ActiveProfile.IsCurrentOpponentMyFriend || 
			(raceStats.RaceType != eRaceType.ONLINE && 
			raceStats.RaceType != eRaceType.CHALLENGE &&
			raceStats.RaceType != eRaceType.TIME_TRIAL ))
		{
			// The friend button stays only for ONLINE, CHALLENGE and TIME_TRIAL races against an
			// opponent who is not already a friend.
			friendButton.SetActiveRecursively(false);
		}

		if( raceStats.RaceType == eRaceType.ONLINE && raceStats.IsRaceWon )
		{
			BRATEVELEventManager.Instance.QueueEvent("OnlineRaceWon");
		}

        BRATEVELEventManager.Instance.TriggerEvent("InPostRaceScene");
		
        // A tutorial replayed from the options menu shows 0 credits and 0 XP, though analytics
        // below still receives the stored values.
        if (!RaceStatsManager.TutorialFromOptions)
        {
            crEarned.text = PlayerManager.ActiveProfile.CurrentRaceData.credits.ToString();
            xpEarned.text = PlayerManager.ActiveProfile.CurrentRaceData.xp.ToString();
        }
        else
        {
            crEarned.text = xpEarned.text = "0";
        }
        
        crEarned.Commit();
        xpEarned.Commit();

        ManagerFactory.Instance.AnalyticsManager.EndRace(PlayerManager.ActiveProfile.CurrentRaceData.credits, PlayerManager.ActiveProfile.CurrentRaceData.xp);

        // Handling of the ad display
        if (raceStats.RaceType != eRaceType.TUTORIAL)
        {
            // A new roll happens only when not coming back from the upgrade scene; otherwise the
            // kept static value decides again, so the same button reappears.
            if (upgradeSceneVisited == false)
            {
                freeDrpButtonChance = UnityEngine.Random.Range(0f, 1f);
            }

            // A roll of 0.25 shows the button whenever the probability parameter is at least 0.25.
            if (freeDrpButtonChance <= GameParameters.POST_RACE_FREE_DRP_BUTTON_PROBABILITY)
            {
                ManagerFactory.Instance.AnalyticsManager.FreeDRPOfferNotificationDisplayed();
                // A win shows the left free-DRP button, a loss the right one.
                if (racerWon)
                {
                    freeDRPButtonLeft.SetActiveRecursively(true);
                }
                else
                {
                    freeDRPButtonRight.SetActiveRecursively(true);
                }
            }
        }

        // Handling of the times and such
        if (raceStats.RaceType != eRaceType.TUTORIAL && raceStats.RaceType != eRaceType.DAILY_CHALLENGE)
        {
            // Only races other than TUTORIAL and DAILY_CHALLENGE fill these labels; the others
            // hide both time/speed panels in the final else.
            float raceTime = raceStats.RacerTime;
            float highSpeed = raceStats.RacerSpeed;
            DRWProfile currentProfile = PlayerManager.ActiveProfile;

            // A negative previous best time or online top time means no time is recorded yet, as
            // the checks below treat it.
            float prevBestTime = currentProfile.BestTimeFloat();
            float prevTopSpeed = currentProfile.TopSpeedFloat();
            float topTimeOnline = BRATEVELSocialGamingManager.Instance.GetTopTimeFromLeaderboard();
            float topSpeedOnline = BRATEVELSocialGamingManager.Instance.GetTopSpeedFromLeaderboard();
            if (racerWon)
            {
                bool needToPost = false;

                raceTimeLabel.text = FormatTimeOrSpeedText(raceTime);
                maxSpeedLabel.text = FormatTimeOrSpeedText(highSpeed);

                // Only a strictly higher speed replaces the stored top speed; a tie keeps the old
                // value.
                if (highSpeed > prevTopSpeed)
                {
                    topSpeedLabel.text = FormatTimeOrSpeedText(highSpeed);
                    currentProfile.SetNewTopSpeed(highSpeed);
                    needToPost = true;
                }
                else
                {
                    topSpeedLabel.text = FormatTimeOrSpeedText(prevTopSpeed);
                }

                // With no best time yet, any winning time becomes the best: previous -1 and race
                // time 12.5 shows and saves 12.5.
                if ((prevBestTime < 0f || raceTime < prevBestTime))
                {
                    bestTimeLabel.text = FormatTimeOrSpeedText(raceTime);
                    currentProfile.SetNewBestTime(raceTime);
                    needToPost = true;
                }
                else
                {
                    bestTimeLabel.text = FormatTimeOrSpeedText(prevBestTime);
                }
                
                // send this data to the server to check if we need to overwrite the
                // users high score
                if (topTimeOnline < 0f || topTimeOnline > raceTime || topSpeedOnline < highSpeed)
                {
                    needToPost = true;
                }

                // One post carries both this race's time and speed, even when only one of them
                // beat a record.
                if (needToPost)
                {
                    LeaderBoardData data = new LeaderBoardData();
                    data.result = ResultEnum.eWin;
                    data.time = raceTime;
                    data.speed = highSpeed;
                    BRATEVELSocialGamingManager.Instance.PostToLeaderboard(data);
                }
            }
            else
            {
                // Control the upgrade button
                if (upgradeSceneVisited == false)
                {
                    // On a loss the upgrade button gets its own roll, kept across an upgrade-scene
                    // visit just like the free-DRP roll.
                    upgradeButtonChance = UnityEngine.Random.Range(0f, 1f);
                }
                
                if (upgradeButtonChance <= GameParameters.POST_RACE_UPGRADE_BUTTON_PROBABILITY)
                {
                    upgradeButton.SetActiveRecursively(true);
                }
                
                // handle if user has never raced before
                if( currentProfile.BestTime < 0)
                {
                    bestTimeLabel.text = "--.---";
                }
                else
                {
                    bestTimeLabel.text = FormatTimeOrSpeedText(prevBestTime);
                }
                
                if( currentProfile.BestSpeed == 0 )
                {
                    topSpeedLabel.text = "-- mph";
                }
                else
                {
                    topSpeedLabel.text = FormatTimeOrSpeedText(prevTopSpeed);
                }
                
                // A lost race shows no time or speed of its own.
                raceTimeLabel.text = "--.---";
                maxSpeedLabel.text = "-- mph";
            }
        }
        else
        {
			timeAndSpeedObj.SetActiveRecursively(false);
			timeAndSpeedBestObj.SetActiveRecursively(false);
        }

		// The labels are committed after all text changes, including labels in panels that were
		// hidden above.
		raceTimeLabel.Commit();
        maxSpeedLabel.Commit();
        bestTimeLabel.Commit();
        topSpeedLabel.Commit();

        // A first-run tutorial sets credits and nitrous back to their start values before the save
        // below.
        if (raceStats.RaceType == eRaceType.TUTORIAL && !RaceStatsManager.TutorialFromOptions)
        {
            Debug.LogWarning("We are reapplying swrve data updates for potentaily slow connections");
            PlayerManager.ActiveProfile.GameCredits = GameParameters.START_CREDITS;
            PlayerManager.ActiveProfile.NitrousCount = GameParameters.NITROUS_START_AMOUNT;
        }
        
        // Saves on every full enable, storing the race record, any new bests and the tutorial
        // reset.
        PlayerManager.Save();
    }

    /// <summary>
    /// Leaving for any scene other than upgrades clears upgradeSceneVisited, so the next results
    /// screen rolls fresh chances.
    /// </summary>
    void OnDisable()
    {
		// let us know if we're simply moving on to a non-results scene
		if( goingToUpgradeScene == false )
		{
			upgradeSceneVisited = false;
        }
    }

    /// <summary>
    /// Truncates to three decimals: 12.34567 becomes 12345, then 12.345. Trailing zeros disappear
    /// (12.5 stays "12.5"), and negatives truncate toward zero.
    /// </summary>
    private string FormatTimeOrSpeedText(float inputValue)
    {
        int currentValue = (int)(inputValue * 1000.0f);
        return (currentValue / 1000.0f).ToString();
    }

    /// <summary>
    /// Only tutorial races are handled here; the race-type components handle their own next
    /// presses.
    /// </summary>
    public void NextButtonPressed()
    {
        if (ManagerFactory.Instance.RaceStatsManager.RaceType == eRaceType.TUTORIAL)
            TutorialCompletePressed();
    }

	/// <summary>
	/// Clearing TutorialFromOptions here keeps a later tutorial reset from the options menu
	/// behaving as a replay.
	/// </summary>
	private void TutorialCompletePressed()
	{
		// if the user finished the tutorial the normal way, reset it in case they hit reset tutorial later
        RaceStatsManager.TutorialFromOptions = false;

		ManagerFactory.Instance.SceneManager.LoadStarterPackSceneIfNotAlreadyViewed();

        ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode(NextButtonUIFlowEnum.Tutorial_Complete);
	}

	private void GaragePressed()
	{
		// A player who has not seen the starter packs takes the tutorial-complete path instead of
		// going to the garage.
		if (PlayerManager.ActiveProfile.HasSeenStarterPacks)
		{
            RaceStatsManager.TutorialFromOptions = false;
			DestroyOpponentCar();
			ManagerFactory.Instance.SceneManager.LoadGarageScene();
		}
		else
		{
			TutorialCompletePressed();
		}

        // Both paths disarm every race-type post-race component, so their next-button handlers do
        // nothing until OverrideEnable runs again.
        BRATEVELEventManager.Instance.TriggerEvent("InvalidatePostRaceOverrideEnable");
	}

    public override void BackButtonPressed()
    {
        GaragePressed();
    }

	public void RaceAgainPressed()
	{
		// Without fuel, the fuel popup opens and the screen stays.
		if ( PlayerManager.ActiveProfile.DoesHaveFuel() )
		{
			ManagerFactory.Instance.AnalyticsManager.ResetRaceData();
			gameObject.SetActiveRecursively(false);
			
			// kill the old opponent as we're going to make another one, and delete the saved one since we don't want it back
			ManagerFactory.Instance.CarManager.HandleSavedOpponentCar(null);
			ManagerFactory.Instance.SceneManager.LoadLastRaceScene();
		}
		else
		{
			MenuEventHandler.Instance.FuelButtonPressed(gameObject);
		}
	}
	
	private void StoreButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadStoreScene(gameObject, StoreScrollListTag.Boost);
	}
	
	private void AddFriendButtonPressed()
	{
		// Hiding the button after sending the request keeps the same request from being sent twice
		// from this screen.
		BRATEVELUnityHelper.Instance.NetworkManager.AddFriendByUser(PlayerManager.ActiveProfile.CurrentOpponentInfo.userName);
		friendButton.SetActiveRecursively(false);
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Friend Added", "Friend Request has been sent");
	}
	
	private void NewRaceButtonPressed()
	{
		DestroyOpponentCar();
		
		// Online races go back to the race wall; every other type goes to race options.
		if ( ManagerFactory.Instance.RaceStatsManager.RaceType == eRaceType.ONLINE )
		{
			ManagerFactory.Instance.SceneManager.LoadRaceWall();
		}
		else 
		{
			ManagerFactory.Instance.SceneManager.LoadRaceOptionsScene();
		}
	}
	
	private void OnlineButtonPressed()
	{
        if (BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet())
        {
            if (PlayerManager.ActiveProfile.HasValidXMGID)
            {
                ManagerFactory.Instance.SceneManager.LoadOnlineMenu(SceneEnum.ONLINE_MAIN_SCENE, SceneEnum.POST_RACE_SCENE);
            }
            else
            {
                // Without a valid ID, the same two scenes passed to LoadOnlineMenu are buffered
                // before the login popup opens.
                ArrayList nextScenes = new ArrayList();
                nextScenes.Add(SceneEnum.ONLINE_MAIN_SCENE);
                ManagerFactory.Instance.SceneManager.BufferSceneSequence(nextScenes, SceneEnum.POST_RACE_SCENE);
                ManagerFactory.Instance.PopupManager.CreateFacebookLoginPopup(ManagerFactory.Instance.PopupManager.gameObject);
            }
        }
        else
        {
            BRATEVELUnityHelper.Instance.NetworkManager.PopupOfflineNotification();
        }
	}

    private void FreeDRPButtonPressed()
    {
        // Analytics receives the configured probability, not the roll that showed the button.
        ManagerFactory.Instance.AnalyticsManager.FreeDRPOfferNotificationPressed(GameParameters.POST_RACE_FREE_DRP_BUTTON_PROBABILITY);
        ManagerFactory.Instance.SceneManager.SwitchToStoreScene(gameObject, StoreScrollListTag.EarnDRP);
	}

    private void UpgradeButtonPressed()
    {
        // Setting both flags makes OnDisable keep upgradeSceneVisited, so the next enable reuses
        // both rolls.
        upgradeSceneVisited = goingToUpgradeScene = true;
        UpgradeMenuScript.FromPostRaceScene();
        ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.UPGRADE_SCENE);
    }

	public static void DestroyOpponentCar()
	{
		// Static so the race-type components can share it; the car is found by the
		// SavedOpponentCar tag.
		ManagerFactory.Instance.CarManager.DestroyCar( GameObject.FindWithTag("SavedOpponentCar") );
	}
}
