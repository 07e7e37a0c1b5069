/*
 * Wraps a server community client behind game-level calls for sign-in with a Facebook ID and
 * access token, creating and recovering profiles, friends, game items, stats, leaderboards,
 * version checks and online checks. Each public method builds a success callback and a failure
 * callback. It then hands them to the shared BRATEVELCommunity instance, or to a static
 * BRATEVELCommunity call made over a fresh web service. The callbacks write results into
 * PlayerManager.ActiveProfile or raise named events through BRATEVELEventManager and the network
 * manager. CheckVersionNumber swaps the community instance for one that carries a version status,
 * which the sign-in success path later reads.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

using static Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile;
using Com.BRATEVEL.UnityLib.Community;
using Com.BRATEVEL.UnityLib.Util;

/// <summary>
/// Holds one community client plus the server URL and the derived auth token. Most results are
/// written to the PlayerManager's active profile rather than to the profile passed in.
/// </summary>
public class BRATEVELOnlineConnection
{
    /// <summary>
    /// Kept private so that no instance can exist without a game id and URL, and so without the
    /// community client and encoding that the other members need.
    /// </summary>
    private BRATEVELOnlineConnection(){}

    /// <summary>
    /// Order matters here: the encoding must be assigned before Encrypt runs on the last line,
    /// because Encrypt reads the static encoding field and GetBytes would be called on null
    /// otherwise.
    /// </summary>
    public BRATEVELOnlineConnection(string gameId, string url)
    {
        community = new BRATEVELCommunity(url, gameId);
        
        URL = url;
        // game is static, so each new connection overwrites the game id that CreateSWRVID and
        // CheckVersionNumber use for every instance.
        game = gameId;
        encoding = new System.Text.UTF8Encoding();
        
        // Hashes a constant, so every connection built with the same salt gets the same token;
        // IsLastSession sends it to the server.
        this.auth_token_converted = Encrypt(server_deprecated_udid_value);
    }

    /// <summary>
    /// Both delays are in seconds. FRIEND_REQUEST_REFRESH_DELAY sets the wait between
    /// friend-request polls in GetAllFriendRequests.
    /// </summary>
    public static readonly int LEADERBOARD_REFRESH_DELAY = 600; //in seconds
    public static readonly int FRIEND_REQUEST_REFRESH_DELAY = 300; //in seconds

    /// <summary>
    /// IsLastSession sends this value twice: once hashed into auth_token_converted and once raw as
    /// the udid argument.
    /// </summary>
    private const string server_deprecated_udid_value = "deprecated"; //For now I'm calling this every time we authenticate server side. Ideally, this would be unique to the user, but it's not available and not really important
    private string URL;
    private string auth_token;
    private string auth_token_converted;
    /// <summary>
    /// Prepended to every input in Encrypt, so changing it changes the auth token and every SWRVID
    /// created afterwards.
    /// </summary>
    private static string auth_bratevel = "AUTH_SALT_PLACEHOLDER";
    private static string game;
    /// <summary>
    /// Stays null until the first constructor runs; Encrypt depends on it being set.
    /// </summary>
    private static UTF8Encoding encoding = null;
    /// <summary>
    /// One hash instance is shared by all connections and all static calls.
    /// </summary>
    private static SHA256 shaFunction = new SHA256Managed();

    public string GetURL { get { return URL; } }

    public BRATEVELCommunity Community
    {
        get
        {
            return community;
        }
    }

    /// <summary>
    /// Despite the name, this is a one-way digest. It takes the SHA-256 of the salt followed by the
    /// input, encoded as UTF-8, and returns it as lowercase hex. The 32-byte digest always yields
    /// exactly 64 characters.
    /// </summary>
    private static string Encrypt(string original)
    {
        string toHash = auth_bratevel+original;
        
        byte[] bytes = encoding.GetBytes(toHash);
        byte[] result = shaFunction.ComputeHash(bytes);
        
        // BitConverter renders bytes as "AB-0C-...". Removing the dashes and lowercasing gives
        // "ab0c...", two hex digits per byte.
        string convertedToken =  System.BitConverter.ToString(result).Replace("-", string.Empty).ToLower();

        return convertedToken;
    }

    /** 
        SpaceWarp IDs
        Create a new user ID for SpaceWarp 
        returnValue: new user ID for SWRVID
    **/
    public static string CreateSWRVID(string username)
    {
        // Joins the username, the static game id and a freshly generated item id before hashing.
        // The result is a 64-character lowercase hex string that depends on more than the username
        // alone.
        string newSWRVID = Encrypt(username + game + BRATEVELOnlineGameProfile.GenerateNewItemId());

        return newSWRVID;
    }

    //Checks with the server if this is the last recovered session. If it isn't, sets the state on the profile to Recovering and triggers a recover event.
    public void IsLastSession(BRATEVELOnlineGameProfile gameProfile)
    {
        // On a false answer the status is set to Recovering before the network manager and
        // PlayerManager are told. That way, both listeners see the new status when they react.
        IsLastSessionSuccessDelegate success = delegate(bool isLastSession) {
			Debug.Log ("Debug Log: IsLastSession() with session identifier: " + isLastSession.ToString() + " : " + gameProfile.XMGID);
            if (!isLastSession)
            {
                PlayerManager.Status = ProfileStatusEnum.Recovering;
            }
            BRATEVELUnityHelper.Instance.NetworkManager.ValidatedLastSession(isLastSession); //send event to network manager
            PlayerManager.Instance.ValidatedLastSession();
        };

        AuthenticationFailDelegate fail =
            delegate(AuthenticationError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
            };
		
		// Uses BRATEVELOnlineProtocol.SERVER_URL rather than the URL passed to the constructor,
		// because the check runs through a static community call and not through the community
		// field.
		BRATEVELWebService webService = new BRATEVELWebService(BRATEVELOnlineProtocol.SERVER_URL);
        CommunityAccess communityInfo = new CommunityAccess(webService, "1");
		// Sends GameParameters.GAME_ID rather than the static game field, together with the hashed
		// token and the raw constant.
		BRATEVELCommunity.IsLastSession(communityInfo, gameProfile.XMGID, auth_token_converted, server_deprecated_udid_value, GameParameters.GAME_ID, success, fail);
    }

    /// <summary>
    /// Credentials come from BRATEVELFacebookManager, not from the profile; the profile's
    /// FacebookID is only logged. The given profile is used only by the failure handler. On
    /// success, OnAuthenticateFacebookSuccess acts on PlayerManager.ActiveProfile.
    /// </summary>
    public void AuthenticateFacebook(BRATEVELOnlineGameProfile gameProfile)
    {
        AuthenticateSuccessDelegate success = delegate(string bratevelId)
        {
            OnAuthenticateFacebookSuccess(gameProfile, BRATEVELFacebookManager.FacebookId, bratevelId);
        };

        AuthenticationFailDelegate fail =
            delegate(AuthenticationError error, string message)
            {
                OnAuthenticateFacebookFail(gameProfile, error, message);
            };

        Debug.Log("************  Authenticating with Facebook ID: " + gameProfile.FacebookID);
        community.Authenticate(BRATEVELFacebookManager.FacebookId, BRATEVELFacebookManager.AccessToken, success, fail);
    }

    /// <summary>
    /// The closures read PlayerManager.ActiveProfile when the server answers, not when this method
    /// is called. If the active profile changes in between, the later one is used.
    /// </summary>
    public void AuthenticateFacebook()
    {
        AuthenticateSuccessDelegate success = delegate(string bratevelId)
        {
            OnAuthenticateFacebookSuccess(PlayerManager.ActiveProfile, BRATEVELFacebookManager.FacebookId, bratevelId);
        };

        AuthenticationFailDelegate fail =
            delegate(AuthenticationError error, string message)
            {
                OnAuthenticateFacebookFail(PlayerManager.ActiveProfile, error, message);
            };

        Debug.Log("********* Authenticating with FBId \"" + BRATEVELFacebookManager.FacebookId + "\"");
        community.Authenticate(BRATEVELFacebookManager.FacebookId, BRATEVELFacebookManager.AccessToken, success, fail);
    }

    /// <summary>
    /// If a local account already has this Facebook ID, it becomes active and loading starts;
    /// otherwise the status becomes Recovering and the active profile is kept. In both cases the
    /// active profile then gets the returned id as its new XMGID and is marked unsynced. Its
    /// version flags come from the community's status before the authenticated events fire.
    /// </summary>
    private void OnAuthenticateFacebookSuccess(BRATEVELOnlineGameProfile gameProfile, string facebookId, string bratevelId)
    {
        Debug.Log("ON AUTHENTICATION FACEBOOK SUCCESS - BRATEVEL ID: " + bratevelId);

        // check if it matches Facebook ID. If so, set this profile to current player and recover profile data
        if (PlayerManager.HasAccountWithFacebookID(BRATEVELFacebookManager.FacebookId))
        {
            // The account is cast with 'as', so a profile that is not a DRWProfile becomes a null
            // active profile.
            PlayerManager.ActiveProfile = PlayerManager.AccountWithFacebookId(BRATEVELFacebookManager.FacebookId) as DRWProfile;
            PlayerManager.Status = ProfileStatusEnum.Loading;
        }
        else
        {
            PlayerManager.Status = ProfileStatusEnum.Recovering; //Don't start loading yet. Check the recover state first.
        }

        // This line and the next few run on whichever profile is now active, so after the branch
        // above they may target a different profile than the one passed in.
        PlayerManager.ActiveProfile.NewXMGID(bratevelId);

        PlayerManager.ActiveProfile.IsProfileSynced = false;

        //while authenticating, set up flag for isUpToDate as it is connected to a specifica game Id.
        PlayerManager.ActiveProfile.IsUpToDate = (community.VersionStatus == VersionStatus.UpToDate);
        PlayerManager.ActiveProfile.HasCheckedVersion = true;

        BRATEVELEventManager.Instance.TriggerEvent("PlayerAuthenticated");
        BRATEVELUnityHelper.Instance.NetworkManager.PlayerAuthenticated();
    }

    /// <summary>
    /// Maps each authentication error to a profile state and an event. In every branch the profile
    /// ends up unsynced, because the last line runs after all of them.
    /// </summary>
    private void OnAuthenticateFacebookFail(BRATEVELOnlineGameProfile gameProfile, AuthenticationError error, string message)
    {
        //if account does not exist, create a new one
        if (error == AuthenticationError.FacebookIdDoesNotExist)
        {
            Debug.Log("Account does not exist. Creating a new profile.");
            // Copies the Facebook ID gathered for the new player onto the profile, before the
            // Creating status and event let profile creation go ahead.
            gameProfile.FacebookID = PlayerManager.NewPlayerInfo.FBId;
            PlayerManager.Status = ProfileStatusEnum.Creating;
            BRATEVELEventManager.Instance.TriggerEvent("AccountDoesntExist");
        }
        else if (error == AuthenticationError.InvalidFacebookId)
        {
            
            //The Facebook ID that we are trying to authenticate with is wrong. Have to destroy auth token and restart game.
            Debug.LogWarning(error + " : " + message + " for FBID: " + gameProfile.FacebookID);
            BRATEVELEventManager.Instance.TriggerEvent("InvalidFacebookID");
        }
        else if (error == AuthenticationError.ServerTimeout)
        {
			Debug.LogWarning(error + " : " + message);
		    BRATEVELEventManager.Instance.TriggerEvent("serverResponseError");
        }
        else
        {
            Debug.LogWarning(error + " : " + message);
            // Unlike the other branches, this event is queued through QueueEvent instead of being
            // triggered at once.
            BRATEVELEventManager.Instance.QueueEvent("FatalErrorAuthenticatingNewPlayer");
        }

        gameProfile.IsProfileSynced = false;
    }

    /// <summary>
    /// Creates the account on the server from the current Facebook credentials and the chosen user
    /// name. Only after the server succeeds is the local real profile created and signed in.
    /// </summary>
    public void CreateRealProfile(BRATEVELAccountInfo info)
    {
        Debug.Log("CreateRealProfile - [" + BRATEVELFacebookManager.FacebookId + "] [" + info.UserName + "]");
        BRATEVELCommunitySuccessDelegate success = delegate() {
            Debug.Log("success");

            //profile created, proceed to authenticate
            int defaultCredits = GameParameters.START_CREDITS;
            // Must run before the next line, because AuthenticateFacebook is handed
            // PlayerManager.ActiveProfile, and this call is what sets it.
            PlayerManager.CreateProfile(info, AccountTypeEnum.eReal, defaultCredits, true);
            AuthenticateFacebook(PlayerManager.ActiveProfile);
        };

        AuthenticationFailDelegate fail =
            delegate(AuthenticationError error, string message)
            {
                Debug.Log("fail");
                Debug.LogWarning(error + " : " + message);

                // An existing Facebook ID sends the player into recovery instead of creation. A
                // taken user id, a bad Facebook ID and any other error each raise their own event.
                if (error == AuthenticationError.FacebookIdAlreadyExists)
                {
                    //in case Facebook ID exists, recover this BRATEVEL ID profile
                    PlayerManager.Status = ProfileStatusEnum.Recovering;
                    BRATEVELEventManager.Instance.TriggerEvent("RecoverPlayerAccount");
                }
                else if (error == AuthenticationError.UserIdAlreadyExists)
                {
                    BRATEVELEventManager.Instance.TriggerEvent("ProfileFailCreationOnServer");
                }
                else if (error == AuthenticationError.InvalidFacebookId)
                {
                    BRATEVELEventManager.Instance.TriggerEvent("InvalidFacebookID");
                }
                else
                {
                    // Errors not named above raise a wrong-input event and also queue the fatal
                    // authentication event.
                    BRATEVELEventManager.Instance.TriggerEvent("ProfileFailCreationOnServerWrongInput");
                    BRATEVELEventManager.Instance.QueueEvent("FatalErrorAuthenticatingNewPlayer");
                }
            };

        community.CreateProfile(BRATEVELFacebookManager.FacebookId, BRATEVELFacebookManager.AccessToken, info.UserName, success, fail);
    }

    /// <summary>
    /// A coroutine with no waits: it finishes in a single step. It creates a local guest profile
    /// and never contacts the server.
    /// </summary>
    public IEnumerator CreateGuestProfile(bool recreatingGuest)
    {
        Debug.Log("Create guest profile");

        int defaultCredits = GameParameters.START_CREDITS;

        var basicGuestInfo = BRATEVELOnlineGameProfile.CreateNewGuestBasicInfo();
        // The last argument is the inverse of recreatingGuest. The next block likewise fires
        // startLoading only when a guest is created for the first time.
        PlayerManager.CreateProfile(basicGuestInfo, AccountTypeEnum.eGuest, defaultCredits, !recreatingGuest);

        if (!recreatingGuest)
        {
            BRATEVELEventManager.Instance.TriggerEvent("startLoading");
        }

        yield break;
    }

    /// <summary>
    /// Always asks to subscribe, never to unsubscribe. HasSignedForNewsLetter is set only on
    /// success, so after a failure the flag keeps its old value.
    /// </summary>
    public void SetNewsletter(BRATEVELOnlineGameProfile gameProfile)
    {
        BRATEVELCommunitySuccessDelegate success = delegate() {
            Debug.Log("Successfully subscribed the player.");
            gameProfile.HasSignedForNewsLetter = true;
        };

        AuthenticationFailDelegate fail =
            delegate(AuthenticationError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
            };

        community.SetIsPlayerSubscribedToNewsletter(true, success, fail);
    }

    /// <summary>
    /// Fires once: it waits PROFILE_SAVE_INTERVAL seconds and then asks the network manager to
    /// save. Any repetition depends on whoever starts this coroutine.
    /// </summary>
    public IEnumerator SaveProfileToServerTimer()
    {
        yield return new WaitForSeconds(GameParameters.PROFILE_SAVE_INTERVAL);
        BRATEVELUnityHelper.Instance.NetworkManager.SaveProfileToServer(true);
    }

    /// <summary>
    /// Runs three requests in a chain: the user profile, then game stats, then all game items. Each
    /// success callback starts the next request. The delegates are declared in reverse order
    /// because C# requires a captured local to be assigned before an anonymous method that uses it
    /// is created. recoveredCallback gets true only at the end of the chain, and false from
    /// whichever step fails.
    /// </summary>
    public void RecoverProfile(BRATEVELOnlineGameProfile gameProfile, System.Action<bool> recoveredCallback)
    {
        GetGameItemListSuccessDelegate onSuccessItems = delegate(IList<GameItem> gameItems) {
            
            foreach (var item in gameItems)
            {
		        // Reads the real item id from the item's JSON data, passing null as the fallback
		        // when the field is absent.
		        string itemID = JSONObject.GetString(item.Data.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_NAME_REAL), null);

                PlayerManager.ActiveProfile.RecoverCar(itemID, item.Name, item.Data.ToString(), item.Id);
            }

            // ProfileFullyRecovered fires here only if the stats flag was already set elsewhere;
            // the stats step in this method does not set WipedStatsReceived.
            PlayerManager.ActiveProfile.WipedItemsReceived = true;

            if (PlayerManager.ActiveProfile.WipedStatsReceived)
            {
                BRATEVELUnityHelper.Instance.NetworkManager.ProfileFullyRecovered();
            }

            recoveredCallback(true);
        };

        // Item failure counts as a fatal server error and ends recovery with false.
        GameItemFailDelegate onFailItems =
            delegate(GameItemError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
                BRATEVELUnityHelper.Instance.NetworkManager.FatalServerError();

                recoveredCallback(false);
            };

        // Unlike GetGameStats, this path also deserializes the saved game data and replaces the
        // XMGID before requesting the items.
        GetGameStatsSuccessDelegate onSuccessGame = 
            delegate(GameStats gameStats)
            {
                PlayerManager.ActiveProfile.ExperiencePoints = gameStats.XP;
                PlayerManager.ActiveProfile.GameCredits = gameStats.GameCredits;
                PlayerManager.ActiveProfile.PremiumCredits = gameStats.PremiumCredit;
                PlayerManager.ActiveProfile.SWRVID = gameStats.SwrveId;
                PlayerManager.ActiveProfile.DeserializeGameData(gameStats.GameData);

                // The XMGID becomes the community's current session id, not the id returned by
                // authentication.
                PlayerManager.ActiveProfile.NewXMGID(community.GetSessionId());

                community.GetAllGameItems(onSuccessItems, onFailItems);
            };

        // Stats failure ends recovery with false, but unlike the other two steps it does not call
        // FatalServerError.
        AuthenticationFailDelegate onFailGame =
            delegate(AuthenticationError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
                recoveredCallback(false);
            };

        GetUserProfileSuccessDelegate onSuccess = delegate(Profile profile)
        {
            // Rebuilds the local real profile from the server user id and the current Facebook ID.
            // It passes a literal 6000 credits, which the stats step then overwrites with the
            // server's GameCredits.
            PlayerManager.CreateProfile(new BRATEVELAccountInfo(profile.UserId, BRATEVELFacebookManager.FacebookId), AccountTypeEnum.eReal, 6000, true);

            community.GetGameStats(onSuccessGame, onFailGame);
        };

        AuthenticationFailDelegate onFail =
            delegate(AuthenticationError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
                BRATEVELUnityHelper.Instance.NetworkManager.FatalServerError();
                recoveredCallback(false);
            };

        community.GetProfile(onSuccess, onFail);
    }

    /// <summary>
    /// Only the display name is taken from the server: RealName is written into the active
    /// profile's UserName.
    /// </summary>
    public void GetProfile(BRATEVELOnlineGameProfile gameProfile)
    {
        // turning this method to use delegates so it will be a little more organized
        GetUserProfileSuccessDelegate onSuccess = delegate(Profile profile)
        {
            PlayerManager.ActiveProfile.UserName = profile.RealName;
        };

        AuthenticationFailDelegate onFail =
            delegate(AuthenticationError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
                BRATEVELUnityHelper.Instance.NetworkManager.FatalServerError();
            };

        community.GetProfile(onSuccess, onFail);
    }
	
	/// <summary>
	/// Pushes the profile's CommunityProfile. A success needs no follow-up, and a failure is only
	/// logged.
	/// </summary>
	public void SetProfile(BRATEVELOnlineGameProfile gameProfile)
    {
        // turning this method to use delegates so it will be a little more organized
        BRATEVELCommunitySuccessDelegate onSuccess = delegate()
        {
        };

        AuthenticationFailDelegate onFail =
            delegate(AuthenticationError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
            };

        community.SetProfile(gameProfile.CommunityProfile, onSuccess, onFail);
    }

    /// <summary>
    /// Sends a GameStats object that holds only a push token. On iPhone it fills PushToken and on
    /// Android AndroidPushToken. On any other platform neither is set, but the request is still
    /// sent.
    /// </summary>
    public void SetRemoteNotificationToken(BRATEVELOnlineGameProfile gameProfile, string token)
    {
        var gameStats = new GameStats();

        // Set according to platform
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            gameStats.PushToken = token;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            gameStats.AndroidPushToken = token;
        }

        // turning this method to use delegates so it will be a little more organized
        BRATEVELCommunitySuccessDelegate onSuccess = delegate()
        {
            Debug.Log("Set push token server success");
        };

        AuthenticationFailDelegate onFail =
            delegate(AuthenticationError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
            };

        community.SetGameStats(gameStats, onSuccess, onFail);
    }

    /// <summary>
    /// Every element of friendNameList must be a string; the cast in the foreach throws
    /// InvalidCastException otherwise.
    /// </summary>
    public void AddFriends(BRATEVELOnlineGameProfile gameProfile, ArrayList friendNameList, FriendServiceTypeEnum serviceType)
    {
        IList<string> friends = new List<string>();

        foreach (string friendName in friendNameList)
        {
            friends.Add(friendName);
        }
        
        AddFriendsSuccessDelegate success = delegate(int numFriendsAdded)
        {
            // The number of friends added reaches listeners through a queued event, not through a
            // direct callback.
            BRATEVELEventManager.Instance.QueueEvent("AddedNumberOfFriends", numFriendsAdded);
        };

        FriendsFailDelegate fail =
            delegate(FriendsError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
            };

        // A service type whose integer value is 0 maps to User; any other value maps to Facebook.
        BRATEVELCommunity.OnlineServiceType serviceTypeOnline = ((int) serviceType == 0) ? BRATEVELCommunity.OnlineServiceType.User : BRATEVELCommunity.OnlineServiceType.Facebook;

        community.AddFriends(serviceTypeOnline, friends, success, fail);
    }

    /// <summary>
    /// A polling coroutine. It sends the request, waits FRIEND_REQUEST_REFRESH_DELAY seconds (300),
    /// then asks the network manager to poll again. The server answer arrives through the
    /// callbacks, independently of the wait.
    /// </summary>
    public IEnumerator GetAllFriendRequests(BRATEVELOnlineGameProfile gameProfile)
    {
        GetFriendListSuccessDelegate onSuccess = delegate(IList<string> friendUserNames)
        {
            ArrayList convertedFriendUserNames = new ArrayList(friendUserNames.Count);
            foreach (string friendName in friendUserNames)
            {
                convertedFriendUserNames.Add(friendName);
            }

            // Converts the names to an ArrayList for listeners of the event.
            BRATEVELEventManager.Instance.QueueEvent("FriendRequestsFromServer", convertedFriendUserNames);
        };

        FriendsFailDelegate onFail =
            delegate(FriendsError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
            };

        community.GetAllFriendRequests(onSuccess, onFail);
        yield return new WaitForSeconds(FRIEND_REQUEST_REFRESH_DELAY);
        BRATEVELUnityHelper.Instance.NetworkManager.GetAllFriendRequests();
    }
    
    /// <summary>
    /// The friend is added locally only when the player accepted, whatever isConfirmed the server
    /// returns. A decline changes nothing locally.
    /// </summary>
    public void ConfirmFriendRequest(BRATEVELOnlineGameProfile gameProfile, string friendName, FriendConfirmResponseEnum confirmation)
    {
        // turning this method to use delegates so it will be a little more organized
        ConfirmFriendRequestSuccessDelegate success = delegate(bool isConfirmed)
        {
            if (confirmation == FriendConfirmResponseEnum.eAccept)
            {
                PlayerManager.ActiveProfile.FriendsList.Add(friendName);
            }
        };

        FriendsFailDelegate fail =
            delegate(FriendsError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
            };

        // eAccept maps to true and every other response to false.
        bool response =  confirmation == FriendConfirmResponseEnum.eAccept ? true : false;
        community.ConfirmFriendRequest(friendName, response, success, fail);
    }

    /// <summary>
    /// Replaces the active profile's whole friends list with the server's list rather than merging
    /// the two.
    /// </summary>
    public void GetAllFriends(BRATEVELOnlineGameProfile gameProfile)
    {
        GetFriendListSuccessDelegate success =
            delegate(IList<string> friends)
            {
                ArrayList sourceFriendsList = new ArrayList(friends.Count);
                foreach (string friend in friends)
                {
                    sourceFriendsList.Add(friend);
                }
                PlayerManager.ActiveProfile.SetNewFriendsList(sourceFriendsList);
            };

        FriendsFailDelegate fail =
            delegate(FriendsError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
            };

        community.GetAllFriends(success, fail);
    }

    /// <summary>
    /// Uploads the given profile's GameStats and fires GameStatsHaveBeenSet on success.
    /// </summary>
    public void SetGameStats(BRATEVELOnlineGameProfile gameProfile)
    {
        BRATEVELCommunitySuccessDelegate success = delegate()
        {
            BRATEVELEventManager.Instance.TriggerEvent("GameStatsHaveBeenSet");
        };

        AuthenticationFailDelegate fail =
            delegate(AuthenticationError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
            };

        community.SetGameStats(gameProfile.GameStats, success, fail);
    }

    /// <summary>
    /// Copies experience, both credit balances and SWRVID into the active profile. It leaves the
    /// game data and the XMGID untouched.
    /// </summary>
    public void GetGameStats(BRATEVELOnlineGameProfile gameProfile)
    {
        GetGameStatsSuccessDelegate success =
            delegate(GameStats gameStats)
            {
                PlayerManager.ActiveProfile.ExperiencePoints = gameStats.XP;
                PlayerManager.ActiveProfile.GameCredits = gameStats.GameCredits;
                PlayerManager.ActiveProfile.PremiumCredits = gameStats.PremiumCredit;
                PlayerManager.ActiveProfile.SWRVID = gameStats.SwrveId;
            };

        AuthenticationFailDelegate fail =
            delegate(AuthenticationError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
            };

        community.GetGameStats(success, fail);
    }

    /// <summary>
    /// The item is dropped from the sync list by the id the server returns. On failure it stays
    /// queued for a later sync.
    /// </summary>
    public void SetPlayerItem(BRATEVELOnlineGameProfile gameProfile, string id)
    {
        SetGameItemSuccessDelegate success = delegate(GameItem gameItem)
        {
            PlayerManager.ActiveProfile.RemoveItemFromSyncList(gameItem.Id);
        };

        GameItemFailDelegate fail =
            delegate(GameItemError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
            };

        community.SetGameItem(gameProfile.GetGameItem(id), success, fail);
    }

    public void DeletePlayerItem(BRATEVELOnlineGameProfile gameProfile, int itemID)
    {
    }

    /// <summary>
    /// The numeric id is sent as its decimal string, so 42 becomes "42".
    /// </summary>
    public void GetPlayerItem(BRATEVELOnlineGameProfile gameProfile, int id)
    {
        GetGameItemSuccessDelegate success = delegate(GameItem gameItem)
        {
            string itemID = JSONObject.GetString(gameItem.Data.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_NAME_REAL), null);
            PlayerManager.ActiveProfile.RecoverCar(itemID, gameItem.Name, gameItem.Data.ToString(), gameItem.Id);
        };

        GameItemFailDelegate fail =
            delegate(GameItemError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
                BRATEVELUnityHelper.Instance.NetworkManager.FatalServerError();
            };

        community.GetGameItem(id.ToString(), success, fail);
    }

    /// <summary>
    /// Does the same item handling as the last step of RecoverProfile, but reports to no caller and
    /// treats failure as fatal.
    /// </summary>
    public void GetAllPlayerItems(BRATEVELOnlineGameProfile gameProfile)
    {
        GetGameItemListSuccessDelegate success = delegate(IList<GameItem> gameItems)
        {
            foreach (var item in gameItems)
            {
		        string itemID = JSONObject.GetString(item.Data.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_NAME_REAL), null);

                PlayerManager.ActiveProfile.RecoverCar(itemID, item.Name, item.Data.ToString(), item.Id);
            }

            PlayerManager.ActiveProfile.WipedItemsReceived = true;

            if (PlayerManager.ActiveProfile.WipedStatsReceived)
            {
                BRATEVELUnityHelper.Instance.NetworkManager.ProfileFullyRecovered();
            }
            
        };

        GameItemFailDelegate fail =
            delegate(GameItemError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
                BRATEVELUnityHelper.Instance.NetworkManager.FatalServerError();
            };

        community.GetAllGameItems(success, fail);
    }

    /// <summary>
    /// Failure raises its own leaderboard event instead of calling FatalServerError.
    /// </summary>
    public void GetUsersByLeaderboard(BRATEVELOnlineGameProfile gameProfile, string leaderboardId)
    {
        GetUsersByLeaderboardSuccessDelegate success = delegate(IList<string> users)
        {
            BRATEVELEventManager.Instance.TriggerEvent("OpponentListFromServer", users);
        };

        LeaderboardsFailDelegate fail =
            delegate(LeaderboardsError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
                BRATEVELEventManager.Instance.TriggerEvent("FatalServerErrorGetUsersByLeaderboard");
            };

        community.GetUsersByLeaderboard(leaderboardId, success, fail);
    }

    /// <summary>
    /// Turns each game item into an OpponentInfo holding the owner, id, name and rank.
    /// </summary>
    ArrayList GetOpponentItemList(IList<GameItem> gameItems)
    {
        ArrayList opponents = new ArrayList();

        foreach (var item in gameItems)
        {
            OpponentInfo opponentInfo = new OpponentInfo();
            opponentInfo.userName = item.UserId;
            opponentInfo.itemID = item.Id;
            opponentInfo.itemNameFake = item.Name;
            // float.TryParse leaves itemRank at 0 when the rank can't be parsed, so "12.5" gives
            // 12.5 and "n/a" gives 0.
            float.TryParse(item.Rank, out opponentInfo.itemRank);

            opponents.Add(opponentInfo);
        }

        return opponents;
    }


    /// <summary>
    /// Serializes the fetched item and forwards only its ITEM_SERVER_INFO field, as a string, in
    /// the OpponentFromServer event.
    /// </summary>
    public void GetGameItemByUser(BRATEVELOnlineGameProfile gameProfile, string username, string id)
    {
        GetGameItemSuccessDelegate success = delegate(GameItem gameItem)
        {
            JSONObject jsonOpponentItem = gameItem.Serialize();
            string opponentCarData = jsonOpponentItem.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_INFO).ToString();

            BRATEVELEventManager.Instance.TriggerEvent("OpponentFromServer", opponentCarData);
        };

        GameItemFailDelegate fail =
            delegate(GameItemError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
                BRATEVELUnityHelper.Instance.NetworkManager.FatalServerError();
            };


        community.GetGameItemByUser(username, id, success, fail);
    }

    public void SetLeaderboards(BRATEVELOnlineGameProfile gameProfile)
    {
        // The order matters: GetEstimatedLeaderboardRankings reads SerializeBrandNewHighScores
        // before ClearHighScores empties it. Reversing the two would leave no entries, so no
        // estimate request would be sent.
        BRATEVELCommunitySuccessDelegate success = delegate()
        {
            Debug.Log("Leaderboards successfully set.");
            // update the player profile estimated rankings by calling GetEstimatedLeaderboardsByIds() again
            GetEstimatedLeaderboardRankings(gameProfile);

            // reset those high scores in BRATEVELOnlineGameProfile
			gameProfile.ClearHighScores();
        };

        LeaderboardsFailDelegate fail =
            delegate(LeaderboardsError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
                BRATEVELUnityHelper.Instance.NetworkManager.FatalServerError();
            };

        IList<LeaderboardTableEntry> leaderboardTableEntry = new List<LeaderboardTableEntry>();
        JSONObject leaderboardJson = gameProfile.SerializeBrandNewHighScores();
        // Each element of this list becomes one LeaderboardTableEntry. SetAllLeaderboards is
        // called even when the list is empty.
        JSONObject leaderboardList = leaderboardJson.GetField(BRATEVELOnlineProtocol.LEADERBOARD_LIST_PARAM);

        // always fill the list leaderboardTableEntry
        foreach (JSONObject leaderboardEntry in leaderboardList.list)
        {
            LeaderboardTableEntry newEntry = new LeaderboardTableEntry(leaderboardEntry);
			
			leaderboardTableEntry.Add(newEntry);
		}

        community.SetAllLeaderboards(leaderboardTableEntry, success, fail);
    }

    /// <summary>
    /// Requests only the leaderboards changed since the stored timestamp. The server either sends
    /// new data with a fresh timestamp or replies that the local copy is current.
    /// </summary>
    public void GetLeaderboards(BRATEVELOnlineGameProfile gameProfile)
    {
        GetLeaderboardsByTimestampUpToDateSuccessDelegate upToDate = delegate
        {
            Debug.Log("GetLeaderboards received a successful server response, but the local leaderboard date is already up to date.");
        };

        GetLeaderboardsByTimestampSuccessDelegate success = delegate(IList<Leaderboard> leaderboards, DateTime timestamp)
        {
            var leaderboardJson = new JSONObject(JSONObject.Type.ARRAY);

            foreach (Leaderboard leaderboard in leaderboards)
            {
                var leaderboardData = leaderboard.Serialize();
                leaderboardJson.Add(leaderboardData);
            }

			gameProfile.SetUpdatedLeaderboard(leaderboards, leaderboardJson.ToString());
			// Stores the timestamp as a tick count string, which the parsing below turns back into
			// the same DateTime.
			PlayerManager.ActiveProfile.LeaderboardTimeStamp = timestamp.Ticks.ToString();
        };

        LeaderboardsFailDelegate fail =
            delegate(LeaderboardsError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
                BRATEVELUnityHelper.Instance.NetworkManager.FatalServerError();
            };

        // An empty or unparseable stamp leaves 0, and new DateTime(0) is DateTime.MinValue, which
        // asks for every leaderboard.
        long leaderboardTimestamp = 0;
        if (PlayerManager.ActiveProfile.LeaderboardTimeStamp != String.Empty)
        {
            var leaderboardTimestampInString = gameProfile.LeaderboardTimeStamp;
            long.TryParse(leaderboardTimestampInString, out leaderboardTimestamp);
        }

        community.GetAllLeaderboardsByTimestamp(new DateTime(leaderboardTimestamp), success, upToDate, fail);
    }

    /// <summary>
    /// Builds table entries from the unsent high scores and asks the server for estimated rankings,
    /// which BRATEVELLeaderboard inserts into the profile. With no entries, no request is sent and
    /// no callback runs.
    /// </summary>
    public void GetEstimatedLeaderboardRankings(BRATEVELOnlineGameProfile gameProfile)
    {
        GetEstimatedLeaderboardsByIdsSuccessDelegate success = delegate(IList<Leaderboard> leaderboards)
        {
            JSONObject estimatedLeaderboardJson = new JSONObject(JSONObject.Type.ARRAY);

            for (int i = 0; i < leaderboards.Count; ++i)
            {
                var leaderboard = leaderboards[i];
                var leaderboardData = leaderboard.Serialize();
                estimatedLeaderboardJson.Add(leaderboardData);
            }

			BRATEVELLeaderboard.InsertEstimatedLeaderboards(leaderboards, gameProfile);
        };

        LeaderboardsFailDelegate fail =
            delegate(LeaderboardsError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
                BRATEVELUnityHelper.Instance.NetworkManager.FatalServerError();
            };

        JSONObject leaderboardJson = gameProfile.SerializeBrandNewHighScores();
        JSONObject leaderboardList = leaderboardJson.GetField(BRATEVELOnlineProtocol.LEADERBOARD_LIST_PARAM);
        IList<LeaderboardTableEntry> leaderboardTableEntry = new List<LeaderboardTableEntry>();
        
        foreach(JSONObject leaderboardEntry in leaderboardList.list)
        {
            LeaderboardTableEntry newEntry = new LeaderboardTableEntry(leaderboardEntry);
            leaderboardTableEntry.Add(newEntry);
        }

        if (leaderboardTableEntry.Count > 0)
        {
            community.GetEstimatedLeaderboardsByIds(leaderboardTableEntry, success, fail);
        }
    }

    /// <summary>
    /// On success, the community field is replaced by a new instance carrying UpToDate or
    /// NotUpToDate, which later sign-in success reads. When up to date and the active profile has
    /// played online, the last session is checked. When outdated, the server's message and URL are
    /// stored for an update prompt.
    /// </summary>
    public void CheckVersionNumber()
    {
        CheckGameVersionSuccessDelegate success =
            delegate(bool isUpToDate, string message, string url)
            {
                if (PlayerManager.HasActiveProfile)
                {
                    PlayerManager.ActiveProfile.HasCheckedVersion = true;
                    PlayerManager.ActiveProfile.IsUpToDate = isUpToDate;
                }

                // Every call made after this point goes through the new instance; the previous
                // community object is no longer referenced by this class.
                community = new BRATEVELCommunity(URL, game, isUpToDate ? VersionStatus.UpToDate : VersionStatus.NotUpToDate);

                //Check the session that we were using before. Trigger a recover event if we have to.
                if (isUpToDate)
                {
                    if (PlayerManager.HasActiveProfile
                        && PlayerManager.ActiveProfile.HasEverPlayedOnline)
                    {
                        IsLastSession(PlayerManager.ActiveProfile);
                    }
                }
                else
                {
                    //Only used when client is outdated
                    GameParameters.VERSION_UPDATE_MESSAGE = message;
                    // The URL is stored in the Android field whatever the current platform is.
                    GameParameters.VERSION_UPDATE_URL_ANDROID = url;
                }

                BRATEVELEventManager.Instance.TriggerEvent("IsGameUpToDate", isUpToDate);
            };

        AuthenticationFailDelegate fail =
            delegate(AuthenticationError error, string message)
            {
                Debug.LogWarning(error + " : " + message);
                // A failed check still replaces the community, with an Unknown status, so later
                // sign-in sets IsUpToDate to false.
                community = new BRATEVELCommunity(URL, game, VersionStatus.Unknown);
                BRATEVELEventManager.Instance.TriggerEvent("serverResponseError");
            };

		BRATEVELWebService webService = new BRATEVELWebService(BRATEVELOnlineProtocol.SERVER_URL);
        CommunityAccess communityInfo = new CommunityAccess(webService, "1");
        BRATEVELCommunity.CheckGameVersion(communityInfo, game, PlatformManager.PLATFORM, GameParameters.VERSION_NUMBER, success, fail);
    }

    /// <summary>
    /// Reduces the server's answer to a bool for the caller; the error and message of a failure are
    /// dropped.
    /// </summary>
    public void IsOnline(IsOnlineDelegate callback)
    {
        BRATEVELCommunitySuccessDelegate success = delegate()
        {
            callback(true);
        };

        AuthenticationFailDelegate fail =
            delegate(AuthenticationError error, string message)
            {
                callback(false);
            };

		BRATEVELWebService webService = new BRATEVELWebService(BRATEVELOnlineProtocol.SERVER_URL);
        CommunityAccess communityInfo = new CommunityAccess(webService, "1");
        BRATEVELCommunity.OnlineCheck(communityInfo, success, fail);
	}

    /// <summary>
    /// A transport error marks the profile unsynced (if one is given), logs the error and raises
    /// serverResponseError with the WWW object. Otherwise the result is whatever
    /// BRATEVELOnlineGameProfile.FromJSON makes of the body.
    /// </summary>
    private bool HandleServerResponse(WWW www, BRATEVELOnlineGameProfile gameProfile)
    {
        if (www.error != null)
        {
            if (gameProfile != null)
            {
                gameProfile.IsProfileSynced = false;
            }

            Debug.Log(www.error); // connection problem or some bad request
            // lets trigger error event here for catching a potential bug
            BRATEVELEventManager.Instance.TriggerEvent("serverResponseError", www);
            return false;
        }
        else
        {
            bool wasSuccessful = BRATEVELOnlineGameProfile.FromJSON(www.text);
            if (wasSuccessful)
            {
                Debug.Log("Returned from the server: " + www.text);
            }
            else
            {
                Debug.LogWarning(www.text);
            }
            return wasSuccessful;
        }
    }

    /// <summary>
    /// Passing null means a transport error is still logged and raised, but no sync flag is
    /// changed.
    /// </summary>
    private bool HandleServerResponse(WWW www)
    {
        return HandleServerResponse(www, null);
    }

    /// <summary>
    /// Set by the constructor and replaced by CheckVersionNumber's callbacks; nearly every request
    /// method sends through it.
    /// </summary>
    BRATEVELCommunity community;

    
}
