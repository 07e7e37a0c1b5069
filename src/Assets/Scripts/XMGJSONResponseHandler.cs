/*
 * Walks a parsed server response recursively and acts on it. AccessData first checks the top-level
 * error field. For an object it then visits every key: an action key picks a handler by its
 * string, a "data" key holds JSON text that is parsed and walked again, and any other value is
 * walked the same way. Arrays are walked element by element. Results update the active profile
 * through PlayerManager, call into NetworkManager or raise events. The Handle* methods are virtual
 * hooks for subclasses, and only HandleRecoverGameData does work here.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using static Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile;

public class XMGJSONResponseHandler
{
	/// <summary>
	/// Receives the whole response for the single-item action, or one non-null list entry for the
	/// all-items action.
	/// </summary>
	protected virtual void HandleRecoverItem(JSONObject obj)
	{
	}
	protected virtual void HandleRecoverGameData(JSONObject game_stats)
	{
		// If GetNumber yields a fractional value, the int cast drops the fraction, so 1250.7
		// becomes 1250.
		PlayerManager.ActiveProfile.ExperiencePoints = (int)JSONObject.GetNumber(game_stats.GetField(BRATEVELOnlineProtocol.GAME_XP_PARAM));	    			
		PlayerManager.ActiveProfile.GameCredits = (int)JSONObject.GetNumber(game_stats.GetField(BRATEVELOnlineProtocol.GAME_CREDITS_PARAM));
		PlayerManager.ActiveProfile.PremiumCredits = (int)JSONObject.GetNumber(game_stats.GetField(BRATEVELOnlineProtocol.PREMIUM_CREDIT_PARAM));
		
		PlayerManager.ActiveProfile.SWRVID = JSONObject.GetString(game_stats.GetField(BRATEVELOnlineProtocol.SWRVE_ID_PARAM));
	}
	
	/// <summary>
	/// Gets the whole response, not a list sub-object.
	/// </summary>
	protected virtual void HandleGetItemsByRank(JSONObject itemList)
	{
	}
	
	protected virtual void HandleGetFriendItemsByType(JSONObject itemList)
	{
	}

	protected virtual void HandleGetItemsByUser(JSONObject itemList)
	{
	}

	/// <summary>
	/// Returns false for the fatal, auth-failed, invalid-Facebook-ID and unrecognized error codes,
	/// for a non-string action and for a failed profile creation; otherwise true. Results of the
	/// recursive calls are discarded, so only the outermost call's return reaches the caller.
	/// </summary>
	public bool AccessData(JSONObject obj) {
		// Check for server errors
		JSONObject individualFriendsObject = obj.GetField( BRATEVELOnlineProtocol.ERROR_PARAM); // if field doesn't exist jsonobject is null
		if( individualFriendsObject != null )
		{
			string individualFriendsString = JSONObject.GetString( individualFriendsObject );
			if (individualFriendsString == BRATEVELOnlineProtocol.ERROR_STATUS_FATAL) {
				// Signals a major problem on the server, better not do anything... except report it locally maybe..
				Debug.Log ("FATAL SERVER ERROR " + JSONObject.GetString( obj.GetField( BRATEVELOnlineProtocol.ERROR_MSG_PARAM ) ));
				return false;
			} else if (individualFriendsString == BRATEVELOnlineProtocol.ERROR_AUTH_FAILED) {
				// Returns false either way; the reset runs only when the last session had been
				// marked validated.
				if(PlayerManager.ActiveProfile.ValidatedLastSession)
				{
					// shit...we're going to try to deal with this by going back to the beginning.
					BRATEVELUnityHelper.Instance.NetworkManager.ValidatedLastSession(false);
					PlayerManager.Instance.ValidatedLastSession(); // this will handle the transition back to the beginning
				}
                return false;
			} else if (individualFriendsString == BRATEVELOnlineProtocol.ERROR_FACEBOOK_ID_HAS_ACCOUNT) {
				BRATEVELEventManager.Instance.TriggerEvent("AccountAlreadyExistsForFacebookId");
			} else if (individualFriendsString == BRATEVELOnlineProtocol.ERROR_ACCOUNT_DOESNT_EXIST) {
				BRATEVELEventManager.Instance.TriggerEvent("AccountDoesntExist");
			}
			else if(individualFriendsString == BRATEVELOnlineProtocol.ERROR_INVALID_FACEBOOK_ID)
			{
				BRATEVELEventManager.Instance.TriggerEvent("InvalidFacebookID");
                return false;
			}			
			else if (individualFriendsString != "none") {
				Debug.LogError("Unrecognized Error code... "+individualFriendsString);
				return false;
			}
		}
		
		switch (obj.type) {
		case JSONObject.Type.OBJECT:
		// The loop keeps going after an action is handled, so later keys are still walked unless a
		// branch returns.
		for(int i = 0; i < obj.list.Count; i++){
			string key = (string)obj.keys[ i ];
			JSONObject individualFriendsObject2 = (JSONObject)obj.list[i];							
			if( key == BRATEVELOnlineProtocol.ACTION_PARAM )
			{
				if ( obj.GetField( key ).type != JSONObject.Type.STRING )
				{
					Debug.LogWarning("FATAL Server problem");
					return false;
				}
								

				
				if ( JSONObject.GetString( obj.GetField( key ) ).Equals(BRATEVELOnlineProtocol.actionIsLastSession) )
				{
					bool isValid = false;
					// The session counts as valid only when the error field reads NO_ERROR; either
					// way the result is stored and PlayerManager is told.
					if ( NoError(obj) )
					{
						isValid = true;
					}
					else
					{
						Debug.LogWarning("--------session id is inValid- Account has been recovered on another device???");
					}
					BRATEVELUnityHelper.Instance.NetworkManager.ValidatedLastSession(isValid);
					PlayerManager.Instance.ValidatedLastSession(); // this will handle the transition back to the beginning
				}					
				else if ( JSONObject.GetString( obj.GetField( key )).Equals( BRATEVELOnlineProtocol.actionCreateProfile ) || JSONObject.GetString( obj.GetField( key )).Equals( BRATEVELOnlineProtocol.actionConvertProfile ))
				{					
					// Any failure raises ProfileFailCreationOnServer and returns false; the
					// user-exists case differs only in skipping the warning.
					if ( NoError(obj) )
					{
						BRATEVELUnityHelper.Instance.NetworkManager.ProfileCreatedOnServer();
					}
					else
					{
						if (ErrorUserExists(obj)) {
							BRATEVELEventManager.Instance.TriggerEvent("ProfileFailCreationOnServer");
							return false;
						} else {
							Debug.LogWarning("Unexpected Error");
							BRATEVELEventManager.Instance.TriggerEvent("ProfileFailCreationOnServer");
							return false;
						}
					}
				}
				else if ( JSONObject.GetString(obj.GetField(key)).Equals(BRATEVELOnlineProtocol.actionAuthenticateMe ) || JSONObject.GetString(obj.GetField(key)).Equals(BRATEVELOnlineProtocol.actionAuthenticateFacebook ) )
				{
					if ( NoError(obj) )
					{
						BRATEVELAccountInfo playerInfo;
						
						playerInfo = new BRATEVELAccountInfo();

            // A local account already linked to the Facebook id becomes active and is set to
            // Loading; otherwise the status becomes Recovering and NewPlayerInfo replaces the
            // blank playerInfo.
            if (PlayerManager.HasAccountWithFacebookID(BRATEVELFacebookManager.FacebookId))
            {
              PlayerManager.ActiveProfile = (DRWProfile)PlayerManager.AccountWithFacebookId(BRATEVELFacebookManager.FacebookId);
						  PlayerManager.Status = ProfileStatusEnum.Loading;
            }
            else
            {
					    PlayerManager.Status = ProfileStatusEnum.Recovering;
						playerInfo = PlayerManager.NewPlayerInfo;
            }

					
						// A new real local profile is built from playerInfo only in the Creating
						// or Recovering state; a Loading account keeps its existing profile.
						if ( (PlayerManager.Status == ProfileStatusEnum.Creating ) || ( PlayerManager.Status == ProfileStatusEnum.Recovering) ) {
							// Copy relevant pieces of info into local profile
							PlayerManager.CreateProfile(
								playerInfo,
								AccountTypeEnum.eReal,
								4000,
								true
								);
						}
						if ( PlayerManager.Status == ProfileStatusEnum.Creating ) {
							PlayerManager.Status = ProfileStatusEnum.None;
						}
						// The server id and the unsynced flag go to whichever profile is now
						// active.
						PlayerManager.ActiveProfile.NewXMGID( JSONObject.GetString(obj.GetField( BRATEVELOnlineProtocol.BRATEVEL_ID_PARAM)) );
						PlayerManager.ActiveProfile.IsProfileSynced = false;
						
						// TEMPORARY : there isn't an event response --- a scene change is needed here or the background image will remain black
						BRATEVELEventManager.Instance.TriggerEvent("PlayerAuthenticated");
						
						// swrve identity server... ??
						BRATEVELUnityHelper.Instance.NetworkManager.PlayerAuthenticated();

					}
					else if (ErrorLocked(obj))
					{
						// A locked account goes to PlayerLockedOnOtherDevice; any other error is
						// only logged.
						BRATEVELUnityHelper.Instance.NetworkManager.PlayerLockedOnOtherDevice();
					}
					else
					{
						Debug.LogError("UNHANDLED AUTHENTICATION ERROR");
					}
				}
				else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionGetGameStats) )
				{
					if (NoError(obj))
                {
						// extract the json portion again
						JSONObject game_stats = obj.GetField( BRATEVELOnlineProtocol.GAME_STATS_PARAM );	
						HandleRecoverGameData(game_stats);							
				}
			}
				else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionGetProfile) )
				{
					if (NoError(obj))
                {
                        // We should extract the username
						JSONObject account_info = obj.GetField( BRATEVELOnlineProtocol.ACCOUNT_INFO );	
						PlayerManager.ActiveProfile.UserName = JSONObject.GetString(	account_info.GetField( BRATEVELOnlineProtocol.USERNAME_PARAM ));
                }
				}
				else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionGetItem) )
                {
					if (NoError(obj))
                {
						HandleRecoverItem(obj);
				}
			}				
				else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionGetAllItems) )
                {
					if (NoError(obj))
                       {
						JSONObject itemList = obj.GetField( BRATEVELOnlineProtocol.ITEM_SERVER_LIST );	
						foreach( JSONObject item in itemList.list)
						{
							if( item.type != JSONObject.Type.NULL)
							{
								HandleRecoverItem(item);
							}
						}	
						// ProfileFullyRecovered fires here only if the stats flag was already set
						// when the items arrive.
						PlayerManager.ActiveProfile.WipedItemsReceived = true;
						if( PlayerManager.ActiveProfile.WipedStatsReceived )
						{
							BRATEVELUnityHelper.Instance.NetworkManager.ProfileFullyRecovered();
						}
					}
				}
				else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionGetAllFriendRequests) )
				{
					// Usernames are queued as an ArrayList of strings; the no-requests code sends
					// nothing.
					if (NoError(obj) && ErrorNoFriendRquests(obj) != true)
					{
						ArrayList data = DeserializeFriendsList(obj);
						
						BRATEVELEventManager.Instance.QueueEvent("FriendRequestsFromServer", data);
					}
				}
				else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionGetAllFriends) )
				{
					if (NoError(obj) && ErrorNoFriends(obj) != true)
					{						
						ArrayList data = DeserializeFriendsList(obj);	
						
						if(data != null)
						{
							BRATEVELUnityHelper.Instance.NetworkManager.FriendListUpdated(data);	
						}				
					}
				}
								else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionSetFBID) )
				{
					
				}	
				else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionGetItemsByRank) )
				{
					Debug.Log(obj);
					if ( NoError(obj) )
					{
						
						HandleGetItemsByRank(obj);						
						// These rank and type actions return true at once, so keys after the
						// action are not walked.
						return true;
					}
				}
				else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionGetFriendItemsByType) )
				{
					Debug.Log(obj);
               		if (NoError(obj))
               		{
						Debug.Log("In Response Handler");
						HandleGetFriendItemsByType(obj);						
						return true;
					}
				}
				else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionGetGameItemByUser) ) 
				{
					// This hook gets only the ITEM_SERVER_INFO sub-object, unlike the rank and
					// type hooks, which get the whole response.
					if (NoError(obj))
						HandleGetItemsByUser(obj.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_INFO));
				}
				else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionGetLeaderboards) )
				{
					if ( NoError(obj) )
					{
					}
				}
				else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionGetPotentialLeaderboards) )
				{
					if ( NoError(obj) )
					{
					}
				}
				else if ( JSONObject.GetString(obj.GetField( key )).Equals(BRATEVELOnlineProtocol.actionGetLeaderboardTimestamp) )
				{
					// Leaderboards are fetched only when the timestamp field equals 1.
					if ( NoError(obj) && JSONObject.GetNumber(obj.GetField( BRATEVELOnlineProtocol.LEADERBOARD_TIMESTAMP_PARAM)) == 1 )
					{
						BRATEVELUnityHelper.Instance.NetworkManager.GetAllLeaderboardsFromServer();
					}					
				}
				else if( JSONObject.GetString(obj.GetField( key )).Equals( BRATEVELOnlineProtocol.actionAddFriends ) )
				{
					if( NoError( obj ) )
					{
						int numberOfFriends = (int)JSONObject.GetNumber( obj.GetField( BRATEVELOnlineProtocol.FRIEND_NUMBER ) );
						BRATEVELEventManager.Instance.QueueEvent( "AddedNumberOfFriends", numberOfFriends );
					}
				}
				else if( JSONObject.GetString(obj.GetField( key )).Equals( BRATEVELOnlineProtocol.actionSetGameStats ) )
				{
					// Outside bot mode a successful stats save raises no event.
					if(NoError( obj ) && GameParameters.IsBotMode == true)
					{
						BRATEVELEventManager.Instance.TriggerEvent("GameStatsHaveBeenSet");
					}
				}		
                else if (JSONObject.GetString(obj.GetField(key)).Equals(BRATEVELOnlineProtocol.actionSetItem))
                {
					if (NoError(obj))
					    BRATEVELEventManager.Instance.TriggerEvent("GameItemHasBeenSet");
                }
			}
			else if (key == "data")
			{
				// The value is JSON text rather than an object, so it is parsed into a new
				// JSONObject before being walked.
				JSONObject data = new JSONObject(JSONObject.GetString(individualFriendsObject2));
				AccessData(data);
			}
			else
				{
					AccessData(individualFriendsObject2);
				}
			}
			break;
		case JSONObject.Type.ARRAY:
			// Each element is walked on its own, and the return values are ignored.
			foreach(JSONObject j in obj.list)
			{
				AccessData(j);
			}
			break;
		// Scalars and null carry nothing to act on.
		case JSONObject.Type.STRING:
			break;
		case JSONObject.Type.NUMBER:
			break;
		case JSONObject.Type.BOOL:
			break;
		case JSONObject.Type.NULL:
			break;			
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Each helper compares the string in the error field against one protocol constant.
	/// </summary>
	private bool NoError( JSONObject obj )
	{

			return JSONObject.GetString( obj.GetField( BRATEVELOnlineProtocol.ERROR_PARAM )).Equals(BRATEVELOnlineProtocol.NO_ERROR );
	}
	private bool ErrorLocked( JSONObject obj )
	{
		return JSONObject.GetString( obj.GetField( BRATEVELOnlineProtocol.ERROR_PARAM )).Equals(BRATEVELOnlineProtocol.ERROR_LOCKED );
	}
	

	private bool ErrorUserExists( JSONObject obj )
	{
		return JSONObject.GetString( obj.GetField( BRATEVELOnlineProtocol.ERROR_PARAM )).Equals(BRATEVELOnlineProtocol.ERROR_USER_EXISTS );
	}
			
	private bool ErrorWrongLogin( JSONObject obj ) {
		return JSONObject.GetString( obj.GetField( BRATEVELOnlineProtocol.ERROR_PARAM )).Equals(BRATEVELOnlineProtocol.ERROR_WRONG_LOGIN );
	}
	
	private bool ErrorNoFriendRquests( JSONObject obj ) {
		return JSONObject.GetString( obj.GetField( BRATEVELOnlineProtocol.ERROR_PARAM )).Equals(BRATEVELOnlineProtocol.ERROR_NO_FRIEND_REQUESTS );
	}
	private bool ErrorNoFriends( JSONObject obj ) {
		return JSONObject.GetString( obj.GetField( BRATEVELOnlineProtocol.ERROR_PARAM )).Equals(BRATEVELOnlineProtocol.ERROR_NO_FRIENDS );
	}
			
	private bool ErrorFacebookIDExists( JSONObject obj ) {
		return JSONObject.GetString( obj.GetField( BRATEVELOnlineProtocol.ERROR_PARAM )).Equals(BRATEVELOnlineProtocol.ERROR_FACEBOOK_ID_EXISTS );
	}
	
	private ArrayList DeserializeFriendsList(JSONObject obj)
	{
		ArrayList friendsList = new ArrayList();

		JSONObject individualFriendsObject = obj.GetField(BRATEVELOnlineProtocol.FRIEND_LIST);
		foreach(JSONObject friends in individualFriendsObject.list)
		{
			// ToString gives the value's JSON text, quotes included; the regex then removes every
			// double quote and apostrophe, so "bob" becomes bob, and an apostrophe inside a name
			// is removed too.
			string username = friends.GetField(BRATEVELOnlineProtocol.USERNAME_PARAM).ToString();
			
			username = Regex.Replace(username, "['\\u0022']", string.Empty);
			friendsList.Add(username);
		}
		return friendsList;	
	}
}
