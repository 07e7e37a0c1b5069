/*
 * Holds one player's profile for a racing game on top of the shared online profile base class:
 * owned cars, fuel and nitrous, race records, currencies, experience and many one-time flags.
 * SerializeGameData and DeserializeGameData mirror each other key by key, and DeserializeProfile
 * unwraps the nested game-specific object and the car list that SerializeGameStats and
 * SerializeItems write. Race results arrive as events. A CalculateCredits overload must run first
 * to store curCrReward; the win and loss handlers then pay it out along with experience, and
 * CalculateLevel may raise the level and fire a further event. Fuel refills over time through
 * RechargeFuel, which is an update delegate only while the profile is active and measures elapsed
 * time from the stamp that ScheduleFuelRechargeTimer sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using static Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile;

/// <summary>
/// Every constructed profile subscribes to global events in Init, so the handlers that pay rewards
/// first check that this instance is PlayerManager.ActiveProfile.
/// </summary>
public class DRWProfile : BRATEVELOnlineGameProfile 
{
	#region profile variables
	/// <summary>
	/// An empty string means no active car. HasActiveCar tests only this string, while GetActiveCar
	/// scans carList for a matching Id and returns null when none matches.
	/// </summary>
	private string activeCarId = string.Empty;
	private eShiftStyle shiftStyle;
	private bool isTutorialDone;
	/// <summary>
	/// Holds CarListEntry objects. DeserializeProfile appends to it without clearing it, and
	/// GetPurchasedCars returns this same list.
	/// </summary>
	private ArrayList carList = new ArrayList();
	private ArrayList garageList;
	/// <summary>
	/// Holds the last credit amount computed by a CalculateCredits overload. AddCredits and
	/// AddCreditsLoss pay out from it, so one of those overloads must run before them.
	/// </summary>
	private int curCrReward;
	private int curXPReward;
	//PVP mode stats. Best time after starting the green light for a no win. We use long here because we 
	//want to check if any stat is below 0
	private long bestTime = -10;//We need negative time to compare if there is no record
	/// <summary>
	/// Top speed times 1000, stored as a long. It starts at 0, so the first positive value becomes
	/// the record.
	/// </summary>
	private long bestSpeed;
	private int onlineWins;
	private int onlineLosses;
	private int offlineWins;
	private int offlineLosses;
	/// <summary>
	/// Per-race results (difficulty, credits, xp) that the reward methods below fill in.
	/// </summary>
	private RaceData raceData = new RaceData();
	/// <summary>
	/// Item ids. TransferGameSpecificData copies them onto a new profile.
	/// </summary>
	private ArrayList itemSyncList = new ArrayList();
	private bool isSoundOn = true;
	private bool isAlertsOn = true;
	//How smart will the opponent AI be for single player mode. 1 is babylike and .1 is real world driver like
	private float offlineDifficulty = 0.3f;
	/// <summary>
	/// Experience per race is baseXP + xpMultiplier × PlayerLevel; see AddExperience and
	/// AddLossExperience.
	/// </summary>
	private int baseXP = GameParameters.BASE_XP;
	private int xpMultiplier = GameParameters.XP_MULTIPLIER;
	//Variables for Fuel and NOS management
	private int fuelPercentage = 100;
	/// <summary>
	/// Set to false whenever fuel is below 100, by ScheduleFuelRechargeTimer and by both
	/// deserialize methods. It is set to true when the timer is scheduled with a full tank.
	/// </summary>
	protected bool rechargeInactive = true;

	private int nitrousCount = GameParameters.NITROUS_START_AMOUNT;
	private int currentTapPoints;

	//Keep track of all challenges posted by this player.
	private Dictionary<string, DRWChallenge> challengesDict = new Dictionary<string, DRWChallenge>();
	/// <summary>
	/// The next career opponent number. The stored value can be anything, but the getter never
	/// reports less than 1.
	/// </summary>
	private int careerModeOpponentProgressNumber = 1;

	/// <summary>
	/// Try counts, one per career opponent, fixed at CAREER_MODE_NUMBER_OF_OPPONENTS. They are
	/// serialized in index order and read back into the same positions.
	/// </summary>
	private int[] careerModeNumberOfTriesArray = new int[GameParameters.CAREER_MODE_NUMBER_OF_OPPONENTS];

	private GoalController goalController = new GoalController();
	private OpponentInfo currentOpponentInfo = new OpponentInfo();
	/// <summary>
	/// Invoked, if set, at the end of AddStarterPackIAP after all rewards are granted.
	/// </summary>
	public Action AddedStarterPackIAPAction;
	#endregion
	
	#region constructors
	/// <summary>
	/// Init subscribes to events and picks a random segment, then DeserializeProfile overwrites the
	/// state. Goals for a profile loaded this way are initialized at the end of
	/// DeserializeGameData, not in this constructor.
	/// </summary>
	public DRWProfile(JSONObject jObj)
	{
		Init();
		DeserializeProfile(jObj);
	}

	/// <summary>
	/// A new profile starts with an empty completed-goals list. In bot mode the goals are left
	/// uninitialized.
	/// </summary>
	public DRWProfile(string inUsername, int inAccountType) : base(inUsername, inAccountType)
	{
		Init();

		if(!GameParameters.IsBotMode)
		  GoalController.InitializeGoals(this, new System.Collections.ArrayList());
	}

	/// <summary>
	/// Same setup as the two-argument constructor, with credentials and starting credits passed to
	/// the base class.
	/// </summary>
	public DRWProfile(string inUsername, string inPassword, string inEmail, AccountTypeEnum inAccountType, int inGameCredits)
		: base(inUsername, inPassword, inEmail, inAccountType, inGameCredits)
	{
		Init();

		if(!GameParameters.IsBotMode)
			GoalController.InitializeGoals(this, new System.Collections.ArrayList());
	}
	#endregion

	public bool IsSoundOn
	{
		get { return isSoundOn; }
		set { isSoundOn = value; }
	}
	public bool IsAlertsOn {
		get {
			return isAlertsOn;
		}
		set {
			isAlertsOn = value;
		}
	}

	public float OfflineDifficulty {
		get {
			return offlineDifficulty;
		}
		set {
			offlineDifficulty = value;
		}
	}

	//Set this so that it auto calculates time til next fuel
	public int FuelPercentage
	{
		get { return fuelPercentage; }
		set 
		{
			Debug.Log("Set fuel percentage: " + value);
			// A set that would stay at a bound exits early. At 100, setting 120 keeps 100 without
			// firing FuelPercentageChanged or rescheduling notifications, and at 0, setting -20
			// likewise does nothing further.
			if(fuelPercentage >= 100 && value >= 100)
			{
				fuelPercentage = 100;
				return;
			}
			else if(fuelPercentage <= 0 && value <= 0)
			{
				fuelPercentage = 0;
				return;
			}


			// Otherwise the value is stored, clamped to 0..100 and announced. From 80, setting 120
			// stores 100 and fires the event; from 20, setting -5 stores 0 and fires it.
			fuelPercentage = value;
			if(fuelPercentage > 100)
			{
				fuelPercentage = 100;
			}
			else if(fuelPercentage < 0)
			{
				fuelPercentage = 0;
			}
			//Fuel Percentage Changed
			BRATEVELEventManager.Instance.TriggerEvent ("FuelPercentageChanged");
			// SetFuelNotifications reads GetFuelScheduleDiff, so fuelTimeStamp should already be
			// current before fuel is assigned.
			SetFuelNotifications ();
		}
	}

	public string FuelPercentageString {
		get {
			return fuelPercentage.ToString () + "%";
		}
	}

	/// <summary>
	/// Fuel as a 0..1 fraction; 75 gives 0.75.
	/// </summary>
	public float FuelPercentageOutOfOne {
		get {
			return ((float)fuelPercentage / 100f);
		}
	}

	/// <summary>
	/// Reads through the property. Because the setter clamps, this is true only when fuel is
	/// exactly 100.
	/// </summary>
	public bool IsTankFull {
		get {
			return FuelPercentage >= 100;
		}
	}

	private DateTime fuelTimeStamp;

	/// <summary>
	/// The point that recharge time is measured from. RechargeFuel ignores it while it is zero or
	/// in the future, and it is saved as DateTime.ToBinary text.
	/// </summary>
	public DateTime FuelTimeStamp {
		get {
			return fuelTimeStamp;
		}
		set {
			fuelTimeStamp = value;
		}
	}

	public int NitrousCount
	{
		get { return nitrousCount; }
		set { nitrousCount = value; }
	}


	//Challenges.
	public Dictionary<string, DRWChallenge> ChallengesDict
	{
		get { return challengesDict; }
		set { challengesDict = value; }
	}

	private int numChallenges;

	public int NumChallenges {
		get {
			return numChallenges;
		}
		set {
			numChallenges = value;
		}
	}		


	public int CareerModeOpponentProgressNumber {
		get {
			// Values below 1, including the 0 a missing JSON field yields, read back as opponent
			// 1.
			if(careerModeOpponentProgressNumber < 1) {
				return 1;
			}
			return careerModeOpponentProgressNumber;
		}
		set {
			careerModeOpponentProgressNumber = value;
		}
	}

	public int[] CareerModeNumberOfTriesArray {
		get {
            return careerModeNumberOfTriesArray;
        }
	}

	private bool isLeaderboardCleared;
	public bool IsLeaderboardCleared {
		get {
			return isLeaderboardCleared;
		}
		set {
			isLeaderboardCleared = value;
		}
	}

    private bool hasSeenStarterPacks;
	public bool HasSeenStarterPacks {
		// Also true once any car is owned, and this combined value is the one that gets
		// serialized.
		get { return hasSeenStarterPacks || HasCars; }
		set { hasSeenStarterPacks = value; }
	}

    private bool hasPurchasedStarterPack;
	public bool HasPurchasedStarterPack {
		get { return hasPurchasedStarterPack; }
		set { hasPurchasedStarterPack = value; }
	}

    private bool hasSeenBodyShopTutorial;
	public bool HasSeenBodyShopTutorial {
		get { return hasSeenBodyShopTutorial; }
		set { hasSeenBodyShopTutorial = value; }
	}
	
	public eShiftStyle ShiftStyle
	{
		get{ return shiftStyle;}
		set{shiftStyle = value;}
	}

	public bool IsTutorialDone
	{
		get { return isTutorialDone; }
		set { isTutorialDone = value;}
	}
	
	public string ActiveCarId
	{
		get { return activeCarId; }
		set { activeCarId = value; }
	}
	
	public bool HasActiveCar
	{
		// Checks only that an id is set. It does not confirm that a matching car exists in
		// carList.
		get { return !string.IsNullOrEmpty(activeCarId); }
	}
	
	public bool HasCars
	{
		get { return carList.Count > 0; }
	}


	public long BestTime
	{
		get { return bestTime; }
		set 
		{
			// A value is accepted if it beats the record or if no record exists yet (the -10
			// sentinel or 0). From -10, 12500 is stored; a later 13000 is ignored, and 12100
			// replaces 12500.
			if(value < bestTime || bestTime <= 0)
				bestTime = value;
		}
	}

	/// <summary>
	/// Returns the best time in float number in seconds
	/// </summary>
	/// <returns>The test time float.</returns>
	public float BestTimeFloat()
	{
		// Converts milliseconds back to seconds: 12500 gives 12.5, and the -10 sentinel gives
		// -0.01.
		return BestTime/1000f;
	}

	/// <summary>
	/// Returns the top speed as a float number
	/// </summary>
	/// <returns>The top speed float.</returns>
	public float TopSpeedFloat()
	{
		// Converts the stored speed back by dividing by 1000: 250000 gives 250.
		return BestSpeed/1000f;
	}

	public long BestSpeed
	{
		get{ return bestSpeed; }
		set 
		{
			// Only raises the record. From 0, 250000 is stored; a later 240000 is ignored.
			if(value > bestSpeed)
				bestSpeed = value;
		}
	}

	//Use this to set the best time during the race
	public void SetNewBestTime(float time)
	{
		//Convert the float to long with 3 decimals included.
		this.BestTime = (long)(time * 1000);
	}

	//Use this to set the best speed during the race
	public void SetNewTopSpeed(float speed)
	{
		//Convert the float to long with 3 decimals included.
		this.BestSpeed = (long)(speed * 1000);
	}

	public int OnlineWins
	{
		get { return onlineWins; }
		set { onlineWins = value; }
	}
	
	public int OnlineLosses
	{
		get { return onlineLosses; }
		set { onlineLosses = value; }
	}
	
	public int OfflineWins
	{
		get { return offlineWins; }
		set { offlineWins = value; }
	}
	
	public int OfflineLosses
	{
		get { return offlineLosses; }
		set { offlineLosses = value; }
	}
	
	public RaceData CurrentRaceData
	{
		// Returns the live RaceData object that the reward methods write into.
		get { return raceData; }
	}

	public GoalController GoalController {
		get { return goalController; }
	}

	public ArrayList ItemSyncList {
		get { return itemSyncList; }
	}

	public OpponentInfo CurrentOpponentInfo {
        get 
		{ 
			return currentOpponentInfo; 
		}
        set {
             // Hands the value to the existing instance's Copy method instead of replacing the
             // reference, so a reference taken from the getter remains the current object.
             currentOpponentInfo.Copy(value);
        }
	}

    public bool IsCurrentOpponentMyFriend {
        get
        {
            // Looks up the opponent's userName with the base class FriendExists.
            return FriendExists(currentOpponentInfo.userName);
        }
    }

    private int crEarnedAchievements;
    public int CrEarnedAchievements
    {
		get { return crEarnedAchievements; }
		set { crEarnedAchievements = value; }
    }

	private int crEarnedRace;
	public int CrEarnedRace
	{
		get { return crEarnedRace; }
		set { crEarnedRace = value; }
	}

	//This is to keep track of how many races were completed at the last level up
	private int racesLastLevel;
	public int RacesLastLevel
	{
		get { return racesLastLevel; }
		set { racesLastLevel = value; }
	}

	//This is to keep track of how many sessions were played at the last level up
	private int sessionsLastLevel;
	public int SessionsLastLevel
	{
		get { return sessionsLastLevel; }
		set { sessionsLastLevel = value; }
	}

	private int timeLastIAP;
	public int TimeLastIAP
	{
		get { return timeLastIAP; }
		set { timeLastIAP = value; }
	}

	private int sessionsLastIAP;
	public int SessionsLastIAP
	{
		get { return sessionsLastIAP; }
		set { sessionsLastIAP = value; }
	}

	private int levelLastIAP;
	public int LevelLastIAP
	{
		get { return levelLastIAP; }
		set { levelLastIAP = value; }
	}

	private int timeLastStorePurchase;
	public int TimeLastStorePurchase
	{
		get { return timeLastStorePurchase; }
		set { timeLastStorePurchase = value; }
	}

	private int sessionsLastStorePurchase;
	public int SessionsLastStorePurchase
	{
		get { return sessionsLastStorePurchase; }
		set { sessionsLastStorePurchase = value; }
	}

	private int levelLastStorePurchase;
	public int LevelLastStorePurchase
	{
		get { return levelLastStorePurchase; }
		set { levelLastStorePurchase = value; }
	}


	private bool hasPaintedCar;
	public bool HasPaintedCar
	{
		get { return hasPaintedCar; }
		set { hasPaintedCar = value; }
	}

	private bool hasTunedCar;
	public bool HasTunedCar
	{
		get { return hasTunedCar; }
		set { hasTunedCar = value; }
	}

	public int CurrentTapPoints
	{
		get {return currentTapPoints;}
		set {currentTapPoints = value;}
	}

    public int NumFacebookAttempts
    {
        get;
        set;
    }

    public bool HasAcceptedFacebookLogin
    {
        get;
        set;
    }

    public bool HasSent1DayRetention
    {
        get;
        set;
    }

    public bool HasSent5DayRetention
    {
        get;
        set;
    }

    public bool HasSent14DayRetention
    {
        get;
        set;
    }

    public bool HasAddedFacebookFriends
    {
        get;
        set;
    }

    public int RandomUserSegment
    {
        get;
        private set;
    }

    public bool HasSentAChallenge
    {
        get;
        set;
    }

    public bool HasFacebookLike
    {
        get;
        set;
    }

    public bool HasTwitterFollow
    {
        get;
        set;
    }

    public bool HasYoutubeSubscribe
    {
        get;
        set;
    }

    public float XPBonus
    {
        get
        {
            // Reads the active car's bonus as a fraction. This needs an active car in carList,
            // because GetActiveCar returns null otherwise.
            return GetActiveCar().CarStats.CarBonuses.XPBonus;
        }
    }

    public float CRBonus
    {
        get
        {
            // Same lookup as XPBonus, for the credit bonus that AddCredits applies.
            return GetActiveCar().CarStats.CarBonuses.CRBonus;
        }
    }
	
	private void Init()
	{
		// Subscribes to race won, race lost, nitrous and Android purchase-verification events,
		// adds the online-win and level-up listeners, then resets the social and retention flags.
		BRATEVELEventManager.Instance.AddListener(RaceWon, "raceWonEvent");
		BRATEVELEventManager.Instance.AddListener(RaceLost, "raceLostEvent");
		BRATEVELEventManager.Instance.AddListener(NosPressed, "nosPressed");
        IABAndroidManager.purchaseSignatureVerifiedEvent += OnIAPSuccess;
		RegisterListeners();

        HasAddedFacebookFriends = false;
        HasSent1DayRetention = false;
        HasSent5DayRetention = false;
        HasSent14DayRetention = false;
        NumFacebookAttempts = 0;
        HasAcceptedFacebookLogin = false;

        // Random.Range with int arguments excludes its upper bound, so the result is 1 to 10. A
        // saved value replaces it in DeserializeGameData when present.
        RandomUserSegment = UnityEngine.Random.Range(0, 10) + 1;
    }
	
	
	/// <summary>
	/// Also called from BecameActiveProfile. DetachListeners removes these two when the profile
	/// goes inactive.
	/// </summary>
	private void RegisterListeners()
	{
		BRATEVELEventManager.Instance.AddListener(OnlineRaceWon, "OnlineRaceWon");
		BRATEVELEventManager.Instance.AddListener(LevelUp, "leveledUp");
	}

	private void DetachListeners()
	{
		BRATEVELEventManager.Instance.DetachListener(OnlineRaceWon, "OnlineRaceWon");
		BRATEVELEventManager.Instance.DetachListener(LevelUp, "leveledUp");
	}

	public void ScheduleFuelRechargeTimer(double seconds, bool timerExpired) {
		if(FuelPercentage < 100)
		{
			//If the last fuel recharge time was null or the player tank was full before this race, then save a new time
			if(this.FuelPercentage == (100 - GameParameters.FUEL_PER_RACE) || timerExpired)
			{
				BRATEVELSaveLoadUtils.Instance.SaveFuelTime(seconds);
				// A zero or negative value moves the stamp to now or into the past. RechargeFuel
				// passes its leftover, so -300 puts the stamp 300 s back and partial progress
				// carries into the next refill.
				this.fuelTimeStamp = DateTime.Now.AddSeconds(seconds);
			}

			//keep track of the logic above and set this flag to false if there was any fuel below 100
			rechargeInactive = false;
       }
       else
       {
			rechargeInactive = true;
       }
    }

	public override void TransferGameSpecificData<T> (T newUser) 
	{
		// Copies every pending sync item id onto the new profile. No other game data is carried
		// over here.
		DRWProfile newProfile = newUser as DRWProfile;
		
		foreach(string id in this.itemSyncList)
		{
			newProfile.AddItemToSyncList(id);	
		}
	}
	
	public void AddItemToSyncList(string id)
	{
		this.itemSyncList.Add(id);
	}
	
	public void RemoveItemFromSyncList(string id)
	{
		this.itemSyncList.Remove(id);
	}
	
	public override JSONObject SerializeAccountInfo()
	{
		JSONObject json = base.SerializeAccountInfo();
		// The tutorial flag goes into the base account info. DeserializeProfile reads it from the
		// top level of the profile JSON.
		json.AddField(DRWProtocol.IS_TUTORIAL_DONE, this.IsTutorialDone);
		Debug.Log("Syncing profile data : "+json.print());
		return json;
	}
	
	public override JSONObject SerializeGameStats()
	{
		JSONObject json = base.SerializeGameStats();
		
		JSONObject gameData = SerializeGameData();
		
		//Add the game specific load in the level it belongs. 
		json.AddField(BRATEVELOnlineProtocol.GAME_SPECIFIC_DATA, gameData);

		return json;
	}
	/// <summary>
	/// Return a serialized copy of Profile to upload to backend. This includes only the Game Specific profile data
	/// </summary>
	/// <returns>
	/// A <see cref="JSONObject"/>
	/// </returns>
	public override JSONObject SerializeGameData()
	{
		// Each key written here is read back by DeserializeGameData, so a new field must be added
		// in both places. Where saved data may lack a key, guard the read with HasField, as is
		// done for RANDOM_USER_SEGMENT and HAS_SEEN_BODY_SHOP_TUTORIAL.
		JSONObject json = base.SerializeGameData();
		json.AddField(DRWProtocol.IS_SOUND_ENABLED, IsSoundOn);
		json.AddField(DRWProtocol.IS_ALERTS_ENABLED, IsAlertsOn);
		json.AddField(DRWProtocol.SHIFT_STYLE_PARAM, (int)this.ShiftStyle);
		json.AddField(DRWProtocol.ACTIVE_CAR_ID, ActiveCarId);
		json.AddField(DRWProtocol.OFFLINE_DIFFICULTY, OfflineDifficulty);
		
		json.AddField(DRWProtocol.NOS_AMOUNT, nitrousCount);
		json.AddField(DRWProtocol.FUEL_AMOUNT, FuelPercentage);
		
		json.AddField(DRWProtocol.BEST_TIME, BestTime);
		json.AddField(DRWProtocol.BEST_SPEED, BestSpeed);
		
		json.AddField(DRWProtocol.ONLINE_WINS, OnlineWins);
		json.AddField(DRWProtocol.ONLINE_LOSSES, OnlineLosses);
		json.AddField(DRWProtocol.OFFLINE_WINS, OfflineWins);
		json.AddField(DRWProtocol.OFFLINE_LOSSES, OfflineLosses);
		
		json.AddField(DRWProtocol.CR_EARNED_ACHIEVEMENTS, CrEarnedAchievements);
		json.AddField(DRWProtocol.CR_EARNED_RACE, CrEarnedRace);
        // Completed goal ids are read back as one string and split on commas by InitGoals.
        json.AddField(DRWProtocol.GOALS_COMPLETED, goalController.GetCompletedIds());

		// Saved as ToBinary text because DeserializeGameData restores it with long.Parse and
		// DateTime.FromBinary.
		json.AddField(DRWProtocol.FUEL_LAST_SAVED_TIME, fuelTimeStamp.ToBinary().ToString());

		json.AddField(DRWProtocol.RACES_LAST_LEVEL, RacesLastLevel);
		json.AddField(DRWProtocol.SESSIONS_LAST_LEVEL, SessionsLastLevel);
		json.AddField(DRWProtocol.TIME_LAST_IAP, TimeLastIAP);
		json.AddField(DRWProtocol.SESSIONS_LAST_IAP, SessionsLastIAP);
		json.AddField(DRWProtocol.LEVEL_LAST_IAP, LevelLastIAP);
		json.AddField(DRWProtocol.TIME_LAST_STORE_PURCHASE, TimeLastStorePurchase);
		json.AddField(DRWProtocol.SESSIONS_LAST_STORE_PURCHASE, SessionsLastStorePurchase);
		json.AddField(DRWProtocol.LEVEL_LAST_STORE_PURCHASE, LevelLastStorePurchase);

		json.AddField(DRWProtocol.HAS_PAINTED_CAR, HasPaintedCar);
		json.AddField(DRWProtocol.HAS_TUNED_CAR, HasTunedCar);
		json.AddField(DRWProtocol.TAP_POINTS, this.CurrentTapPoints);
		
		json.AddField(DRWProtocol.CAREER_MODE_OPPONENT_NUMBER, this.CareerModeOpponentProgressNumber);
		json.AddField(DRWProtocol.NUM_CHALLENGES, this.NumChallenges);
		json.AddField(DRWProtocol.IS_LEADERBOARD_CLEARED, IsLeaderboardCleared);
		// Uses the getter, so this is written as true whenever any car is owned, even if the flag
		// itself is false.
		json.AddField(DRWProtocol.HAS_SEEN_STARTER_PACKS, HasSeenStarterPacks);
		json.AddField(DRWProtocol.HAS_PURCHASED_STARTER_PACK, HasPurchasedStarterPack);

		JSONObject careerModeNumOfTries = new JSONObject(JSONObject.Type.ARRAY);
		// Writes exactly CAREER_MODE_NUMBER_OF_OPPONENTS entries, in index order.
		for(int i = 0; i < GameParameters.CAREER_MODE_NUMBER_OF_OPPONENTS; i++) {
			careerModeNumOfTries.Add(careerModeNumberOfTriesArray[i]);
		}
		json.AddField(DRWProtocol.CAREER_MODE_NUM_OF_TRIES, careerModeNumOfTries);

        json.AddField(DRWProtocol.HAS_1_DAY_RETENTION, HasSent1DayRetention);
        json.AddField(DRWProtocol.HAS_5_DAY_RETENTION, HasSent5DayRetention);
        json.AddField(DRWProtocol.HAS_14_DAY_RETENTION, HasSent14DayRetention);
        json.AddField(DRWProtocol.HAS_ADDED_FACEBOOK_FRIENDS, HasAddedFacebookFriends);
        json.AddField(DRWProtocol.NUM_FACEBOOK_LOGIN_ATTEMPTS, NumFacebookAttempts);
        json.AddField(DRWProtocol.HAS_ACCEPTED_FACEBOOK_LOGIN, HasAcceptedFacebookLogin);

		Debug.Log(json);
        json.AddField(DRWProtocol.RANDOM_USER_SEGMENT, RandomUserSegment);
        json.AddField(DRWProtocol.HAS_SENT_A_CHALLENGE, HasSentAChallenge);
        json.AddField(DRWProtocol.FACEBOOK_LIKE, HasFacebookLike);
        json.AddField(DRWProtocol.TWITTER_FOLLOW, HasTwitterFollow);
        json.AddField(DRWProtocol.YOUTUBE_SUBSCRIBE, HasYoutubeSubscribe);

		// Daily challenge state lives in the shared controller but is saved inside this profile's
		// game data.
		DailyChallengeController dcc = ManagerFactory.Instance.DailyChallengeController;
		json.AddField(DRWProtocol.DAILY_CHALLENGE_TIMESTAMP, dcc.TimeStamp.ToBinary().ToString());
		json.AddField(DRWProtocol.DAILY_CHALLENGE_DAY_NUMBER, dcc.DailyChallengeDay);
		json.AddField(DRWProtocol.DAILY_CHALLENGE_DISCOUNT, dcc.DailyChallengeDiscount);
		json.AddField(DRWProtocol.DAILY_CHALLENGE_COMPLETED, dcc.IsTodaysChallengeComplete);
		json.AddField(DRWProtocol.DAILY_CHALLENGE_BEGAN, dcc.IsDailyChallengeBegan);

        json.AddField(DRWProtocol.HAS_SEEN_BODY_SHOP_TUTORIAL, hasSeenBodyShopTutorial);

		return json;
	}
	
	protected override void SerializeItems(JSONObject j)
	{
		JSONObject playerCars = new JSONObject(JSONObject.Type.OBJECT);

		JSONObject carListObj = new JSONObject(JSONObject.Type.OBJECT);
		// Every car goes in under the same CAR_LIST_ENTRY key. DeserializeProfile iterates the
		// object's list instead of looking entries up by key, so all of them come back in order.
		foreach (CarListEntry cle in this.carList)
		{
			carListObj.AddField(DRWProtocol.CAR_LIST_ENTRY, cle.Serialize());
		}
		playerCars.AddField(DRWProtocol.CAR_LIST, carListObj);
		
		j.AddField(DRWProtocol.PLAYER_CARS, playerCars);
	}
	
	/// <summary>
	/// Item lookups go to the car versions. An id with no matching car yields an empty string and a
	/// warning.
	/// </summary>
	public override string GetSerializedItemInfo(string id)
	{
		//We can throw in other Items here as well
		return GetSerializedCarInfo(id);
	}
	
	public override string GetSerializedItemName(string id)
	{
		return GetSerializedCarName(id);
	}
	
	public override string GetSerializedItemRank(string id)
	{
		return GetSerializedCarRank(id);
	}

	public override string GetSerializedItemType(string id)
	{
		// The item type is the car class from the car database, looked up by the car's fake name.
		return GetSerializedCarClass(id);
	}
	
	public void SetRaceRecord(bool isRaceWon, bool isOnlineRace)
	{
		//Checks here if it was an online race to save online race record or save single player race records
		//If its online play then send wins and losses to server too.
		
		if(isOnlineRace)
		{
			SetOnlineStats(isRaceWon);
			ManagerFactory.Instance.AnalyticsManager.TotalOnlineRaces();
			
		}
		else
		{
			SetOfflineStats(isRaceWon);
			ManagerFactory.Instance.AnalyticsManager.TotalOfflineRaces();
		}
		
		//Send analytic event and add credits and XP all the time whether it won win offline mode or not.
		ManagerFactory.Instance.AnalyticsManager.TotalRaces();
	}

	public override void DeserializeProfile (JSONObject jObj)
	{
		// Order matters here: base fields are read first, then game data (which also initializes
		// goals), and the cars are appended last.
		base.DeserializeProfile (jObj);
		//Get global field
		IsTutorialDone = JSONObject.GetBoolean(jObj.GetField(DRWProtocol.IS_TUTORIAL_DONE));
		
		//A response from the server will serialize the entire user, including game specific info. There needs to be called 
		//base.DeserializeProfile to get global info and a DeserializeGameProfile function to parse the game specific info. 

		//Get game specific data
		JSONObject gameData = jObj.GetField(BRATEVELOnlineProtocol.GAME_DATA_PARAM);
		// Expects both nested objects to be present. The game data sits one level deeper here,
		// under GAME_DATA_PARAM, than SerializeGameStats writes it.
		JSONObject gameSpecificJData = gameData.GetField(BRATEVELOnlineProtocol.GAME_SPECIFIC_DATA);
		
		DeserializeGameData(gameSpecificJData);
		
		JSONObject playerCarsJSON = jObj.GetField(DRWProtocol.PLAYER_CARS);
		JSONObject carListJSON = playerCarsJSON.GetField(DRWProtocol.CAR_LIST);

		// Fuel was already set inside DeserializeGameData, and any value other than 100 marks
		// recharging as active.
		if(this.FuelPercentage != 100) {
			this.rechargeInactive = false;
		}


		// Entries are appended, so any cars already in the list are kept.
		foreach (JSONObject jCarListEntry in carListJSON.list)
		{
			
			CarListEntry c = new CarListEntry();
			c.Deserialize(jCarListEntry);
			this.carList.Add(c);
		}

		string fuelScheduleDiffString = BRATEVELSaveLoadUtils.Instance.LoadEncryptedField(DRWProtocol.FUEL_SCHEDULE_DIFF, null);

		if (!String.IsNullOrEmpty(fuelScheduleDiffString))
		{
			TimeSpan fuelScheduleDiff;

			TimeSpan.TryParse(fuelScheduleDiffString, out fuelScheduleDiff);
		}
	}

    public void InitGoals(string goals) {
        // Splits the comma-separated completed ids and hands them to the goal controller. An empty
        // string gives a list with one empty id.
        GoalController.InitializeGoals(this, new System.Collections.ArrayList(goals.Split(',')));
    }

	public override void DeserializeGameData (JSONObject jData)
	{
		// Fields are read in a fixed order. fuelTimeStamp is read before FuelPercentage because
		// the fuel setter calls SetFuelNotifications, which measures elapsed time from that stamp.
		base.DeserializeGameData (jData);

		ShiftStyle = (eShiftStyle)(int)JSONObject.GetNumber(jData.GetField (DRWProtocol.SHIFT_STYLE_PARAM));
		IsSoundOn = JSONObject.GetBoolean(jData.GetField(DRWProtocol.IS_SOUND_ENABLED));
		IsAlertsOn = JSONObject.GetBoolean(jData.GetField(DRWProtocol.IS_ALERTS_ENABLED));
		ActiveCarId = JSONObject.GetString(jData.GetField (DRWProtocol.ACTIVE_CAR_ID));
		OfflineDifficulty = (float)JSONObject.GetNumber(jData.GetField (DRWProtocol.OFFLINE_DIFFICULTY));
		fuelTimeStamp = DateTime.FromBinary(long.Parse(JSONObject.GetString(jData.GetField(DRWProtocol.FUEL_LAST_SAVED_TIME))));
 		// Goes through the clamping setter, so an out-of-range saved value becomes 0 or 100, and a
 		// change fires FuelPercentageChanged.
 		FuelPercentage = (int)JSONObject.GetNumber(jData.GetField(DRWProtocol.FUEL_AMOUNT));
		if(fuelPercentage < 100)
		{
			rechargeInactive = false;
		}
		
		NitrousCount = (int)JSONObject.GetNumber(jData.GetField(DRWProtocol.NOS_AMOUNT));
		
		// Uses the record setters. A new profile's -10 accepts any saved time, and a saved speed
		// is taken only if it is above the current value.
		BestTime = (long)JSONObject.GetNumber(jData.GetField (DRWProtocol.BEST_TIME));
		BestSpeed = (long)JSONObject.GetNumber(jData.GetField (DRWProtocol.BEST_SPEED));

		OnlineWins = (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.ONLINE_WINS));
		OnlineLosses =  (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.ONLINE_LOSSES));
		
		OfflineWins = (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.OFFLINE_WINS));
		OfflineLosses =  (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.OFFLINE_LOSSES));

		CrEarnedAchievements =  (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.CR_EARNED_ACHIEVEMENTS));
		CrEarnedRace = (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.CR_EARNED_RACE));
		
		RacesLastLevel =  (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.RACES_LAST_LEVEL));
		SessionsLastLevel = (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.SESSIONS_LAST_LEVEL));

		TimeLastIAP =  (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.TIME_LAST_IAP));
		SessionsLastIAP = (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.SESSIONS_LAST_IAP));
		LevelLastIAP = (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.LEVEL_LAST_IAP));
		
		TimeLastStorePurchase =  (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.TIME_LAST_STORE_PURCHASE));
		SessionsLastStorePurchase = (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.SESSIONS_LAST_STORE_PURCHASE));
		LevelLastStorePurchase = (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.LEVEL_LAST_STORE_PURCHASE));

		HasPaintedCar = JSONObject.GetBoolean(jData.GetField(DRWProtocol.HAS_PAINTED_CAR));
		HasTunedCar = JSONObject.GetBoolean(jData.GetField(DRWProtocol.HAS_TUNED_CAR));
		CurrentTapPoints = (int)JSONObject.GetNumber(jData.GetField(DRWProtocol.TAP_POINTS));
	
		CareerModeOpponentProgressNumber = (int)JSONObject.GetNumber(jData.GetField(DRWProtocol.CAREER_MODE_OPPONENT_NUMBER));
		NumChallenges = (int)JSONObject.GetNumber(jData.GetField (DRWProtocol.NUM_CHALLENGES));
		IsLeaderboardCleared =  JSONObject.GetBoolean(jData.GetField (DRWProtocol.IS_LEADERBOARD_CLEARED));
		HasSentAChallenge = JSONObject.GetBoolean(jData.GetField (DRWProtocol.HAS_SENT_A_CHALLENGE));
		HasSeenStarterPacks = JSONObject.GetBoolean(jData.GetField (DRWProtocol.HAS_SEEN_STARTER_PACKS));
		HasPurchasedStarterPack = JSONObject.GetBoolean(jData.GetField (DRWProtocol.HAS_PURCHASED_STARTER_PACK));
		// A one-time reset: the first load with the flag unset wipes both records to their empty
		// values and sets the flag, which is saved as true from then on.
		if(!IsLeaderboardCleared){
			IsLeaderboardCleared = true;
			bestTime = -10;//We need negative time to compare if there is no record
			bestSpeed = 0;
		}

		JSONObject careerModeNumOfTries = jData.GetField(DRWProtocol.CAREER_MODE_NUM_OF_TRIES);
		// Try counts are copied by position, starting with the first saved value at index 0.
		int q = 0;
        if (careerModeNumOfTries != null)
        {
            foreach (JSONObject trie in careerModeNumOfTries.list)
            {
                careerModeNumberOfTriesArray[q] = (int)JSONObject.GetNumber(trie);
                q++;
            }
        }

        HasSent1DayRetention = JSONObject.GetBoolean(jData.GetField(DRWProtocol.HAS_1_DAY_RETENTION));
        HasSent5DayRetention = JSONObject.GetBoolean(jData.GetField(DRWProtocol.HAS_5_DAY_RETENTION));
        HasSent14DayRetention = JSONObject.GetBoolean(jData.GetField(DRWProtocol.HAS_14_DAY_RETENTION));
        HasAcceptedFacebookLogin = JSONObject.GetBoolean(jData.GetField(DRWProtocol.HAS_ACCEPTED_FACEBOOK_LOGIN));
        NumFacebookAttempts = (int)JSONObject.GetNumber(jData.GetField(DRWProtocol.NUM_FACEBOOK_LOGIN_ATTEMPTS));
		UnityEngine.Debug.Log(HasAcceptedFacebookLogin + " " + NumFacebookAttempts);
        HasAddedFacebookFriends = JSONObject.GetBoolean(jData.GetField(DRWProtocol.HAS_ADDED_FACEBOOK_FRIENDS));
        // Overwritten only when the field is present; otherwise the random value from Init stays.
        if (jData.HasField(DRWProtocol.RANDOM_USER_SEGMENT)) {
            RandomUserSegment = (int)JSONObject.GetNumber(jData.GetField(DRWProtocol.RANDOM_USER_SEGMENT));
        }
        HasFacebookLike = JSONObject.GetBoolean(jData.GetField(DRWProtocol.FACEBOOK_LIKE));
        HasTwitterFollow = JSONObject.GetBoolean(jData.GetField(DRWProtocol.TWITTER_FOLLOW));
        HasYoutubeSubscribe = JSONObject.GetBoolean(jData.GetField(DRWProtocol.YOUTUBE_SUBSCRIBE));

		DailyChallengeController dcc = ManagerFactory.Instance.DailyChallengeController;

		// Restores the discount, the began and completed flags and the day number. The current
		// time is passed, not the saved timestamp.
		dcc.Deserialize((int)JSONObject.GetNumber(jData.GetField(DRWProtocol.DAILY_CHALLENGE_DISCOUNT)),
						JSONObject.GetBoolean(jData.GetField(DRWProtocol.DAILY_CHALLENGE_BEGAN)),
						JSONObject.GetBoolean(jData.GetField(DRWProtocol.DAILY_CHALLENGE_COMPLETED)),
						(int)JSONObject.GetNumber(jData.GetField(DRWProtocol.DAILY_CHALLENGE_DAY_NUMBER)),
						DateTime.Now);

        // Read only when present, so the flag otherwise keeps its default of false.
        if(jData.HasField(DRWProtocol.HAS_SEEN_BODY_SHOP_TUTORIAL)) {
            HasSeenBodyShopTutorial = JSONObject.GetBoolean(jData.GetField(DRWProtocol.HAS_SEEN_BODY_SHOP_TUTORIAL));
        }

        string goalsCompleted = JSONObject.GetString(jData.GetField(DRWProtocol.GOALS_COMPLETED));
        UnityEngine.Debug.LogWarning("Completed Goals: "+ goalsCompleted);
        // Rebuilds goals from the completed list. This is where a profile loaded from JSON gets
        // its goals.
        InitGoals(goalsCompleted);
	}
	
	public void AddCar(CarListEntry entry)
	{
		this.carList.Add(entry);
	}
	
	public string AddCar(string realName, string fakeName, string serializedData)
	{
		// Strips the "(Clone)" suffix that Unity appends to the names of instantiated objects, so
		// GetNumCarsByName can match on the plain name.
		realName = realName.Replace("(Clone)", string.Empty);

		// Each purchase gets a fresh item id, which is returned and sent with both purchase
		// events.
		string itemId = GenerateNewItemId();
		CarListEntry entry = new CarListEntry(itemId, realName, fakeName, serializedData);
		AddCar(entry);
		
		BRATEVELEventManager.Instance.QueueEvent("NewCarPurchased", itemId);
		BRATEVELEventManager.Instance.TriggerEvent("NewCarPurchasedGarage", itemId);
		
		return itemId;
	}
	
	public void RecoverCar (string carNameReal, string carNameFake, string serializedData, string id)
	{
		// Rebuilds a car with its existing id and raises no purchase events.
		CarListEntry entry = new CarListEntry(id, carNameReal, carNameFake, serializedData);
		AddCar(entry);
	}

	public void ReplaceActiveCarDataAndSyncToServer(string serializedData)
	{
		ReplaceActiveCarData(serializedData);
		// After the active car's data is replaced, the network manager is told which item changed.
		BRATEVELUnityHelper.Instance.NetworkManager.ItemUpdated(this.GetActiveCar().Id);
	}

	public void ReplaceActiveCarDataAndSyncToServer(string serializedData, CarStats carStats)
	{
		ReplaceActiveCarData(serializedData, carStats);
		BRATEVELUnityHelper.Instance.NetworkManager.ItemUpdated(this.GetActiveCar().Id);
	}
	
	public void ReplaceActiveCarData(string serializedData)
	{
		// Requires an active car, because GetActiveCar returns null when ActiveCarId matches
		// nothing.
		CarListEntry activeCarEntry = GetActiveCar();
		activeCarEntry.CarInfo = serializedData;
	}

	public void ReplaceActiveCarData(string serializedData, CarStats carStats)
	{
		CarListEntry activeCarEntry = GetActiveCar();
        activeCarEntry.CarInfo = serializedData;
		activeCarEntry.CarStats = carStats;
	}
	
	public CarListEntry GetActiveCar()
	{
		
		// Linear scan by id; the first match wins.
		foreach(CarListEntry entry in this.carList)
		{
			if(ActiveCarId == entry.Id)
			{
				return entry;
			}
		}
		
		Debug.LogWarning("NO Active car found");
		return null;
	}
	
	public string GetSerializedCarName(string id)
	{
		foreach (CarListEntry cle in this.carList)
		{
			if (id == cle.Id)
			{
				return cle.NameFake;
			}
		}
		Debug.LogWarning("NO CAR with id "+id+" FOUND");
		
		return string.Empty;
	}

	public string GetSerializedCarInfo(string id)
	{
		foreach (CarListEntry cle in this.carList)
		{
			if (id == cle.Id)
			{
				// Stored data passes through the base class CleanInput before it is returned.
				return CleanInput(cle.CarInfo);
			}
		}
		Debug.LogWarning("NO CAR info with id " + id + " FOUND");

		return string.Empty;
	}

	public string GetSerializedCarRank(string id)
	{
		foreach (CarListEntry cle in this.carList)
		{
			if (id == cle.Id)
			{
				// The car's rank is its R value as text.
				return CleanInput(cle.CarStats.RValue.ToString());
			}
		}
		Debug.LogWarning("NO CAR rank with id " + id + " FOUND");

		return string.Empty;
	}

	public string GetSerializedCarClass(string id)
	{
		foreach (CarListEntry cle in this.carList)
		{
			if (id == cle.Id)
			{
				return ManagerFactory.Instance.CarDatabase.getCarClass(cle.NameFake);
			}
		}
		Debug.LogWarning("NO CAR rank with id " + id + " FOUND");

		return string.Empty;
	}



	public void SetSerializedCarInfo(string id, string info)
	{
		// Updates the first car with the id. If none matches, it logs a warning and changes
		// nothing.
		foreach (CarListEntry cle in this.carList)
		{
			if (id == cle.Id)
			{
				cle.CarInfo = info;
				return;
			}
		}
		
		Debug.LogWarning("NO CAR FOUND");
	}
	
	public ArrayList GetPurchasedCars()
	{
		// Returns the profile's own list, so callers that change it change the profile.
		return carList;
	}
	
	public CarListEntry GetCarListEntry(string id)
	{
		foreach(CarListEntry cle in this.carList)
		{
			if(id == cle.Id)
			{
				return cle;
			}
		}
		
		Debug.LogWarning("NO CarListEntry with "+id+" FOUND");
		return null;
	}
	
	public int GetNumCarsByName(string carName)
	{
		int num = 0;
		foreach(CarListEntry cle in this.carList)
		{
			// Counts by real name, which is the name AddCar stores after removing "(Clone)".
			if(cle.NameReal == carName)
			{
				num++;
			}
		}
		
		return num;
	}

	public void PaintedCar()
	{
		// The flag is set and analytics reported only on the first paint; later calls do nothing.
		if(!hasPaintedCar)
		{
			hasPaintedCar = true;
			ManagerFactory.Instance.AnalyticsManager.PlayerPaint(true);
		}
	}

	public void TunedCar()
	{
		// Same pattern as PaintedCar: only the first tune sets the flag and sends analytics.
		if(!hasTunedCar)
		{
			hasTunedCar = true;
			ManagerFactory.Instance.AnalyticsManager.PlayerTuned(true);
		}
	}

	public int CalculateCreditsCareerMode(int numOfOpponents, int currentOpponentNumber, float opponentR) {
		// The factor grows with opponent position. With 30 opponents, opponent 1 gives 0, opponent
		// 16 gives 0.5 and opponent 30 gives about 0.97.
		float factor = (currentOpponentNumber - 1) * ((float)1/numOfOpponents);

		// Base winnings use medium difficulty, with that factor as the difficulty scale.
		int winnings = this.CalculateCredits(opponentR,RaceDifficultyEnum.eMedium,factor);
		int bonus = GameParameters.CAREER_MODE_REWARD_BONUS_SECOND_TIME;
		
		// Opponents before the current progress number pay the repeat bonus. The current opponent
		// or later ones pay a first-time bonus, at the boss rate for multiples of 10.
		if(currentOpponentNumber >= this.CareerModeOpponentProgressNumber){
			// The last opponent should be a porsche(or other Boss Car).  e.g. if the last opponent is the 10th, 20th, or 30th,
			// you see a Boss Car. Otherwise, e.g. 1-9, 11-19, 21-29, it should be one of the minious.
			if(currentOpponentNumber % 10 == 0)
				bonus = GameParameters.CAREER_MODE_REWARD_BONUS_BOSS_FIRST_TIME;
			else
				bonus = GameParameters.CAREER_MODE_REWARD_BONUS_MINION_FIRST_TIME;
		}
		this.curCrReward = bonus * winnings;

		//Round to nearest 10 to remove decimal places.
		float toRound = this.curCrReward / 10f;
		// For example, 1234 becomes 123.4, rounds to 123 and gives 1230.
		this.curCrReward = 10 * Mathf.RoundToInt (toRound);

		return this.curCrReward;
	}

	/// <summary>
	/// Builds a reward from the GameParameters values, PlayerLevel and the active car's R value. A
	/// diffScale in 0..1 shifts the reward down below 0.5 and up above it. The result is stored in
	/// curCrReward for AddCredits and AddCreditsLoss.
	/// </summary>
	public int CalculateCredits(float opponentR, RaceDifficultyEnum raceDifficulty, float diffScale)
	{
		float baseReward = GameParameters.BASE_LEVEL_REWARD;
		float rewardIncrement = GameParameters.LEVEL_REWARD_INCREMENT;
		float carGain = GameParameters.CAR_GAIN_MODIFIER;
		//The player's car R value.
		float playerRValue = GetActiveCar().CarStats.RValue;
	
		// Both values map diffScale 0..1 onto -1..1, and bettr is cubed. A scale of 0.75 gives
		// betterFactor 0.5 and bettr 0.125, while 0.5 gives 0 for both.
		float betterFactor = ( diffScale - 0.5f ) * 2.0f;
		float bettr = Mathf.Pow( ( diffScale * 2.0f - 1 ), 3 );
	
		//Grab the base reward values.
		float rewardBase = baseReward + (PlayerLevel * rewardIncrement);
	
		//Multiply by a decreasing value from a positive normal to zero to negative normal. The more above the player's
		//current R value, the more credits the player is given, and the harder the difficulty is, the higher
		//the multiplier will be.
		float negativeBounus = baseReward - (playerRValue * carGain);
	
		//Award more credits for easy races when your level is higher.
		float rewardBonus = (carGain * PlayerLevel);
		// Cubing keeps the sign of betterFactor, so this term is negative when diffScale is below
		// 0.5.
		float rewardBonus2 = Mathf.Pow( (betterFactor * PlayerLevel), 3) / rewardBonus;
	
		float rewardMultiplier = rewardBonus + rewardBonus2 + (betterFactor * carGain);
	
		//Calculate reward.
		int creditReward = (int)Mathf.Ceil ((rewardBase + negativeBounus + rewardMultiplier));
		// Easy is the default; only eMedium and eHard replace it.
		int creditMod = GameParameters.CREDIT_FACTOR_EASY;
	   
		if(raceDifficulty == RaceDifficultyEnum.eMedium)
		{
			creditMod = GameParameters.CREDIT_FACTOR_MEDIUM;
		}
		else if(raceDifficulty == RaceDifficultyEnum.eHard)
		{
			creditMod = GameParameters.CREDIT_FACTOR_HARD;
		}
	   
		this.curCrReward = creditReward + (creditMod * PlayerLevel);
		// Adds or removes up to half the reward. With 400 and a bettr of 0.125 this adds 25 for
		// 425; with a bettr of -1 it subtracts 200.
		this.curCrReward += (int)Mathf.Round(bettr * (this.curCrReward / 2f));

		//Save this so there's no need to recalculate race diff later for challenge reward. 
		raceData.diff = raceDifficulty;
	
		return this.curCrReward;
	}

	public int CalculateCreditsChallengeMode() {
		// Uses the player's own R as the opponent value and a scale of 0.5, so the cubic terms
		// vanish, then multiplies the result.
		return CalculateCredits(GetActiveCar().CarStats.RValue,RaceDifficultyEnum.eMedium,0.5f) * GameParameters.CHALLENGE_MODE_CREDIT_MULITPLIER;
	}
	
	public int CalculateCredits( float opponentR )
	{
		// Reads the active profile's car, which is not necessarily this profile's.
		float playerRValue = PlayerManager.ActiveProfile.GetActiveCar().CarStats.RValue;
	
		//Basically scaling from 2 1/2 racing to formula 1. Better than typical 2 1/2 <---> formula 1.
		//Setting this equation to have a minimum of 0, otherwise, there will be a negative
		//difficulty scale.
		float diffScale = Mathf.Max(0, ((((playerRValue - opponentR) / playerRValue) + 1 ) / 2 ));

		// Worked scales: a player at 500 against 400 gives (0.2 + 1) / 2 = 0.6, and against 1000
		// gives 0. Max and Min keep the result within 0..1.
		diffScale = Mathf.Min(diffScale, 1f);

		RaceDifficultyEnum raceDifficulty = RaceDifficultyEnum.eMedium;
	
		// A scale of at most 0.3 is easy, above 0.6 is hard, and anything between is medium, so
		// the 0.6 above stays medium.
		if(diffScale <= 0.3f)
		{
			raceDifficulty = RaceDifficultyEnum.eEasy;
		}
		else if(diffScale > 0.6f)
		{
			raceDifficulty = RaceDifficultyEnum.eHard;
		}

		// The difficulty is recorded on the active profile, and the three-argument overload then
		// records it again on this profile's race data.
		PlayerManager.ActiveProfile.CurrentRaceData.diff = raceDifficulty;
	
		return CalculateCredits(opponentR, raceDifficulty, diffScale);
	}
   
	public override void AddCredits()
	{
		//Add some credits here depending on how easy or hard the race difficulty is.
		int finalCRReward = this.curCrReward +  Mathf.RoundToInt(this.curCrReward * CRBonus);
		this.GameCredits += finalCRReward;
		this.CrEarnedRace += finalCRReward;
		raceData.credits = finalCRReward;
		ManagerFactory.Instance.AnalyticsManager.CurrencyGiven("cr", finalCRReward);
		ManagerFactory.Instance.AnalyticsManager.CREarnedRace(CrEarnedRace);
	}
   
	public override void AddCreditsLoss()
	{
		float lossFactor = GameParameters.LOSS_FACTOR;
		//add some credits to player if you lost the race
		int creditLossReward = (int)(this.curCrReward * lossFactor);
		this.GameCredits += creditLossReward;
		this.CrEarnedRace += creditLossReward;
		raceData.credits = creditLossReward;

		//Added for analytics : CR added at end of race
		ManagerFactory.Instance.AnalyticsManager.CurrencyGiven("cr", creditLossReward);
		ManagerFactory.Instance.AnalyticsManager.CREarnedRace(CrEarnedRace);
	}

	public void AddBonusCredits(int credits)
	{
		// Pays only when this is the active profile.
		if (PlayerManager.ActiveProfile == this)
		{
			this.GameCredits += credits;
			this.CrEarnedRace += credits;
			raceData.credits = credits;
			BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
		}
	}
	
	public override void AddExperience()
	{
		//Also write the formula here to calculate XP earned during race.

		int xpEarned = baseXP + (xpMultiplier * PlayerLevel);
		// The car bonus is a fraction: 100 XP with a bonus of 0.2 gives 120.
		xpEarned += Mathf.RoundToInt(xpEarned * XPBonus);
		ExperiencePoints += xpEarned;
		raceData.xp = xpEarned;
		CalculateLevel();
	}

    public void AddLossExperience()
    {
        // Loss XP is 30% of the base formula, truncated, with no car bonus: 133 gives 39.
        raceData.xp = (int)((baseXP + (xpMultiplier * PlayerLevel))*.30f);
        ExperiencePoints += raceData.xp; //trompexperience
        CalculateLevel();
    }	
	public void AddBonusExperience(int amount)
	{
		ExperiencePoints += amount;
		CalculateLevel();
	}
	
	public void AddBonusCR(int amount)
	{
        GameCredits += amount;
        // Counted as achievement credits, not race credits.
        CrEarnedAchievements += amount;
        ManagerFactory.Instance.AnalyticsManager.CurrencyGiven("cr", amount);
	}
	
	public void AddBonusDRP(int amount)
	{
		PremiumCredits += amount;
		ManagerFactory.Instance.AnalyticsManager.CurrencyGiven("drp", amount);
	}
	
	//Prepare for the next level here.
	public float GetPercentToNextLevel()
	{
		float nextLevelPoints = ManagerFactory.Instance.LevelsData.levelsList[PlayerLevel+1];
		float currentLevelPoints = ManagerFactory.Instance.LevelsData.levelsList[PlayerLevel];
	
		// Progress between two thresholds: with 100 and 250 and 175 XP this returns 0.5.
		return ((float)ExperiencePoints - currentLevelPoints) / (nextLevelPoints - currentLevelPoints);
	}
	
	//Modify the fuel and nos here.
	public void ConsumeFuel()
	{
		// Subtracts one race's fuel through the clamping setter, then schedules with 0 seconds.
		// When this is the first race from a full tank, the recharge timer starts now.
		FuelPercentage -= GameParameters.FUEL_PER_RACE;
		BRATEVELSaveLoadUtils.Instance.SaveFuelTime(0);
		ScheduleFuelRechargeTimer(0, false);
		// The new fuel level is pushed to the server right away.
		BRATEVELUnityHelper.Instance.NetworkManager.SetGameStatsToServer();
		if(!DoesHaveFuel())
		{
			ManagerFactory.Instance.AnalyticsManager.OutOfFuel();
		}
	}

	public void SetFuelNotifications ()
	{
		Debug.Log("CALLING SETFUELNOTIFICATIONS");
		// Runs only when alerts are on. It cancels any pending local notification through the
		// Android plugin, then registers a new one unless the tank is full.
		if (isAlertsOn) {
			// Local JNI references created between PushLocalFrame and PopLocalFrame are released
			// when the frame is popped.
			AndroidJNI.PushLocalFrame(32);			
			AndroidJavaClass nativeClass = new AndroidJavaClass("com.ralnerio.common.BRATEVELLocalNotification");
			AndroidJavaObject obj = nativeClass.CallStatic<AndroidJavaObject>("Instance");
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			
			obj.Call("CancelNotification", activity);
			if(FuelPercentage != 100) {
				// Integer division counts the recharges missing, which are multiplied by the
				// recharge time, minus the time already elapsed. At 20 per race, fuel 50 needs 2
				// recharges, and 3 seconds are added when registering.
				int fuelDelay = (int)(((100-FuelPercentage)/GameParameters.FUEL_PER_RACE) * GameParameters.FUEL_RECHARGE_TIME - GetFuelScheduleDiff().TotalSeconds);
				obj.Call("RegisterNotification", activity, (fuelDelay+3));
			}
			nativeClass = null;
			jc = null;
			activity = null;
			obj = null;
			AndroidJNI.PopLocalFrame(System.IntPtr.Zero);
		}
	}

	public void SetDailyChallengeNotification(int currentTimeRemaining) {
	}

	public void RegisterForRemoteNotifications() {
		Debug.Log("Registering for remote notifications");
		Debug.Log("Checking for new Google Cloud Messaging Registration ID");
		AndroidJNI.PushLocalFrame(32);			
		AndroidJavaClass nativeClass = new AndroidJavaClass("com.bratevel.dragracerworld.GCMIntentService");
		// Reads the registration id from the Android service class and sends it to the network
		// manager only when it is non-null.
		string regId = nativeClass.CallStatic<string>("getRegId");
		if (regId != null) {
			Debug.Log("New GCM Registration ID:" + regId);
			BRATEVELUnityHelper.Instance.NetworkManager.SetRemoteNotificationToken(regId);
		}
		AndroidJNI.PopLocalFrame(System.IntPtr.Zero);
	}
    
	void remoteRegistrationDidSucceed(string deviceToken)
    {
        Debug.Log("PUSH TOKEN: " + deviceToken);
        // Sends the received device token to the network manager.
        BRATEVELUnityHelper.Instance.NetworkManager.SetRemoteNotificationToken(deviceToken);
    }

	void remoteRegistrationDidFail(string error)
	{
		Debug.LogWarning("Failed to register for push notification with error: " + error);
	}
	
	public bool DoesHaveFuel()
	{
		// Needs enough fuel for one more race, not merely more than zero.
		if(FuelPercentage >= GameParameters.FUEL_PER_RACE) return true;
		return false;
	}
	
	public void ConsumeNitrous()
	{
		// Decrements unconditionally; DoesHaveNos reports whether any nitrous remains.
		nitrousCount--;
	}
	
	public void AddOneNitrous()
	{
		nitrousCount++;
	}

	public bool DoesHaveNos()
	{
		if(nitrousCount > 0) return true;
		return false;
	}
	
	public void LevelUpBonus()
	{
		// Adds level-up nitrous and premium credits and fills the tank, because fuel + 100 always
		// clamps to 100. Fuel is written on the active profile, not necessarily this one.
		nitrousCount += GameParameters.LEVEL_UP_NITROUS;
		PremiumCredits += GameParameters.LEVEL_UP_DRP;
		PlayerManager.ActiveProfile.FuelPercentage = PlayerManager.ActiveProfile.FuelPercentage + 100;

		ManagerFactory.Instance.AnalyticsManager.CurrencyGiven("drp", GameParameters.LEVEL_UP_DRP);

		SetFuelNotifications();
		BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
	}
	
	public void DRPIAP(float cost, int drpAmount)
	{
        // Records the spend and takes a snapshot of in-game seconds, session count and level at
        // the time of purchase.
        TotalMoneySpent += cost;
		ManagerFactory.Instance.AnalyticsManager.DRPIAP(drpAmount);
		TimeLastIAP = this.TotalIngameSeconds;
		SessionsLastIAP = TotalSessions;
		LevelLastIAP = PlayerLevel;
	}

	public void StorePurchase()
	{
		ManagerFactory.Instance.AnalyticsManager.StorePurchase();
		// Same kind of snapshot as DRPIAP, for store purchases.
		TimeLastStorePurchase = this.TotalIngameSeconds;
		SessionsLastStorePurchase = TotalSessions;
		LevelLastStorePurchase = PlayerLevel;
	}
	
	public override void NewSession()
	{
		base.NewSession ();
		ManagerFactory.Instance.AnalyticsManager.SessionStart();
	}
	
	public override void SessionEnd()
	{
		base.SessionEnd();
		ManagerFactory.Instance.AnalyticsManager.SessionEnd();
	}
	//Added to reward player drps for viewing ads
	
	public void EarnedDRP(int points, AdvertisingMethod method)
	{
		// Every advertising method adds premium credits; only one method also adds to the tap
		// point total. The profile is then saved.
		AddBonusDRP(points);
		if(method == AdvertisingMethod.TAPJOY)
			currentTapPoints += points;
		BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
		PlayerManager.Save();
	}

	public override bool IsPlayerReady()
	{
		// Readiness maps directly to the tutorial flag, in both directions.
		return IsTutorialDone;
	}

	public override void SetPlayerReady(bool isPlayerReady)
	{
		IsTutorialDone = isPlayerReady;
	}
	public void RechargeFuel()
	{
		
		// Runs as an update delegate while the profile is active. Nothing happens until the stamp
		// is set, lies in the past and at least one full recharge interval has elapsed.
		if(fuelTimeStamp.Ticks == 0 || fuelTimeStamp.Ticks > DateTime.Now.Ticks)
			return;
		
		// Counts whole intervals elapsed: with a 600 s interval and 1500 s elapsed, this is 2.
		int numberOfFuels = Mathf.FloorToInt((float)(GetFuelScheduleDiff().TotalSeconds / GameParameters.FUEL_RECHARGE_TIME)); 
		if(numberOfFuels == 0 || fuelPercentage >= 100)
		   return;
		// Rescheduling happens before AddFuel so that ScheduleFuelRechargeTimer still sees fuel
		// below 100. The leftover 600 × 2 - 1500 = -300 moves the stamp 300 s into the past.
		if(PlayerManager.HasActiveProfile) {
			double newTotalScheduleSeconds = GameParameters.FUEL_RECHARGE_TIME * numberOfFuels - GetFuelScheduleDiff().TotalSeconds;
			PlayerManager.ActiveProfile.ScheduleFuelRechargeTimer(newTotalScheduleSeconds, true);
		}
		AddFuel(numberOfFuels);
		BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
	}

	//Returns the Difference between the fuel recharge schedule and current DateTime
	public TimeSpan GetFuelScheduleDiff() {
		// A full tank reports no elapsed time, which also keeps RechargeFuel from adding fuel.
		if(fuelPercentage >= 100) {
			return TimeSpan.Zero;
		}
		return DateTime.Now.Subtract(this.fuelTimeStamp);
	}

	void AddFuel(int numFuelRecharges)
	{
		// Adds FUEL_PER_RACE per recharge, and the setter caps the sum: at 20 per recharge, 70
		// plus two recharges gives 100.
		if(this.FuelPercentage < 100)
		{
			int incrementAmount = 0;
			for(int i = 0; i < numFuelRecharges; i++)
			{
				incrementAmount += GameParameters.FUEL_PER_RACE;
			}
			
			this.FuelPercentage += incrementAmount;
		}
	}
	
	public void RecalculateLevel()
	{
		int i = 0;
		// Finds the first threshold above the current XP. With thresholds 0, 100 and 250 and 120
		// XP, the loop stops at index 2, giving level 1.
		while(ManagerFactory.Instance.LevelsData.levelsList[i] <= this.ExperiencePoints)
		{
			i++;
		}
		PlayerLevel = i - 1;
	}
	
	void CalculateLevel()
	{
		// Raises at most one level per call and never past 99, even if XP covers several
		// thresholds. A level-up grants LevelUpBonus, records the race and session totals at that
		// moment, and fires leveledUp, which the LevelUp listener receives.
		if(this.ExperiencePoints >= ManagerFactory.Instance.LevelsData.levelsList[PlayerLevel + 1] && PlayerLevel < 99)
		{
			PlayerLevel ++;
			LevelUpBonus();
			RacesLastLevel = (OnlineWins + OnlineLosses + OfflineWins + OfflineLosses); 
			SessionsLastLevel = TotalSessions;
			//Leveled up notification
			BRATEVELEventManager.Instance.TriggerEvent("leveledUp");
		}
	}
	
	protected override void InitializeResponseHandler()
	{
		// Sets a static handler on the base class, so all profiles share it.
		BRATEVELOnlineGameProfile.responseHandler = new DRWJSONResponseHandler();
	}
	
	void SetOnlineStats(bool raceWon)
	{
		if(raceWon)
		{
			onlineWins ++;
		}
		else
		{
			onlineLosses ++;
		}
	}
	
	void SetOfflineStats(bool raceWon)
	{
		if(raceWon)
		{
			offlineWins ++;
		}
		else
		{
			offlineLosses ++;
		}
	}
	
	public override void BecameActiveProfile()
	{
		// Starts fuel recharge polling and the listeners; BecameInactiveProfile undoes both.
		BRATEVELUnityHelper.Instance.AddUpdateDelegate(RechargeFuel);
		RegisterListeners();
		
		BRATEVELEventManager.Instance.TriggerEvent("DRWBecameActiveProfile", this);
	}
	
	public override void BecameInactiveProfile()
	{
		base.BecameInactiveProfile();
		BRATEVELUnityHelper.Instance.RemoveUpdateDelegate(RechargeFuel);
		DetachListeners();
		
		BRATEVELEventManager.Instance.TriggerEvent("DRWIsInactiveProfile", this);
	}
	
	//Respond to race completion events broadcasted from race results controller class when the race is won or lost.
	//We'll respond by giving credits and XP to the player for a race won.

	bool RaceWon(object sender)
	{
		// Every subscribed profile receives the event, but only the active one takes rewards.
		// curCrReward must already hold this race's amount.
		if(PlayerManager.ActiveProfile == this)
		{
			//Add Credits and XP for local player only
			AddCredits();
			AddExperience();
		}
		
		return false;
	}

	bool RaceLost(object sender)
	{
		// Same guard as RaceWon, paying the reduced loss credits and XP.
		if(PlayerManager.ActiveProfile == this)
		{
			//Add Credits and XP for local player only
			AddCreditsLoss();
			AddLossExperience();
		}
		return false;
	}

	bool NosPressed(object sender)
	{
		if(PlayerManager.ActiveProfile == this)
		{
			// Tutorial races don't use up nitrous.
			if(ManagerFactory.Instance.RaceStatsManager.RaceType != eRaceType.TUTORIAL)
				ConsumeNitrous();
		}
		return false;
	}
	
	bool OnlineRaceWon(object sender)
	{
		SignupForNewsLetter();
		return true;
	}

	bool LevelUp(object sender)
	{
        // On every fifth level of a real account, the prompt is armed and shown.
        if (IsReal && PlayerLevel % 5 == 0)
        {
            shouldShowNewsLetterSignup = true;
            SignupForNewsLetter();
        }
		return false;
	}

    private void SignupForNewsLetter() {
        // Shows the prompt only when it is armed and the player has not signed up yet, then
        // disarms it.
        if(!HasSignedForNewsLetter && shouldShowNewsLetterSignup) {
			ManagerFactory.Instance.PopupManager.CreateGenericPopup("Email Contact", "Would you like to receive special offers and news from BRATEVEL sent to your email?", "NewsLetterConfirm", null);
            shouldShowNewsLetterSignup = false;
        }
    }

	public void OnIAPSuccess(string productIdentifier, string receipt)
	{
		// The receipt and quantity are ignored; routing uses the product id alone.
		OnIAPSuccess(productIdentifier);
	}

	public void OnIAPSuccess(string productIdentifier, string receipt, int quantity)
	{
		OnIAPSuccess(productIdentifier);
	}

	public void OnIAPSuccess (string productIdentifier)
	{
		// Only product ids containing "starterpack" are handled here.
		if (productIdentifier.Contains("starterpack"))
		{
			HandleStarterPackIAPSuccess(productIdentifier);
        }
    }

	private void HandleStarterPackIAPSuccess (string productIdentifier)
	{
		Debug.Log("OnStarterPackIAPSuccess with product ID: " + productIdentifier);
		// Finds the pack by product id, grants it and reports the purchase to analytics.
		StarterPackIAP sp = ManagerFactory.Instance.IAPManager.GetStarterPackIAPByProductId(productIdentifier);
		AddStarterPackIAP (sp);
		ManagerFactory.Instance.AnalyticsManager.StarterPackPurchase (productIdentifier, true);
	}

	/// <summary>
	/// After confirmation of IAP item being purchased sucessfully. Get the reward and distribute it here.
	/// </summary>
	/// <param name='iap'>
	/// Instance of Starter pack IAP.
	/// </param>
	public void AddStarterPackIAP (IAP iap)
	{
		if (iap == null)
		{
			Debug.LogError("AddStarterPackIAP : provided IAP is null!");
			return;
		}
		StarterPackIAP sp = (StarterPackIAP)iap;
		StarterPack rewards = new StarterPack (sp);
		if (rewards == null)
		{
			Debug.LogWarning("AddStarterPackIAP : Starter Pack IAP null!");
			return;
		}
	
		// The pack names its car by fake name, and the car database supplies the real name. The
		// fake name is set on the car's data before serializing, so the stored car carries it.
		string fakeCarName = rewards.IAPData.carName;
		string carName = ManagerFactory.Instance.CarDatabase.GetRealName(fakeCarName);
		CarSprite car = rewards.Car.GetComponent<CarSprite>();
		car.GetComponent<CarData>().FakeName = fakeCarName;
		string serializedData = car.Serialize().ToString();

		// AddCar assigns a new id and announces the purchase.
		AddCar(carName, fakeCarName, serializedData);

		int drps = (int)rewards.IAPData.drp;
		int noses = (int)rewards.IAPData.boosts;
	
		NitrousCount += noses;
		PremiumCredits += drps;
		// Premium credits from the pack count toward the total purchased.
		TotalPremiumCreditsPurchased += (int) drps; //total spend
		HasSeenStarterPacks = true;
		// Free packs mark starter packs as seen but not as purchased.
		if (!sp.IsFree) {
			HasPurchasedStarterPack = true;
		}

		// Deletes the temporary car data
		UnityEngine.Object.Destroy(car.GetComponent<CarData>().gameObject);

        //Call a procedure that tells the UI to update IAP items.
        if(AddedStarterPackIAPAction != null) {
            AddedStarterPackIAPAction();
        }
	}
}
