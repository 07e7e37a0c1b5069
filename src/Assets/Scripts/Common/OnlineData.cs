/*
 * Tracks online drag-race challenges and opponents for the active player profile. DRWChallenge
 * wraps a server Challenge record: SaveChallengesFromServer clears the profile's challenge
 * dictionary and rebuilds it, one instance per server record. Serialize and Deserialize move the
 * car, start RPM, credits and recorded race events to and from JSON. Server statuses are mapped to
 * UI statuses relative to the local player, and CompareTo sorts challenges by that status, then
 * friendship, then modification time. OpponentInfo notifies subscribed displays when its data
 * changes, the response handler fills profile, car and opponent data from server replies, and the
 * network manager turns game events into server requests.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Com.BRATEVEL.BRATEVELLib.Networking;
using Com.BRATEVEL.UnityLib.Community;

/// <summary>
/// Sort order from CompareTo puts RECEIVED first, then WIN, INVALID, DECLINED, SENT and LOSE.
/// Within one status, friends come before others, then newer before older.
/// </summary>
public class DRWChallenge : IComparable
{
	/// <summary>
	/// Backing server record for the Id, opponent, modified time, status string and notified flag.
	/// The parameterless constructor leaves it null, so PopulateChallengeData must run before any
	/// property that reads it, and Deserialize needs one of the other constructors.
	/// </summary>
	private Challenge communityChallenge;
	
	/// <summary>
	/// Recorded race events in playback order; the last event's time is taken as the race end time
	/// when serializing.
	/// </summary>
	private Queue<ChallengeEventData> ghostRaceQueue;
	private float raceEndTime;
	private float startRPM;
	
	/// <summary>
	/// Parsed from the record's status string; INVALID when that string is not a defined value.
	/// </summary>
	private eServerChallengeStatus status;
	private bool fromMe;
	private CarListEntry carEntry;
	private int credits;
	/// <summary>
	/// Local flag set by Nudge, combined with the server's notified field in HasBeenNudged.
	/// </summary>
	private bool hasBeenNudged;
	/// <summary>
	/// Server clock captured at population time and used only for the expiry check of sent
	/// challenges.
	/// </summary>
	private DateTime serverTime;
	
	private OpponentInfo opponent;
	
	public static readonly string EVENT_TYPE_GEAR_SHIFT_STRING = "gs";
	public static readonly string EVENT_TYPE_NOS_PRESS_STRING = "np";
	public static readonly string EVENT_TYPE_SNAPSHOT_STRING = "sh";
	
	/// <summary>
	/// Written into every serialized challenge; readers fall back to "1.0" when the field is absent
	/// and pass the version to each event's Deserialize.
	/// </summary>
	private static readonly string VERSION_NUMBER = "2.0";
	
	public DRWChallenge()
	{
	}
	
	/// <summary>
	/// Creates a record with only its Id set, for instances later filled by Deserialize.
	/// </summary>
	public DRWChallenge(string challengeId)
	{
		communityChallenge = new Challenge();
		ChallengeId = challengeId;
	}
	
	//Constructor for sending a challenge
	public DRWChallenge(string userTo, float startRPM, int credits, Queue<ChallengeEventData> eventQueue, CarListEntry car)
	{
		// The status is stored twice, as the enum here and as its integer string on the server
		// record, so both agree from the start.
		communityChallenge = new Challenge();
		status = eServerChallengeStatus.PENDING;
		fromMe = true;
		communityChallenge.OpponentUserId = userTo;
		communityChallenge.Status = ((int)status).ToString();
		
		this.startRPM = startRPM;
		ghostRaceQueue = eventQueue;
		this.credits = credits;
		this.carEntry = car;
	}
	
	/// <summary>
	/// Returns a negative value when this challenge should be listed before obj. A null obj sorts
	/// first, and obj must be a DRWChallenge or the cast throws.
	/// </summary>
	int IComparable.CompareTo(object obj) 
	{
		if (obj == null)
			return 1;
		
		DRWChallenge otherChallenge = (DRWChallenge)obj;
		
		// Challenges with the same Id compare equal
		if (ChallengeId.Equals(otherChallenge.ChallengeId)) 
		{
			return 0;
		}
		
		// Both sides are mapped to UI statuses, so expiry and the sender/receiver viewpoint affect
		// the order and not only the raw server status.
		eUIChallengeStatus otherUIStatus = UIStatusFromServerStatus(
			otherChallenge.status, 
			otherChallenge.fromMe, 
			otherChallenge.communityChallenge.DateModified);
		eUIChallengeStatus uiStatus = UIStatusFromServerStatus(
			status, 
			fromMe, 
			communityChallenge.DateModified);
		
		// Arguments are passed as (other, this), so a higher-priority status on the other
		// challenge yields a positive value and places this one after it.
		int uiStatusCompareValue = StatusCompare(otherUIStatus, uiStatus);
		
		// If both challenges have the same status
		if (uiStatusCompareValue == 0)
		{
			// Both challenges' Opponent must be non-null here, since userName is read from each.
			bool otherIsFriend = PlayerManager.ActiveProfile.FriendExists(otherChallenge.Opponent.userName);
			bool isFriend = PlayerManager.ActiveProfile.FriendExists(Opponent.userName);
			
			// compare on time
			if (otherIsFriend == isFriend)
			{
				// Arguments are again (other, this), so a more recently modified other challenge
				// gives a positive result and newer challenges list first.
				return DateTime.Compare(otherChallenge.TimeModified, TimeModified);
			}
			
			// prioritize friends
			if (isFriend)
				return -1;
			else 
				return 1;
		}
		return uiStatusCompareValue;
	}

#region properties
	public string ChallengeId
	{
		get { return communityChallenge.Id; }
		set { communityChallenge.Id = value; }
	}

	public Queue<ChallengeEventData> GhostRaceQueue
	{
		get { return ghostRaceQueue; }
	}
	public float RaceEndTime
	{
		get { return raceEndTime; }
	}
	public float StartRPM
	{
		get { return startRPM; }
	}	
	public eServerChallengeStatus Status
	{
		get { return status; }
	}
	public bool FromMe
	{
		get { return fromMe; }
	}
	public CarListEntry CarEntry
	{
		get { return carEntry; }
	}
	public int Credits
	{
		get { return credits; }
	}
	public DateTime TimeModified
	{
		get { return communityChallenge.DateModified; }
		set { communityChallenge.DateModified = value; }
	}
	/// <summary>
	/// Any value of the server's notified field other than "0", null included, counts as nudged, as
	/// does a local Nudge call.
	/// </summary>
	public bool HasBeenNudged
	{
		get 
		{
			//notified is 0 if the challenge has never been nudged (notified)
			bool nudged = (communityChallenge.Notified == "0")?false:true;
			return hasBeenNudged || nudged;
		}
	}

	/// <summary>
	/// Built once and cached on first read, using the car entry, so carEntry must already be set. A
	/// null result means the UI status came out INVALID.
	/// </summary>
	public OpponentInfo Opponent
	{
		get
		{
			if (opponent != null)
				return opponent;
			
			opponent = new OpponentInfo();
			opponent.itemNameFake = carEntry.NameFake;
			opponent.itemRank = carEntry.CarStats.RValue; //this should be passed along with the chellenge data but it's giving me an issue, so calculating it on the fly centrally
			opponent.challengeId = ChallengeId;
			opponent.userName = communityChallenge.OpponentUserId;
			opponent.status = UIStatusFromServerStatus(status, fromMe, communityChallenge.DateModified);

			if (opponent.status == eUIChallengeStatus.INVALID)
				return null;
			
			return opponent;
		}
	}
#endregion
	
	/// <summary>
	/// Maps a server status to the player's viewpoint: pending and accepted become SENT or
	/// RECEIVED, and a win by the challenger is WIN only if fromMe is true. Statuses not listed
	/// leave INVALID.
	/// </summary>
	private eUIChallengeStatus UIStatusFromServerStatus(eServerChallengeStatus status, bool fromMe, DateTime modifiedTime)
	{
		eUIChallengeStatus result = eUIChallengeStatus.INVALID;
		switch (status) {
		case eServerChallengeStatus.PENDING:
		case eServerChallengeStatus.ACCEPTED:
			result = (fromMe)?eUIChallengeStatus.SENT:eUIChallengeStatus.RECEIVED;
			break;
		case eServerChallengeStatus.CHALLENGER_WON:
			result = (fromMe)?eUIChallengeStatus.WIN:eUIChallengeStatus.LOSE;
			break;
		case eServerChallengeStatus.CHALLENGEE_WON:
			result = (fromMe)?eUIChallengeStatus.LOSE:eUIChallengeStatus.WIN;
			break;
        case eServerChallengeStatus.INVALID:
			result = eUIChallengeStatus.INVALID;
			break;
		}
		
		// If challenge is sent by me and not updated within the expiry period, then it's expired.
		if (result == eUIChallengeStatus.SENT)
		{
			// Example: with a 3-day expiry, a server time on day 10 and a last change on day 6,
			// day 10 minus 3 is day 7, later than day 6, so the SENT challenge shows as DECLINED.
			TimeSpan timeoutPeriod = new TimeSpan(GameParameters.DAYS_FOR_A_CHALLENGE_TO_EXPIRE,0,0,0);
			if (serverTime.Subtract(timeoutPeriod) > modifiedTime)
			{
				result = eUIChallengeStatus.DECLINED;
			}
		}
		
		return result;
	}

	/// <summary>
	/// The local flag is set as soon as the request is issued, whatever its outcome; the callbacks
	/// below only log.
	/// </summary>
	public void Nudge()
	{
		BRATEVELUnityHelper.Instance.NetworkManager.Community.Nudge(
			ChallengeId,
			onSuccess,
			onFail);
		hasBeenNudged = true;
	}
	
	private void onSuccess() 
	{
		Debug.Log("Challenge server success");
	}
	
	private void onFail(ChallengesError error, string message) 
	{
		Debug.Log("Challenge server error: " + error + ": " + message);
	}

	/// <summary>
	/// username must not be null, since Equals is called on it. Matches either the active player or
	/// the stored opponent.
	/// </summary>
	public bool isUserInvolvedInChallenge(string username)
	{
		if(username.Equals(PlayerManager.ActiveProfile.UserName) ||
			username.Equals(communityChallenge.OpponentUserId))
		{
			return true;
		}
		return false;
	}

	// Return a JSON fragment that is partial data for a challenge
	public JSONObject Serialize()
	{		
		// Numeric values other than status and version are written as strings, so readers must
		// accept numbers in either form.
		JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);
		
		jsonObj.AddField("version", VERSION_NUMBER);
		int intStatus = (int)status;
		jsonObj.AddField("status", intStatus);
		
		// carEntry and the opponent user id must be set, as both are dereferenced unconditionally.
		jsonObj.AddField("car_entry", carEntry.Serialize());
		jsonObj.AddField("startRPM", startRPM.ToString());
		if (ChallengeId != null)
		{
			jsonObj.AddField("challengeId", ChallengeId.ToString());
		}
		jsonObj.AddField("credits", credits.ToString());
		
		string fromMeString = (fromMe) ? "1" : "0";
		jsonObj.AddField("fromMe", fromMeString);
		
		jsonObj.AddField("opponentUserId", communityChallenge.OpponentUserId.ToString());
		
		// Serialize the queue
		ArrayList serializedQueue = new ArrayList();		
		// Works on a copy so the stored event queue is left intact for later playback or
		// reserialization.
		Queue<ChallengeEventData> queueCopy = new Queue<ChallengeEventData>(ghostRaceQueue);
		// All but the last element
		while (queueCopy.Count > 1)
		{
			serializedQueue.Add(queueCopy.Dequeue().Serialize());
		}
		
		// Only the last event sets raceEndTime, as a side effect on this object. An empty queue
		// writes an empty array and no end_time field.
		if (queueCopy.Count > 0)
		{
			ChallengeEventData lastEvent = queueCopy.Dequeue();
			raceEndTime = lastEvent.time;
			serializedQueue.Add(lastEvent.Serialize());
			
			jsonObj.AddField("end_time", raceEndTime.ToString());
		}
		
		JSONObject eventsArray = new JSONObject(JSONObject.Type.ARRAY);
		eventsArray.list = serializedQueue;
		
		jsonObj.AddField("event_queue", eventsArray);
		
		return jsonObj;
	}

	/// <summary>
	/// Accepts only integer text naming a defined enum value. Example: "2" parses if 2 is defined,
	/// while "abc" or an undefined number logs an error and returns INVALID.
	/// </summary>
	private static eServerChallengeStatus getStatusFromString(string statusString)
	{
		int statusInt = -1;
		bool validString = Int32.TryParse(statusString, out statusInt);
		
		if (validString && System.Enum.IsDefined(typeof(eServerChallengeStatus), statusInt))
		{
			return (eServerChallengeStatus)Enum.Parse(typeof(eServerChallengeStatus), statusString);
		}
		else
		{
			Debug.LogError("Invalid challenge status: " + statusString);
			return eServerChallengeStatus.INVALID;
		}
	}
	
	// Parse the given challenge data.  If this challenge is 'new' to the player, 
	// it will be added to the active profile's challenges dic
	protected void PopulateChallengeData(Challenge cData, bool fromMe, DateTime serverTime)
	{
		// A record without data is dropped before any state changes, so it never reaches the
		// dictionary.
		if (cData.Data == null)
		{
			return;
		}
		
		communityChallenge = cData;
		
		status = getStatusFromString(cData.Status);
		
		this.serverTime = serverTime;
		
		//if we get a status that we're not expecting, something went wrong
		if (status == eServerChallengeStatus.INVALID)
		{
			return;
		}
		this.fromMe = fromMe;
		DeserializeChallengeData(cData.Data);
		// Keyed by challenge Id, so a later record with the same Id replaces the earlier one.
		PlayerManager.ActiveProfile.ChallengesDict[ChallengeId] = this;
	}

	/// <summary>
	/// Returns positive when a ranks above b in the sort. Checks go from highest rank down, so the
	/// first match decides; e.g. a=SENT, b=LOSE returns 20. Only the sign matters to callers.
	/// </summary>
	private int StatusCompare(eUIChallengeStatus a, eUIChallengeStatus b)
	{
		if (a == b) return 0;

		if (a == eUIChallengeStatus.RECEIVED) return 50;
		if (b == eUIChallengeStatus.RECEIVED) return -50;
		
		if (a == eUIChallengeStatus.WIN) return 40;
		if (b == eUIChallengeStatus.WIN) return -40;
		
		if (a == eUIChallengeStatus.INVALID) return 30;
		if (b == eUIChallengeStatus.INVALID) return -30;
		
		if (a == eUIChallengeStatus.DECLINED) return 25;
		if (b == eUIChallengeStatus.DECLINED) return -25;
		
		if (a == eUIChallengeStatus.SENT) return 20;
		if (b == eUIChallengeStatus.SENT) return -20;
		
		if (a == eUIChallengeStatus.LOSE) return 10;
		return -10;
	}
	
	//Just pull the data from the JSONObject into the variables here.
	protected void DeserializeChallengeData(JSONObject jData)
	{
		carEntry = new CarListEntry();
		carEntry.Deserialize(jData.GetField("car_entry"));
		startRPM = (float)JSONObject.GetNumber(jData.GetField("startRPM"));
		raceEndTime = (float)JSONObject.GetNumber(jData.GetField("end_time"));
		credits = (int)JSONObject.GetNumber(jData.GetField("credits"));
				
		// event_queue must be present with a list, or this throws before the queue is rebuilt.
		ArrayList eventList = jData.GetField("event_queue").list;
		ghostRaceQueue = new Queue<ChallengeEventData>();
		
		// Data written before the version field existed is read as version 1.0.
		string version = "1.0";
		if(jData.HasField("version"))
		{
			version = JSONObject.GetString(jData.GetField("version"));
		}

		foreach(JSONObject eventData in eventList)
		{
			ChallengeEventData challengeEvent;

			challengeEvent = new ChallengeEventData();
			challengeEvent.Deserialize(eventData, version);
			ghostRaceQueue.Enqueue(challengeEvent);
		}
	}	

	public void Deserialize(JSONObject jData)
	{
		// Requires communityChallenge to exist, so this works after the Id or sending constructor
		// but not the parameterless one.
		communityChallenge.OpponentUserId = JSONObject.GetString(jData.GetField("opponentUserId"));
		ChallengeId = JSONObject.GetString(jData.GetField("challengeId"));
		
		DeserializeChallengeData(jData);
	}

	public static void SaveChallengesFromServer(IList<Challenge> fromMeList, IList<Challenge> toMeList, DateTime serverTime)
	{
		// Clears the dictionary first, so only challenges in these two lists remain afterwards.
		PlayerManager.ActiveProfile.ChallengesDict.Clear();

		foreach(Challenge trackedChallenge in toMeList)
		{
			DRWChallenge newChallenge = new DRWChallenge();
			newChallenge.PopulateChallengeData(trackedChallenge, false, serverTime);
		}
		
		// Records sent by the player are processed last, so a duplicate Id in both lists ends up
		// stored as sent.
		foreach(Challenge trackedChallenge in fromMeList)
		{
			DRWChallenge newChallenge = new DRWChallenge();
			newChallenge.PopulateChallengeData(trackedChallenge, true, serverTime);
		}
		
		// Counted after population, so invalid, dataless and duplicate records are excluded.
		PlayerManager.ActiveProfile.NumChallenges = PlayerManager.ActiveProfile.ChallengesDict.Count;
	}

	
}

public class OpponentInfo
{
	public string userName;
	public string itemID;
	public string itemNameReal;
	public string itemNameFake;
	public float itemRank;
	public eUIChallengeStatus status;
	
	public Texture2D userFacebookPicTexture; 
	public string userLeaderboardRank;
	public string userBestTime;
    public string userTopSpeed;
    
    public int numWins;
    public int numLosses;
    public string level;
	
	public string challengeId;
	
	/// <summary>
	/// Displays notified on each change. The same display can be added twice and is then notified
	/// twice; Remove drops only one entry.
	/// </summary>
	private List<IOpponentDisplay> subscribers = new List<IOpponentDisplay>();
	
	public OpponentInfo()
	{
	}

	private static string facebookPhotoURL = "https://graph.facebook.com/%/picture";
	
	/// <summary>
	/// Copies only identity, car and status fields; the picture, rank info, level and win counts
	/// stay as they were on this object.
	/// </summary>
	public void Copy(OpponentInfo source)
	{
		this.userName = source.userName;
		this.itemID = source.itemID;
		this.itemNameReal = source.itemNameReal;
		this.itemNameFake = source.itemNameFake;
		this.itemRank = source.itemRank;
		this.status = source.status;
		this.challengeId = source.challengeId;
	}
	
	public void Subscribe(IOpponentDisplay o)
	{
		subscribers.Add(o);
	}
	
	public void Unsubscribe(IOpponentDisplay o)
	{
		subscribers.Remove(o);	
	}
	
	/// <summary>
	/// Subscribers must not subscribe or unsubscribe from inside their update callback, because
	/// changing a List during foreach throws.
	/// </summary>
	private void NotifyListeners()
	{
		foreach (IOpponentDisplay o in subscribers)
		{
			o.UpdateOpponentDisplayInfo();
		}
	}
	
	public void SetProfileInfo(string level, int wins, int losses)
	{
		this.level = level;
		this.numWins = wins;
		this.numLosses = losses;
		
		NotifyListeners();
	}
	
	public void SetUserRankInfo(string rank, string bestTime, string topSpeed)
	{
		userLeaderboardRank = rank;
		userBestTime = bestTime;
        userTopSpeed = topSpeed;

		NotifyListeners();
	}

	/// <summary>
	/// Coroutine: the caller must run it, e.g. through StartCoroutine. An empty id ends it at once
	/// without notifying.
	/// </summary>
	public IEnumerator LoadProfilePicture(string fbid)
	{
		if (String.IsNullOrEmpty(fbid))
			yield break;

		// Builds the picture request by putting the id in place of the "%" placeholder.
		string url = facebookPhotoURL.Replace("%", fbid);
        
        WWW www = new WWW(url);
        
        yield return www;
        
        // Only a successful reply whose body does not begin with "GIF" is applied as the texture;
        // otherwise nothing changes and no one is notified.
        if (String.IsNullOrEmpty(www.error) && !www.text.StartsWith("GIF")) {
        	userFacebookPicTexture = www.texture;
			NotifyListeners();
		}
	}
}

public class DRWJSONResponseHandler : XMGJSONResponseHandler
{
	public DRWJSONResponseHandler()
	{
	}
	
	//This is only used when we don't have the item (via retrieving the profile data on login).
	protected override void HandleRecoverItem(JSONObject obj)
	{
		// The item's server info object is kept as its JSON text and stored as the car's
		// serialized data.
		JSONObject entryObj = obj.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_INFO);
		Debug.Log(entryObj);
		string serializedCarInfo = entryObj.ToString();
		string carId = JSONObject.GetString(obj.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_ID));
		string itemNameFake = JSONObject.GetString(obj.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_NAME_FAKE));
		string itemNameReal = JSONObject.GetString(entryObj.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_NAME_REAL));	
		String activeProfileSerializedCarInfo = PlayerManager.ActiveProfile.GetSerializedCarInfo(carId);
		
		// An empty string from the profile means the car is not known locally; an existing car is
		// left untouched.
		if (activeProfileSerializedCarInfo.Equals(String.Empty))
		{
			//This will add the car to the database (in the init list) and save to persistence.
			PlayerManager.ActiveProfile.RecoverCar(itemNameReal, itemNameFake, serializedCarInfo, carId);
		}
	}
	
	
	protected override void HandleRecoverGameData(JSONObject obj)
	{
		// The base handler runs first; then each game-specific value is read from its field and
		// written straight to the active profile.
		base.HandleRecoverGameData(obj);
		
		JSONObject specificDataObj = obj.GetField(BRATEVELOnlineProtocol.GAME_SPECIFIC_DATA);
		
		PlayerManager.ActiveProfile.ShiftStyle = (eShiftStyle)(int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.SHIFT_STYLE_PARAM));
		
		PlayerManager.ActiveProfile.IsSoundOn = JSONObject.GetBoolean(specificDataObj.GetField(DRWProtocol.IS_SOUND_ENABLED));
		
		PlayerManager.ActiveProfile.IsAlertsOn = JSONObject.GetBoolean(specificDataObj.GetField(DRWProtocol.IS_ALERTS_ENABLED));
		
		PlayerManager.ActiveProfile.ActiveCarId = JSONObject.GetString(specificDataObj.GetField(DRWProtocol.ACTIVE_CAR_ID));
		
		PlayerManager.ActiveProfile.OfflineDifficulty = (float)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.OFFLINE_DIFFICULTY));
		
		PlayerManager.ActiveProfile.NitrousCount = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.NOS_AMOUNT));
		
		PlayerManager.ActiveProfile.FuelPercentage = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.FUEL_AMOUNT));
			
		PlayerManager.ActiveProfile.BestTime = (long)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.BEST_TIME));
		
		PlayerManager.ActiveProfile.BestSpeed = (long)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.BEST_SPEED));
		
		PlayerManager.ActiveProfile.OnlineWins = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.ONLINE_WINS));
		
		PlayerManager.ActiveProfile.OnlineLosses = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.ONLINE_LOSSES));
		
		PlayerManager.ActiveProfile.OfflineWins = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.OFFLINE_WINS));
		
		PlayerManager.ActiveProfile.OfflineLosses = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.OFFLINE_LOSSES));
		
		PlayerManager.ActiveProfile.CrEarnedAchievements = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.CR_EARNED_ACHIEVEMENTS));
		
		PlayerManager.ActiveProfile.CrEarnedRace = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.CR_EARNED_RACE));
		
		// The timestamp arrives as a string holding DateTime binary form; a non-numeric string
		// makes long.Parse throw and stops the rest of the recovery.
		PlayerManager.ActiveProfile.FuelTimeStamp = DateTime.FromBinary(long.Parse(JSONObject.GetString(specificDataObj.GetField(DRWProtocol.FUEL_LAST_SAVED_TIME))));
		
		PlayerManager.ActiveProfile.RacesLastLevel = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.RACES_LAST_LEVEL));
		
		PlayerManager.ActiveProfile.SessionsLastLevel = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.SESSIONS_LAST_LEVEL));
		
		PlayerManager.ActiveProfile.TimeLastIAP = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.TIME_LAST_IAP));
		
		PlayerManager.ActiveProfile.SessionsLastIAP = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.SESSIONS_LAST_IAP));
		
		PlayerManager.ActiveProfile.LevelLastIAP = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.LEVEL_LAST_IAP));
		
		PlayerManager.ActiveProfile.TimeLastStorePurchase = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.TIME_LAST_STORE_PURCHASE));
		
		PlayerManager.ActiveProfile.SessionsLastStorePurchase = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.SESSIONS_LAST_STORE_PURCHASE));
		
		PlayerManager.ActiveProfile.LevelLastStorePurchase = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.LEVEL_LAST_STORE_PURCHASE));
		
		PlayerManager.ActiveProfile.HasPaintedCar = JSONObject.GetBoolean(specificDataObj.GetField(DRWProtocol.HAS_PAINTED_CAR));
		
		PlayerManager.ActiveProfile.HasTunedCar = JSONObject.GetBoolean(specificDataObj.GetField(DRWProtocol.HAS_TUNED_CAR));
		
		PlayerManager.ActiveProfile.CurrentTapPoints = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.TAP_POINTS));
		
		PlayerManager.ActiveProfile.CareerModeOpponentProgressNumber = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.CAREER_MODE_OPPONENT_NUMBER));
		
		PlayerManager.ActiveProfile.NumChallenges = (int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.NUM_CHALLENGES));
		
		PlayerManager.ActiveProfile.IsLeaderboardCleared = JSONObject.GetBoolean(specificDataObj.GetField(DRWProtocol.IS_LEADERBOARD_CLEARED));
		
		PlayerManager.ActiveProfile.HasSeenStarterPacks = JSONObject.GetBoolean(specificDataObj.GetField(DRWProtocol.HAS_SEEN_STARTER_PACKS));
		PlayerManager.ActiveProfile.HasPurchasedStarterPack = JSONObject.GetBoolean(specificDataObj.GetField(DRWProtocol.HAS_PURCHASED_STARTER_PACK));	

		// The tries list is optional. When present, it must not have more entries than the
		// profile's array, as entries fill it from index 0 on.
		JSONObject careerModeNumberOfTriesObj = specificDataObj.GetField(DRWProtocol.CAREER_MODE_NUM_OF_TRIES);
		int triesIndex = 0;
		if(careerModeNumberOfTriesObj != null)
		{
			foreach(JSONObject triesObj in careerModeNumberOfTriesObj.list)
			{
				PlayerManager.ActiveProfile.CareerModeNumberOfTriesArray[triesIndex] = (int)JSONObject.GetNumber(triesObj);
				triesIndex++;
			}
		}
		
		// A profile whose leaderboard was not yet cleared gets its best time set to -10 and best
		// speed to 0, and is marked cleared so this happens once.
		if(!PlayerManager.ActiveProfile.IsLeaderboardCleared)
		{
			PlayerManager.ActiveProfile.IsLeaderboardCleared = true;
			PlayerManager.ActiveProfile.BestTime = -10;
			PlayerManager.ActiveProfile.BestSpeed = 0;
		}
		
		DailyChallengeController dailyChallengeController = ManagerFactory.Instance.DailyChallengeController;
		
		// The daily challenge state is restored against the device's local current time, not a
		// server time.
		dailyChallengeController.Deserialize(
			(int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.DAILY_CHALLENGE_DISCOUNT)),
			JSONObject.GetBoolean(specificDataObj.GetField(DRWProtocol.DAILY_CHALLENGE_BEGAN)),
			JSONObject.GetBoolean(specificDataObj.GetField(DRWProtocol.DAILY_CHALLENGE_COMPLETED)),
			(int)JSONObject.GetNumber(specificDataObj.GetField(DRWProtocol.DAILY_CHALLENGE_DAY_NUMBER)),
			System.DateTime.Now
			);

		string goalsCompletedSerialized = JSONObject.GetString(specificDataObj.GetField(DRWProtocol.GOALS_COMPLETED));
		PlayerManager.ActiveProfile.InitGoals(goalsCompletedSerialized);

		// Stats and items arrive separately; recovery finishes only here if the items flag is
		// already set, so the account becomes real and the manager is told the profile is fully
		// recovered.
		PlayerManager.ActiveProfile.WipedStatsReceived = true;
		if(PlayerManager.ActiveProfile.WipedItemsReceived)
		{
			PlayerManager.ActiveProfile.AccountType = BRATEVELOnlineGameProfile.AccountTypeEnum.eReal;
			BRATEVELUnityHelper.Instance.NetworkManager.ProfileFullyRecovered();
		}
	}
	
	/// <summary>
	/// Ranked and friend item lists share one parser and differ only in the event they raise.
	/// </summary>
	protected override void HandleGetItemsByRank(JSONObject obj)
	{
		BRATEVELEventManager.Instance.TriggerEvent("OpponentListFromServer", DeserializeOpponentInfo(obj));
	}
	
	protected override void HandleGetFriendItemsByType(JSONObject obj)
	{
		BRATEVELEventManager.Instance.TriggerEvent("FriendOpponentListFromServer", DeserializeOpponentInfo(obj));
	}
	
	/// <summary>
	/// Builds an ArrayList of OpponentInfo with user name, item id, fake item name and rank; null
	/// list entries are skipped, so the result can be shorter than the server list.
	/// </summary>
	private ArrayList DeserializeOpponentInfo(JSONObject obj)
	{
		ArrayList offlineOpponents = new ArrayList();
		
		JSONObject specificDataObj = obj.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_LIST);
		
		foreach(JSONObject itemObj in specificDataObj.list)
		{
			if(itemObj.type != JSONObject.Type.NULL)
			{
				OpponentInfo opponent = new OpponentInfo();
				opponent.userName = JSONObject.GetString(itemObj.GetField(BRATEVELOnlineProtocol.USERNAME_PARAM));
				opponent.itemID = JSONObject.GetString(itemObj.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_ID));
				opponent.itemNameFake = JSONObject.GetString(itemObj.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_NAME_FAKE));
				
				//this should be deserialized from the car_entry
				opponent.itemRank = (float)JSONObject.GetNumber(itemObj.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_RANK));
				offlineOpponents.Add(opponent);
			}
			
		}
		
		return offlineOpponents;
	}
	
	/// <summary>
	/// Passes the whole reply as raw JSON text; listeners parse it themselves.
	/// </summary>
	protected override void HandleGetItemsByUser(JSONObject itemList)
	{		
		String itemString = itemList.ToString();
		
		BRATEVELEventManager.Instance.TriggerEvent("OpponentFromServer", itemString);
	}
}

/// <summary>
/// Registers its event listeners in the constructor and turns those events into server requests on
/// the online connection.
/// </summary>
public class DRWNetworkManager : BRATEVELNetworkManager
{
	
	/// <summary>
	/// Identifies the game to the server when the connection is created.
	/// </summary>
	private string gameID = GameParameters.GAME_ID; //GameID has to be manually set
	
	public DRWNetworkManager()
	{
		BRATEVELEventManager.Instance.AddListener(NewCarPurchased, "NewCarPurchased");
		BRATEVELEventManager.Instance.AddListener(GetOnlineOpponents, "GetOnlineOpponents");
		BRATEVELEventManager.Instance.AddListener(GetGameItemByUser, "GetGameItemByUser"); //used to retrieve getItemsByUser from alt onlineconnection 
	}
	
	/// <summary>
	/// The event payload must be a string car id; it is added to the profile's sync list.
	/// </summary>
	private bool NewCarPurchased(object carID)
	{
		PlayerManager.ActiveProfile.AddItemToSyncList((string)carID);
		
		return false;
	}
	
	protected override void HandleReturningPlayerCase()
	{
		base.HandleReturningPlayerCase();
		
		BRATEVELEventManager.Instance.TriggerEvent("startLoading");
	}
	
	/// <summary>
	/// The player is marked ready first, and the garage scene loads only for a real account.
	/// </summary>
	protected override void HandleNewPlayerCase()
	{
		base.HandleNewPlayerCase();
		PlayerManager.ActiveProfile.SetPlayerReady(true);
		
                
		if(PlayerManager.ActiveProfile.IsReal)
		{
			ManagerFactory.Instance.SceneManager.LoadGarageSceneAndDestroyPrevious();
		}
	}
	
	protected override void HandleItemRecoveryFromServer()
	{
		onlineConnection.GetAllPlayerItems(PlayerManager.ActiveProfile);
	}
	
	protected override BRATEVELOnlineConnection CreateOnlineConnection()
	{
		return new BRATEVELOnlineConnection(gameID, BRATEVELOnlineProtocol.SERVER_URL);
	}
	
	/// <summary>
	/// Asks for users on the global time leaderboard; results come back through the response
	/// handler's ranked-items event.
	/// </summary>
	private bool GetOnlineOpponents(object obj)
	{
		onlineConnection.GetUsersByLeaderboard(PlayerManager.ActiveProfile, LeaderBoardData.GLOBAL_LEADERBOARD_TIME_ID);
		
		return false;
	}

	/// <summary>
	/// The payload must be an OpponentInfo; anything else becomes null and reading userName throws.
	/// </summary>
	private bool GetGameItemByUser(object obj)
	{
		OpponentInfo opponentInfo = obj as OpponentInfo;
		onlineConnection.GetGameItemByUser(PlayerManager.ActiveProfile, opponentInfo.userName, opponentInfo.itemID);

		return false;
	}
}
