/*
 * Fetches the current daily challenge from the game server, tracks the player's progress and
 * discount across days, and shows the matching popups. GetDailyChallengeFromServer starts the
 * RequestDailyChallenge coroutine. That coroutine waits on Timeout for up to five seconds, parses
 * the reply into a DailyChallenge, starts the child TimerScript and then picks a popup through
 * ShowDailyChallengePopup. The timer calls back into TimerScriptRemainderDelegate and
 * TimerScriptEndedDelegate, while Complete and the store and purchase event handlers drive the
 * post-race flow. Deserialize restores the shared flags and the stored day, which are compared
 * with the server's day number to detect missed days.
 */
using UnityEngine;
using System.Collections;
using System;

public class DailyChallengeController : MonoBehaviour
{
    /// <summary>
    /// Defaults to construction time. Deserialize replaces it with the saved stamp, which also sets
    /// the timer's starting seconds.
    /// </summary>
    DateTime timeStamp = DateTime.Now;
    /// <summary>
    /// Never assigned in this class. PurchaseCarAcceptedDailyChallenge passes it to PurchaseManager
    /// as the purchase cost.
    /// </summary>
    public int curCost;
    /// <summary>
    /// Set when a buy-more handler opens the store, so that ReturnFromStore knows to reopen the
    /// win/lose popup. ReturnFromStore then clears it.
    /// </summary>
    private bool loadedStore = false;

    /// <summary>
    /// The setter clamps values above GameParameters.DAILY_CHALLENGE_DISCOUNT_CAP down to the cap,
    /// while lower values pass through unchanged. Every write in this class, including Reset and
    /// Deserialize, goes through this setter.
    /// </summary>
    public int DailyChallengeDiscount
    {
        get 
        {
            return dailyChallengeDiscount;
        }
        set
        {
            dailyChallengeDiscount = value;

            if (dailyChallengeDiscount > GameParameters.DAILY_CHALLENGE_DISCOUNT_CAP)
            {
                dailyChallengeDiscount = GameParameters.DAILY_CHALLENGE_DISCOUNT_CAP;
            }
        }
    }

    /// <summary>
    /// Derived from the discount, which grows by 10 per win. A discount of 30 gives 1 + 30 / 10 =
    /// 4, and integer division makes a discount of 15 yield 2. Because the discount is capped, this
    /// count stops growing at the cap.
    /// </summary>
    public int DailyChallengeDayCompleted
    {
        get
        {
            return 1 + DailyChallengeDiscount / 10;
        }
    }

    public int DailyChallengeDay
    {
        get 
        {
            return dailyChallengeDay;
        }
    }

