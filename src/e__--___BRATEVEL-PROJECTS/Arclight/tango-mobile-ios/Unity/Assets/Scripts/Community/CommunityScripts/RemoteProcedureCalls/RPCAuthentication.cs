/*
 * Wraps the community server's authentication, version, profile and game-stats remote calls behind
 * methods that report results through typed success delegates and a shared
 * AuthenticationFailDelegate. Each method checks local preconditions first, then builds a flat
 * name/value parameter array and hands a success handler, a fail handler and an
 * RPCAuthenticationCallbacks value (as user data) to the web service's Call. Success handlers read
 * the server's error string and map known strings to specific AuthenticationError values, turning
 * unknown ones into ServerError. A successful Authenticate replaces Access with one that carries
 * the returned session id, and GetProfile, SetProfile, SetIsPlayerSubscribedToNewsletter,
 * GetGameStats and SetGameStats refuse to run until that id is set. The static methods take a
 * CommunityAccess argument and skip the version check.
 */
using System;
using System.Text;

using Com.BRATEVEL.UnityLib.Util;

namespace Com.BRATEVEL.UnityLib.Community.RemoteProcedureCalls
{
	/// <summary>
	/// Instance methods read Access each time they are called, so a call made after a successful
	/// Authenticate uses the new session id. A call made while Authenticate is still waiting for
	/// its response uses the old one.
	/// </summary>
	public class RPCAuthentication
	{
		
		/// <summary>
		/// Stores the access object without checking it, so a null argument only fails later, when
		/// an instance method first reads Access.
		/// </summary>
		public RPCAuthentication (CommunityAccess theAccess)
		{
			Access = theAccess;
		}
		
		/// <summary>
		/// Instance methods read VersionStatus, SessionId, GameId and WebService from this object.
		/// Authenticate swaps in a new instance rather than changing the existing one.
		/// </summary>
		public CommunityAccess Access {get; set;}
		
		/// <summary>
		/// Shared tail for calls whose only reply is an error code. The response counts as success
		/// only when its ERROR_PARAM string equals NO_ERROR; any other string, including an unknown
		/// one, goes to FailDelegate as ServerError. Callers must pass callbacks whose
		/// SuccessDelegate is not null.
		/// </summary>
		private void OnWebServiceSuccess (JSONObject serverResponse, object userData)
		{
			// Reads the raw ERROR_PARAM field directly, unlike the method-specific handlers, which
			// call GetDeserializedJSONServerError.
			string serverError = JSONObject.GetString (serverResponse.GetField (BRATEVELCommunityServerConstants.ERROR_PARAM));
		
			// Unboxing cast: userData must be the boxed RPCAuthenticationCallbacks given to Call.
			// Any other type throws InvalidCastException, and null throws NullReferenceException.
			RPCAuthenticationCallbacks callbacks = (RPCAuthenticationCallbacks)userData;
		
			if (serverError == BRATEVELCommunityServerConstants.NO_ERROR)
			{
				callbacks.SuccessDelegate ();
			}
			else
			{
				callbacks.FailDelegate (AuthenticationError.ServerError, serverError);
			}
		}
	
		/// <summary>
		/// Transport-level failure handler that the instance methods share. It is the only path
		/// that reports ServerTimeout separately; every other error code becomes ServerError, with
		/// the web service's message passed through.
		/// </summary>
		private void OnWebServiceFail (BRATEVELWebService.ErrorCode error, string errorMessage, object userData)
		{
			BRATEVELWebService.LogWebServiceError (error, errorMessage);
			RPCAuthenticationCallbacks callbacks = (RPCAuthenticationCallbacks)userData;
			if (error == BRATEVELWebService.ErrorCode.ServerTimeout)
			{
				callbacks.FailDelegate (AuthenticationError.ServerTimeout, errorMessage);
			}
			else
			{
				callbacks.FailDelegate (AuthenticationError.ServerError, errorMessage);
			}
		}
	