    /// <summary>
    /// Returns an empty string until a challenge has been fetched.
    /// </summary>
    public string DailyChallengeCarName
    {
        get
        {
            if (CurrentChallenge != null)
            {
                return CurrentChallenge.CarName;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Falls back to white until a challenge has been fetched.
    /// </summary>
    public Color DailyChallengeCarColor
    {
        get
        {
            if (CurrentChallenge != null)
            {
                return CurrentChallenge.CarColor;
            }

            return Color.white;
        }
    }

    public bool IsDailyChallengeBegan
    {
        get
        {
            return isDailyChallengeBegan;
        }
    }

    public bool IsTodaysChallengeComplete
    {
        get 
        {
            return isTodaysChallengeComplete;
        }
        set
        {
            isTodaysChallengeComplete = false;
        }
    }

    public DailyChallenge CurrentChallenge
    {
        get 
        {
            return currentChallenge;
        }
    }

    public int TimeRemainingTillNextChallenge
    {
        get 
        {
            return timeRemainingTillNextChallenge;
        }
    }

    public DateTime TimeStamp
    {
        get 
        {
            return timeStamp;
        }
    }

    int dailyChallengeDiscount;
    int dailyChallengeDay;
    bool isDailyChallengeBegan;
    bool isDailyChallengeDisplayed;
    bool isTodaysChallengeComplete;

    DailyChallenge currentChallenge;

    int timeRemainingTillNextChallenge;

    GameObject loadingPopup;
    GameObject dailyPopup;

    /// <summary>
    /// Written by Timeout and read right after it by RequestDailyChallenge. The timed-out branch
    /// resets it to false.
    /// </summary>
    bool timedOut;
    /// <summary>
    /// Latest day number reported by the server, kept so ShowDailyChallengePopup can compare it
    /// against dailyChallengeDay.
    /// </summary>
    int challengeDay;

    /// <summary>
    /// Each listener added here has a matching DetachListener call in OnDestroy, so no handler
    /// stays registered once this object is gone.
    /// </summary>
    void Start ()
    {
        BRATEVELEventManager.Instance.AddListener(BuyMoreDRPDailyChallenge, "BuyMoreDRPDailyChallenge");
        BRATEVELEventManager.Instance.AddListener(BuyMoreCRDailyChallenge, "BuyMoreCRDailyChallenge");
        BRATEVELEventManager.Instance.AddListener(PurchaseCarAcceptedDailyChallenge, "PurchaseCarAcceptedDailyChallenge");
        BRATEVELEventManager.Instance.AddListener(ReturnFromStore, "ExitStore");
    }

    void OnDestroy()
    {
        BRATEVELEventManager.Instance.DetachListener(BuyMoreDRPDailyChallenge, "BuyMoreDRPDailyChallenge");
        BRATEVELEventManager.Instance.DetachListener(BuyMoreCRDailyChallenge, "BuyMoreCRDailyChallenge");
        BRATEVELEventManager.Instance.DetachListener(PurchaseCarAcceptedDailyChallenge, "PurchaseCarAcceptedDailyChallenge");
        BRATEVELEventManager.Instance.DetachListener(ReturnFromStore, "ExitStore");
    }

    /// <summary>
    /// inBackgroundOfGarage suppresses the loading popup, and showPopup decides whether the
    /// challenge popup appears after a successful fetch.
    /// </summary>
    IEnumerator RequestDailyChallenge(bool inBackgroundOfGarage, bool showPopup)
    {
        // Data is fetched without showing anything when the caller wants no popup, or when a
        // garage background request would otherwise stack on an open popup.
        bool justFetchData = (inBackgroundOfGarage && ManagerFactory.Instance.PopupManager.HasPopups) || !showPopup;

        // The loading popup is added only for foreground requests that will show something, and
        // the same condition later removes it.
        if (!inBackgroundOfGarage && !justFetchData)
        {
            UnityEngine.Object prefab = Resources.Load("UI/Loading online Popup");
            loadingPopup = (GameObject)Instantiate(prefab);
            ManagerFactory.Instance.PopupManager.AddPopup(loadingPopup, false);
        }

        WWWForm form = new WWWForm();
        form.AddField(BRATEVELOnlineProtocol.GAME_PARAM, GameParameters.GAME_ID);


        WWW dailyChallengeRequest = new WWW(BRATEVELOnlineProtocol.SERVER_URL + BRATEVELOnlineProtocol.actionGetDailyChallenge, form);

        // Waiting on Timeout rather than on the request caps the wait at about five seconds. When
        // that limit passes, Timeout disposes the request and sets timedOut.
        yield return StartCoroutine(Timeout(dailyChallengeRequest));

        if (!inBackgroundOfGarage && !justFetchData)
        {
            DestroyLoadingPopup();
        }

        if (!timedOut)
        {
            if (dailyChallengeRequest.error == null)
            {
                JSONObject jResponse = new JSONObject(dailyChallengeRequest.text);

                string carName = JSONObject.GetString(jResponse.GetField(BRATEVELOnlineProtocol.DAILY_CHALLENGE_CAR));
                string description = JSONObject.GetString(jResponse.GetField(BRATEVELOnlineProtocol.DAILY_CHALLENGE_DESCRIPTION));
                string carColorString = JSONObject.GetString(jResponse.GetField(BRATEVELOnlineProtocol.DAILY_CHALLENGE_CAR_COLOR));

                // The server's remaining seconds feed both the timer and the profile notification
                // below.
                timeRemainingTillNextChallenge = (int)JSONObject.GetNumber(jResponse.GetField(BRATEVELOnlineProtocol.DAILY_CHALLENGE_TIME_LEFT));
                challengeDay = (int)JSONObject.GetNumber(jResponse.GetField(BRATEVELOnlineProtocol.DAILY_CHALLENGE_DAY_NUMBER));

                Debug.Log("DAILY CHALLENGE: " + jResponse);

                TimerScript timer = GetComponentInChildren<TimerScript>();

                // The TimerScript is found on this object or a child, and its delegates are
                // registered again on each successful fetch.
                timer.StartTimer(timeRemainingTillNextChallenge);
                timer.RegisterRemainderDelegate(TimerScriptRemainderDelegate);
                timer.RegisterEndedDelegate(TimerScriptEndedDelegate);

                // The colour field is split on commas, and its first three parts are parsed as
                // integers for red, green and blue. A reply with fewer parts or non-numeric parts
                // throws here.
                string[] colorValues = carColorString.Split(',');

                Color carColor = new Color(int.Parse(colorValues[0]), int.Parse(colorValues[1]), int.Parse(colorValues[2]));	
                if (currentChallenge != null)
                {
                    currentChallenge = null;
                }

                // Each fetch builds a new challenge with a WIN_RACE win condition, replacing the
                // previous one.
                currentChallenge = new DailyChallenge(carName, carColor, description, 0, eDailyChallengeWinCondition.WIN_RACE);

                // Before a challenge run has begun, the stored day is synced to the server's day,
                // so the missed-day check cannot fire.
                if (!isDailyChallengeBegan)
                {
                    dailyChallengeDay = challengeDay;
                }

                // A server day newer than the stored one clears the completed flag, so the new
                // day's challenge can be offered.
                if (challengeDay > dailyChallengeDay)
                {
                    isTodaysChallengeComplete = false;
                }

                PlayerManager.ActiveProfile.SetDailyChallengeNotification(timeRemainingTillNextChallenge);

                // Data-only fetches, or fetches while any popup is open, stop here and leave
                // dailyChallengeDay unchanged. Clearing isDailyChallengeDisplayed lets a later
                // garage call try again.
                if (justFetchData || ManagerFactory.Instance.PopupManager.HasPopups)
                {
                    isDailyChallengeDisplayed = false;
                    yield break;
                }

                // ShowDailyChallengePopup compares challengeDay with dailyChallengeDay, so the day
                // is synced only after it runs.
                if (showPopup)
                {
                    ShowDailyChallengePopup();
                }

                // Recording the server's day here makes the next missed-day check measure from
                // this fetch.
                dailyChallengeDay = challengeDay;
            }
            else
            {
                Debug.LogError("DAILY CHALLENGE ERROR: " + dailyChallengeRequest.error);
            }
        }
        else
        {
            // Cleared so the next request starts with a clean flag.
            timedOut = false;

            if (justFetchData)
            {
                yield break;
            }

            ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Slow Network", "DRW Server is taking too long to respond. Check your connection and try again later."); 
        }
    }

    /// <summary>
    /// Chooses one of three popups. With a stored day of 5 and a server day of 8 on a begun,
    /// incomplete run, the gap is 8 - 5 = 3 &gt; 1, so the discount is reset and the MISSED popup
    /// shows. A gap of 1 shows START instead.
    /// </summary>
    public void ShowDailyChallengePopup()
    {
        //check whether the user has missed a day or not
        if (challengeDay - dailyChallengeDay > 1 && !isTodaysChallengeComplete && isDailyChallengeBegan)
        {
            Reset();
            dailyPopup = ManagerFactory.Instance.PopupManager.CreateDailyChallengePopup(eDailyChallengePopupType.MISSED, currentChallenge, "You missed a challenge", "OK", string.Empty, "DailyChallengeOkPressed", "DailyChallengeCancelPressed");
        }
        else if(!isTodaysChallengeComplete)
        {
            dailyPopup = ManagerFactory.Instance.PopupManager.CreateDailyChallengePopup(eDailyChallengePopupType.START, currentChallenge, "Current Daily Challenge", "Start Challenge", "Cancel", "DailyChallengeOkPressed", "DailyChallengeCancelPressed");
            dailyPopup.GetComponentInChildren<DailyChallengePopup>().SetOkButton(false);
        }
        else
        {
            // Once today's challenge is complete, the WIN popup is shown as the prize offer, using
            // the post-race OK event and no cancel event.
            dailyPopup = ManagerFactory.Instance.PopupManager.CreateDailyChallengePopup(eDailyChallengePopupType.WIN, currentChallenge, "Current Daily Prize", "Buy Car", "Cancel", "DailyChallengePostRaceOkPressed", string.Empty);
        }
    }

    /// <summary>
    /// Polls each frame until the request finishes or 5 seconds of real time pass.
    /// realtimeSinceStartup ignores Time.timeScale, so slowing game time does not stretch the
    /// limit.
    /// </summary>
    IEnumerator Timeout(WWW www)
    {
        float timeStartRequest = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup - timeStartRequest <= 5)
        {
            yield return 0;

            if (www.isDone)
            {
                timedOut = false;
                yield break;
            }
        }

        // On timeout the request is disposed before timedOut is set, so RequestDailyChallenge
        // never reads its error or text.
        www.Dispose();
        timedOut = true;
    }

    void TimerScriptRemainderDelegate()
    {
        // Dont display this one over and over again, or on race load
        if (ManagerFactory.Instance.PopupManager.HasPopups) return;

        // Skipped during a race scene and once today's challenge is complete. Any existing daily
        // popup is removed first, so only one is shown.
        if (!isTodaysChallengeComplete && !ManagerFactory.Instance.SceneManager.IsRaceSceneActive())
        {
            DestroyCurrentPopup();
            dailyPopup = ManagerFactory.Instance.PopupManager.CreateDailyChallengePopup(eDailyChallengePopupType.REMINDER, currentChallenge, "DAY " + DailyChallengeDayCompleted + " Time almost up. 60 minutes left.", "Start Challenge", "Cancel", "DailyChallengeOkPressed", "DailyChallengeCancelPressed");
        }
    }

    /// <summary>
    /// Removes the popup from PopupManager's list before destroying it, so the manager stops
    /// counting it. The null check makes repeated calls do nothing.
    /// </summary>
    void DestroyLoadingPopup()
    {
        if (loadingPopup != null)
        {
            ManagerFactory.Instance.PopupManager.RemovePopupFromList(loadingPopup);
            loadingPopup.SetActiveRecursively(false);
            Destroy(loadingPopup);
            loadingPopup = null;
        }
    }

    void DestroyCurrentPopup()
    {
        if (dailyPopup != null)
        {
            ManagerFactory.Instance.PopupManager.RemovePopupFromList(dailyPopup);
            dailyPopup.SetActiveRecursively(false);
            Destroy(dailyPopup);
            dailyPopup = null;
        }
    }

    /// <summary>
    /// Announces the end only when a daily popup is open; otherwise the timer ends without a
    /// message.
    /// </summary>
    void TimerScriptEndedDelegate()
    {
        if (dailyPopup != null)
        {
            DestroyCurrentPopup();
            ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Daily Challenge Over", "Today's challenge has ended. It's time to tackle the next challenge!");
        }
    }

    /// <summary>
    /// Unity calls this with true on pause and false on resume, so any daily popup is destroyed in
    /// both cases.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        DestroyCurrentPopup();
    }
    /// <summary>
    /// The caller's name, with "Root" removed, is compared with the garage scene name. Garage calls
    /// fetch once until isDailyChallengeDisplayed is cleared, unless forceDisplay is set. Calls
    /// from any other scene always fetch in the foreground.
    /// </summary>
    public void GetDailyChallengeFromServer(GameObject callerObj, bool forceDisplay = false, bool showPopup = false)
    {
        SceneManager sceneManager = ManagerFactory.Instance.SceneManager;
        string objName = callerObj.name.Replace("Root", string.Empty);

        if (objName.Equals(sceneManager.GARAGE_SCENE))
        {
            if (forceDisplay || !isDailyChallengeDisplayed)
            {
                isDailyChallengeDisplayed = true;
                StartCoroutine(RequestDailyChallenge(true, showPopup));
            }
        }
        else
        {
            StartCoroutine(RequestDailyChallenge(false, showPopup));
        }
    }

    /// <summary>
    /// Marks the run as begun and today's challenge as complete at race start. A later fetch on the
    /// same day therefore shows the WIN prize popup rather than START.
    /// </summary>
    public void DailyChallengeRaceStarted()
    {
        isDailyChallengeBegan = true;
        isTodaysChallengeComplete = true;
    }

    /// <summary>
    /// Uses currentChallenge without a null check, so a challenge must have been fetched. For
    /// example, a win at discount 20 raises it to 30 (subject to the cap) and adds CrReward to the
    /// profile's GameCredits.
    /// </summary>
    public void Complete(bool isWon)
    {
        currentChallenge.Complete(isWon);

        DRWProfile profile = PlayerManager.ActiveProfile;

        // if won current daily challenge, increase discount
        if (isWon) 
        {
            DailyChallengeDiscount += 10;
            profile.GameCredits += currentChallenge.CrReward;
        }

        CreateWinLosePopup(isWon);
    }

    public void CreateWinLosePopup(bool isWon)
    {
        if (isWon)
        {
            dailyPopup = ManagerFactory.Instance.PopupManager.CreateDailyChallengePopup(eDailyChallengePopupType.WIN, currentChallenge, "Daily Challenge Complete", "Buy Car", "Cancel", "DailyChallengePostRaceOkPressed", string.Empty);
        }
        else
        {
            dailyPopup = ManagerFactory.Instance.PopupManager.CreateDailyChallengePopup(eDailyChallengePopupType.LOSE, currentChallenge, "Daily Challenge Failed", "Buy Car", "Cancel", "DailyChallengePostRaceOkPressed", string.Empty);
        }
    }

    /// <summary>
    /// Either argument may be null and is then skipped. The bar value is the timer's rounded
    /// remaining seconds over GameParameters.DAILY_CHALLENGE_INTERVAL, so half the interval left
    /// gives 0.5.
    /// </summary>
    public void UpdateDailyChallengeTimer(tk2dTextMesh textMesh, SegmentedProgressBar progBar)
    {
        TimerScript timer = GetComponent<TimerScript>();

        if (textMesh != null)
        {
            textMesh.text = timer.Timetext;  
            textMesh.Commit();
        }

        if (progBar != null)
        {
            progBar.Value = (float)timer.RoundedRestSeconds / GameParameters.DAILY_CHALLENGE_INTERVAL;
        }
    }

    /// <summary>
    /// Clears only the discount; the day and the flags stay as they are.
    /// </summary>
    public void Reset()
    {
        DailyChallengeDiscount = 0;
    }

    public void Deserialize(int discount, bool began, bool completed, int dayNum, DateTime stamp)
    {
        DailyChallengeDiscount = discount;
        isDailyChallengeBegan = began;
        isTodaysChallengeComplete = completed;
        dailyChallengeDay = dayNum;
        timeStamp = stamp;

        // Starts the timer with the whole seconds elapsed since the saved stamp. A stamp two hours
        // old gives 7200.
        GetComponentInChildren<TimerScript>().StartTimer((int)DateTime.Now.Subtract(stamp).TotalSeconds);
    }

    /// <summary>
    /// Opens the store on the DRP list and sets loadedStore, so that ReturnFromStore reopens the
    /// result popup.
    /// </summary>
    bool BuyMoreDRPDailyChallenge(object sender)
    {
        loadedStore = true;
        ManagerFactory.Instance.SceneManager.LoadStoreScene(ManagerFactory.Instance.SceneManager.ActiveRootObject, StoreScrollListTag.DRP);
        ManagerFactory.Instance.PopupManager.DestroyMenuPopups();

		return true;
    }

    bool BuyMoreCRDailyChallenge(object sender)
    {
        loadedStore = true;
        ManagerFactory.Instance.SceneManager.LoadStoreScene(ManagerFactory.Instance.SceneManager.ActiveRootObject, StoreScrollListTag.CR);
        ManagerFactory.Instance.PopupManager.DestroyMenuPopups();

		return true;
    }

	/// <summary>
	/// Runs on every ExitStore event but acts only after a buy-more handler opened the store. It
	/// rebuilds the win/lose popup from the last race result.
	/// </summary>
	bool ReturnFromStore(object sender) 
	{
		if(loadedStore) 
		{
			ManagerFactory.Instance.DailyChallengeController.CreateWinLosePopup(ManagerFactory.Instance.RaceStatsManager.IsRaceWon);
			loadedStore = false;
		}
		
		return false;
	}

    /// <summary>
    /// The sender is cast to a GameObject and searched for CarData and CarSprite children, so it
    /// must hold both. The method charges curCost in regular currency and resolves the challenge
    /// car's real name. It then copies that car's data model into both components, serialises the
    /// sprite as the car's saved status and adds the car to the profile.
    /// </summary>
    bool PurchaseCarAcceptedDailyChallenge(object sender)
    {
		ManagerFactory.Instance.PurchaseManager.TryAndDoPurchase(curCost, Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile.eCurrencyType.Regular);

        DRWProfile profile = PlayerManager.ActiveProfile;
        ManagerFactory managerFactory = ManagerFactory.Instance;
        DailyChallengeController dailyManager = managerFactory.DailyChallengeController;
        GameObject rootObj = (GameObject)sender;
        CarDatabase carDatabase = managerFactory.CarDatabase;
        string realName = carDatabase.GetRealName(dailyManager.CurrentChallenge.CarName);
       
        CarDataModel dataModel = carDatabase.GetCarDataModelByRealName(realName);
        rootObj.GetComponentInChildren<CarData>().CopyData(dataModel);
        
        CarSprite carSprite = rootObj.GetComponentInChildren<CarSprite>();
        carSprite.GetComponent<CarData>().CopyData(dataModel);
        
        JSONObject serializedCarSprite = carSprite.Serialize();
        string givenCarStatus = serializedCarSprite.ToString();
       
        // The car is stored under its real name together with the name returned by GetFakeName.
        profile.AddCar(realName, carDatabase.GetFakeName(realName), givenCarStatus);
        BRATEVELEventManager.Instance.TriggerEvent("CarPurchaseSuccess", realName);
        BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");

        // Analytics are sent before Reset, so they receive the earned discount rather than zero.
        managerFactory.AnalyticsManager.DailyChallengeCashIn(dailyManager.DailyChallengeDiscount, dailyManager.CurrentChallenge.CarName, dailyManager.DailyChallengeDayCompleted);

        dailyManager.Reset();
        managerFactory.PopupManager.DestroyMenuPopups();

		return true;
    }
}