		/// <summary>
		/// Static reachability probe with no version or session precondition. Any response that the
		/// web service treats as success counts as online, whatever it contains.
		/// </summary>
		public static void OnlineCheck (CommunityAccess communityAccess, BRATEVELCommunitySuccessDelegate successDelegate, AuthenticationFailDelegate failDelegate)
		{
			
			// Built with only the fail delegate; the closures below call the method parameters
			// directly, so this value serves only as user data.
			RPCAuthenticationCallbacks callbacks = new RPCAuthenticationCallbacks (null, failDelegate);
			
			BRATEVELWebService.SuccessDelegate success = delegate (JSONObject serverResponse, object userData)
			{
				successDelegate ();
			};
		
			// Unlike OnWebServiceFail, this reports a timeout as ServerError, so callers cannot
			// tell a timeout from other failures.
			BRATEVELWebService.FailDelegate fail = delegate (BRATEVELWebService.ErrorCode error, string errorMessage, object userData2)
			{
				BRATEVELWebService.LogWebServiceError (error, errorMessage);
				failDelegate (AuthenticationError.ServerError, errorMessage);
			};
		
			// Call expects alternating name and value entries; this sends a single placeholder
			// pair whose value is an empty string.
			object[] parametersAndValues = new object[] {
				"dummy",
				string.Empty
			};
		
			communityAccess.WebService.Call ("online_check", success, fail, callbacks, 3, parametersAndValues);
	   }
	 
	   /// <summary>
	   /// Static version check. Two server errors map to their own AuthenticationError values, a
	   /// missing up-to-date field becomes ServerError, and a NO_ERROR reply yields a flag plus a
	   /// display message and URL.
	   /// </summary>
	   public static void CheckGameVersion (CommunityAccess communityAccess, string gameId, string platform, string version, CheckGameVersionSuccessDelegate successDelegate, AuthenticationFailDelegate failDelegate)
		{
			RPCAuthenticationCallbacks callbacks = new RPCAuthenticationCallbacks (null, failDelegate);
			
			BRATEVELWebService.SuccessDelegate success = delegate (JSONObject serverResponse, object userData)
			{
				
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError (serverResponse); 

				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_VERSION_NOT_EXIST_FOR_GAME_ID_AND_PLATFORM)
				{
					failDelegate (AuthenticationError.GameVersionDoesNotExist, errorMessage);
				}

				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate (AuthenticationError.ParametersMissing, errorMessage);
				}
				
				else if (errorMessage == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					// Guards the numeric read below, so a reply that says NO_ERROR but lacks the
					// field reports ServerError instead of a default flag.
					if (serverResponse.HasField (BRATEVELCommunityServerConstants.VERSION_UP_TO_DATE) == false)
					{
						failDelegate (AuthenticationError.ServerError, "Server did not return the field for checking if version is up to date.");
						return;
					}
					double versionUpToDateNumVal = JSONObject.GetNumber (serverResponse.GetField (BRATEVELCommunityServerConstants.VERSION_UP_TO_DATE));
					// Any nonzero number counts as up to date: 1 gives true, 0 gives false, and -1
					// also gives true.
					bool isVersionUpToDate = versionUpToDateNumVal == 0 ? false : true;
					
					// The message is a nested object under MESSAGE_PARAM whose own MESSAGE_PARAM
					// and URL_PARAM fields hold the display text and the link.
					JSONObject messageJSON = serverResponse.GetField (BRATEVELCommunityServerConstants.MESSAGE_PARAM);
					JSONObject displayMessageJSON = messageJSON.GetField (BRATEVELCommunityServerConstants.MESSAGE_PARAM);
					JSONObject urlJSON = messageJSON.GetField (BRATEVELCommunityServerConstants.URL_PARAM);
					
					string displayMessage = JSONObject.GetString (displayMessageJSON);
					
					string url = JSONObject.GetString (urlJSON);
					
					successDelegate (isVersionUpToDate, displayMessage, url);
					
				}
				else
				{
					failDelegate (AuthenticationError.ServerError, errorMessage);
				}
			};
			
			BRATEVELWebService.FailDelegate fail = delegate (BRATEVELWebService.ErrorCode error, string errorMessage, object userData2)
			{
				BRATEVELWebService.LogWebServiceError (error, errorMessage);
				// Calls the same failDelegate through the callbacks struct, and maps every
				// transport error, timeouts included, to ServerError.
				callbacks.FailDelegate (AuthenticationError.ServerError, errorMessage);
			};
			
			object[] parametersAndValues = new object[] {
				BRATEVELCommunityServerConstants.GAME_ID_PARAM,
				gameId.ToString (),
				BRATEVELCommunityServerConstants.PLATFORM,
				platform,
				BRATEVELCommunityServerConstants.VERSION_NUMBER,
				version
			};

			communityAccess.WebService.Call ("check_version", success, fail, callbacks, parametersAndValues);
		}

		/// <summary>
		/// Exchanges a Facebook id and token for a session id and stores it in Access. This must
		/// succeed before any of the session-gated instance methods can run.
		/// </summary>
		public void Authenticate (string facebookId, string facebookAuthenticationToken, AuthenticateSuccessDelegate successDelegate, AuthenticationFailDelegate failDelegate)
		{
			// Fails synchronously with an empty message and sends no request; the same guard opens
			// every instance method.
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate (AuthenticationError.VersionNotUpToDate, string.Empty);
				return;
			}
			
			RPCAuthenticationCallbacks callbacks = new RPCAuthenticationCallbacks (null, failDelegate); 
			
			BRATEVELWebService.SuccessDelegate success = delegate (JSONObject serverResponse, object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError (serverResponse);

				if (errorMessage == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					// A NO_ERROR reply without the id field is reported as ServerError, and Access
					// is left unchanged.
					if (serverResponse.HasField (BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM) == false)
					{
						failDelegate (AuthenticationError.ServerError, "Server did not return the session identifier field!");
						return;
					}
					
					JSONObject sessionIdValueJSON = serverResponse.GetField (BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM);
					string sessionId = JSONObject.GetString (sessionIdValueJSON);
					
					// Copies WebService, GameId and VersionStatus unchanged and only swaps in the
					// session id. Because this runs inside the response handler, Access changes
					// only when the reply arrives.
					Access = new CommunityAccess (Access.WebService, Access.GameId, sessionId, Access.VersionStatus);
					
					successDelegate (sessionId);
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate (AuthenticationError.ParametersMissing, errorMessage);
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_INVALID_ACCESS_TOKEN)
				{
					failDelegate (AuthenticationError.InvalidAccessToken, errorMessage);
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_INVALID_FACEBOOK_ID)
				{
					failDelegate (AuthenticationError.InvalidFacebookId, errorMessage);
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_ACCOUNT_NOT_FOUND)
				{
					failDelegate (AuthenticationError.FacebookIdDoesNotExist, errorMessage);
				}
				else
				{
					failDelegate (AuthenticationError.ServerError, errorMessage);
				}
			};
			
			object[] parametersAndValues = new object[] {
				BRATEVELCommunityServerConstants.FB_ID_PARAM,
				facebookId,
				BRATEVELCommunityServerConstants.FACEBOOK_AUTH_TOKEN,
				facebookAuthenticationToken,
				BRATEVELCommunityServerConstants.GAME_ID_PARAM,
				Access.GameId
			};
			
			// Uses OnWebServiceFail, so a timeout reaches the caller as ServerTimeout rather than
			// ServerError.
			Access.WebService.Call ("authenticate_fb", success, OnWebServiceFail, callbacks, parametersAndValues);
		}

		/// <summary>
		/// Registers a new Facebook-linked account under userId. It does not require a session id
		/// and does not change Access; it sends no game id.
		/// </summary>
		public void CreateProfile (string facebookId, string facebookAuthenticationToken, string userId, BRATEVELCommunitySuccessDelegate successDelegate, AuthenticationFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate (AuthenticationError.VersionNotUpToDate, string.Empty);
				return;
			}
			
			// Unlike the read calls, this keeps successDelegate in the struct, because the
			// fallback path goes through OnWebServiceSuccess, which invokes it.
			RPCAuthenticationCallbacks callbacks = new RPCAuthenticationCallbacks (successDelegate, failDelegate);
			
			BRATEVELWebService.SuccessDelegate success = delegate (JSONObject serverResponse, object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError (serverResponse);
				
				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_INVALID_ACCESS_TOKEN)
				{
					failDelegate (AuthenticationError.InvalidAccessToken, errorMessage);
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_INVALID_FACEBOOK_ID)
				{
					failDelegate (AuthenticationError.InvalidFacebookId, errorMessage);
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_FACEBOOK_ID_EXISTS)
				{
					failDelegate (AuthenticationError.FacebookIdAlreadyExists, errorMessage);
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_USER_EXISTS)
				{
					failDelegate (AuthenticationError.UserIdAlreadyExists, errorMessage);
				}
				else
				{
					// Strings not matched above, including NO_ERROR, fall through here, where
					// NO_ERROR becomes success and anything else becomes ServerError.
					OnWebServiceSuccess (serverResponse, callbacks);
				}
			};
			
			object[] parametersAndValues = new object[] {
				BRATEVELCommunityServerConstants.FB_ID_PARAM,
				facebookId,
				BRATEVELCommunityServerConstants.FACEBOOK_AUTH_TOKEN,
				facebookAuthenticationToken,
				BRATEVELCommunityServerConstants.USERNAME_PARAM,
				userId
			};
			
			Access.WebService.Call ("create_profile_fb", success, OnWebServiceFail, callbacks, parametersAndValues);
		}

		/// <summary>
		/// Fetches the signed-in player's account info and builds a Profile from it; it needs both
		/// an up-to-date version and a session id.
		/// </summary>
		public void GetProfile (GetUserProfileSuccessDelegate successDelegate, AuthenticationFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate (AuthenticationError.VersionNotUpToDate, string.Empty);
				return;
			}
			
			if (string.IsNullOrEmpty(Access.SessionId)) 
			{
				// The method name is passed as the message, so the caller can tell which call
				// lacked a session.
				failDelegate (AuthenticationError.SessionIdNotSet, "GetProfile");
				return;
			}
			
			RPCAuthenticationCallbacks callbacks = new RPCAuthenticationCallbacks (null, failDelegate);
			
			BRATEVELWebService.SuccessDelegate success = delegate (JSONObject serverResponse, object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				if (errorMessage == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					if (serverResponse.HasField (BRATEVELCommunityServerConstants.ACCOUNT_INFO) == false)
					{
						failDelegate (AuthenticationError.ServerError, "Server did not return the account info field.");
						return;
					}
					
					JSONObject accountInfoJSON = serverResponse.GetField (BRATEVELCommunityServerConstants.ACCOUNT_INFO);
					
					// Profile is built from the ACCOUNT_INFO object as returned, with no further
					// checks here.
					Profile profile = new Profile (accountInfoJSON);

					successDelegate (profile);
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate (AuthenticationError.ParametersMissing, errorMessage);
				}
				else
				{
					failDelegate (AuthenticationError.ServerError, errorMessage);
				}
			};
			
			object[] parametersAndValues = new object[] {
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,
				Access.SessionId
			};
			
			Access.WebService.Call ("get_profile", success, OnWebServiceFail, callbacks, parametersAndValues);
		}

		/// <summary>
		/// Uploads the serialized profile as JSON text under ACCOUNT_INFO. Only the invalid-JSON
		/// error gets its own code; everything else is settled by OnWebServiceSuccess.
		/// </summary>
		public void SetProfile (Profile profile, BRATEVELCommunitySuccessDelegate successDelegate, AuthenticationFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate (AuthenticationError.VersionNotUpToDate, string.Empty);
				return;
			}
			
			if (string.IsNullOrEmpty(Access.SessionId))
			{
				failDelegate (AuthenticationError.SessionIdNotSet, "SetProfile");
				return;
			}
			
			RPCAuthenticationCallbacks callbacks = new RPCAuthenticationCallbacks (successDelegate, failDelegate);
			
			BRATEVELWebService.SuccessDelegate success = delegate (JSONObject serverResponse, object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON)
				{
					failDelegate (AuthenticationError.InvalidJSON, errorMessage);
				}
				else
				{
					// Passes the userData it was given rather than the local callbacks, so this
					// path depends on the web service handing back the fourth Call argument
					// unchanged.
					OnWebServiceSuccess (serverResponse, userData);
				}
			};

			JSONObject profileJSON = profile.Serialize();

			object[] parametersAndValues = new object[] {
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,
				Access.SessionId.ToString (),
				BRATEVELCommunityServerConstants.ACCOUNT_INFO,
				profileJSON.ToString()
			};
			
			Access.WebService.Call ("set_profile", success, OnWebServiceFail, callbacks, parametersAndValues);
		}

		/// <summary>
		/// Reuses the set_profile call with partial account info: an object holding only
		/// NEWSLETTER_PARAM, set to "1" for true or "0" for false.
		/// </summary>
		public void SetIsPlayerSubscribedToNewsletter (bool isSubscribed, BRATEVELCommunitySuccessDelegate successDelegate, AuthenticationFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate (AuthenticationError.VersionNotUpToDate, string.Empty);
				return;
			}
			
			if (string.IsNullOrEmpty(Access.SessionId))
			{
				failDelegate (AuthenticationError.SessionIdNotSet, "SetIsPlayerSubscribedToNewsletter");
				return;
			}
			
			RPCAuthenticationCallbacks callbacks = new RPCAuthenticationCallbacks (successDelegate, failDelegate);
			
			BRATEVELWebService.SuccessDelegate success = delegate (JSONObject serverResponse, object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON)
				{
					failDelegate (AuthenticationError.InvalidJSON, errorMessage);
				}
				else
				{
					OnWebServiceSuccess (serverResponse, userData);
				}
			};

			JSONObject profileJSON = new JSONObject (JSONObject.Type.OBJECT);
			profileJSON.AddField (BRATEVELCommunityServerConstants.NEWSLETTER_PARAM, isSubscribed ? "1" : "0");
			
			object[] parametersAndValues = new object[] {
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,
				Access.SessionId,
				BRATEVELCommunityServerConstants.ACCOUNT_INFO,
				profileJSON.ToString()
			};

			Access.WebService.Call ("set_profile", success, OnWebServiceFail, callbacks, parametersAndValues);
		}

		/// <summary>
		/// Fetches the session's game stats and wraps them in GameStats. A server report of no
		/// stats maps to NoStatsForGame rather than to an empty result.
		/// </summary>
		public void GetGameStats (GetGameStatsSuccessDelegate successDelegate, AuthenticationFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate (AuthenticationError.VersionNotUpToDate, string.Empty);
				return;
			}
			
			if (string.IsNullOrEmpty (Access.SessionId))
			{
				failDelegate (AuthenticationError.SessionIdNotSet, "GetGameStats");
				return;
			}
			
			RPCAuthenticationCallbacks callbacks = new RPCAuthenticationCallbacks (null, failDelegate);
			
			BRATEVELWebService.SuccessDelegate success = delegate (JSONObject serverResponse, object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				if (errorMessage == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					if (serverResponse.HasField (BRATEVELCommunityServerConstants.GAME_STATS_PARAM) == false)
					{
						failDelegate (AuthenticationError.ServerError, "Server did not return the game stats field.");
						return;
					}
					
					JSONObject gameStatsJSON = serverResponse.GetField (BRATEVELCommunityServerConstants.GAME_STATS_PARAM);

					GameStats gameStats = new GameStats (gameStatsJSON);
					
					successDelegate (gameStats);
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate (AuthenticationError.ParametersMissing, errorMessage);
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_NO_STATS_FOR_GAME)
				{
					failDelegate (AuthenticationError.NoStatsForGame, errorMessage);
				}
				else
				{
					failDelegate (AuthenticationError.ServerError, errorMessage);
				}
			};
			
			object[] parametersAndValues = new object[] {
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,
				Access.SessionId
			};
			
			Access.WebService.Call ("get_game_stats", success, OnWebServiceFail, callbacks, parametersAndValues);
		}

		/// <summary>
		/// Uploads serialized stats as JSON text under GAME_STATS_PARAM, with the same error
		/// handling as SetProfile.
		/// </summary>
		public void SetGameStats (GameStats gameStats, BRATEVELCommunitySuccessDelegate successDelegate, AuthenticationFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate (AuthenticationError.VersionNotUpToDate, string.Empty);
				return;
			}
			
			if (string.IsNullOrEmpty(Access.SessionId))
			{
				failDelegate (AuthenticationError.SessionIdNotSet, "SetGameStats");
				return;
			}
			
			RPCAuthenticationCallbacks callbacks = new RPCAuthenticationCallbacks (successDelegate, failDelegate);
			
			BRATEVELWebService.SuccessDelegate success = delegate (JSONObject serverResponse, object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON)
				{
					failDelegate (AuthenticationError.InvalidJSON, errorMessage);
				}
				else
				{
					OnWebServiceSuccess (serverResponse, callbacks);
				}
			};
			
			JSONObject gameStatsJSON = gameStats.Serialize();
			
			object[] parametersAndValues = new object[] {
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,
				Access.SessionId.ToString(),
				BRATEVELCommunityServerConstants.GAME_STATS_PARAM,
				gameStatsJSON.ToString ()
			};
			
			Access.WebService.Call ("set_game_stats", success, OnWebServiceFail, callbacks, parametersAndValues);
		}
		
		/// <summary>
		/// Static check of whether a session is still the latest one. It skips the version check
		/// but rejects a null or empty session id before sending anything.
		/// </summary>
		public static void IsLastSession (CommunityAccess communityAccess, string sessionId, string token, string udid, string gameId, IsLastSessionSuccessDelegate successDelegate, AuthenticationFailDelegate failDelegate)
		{
			if (string.IsNullOrEmpty(sessionId))
			{
				failDelegate( AuthenticationError.SessionIdNotSet, "Provided sessionId to IsLastSession is null!");
				return;
			}
			
			RPCAuthenticationCallbacks callbacks = new RPCAuthenticationCallbacks (null, failDelegate);
			
			BRATEVELWebService.SuccessDelegate success = delegate (JSONObject serverResponse, object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
				// On a non-NO_ERROR reply, both delegates run, successDelegate(false) first and
				// then failDelegate. A transport failure calls only failDelegate, so
				// successDelegate never fires in that case.
				if (errorMessage == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					successDelegate (true);
				}
				else
				{
					successDelegate (false);
					failDelegate (AuthenticationError.ServerError, errorMessage);
				}
			};
			
			BRATEVELWebService.FailDelegate fail = delegate (BRATEVELWebService.ErrorCode error, string errorMessage, object userData2)
			{
				BRATEVELWebService.LogWebServiceError (error, errorMessage);
				callbacks.FailDelegate (AuthenticationError.ServerError, errorMessage);
			};
			
			
			// The udid value is sent under SERVER_DEPRECATED_PARAM, next to the token, the session
			// id and the game id.
			object[] parametersAndValues = new object[] {
				BRATEVELCommunityServerConstants.TOKEN_PARAM,
				token,
				BRATEVELCommunityServerConstants.SERVER_DEPRECATED_PARAM,
				udid,
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,
				sessionId,
				BRATEVELCommunityServerConstants.GAME_ID_PARAM,
				gameId
			};
			
			communityAccess.WebService.Call("is_last_session", success, fail, callbacks, parametersAndValues);
		}
	
		/// <summary>
		/// Holds the delegate pair that is passed as Call's user data. Being a struct, it is boxed
		/// when passed as object, and OnWebServiceSuccess and OnWebServiceFail unbox it. Several
		/// calls leave SuccessDelegate null, so only callers that store a real success delegate may
		/// route replies through OnWebServiceSuccess.
		/// </summary>
		private struct RPCAuthenticationCallbacks
		{
			public BRATEVELCommunitySuccessDelegate SuccessDelegate;
			public AuthenticationFailDelegate FailDelegate;
		
			public RPCAuthenticationCallbacks (BRATEVELCommunitySuccessDelegate successDelegate, AuthenticationFailDelegate failDelegate)
			{
				SuccessDelegate = successDelegate;
				FailDelegate = failDelegate;
			}
		}
	}
}
