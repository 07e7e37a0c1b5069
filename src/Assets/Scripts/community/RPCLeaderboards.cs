/*
 * Wraps leaderboard requests to a community web service. Each public request method first checks
 * Access for an up-to-date version status and a non-empty session id, and reports a failure
 * synchronously through failDelegate if either check fails. Otherwise it builds a flat name/value
 * parameter array, with list-shaped data serialized to JSON strings, and passes it to
 * Access.WebService.Call. The call also gets a per-request success lambda, the shared
 * OnWebServiceFail handler, and an RPCLeaderboardsCallbacks value as userData. Success lambdas map
 * server error strings to LeaderboardsError values and parse response fields, while transport
 * failures reach the caller's failDelegate through the struct carried in userData.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Com.BRATEVEL.UnityLib.Util;

namespace Com.BRATEVEL.UnityLib.Community.RemoteProcedureCalls
{
	/// <summary>
	/// Holds no request state between calls, so several requests can be in flight at once. Each
	/// request keeps its own delegates, captured in its lambda and in the boxed callbacks struct.
	/// </summary>
	public class RPCLeaderboards
	{
		public RPCLeaderboards(CommunityAccess theAccess)
		{
			Access = theAccess;
		}

		/// <summary>
		/// Read at the moment of each call for VersionStatus, SessionId and WebService, so
		/// replacing it affects later requests but not ones already sent.
		/// </summary>
		public CommunityAccess Access { get; set; }

		/// <summary>
		/// Travels through the web service as the untyped userData object. OnWebServiceFail and
		/// OnWebServiceSuccess unbox it to find the caller's delegates. SuccessDelegate is non-null
		/// only for SetAllLeaderboards, the one path that reaches OnWebServiceSuccess.
		/// </summary>
		private struct RPCLeaderboardsCallbacks
		{
			public BRATEVELCommunitySuccessDelegate SuccessDelegate;
			public LeaderboardsFailDelegate FailDelegate;


			public RPCLeaderboardsCallbacks(BRATEVELCommunitySuccessDelegate successDelegate, LeaderboardsFailDelegate failDelegate)
			{
				SuccessDelegate = successDelegate;
				FailDelegate = failDelegate;
			}

		}

		#region Callbacks

		/// <summary>
		/// Generic response handler used only by SetAllLeaderboards, after its lambda has already
		/// handled the invalid-JSON error. Only NO_ERROR counts as success; the parameters-missing
		/// error and any other string are both reported as ServerError with the raw server string
		/// as the message.
		/// </summary>
		private void OnWebServiceSuccess(JSONObject serverResponse, object userData)
		{
			string errorReponseString = JSONObject.GetString(serverResponse.GetField(BRATEVELCommunityServerConstants.ERROR_PARAM));

			// The cast throws if userData is not an RPCLeaderboardsCallbacks, so every Call that
			// uses these handlers must pass that struct.
			RPCLeaderboardsCallbacks callbacks = (RPCLeaderboardsCallbacks) userData;

			// Check for common community server errors
			if (errorReponseString == BRATEVELCommunityServerConstants.NO_ERROR)
			{
				callbacks.SuccessDelegate();
			}
			else if (errorReponseString == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
			{
				callbacks.FailDelegate(LeaderboardsError.ServerError, errorReponseString);
			}
			else
			{
				callbacks.FailDelegate(LeaderboardsError.ServerError, errorReponseString);
			}
		}

		/// <summary>
		/// Callback for when something goes wrong when calling the web service.
		/// </summary>
		/// <param name="error">Error code.</param>
		/// <param name="errorMessage"></param>
		/// <param name="userData">User data.</param>
		private void OnWebServiceFail(BRATEVELWebService.ErrorCode error, string errorMessage, object userData)
		{
			// Logging happens before dispatch, so the failure is recorded even if the caller's
			// failDelegate throws.
			BRATEVELWebService.LogWebServiceError(error, errorMessage);

			RPCLeaderboardsCallbacks callbacks = (RPCLeaderboardsCallbacks) userData;

			//	Check if the server timed out
			if(error == BRATEVELWebService.ErrorCode.ServerTimeout)
			{
				// Only a timeout gets its own error kind; every other transport error code
				// collapses into ServerError with the transport's message.
				callbacks.FailDelegate(LeaderboardsError.ServerTimeout, errorMessage);
			}
			else
			{
				callbacks.FailDelegate(LeaderboardsError.ServerError, errorMessage);
			}
		}
		#endregion

		/// <summary>
		/// Asks the server whether the client's leaderboards, taken as of the given timestamp, are
		/// still current. Calls upToDateSuccessDelegate if they are; otherwise it calls
		/// successDelegate with the fresh list and the server's timestamp.
		/// </summary>
		public void GetAllLeaderboardsByTimestamp(DateTime timestamp, GetLeaderboardsByTimestampSuccessDelegate successDelegate, GetLeaderboardsByTimestampUpToDateSuccessDelegate upToDateSuccessDelegate, LeaderboardsFailDelegate failDelegate)
		{
			// These guards return before any network call, so failDelegate can run synchronously
			// inside this method, before it returns.
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate(LeaderboardsError.VersionNotUpToDate, string.Empty);
				return;
			}

			if (string.IsNullOrEmpty(Access.SessionId))
			{
				failDelegate(LeaderboardsError.SessionIdNotSet, "GetAllLeaderboardsByTimestamp");
				return;
			}

			// Only the fail delegate is needed here, for OnWebServiceFail; success is handled
			// entirely by the lambda below, which captures the caller's delegates directly instead
			// of reading userData.
			RPCLeaderboardsCallbacks callbacks = new RPCLeaderboardsCallbacks(null, failDelegate);

			BRATEVELWebService.SuccessDelegate onSuccess = 
				(JSONObject serverResponse, object userData) =>
			{
				string error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				// Check for common community server errors
				if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_FACEBOOK_ACCOUNT)
				{
					failDelegate(LeaderboardsError.InvalidFacebookAccount, error);
				}
				else if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON)
				{
					failDelegate(LeaderboardsError.InvalidJSON, error);
				}
				else if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(LeaderboardsError.ParametersMissing, error);
				}
				else if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{

					// A success response must carry the up-to-date flag; without it the response
					// is reported as ServerError rather than being treated as either case.
					if(!serverResponse.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_IS_UP_TO_DATE_PARAM))
					{
						failDelegate(LeaderboardsError.ServerError, "Server did not return the leaderboard \"is up to date\" field!");
						return;
					}

					double lbIsUpTodoDateAsDouble = JSONObject.GetNumber(serverResponse.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_IS_UP_TO_DATE_PARAM));
					// Only a numeric value of exactly 1 means up to date. A 0, a 2 or any other
					// number takes the full-list branch.
					bool isUpToDate = (lbIsUpTodoDateAsDouble == 1)? true : false;

					// Check whether the leaderboards information is valid as of the specified timestamp
					if (isUpToDate)
					{
						upToDateSuccessDelegate();
					}
					else
					{
						if(!serverResponse.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_LIST_PARAM))
						{
							failDelegate(LeaderboardsError.ServerError, "Server did not return the leaderboard list field!");
							return;
						}

						JSONObject leaderboardsData = serverResponse.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_LIST_PARAM);

						if(!serverResponse.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_SERVER_TIMESTAMP_PARAM))
						{
							failDelegate(LeaderboardsError.ServerError, "Server did not return the leaderboard timestamp field!");
							return;
						}
						// The server timestamp is read as a JSON number and truncated to whole
						// .NET ticks, the same unit the request sends.
						long ticksAsLong = (long) JSONObject.GetNumber(serverResponse.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_SERVER_TIMESTAMP_PARAM));
						// DateTime(long) throws ArgumentOutOfRangeException for tick counts
						// outside its range, so an out-of-range server value throws here instead
						// of reaching failDelegate.
						DateTime serverTimestamp = new DateTime(ticksAsLong);

						IList<Leaderboard> leaderboardsList = new List<Leaderboard>();
						// JSON null elements are skipped, so the list handed to successDelegate
						// can be shorter than the server's array.
						foreach (JSONObject leaderboard in leaderboardsData.list)
						{
							if(leaderboard.type == JSONObject.Type.NULL)
							{
								continue;
							}

							Leaderboard newLeaderboard = new Leaderboard(leaderboard);
							leaderboardsList.Add(newLeaderboard);
						}

						successDelegate(leaderboardsList, serverTimestamp);
					}
				}
				else
				{
					failDelegate(LeaderboardsError.ServerError, error);
				}

				return;
			};  

			// The parameter array alternates name, value. The client timestamp goes as a decimal
			// tick string, e.g. DateTime(2000,1,1).Ticks becomes "630822816000000000".
			object[] parameters = { BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, Access.SessionId, BRATEVELCommunityServerConstants.LEADERBOARD_CLIENT_TIMESTAMP_PARAM, timestamp.Ticks.ToString() };
			Access.WebService.Call("get_all_leaderboards_by_timestamp", onSuccess, new BRATEVELWebService.FailDelegate(OnWebServiceFail), callbacks, parameters);
		}
			
		/// <summary>
		/// Uploads the given entries as one JSON list. It is the only request that supplies a
		/// success delegate to the callbacks struct, because its response goes through
		/// OnWebServiceSuccess.
		/// </summary>
		public void SetAllLeaderboards(IList<LeaderboardTableEntry> leaderboards, BRATEVELCommunitySuccessDelegate successDelegate, LeaderboardsFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate(LeaderboardsError.VersionNotUpToDate, string.Empty);
				return;
			}

			if (string.IsNullOrEmpty(Access.SessionId))
			{
				failDelegate(LeaderboardsError.SessionIdNotSet, "SetAllLeaderboards");
				return;
			}

			RPCLeaderboardsCallbacks callbacks = new RPCLeaderboardsCallbacks(successDelegate, failDelegate);

			// The invalid-JSON error is mapped to its own error kind here. Every other response,
			// including success, is passed to OnWebServiceSuccess, which reads the error field
			// again.
			BRATEVELWebService.SuccessDelegate onSuccess = 
				(JSONObject serverResponse, object userData) =>
			{
				string error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
				
				// Check for common community server errors
				if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON)
				{
					failDelegate(LeaderboardsError.InvalidJSON, error);
				}
				else
				{
					OnWebServiceSuccess(serverResponse, userData);
				}

				return;
			};  

			// Construct the parameter list JSON object
			JSONObject leaderboardListObject = new JSONObject(JSONObject.Type.OBJECT);
			// The entries form a JSON array wrapped in an object under LEADERBOARD_LIST_PARAM.
			// That object is sent as a string under LEADERBOARD_PARAM, so the list key appears
			// only inside the JSON.
			JSONObject leaderboardList = new JSONObject(JSONObject.Type.ARRAY);

			foreach (LeaderboardTableEntry leaderboard in leaderboards)
			{
				// Order follows the input list; an empty input sends an empty array rather than
				// failing.
				leaderboardList.Add( leaderboard.Serialize() );
			}

			leaderboardListObject.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_LIST_PARAM, leaderboardList);

			object[] parameters = { BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, Access.SessionId, 
									BRATEVELCommunityServerConstants.LEADERBOARD_PARAM, leaderboardListObject.ToString() };
			Access.WebService.Call("set_all_leaderboards", onSuccess, new BRATEVELWebService.FailDelegate(OnWebServiceFail), callbacks, parameters);
		}

		/// <summary>
		/// Fetches the usernames listed for one leaderboard id and passes them to successDelegate
		/// in server order.
		/// </summary>
		public void GetUsersByLeaderboard(string leaderboardId, GetUsersByLeaderboardSuccessDelegate successDelegate, LeaderboardsFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate(LeaderboardsError.VersionNotUpToDate, string.Empty);
				return;
			}

			if (string.IsNullOrEmpty(Access.SessionId))
			{
				failDelegate(LeaderboardsError.SessionIdNotSet, "GetUsersByLeaderboard");
				return;
			}

			RPCLeaderboardsCallbacks callbacks = new RPCLeaderboardsCallbacks(null, failDelegate);

			BRATEVELWebService.SuccessDelegate onSuccess = 
				(JSONObject serverResponse, object userData) =>
			{
				string error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
				
				// Check for common community server errors
				if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(LeaderboardsError.ParametersMissing, error);
				}
				else if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_LEADERBOARD_ID)
				{
					failDelegate(LeaderboardsError.InvalidLeaderboardId, error);
				}
				else if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					if(!serverResponse.HasField(BRATEVELCommunityServerConstants.PROFILE_USER_LIST))
					{
						failDelegate(LeaderboardsError.ServerError, "Server did not return the field for the list of users by leaderboard!");
						return;
					}

					JSONObject usersJSON = serverResponse.GetField(BRATEVELCommunityServerConstants.PROFILE_USER_LIST);
					
					// Each non-null element is read as a string; JSON nulls are skipped, so the
					// count can be lower than the server array.
					IList<string> usernames = new List<string>();
					foreach (JSONObject userJSON in usersJSON.list)
					{
						if(userJSON.type == JSONObject.Type.NULL)
						{
							continue;
						}

						usernames.Add(JSONObject.GetString(userJSON));
					}
					
					successDelegate(usernames);
				}
				else
				{
					failDelegate(LeaderboardsError.ServerError, error);
				}

				return;
			};
			
			// The leaderboard id is sent as given; an unknown id comes back as the
			// invalid-leaderboard-id error handled above.
			object[] parameters = { BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, Access.SessionId,  BRATEVELCommunityServerConstants.LEADERBOARD_ID_PARAM, leaderboardId };
			Access.WebService.Call("get_users_by_leaderboard", onSuccess, new BRATEVELWebService.FailDelegate(OnWebServiceFail), callbacks, parameters);
		}

		/// <summary>
		/// Sends the player's scores for several leaderboards and gets back the matching
		/// leaderboards. Before returning them, it rewrites the global and friends tables to
		/// estimate where the player's own entry, MyEntry, would now place.
		/// </summary>
		public void GetEstimatedLeaderboardsByIds(IList<LeaderboardTableEntry> leaderboardHighScoreEntries, GetEstimatedLeaderboardsByIdsSuccessDelegate successDelegate, LeaderboardsFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate(LeaderboardsError.VersionNotUpToDate, string.Empty);
				return;
			}

			if (string.IsNullOrEmpty(Access.SessionId))
			{
				failDelegate(LeaderboardsError.SessionIdNotSet, "GetEstimatedLeaderboardsByIds");
				return;
			}

			RPCLeaderboardsCallbacks callbacks = new RPCLeaderboardsCallbacks(null, failDelegate);
			
			BRATEVELWebService.SuccessDelegate onSuccess = 
				(JSONObject serverResponse, object userData) =>
			{
				string error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				// Check for common community server errors
				if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON)
				{
					failDelegate(LeaderboardsError.InvalidJSON, error);
				}
				else if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_FACEBOOK_ACCOUNT)
				{
					failDelegate(LeaderboardsError.InvalidFacebookAccount, error);
				}
				else if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(LeaderboardsError.ParametersMissing, error);
				}
				else if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					if(!serverResponse.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_LIST_PARAM))
					{
						failDelegate(LeaderboardsError.ServerError, "Server did not return the leaderboard list field!");
						return;
					}

					JSONObject leaderboardsData = serverResponse.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_LIST_PARAM);
				
					IList<Leaderboard> leaderboardsList = new List<Leaderboard>();
					foreach (JSONObject leaderboard in leaderboardsData.list)
					{
						if(leaderboard.type == JSONObject.Type.NULL)
						{
							continue;
						}

						// The table from the server is replaced, not merged. Rank strings on the
						// returned entries are reassigned by the two estimate helpers, so callers
						// see estimated ranks rather than the server's.
						Leaderboard newLeaderboard = new Leaderboard(leaderboard);

						// Calculate the new estimated rank for the global leaderboard
						newLeaderboard.LeaderboardTablesByRanking[Leaderboard.RankingEnum.Global].Table = 
								GetEstimatedGlobalRankings(newLeaderboard.MyEntry, newLeaderboard.IsAscending, newLeaderboard.LeaderboardTablesByRanking[Leaderboard.RankingEnum.Global].Table);

						// Calculate the new estimated rank for the friends leaderboard
						newLeaderboard.LeaderboardTablesByRanking[Leaderboard.RankingEnum.Friends].Table = 
								GetEstimatedFriendsRankings(newLeaderboard.MyEntry, newLeaderboard.IsAscending, newLeaderboard.LeaderboardTablesByRanking[Leaderboard.RankingEnum.Friends].Table);

						leaderboardsList.Add(newLeaderboard);
					}

					successDelegate(leaderboardsList);
				}
				else
				{
					failDelegate(LeaderboardsError.ServerError, error);
				}

				return;
			};
			
			
			// Construct the parameter list JSON object
			JSONObject leaderboardListObject = new JSONObject(JSONObject.Type.OBJECT);
			JSONObject leaderboardList = new JSONObject(JSONObject.Type.ARRAY);

			// Each request item carries only the id, the score value and the entry name; rank is
			// not sent. The array goes under LEADERBOARD_LIST_PARAM both inside the JSON and as
			// the request parameter name.
			for(int i = 0; i < leaderboardHighScoreEntries.Count; ++i)
			{
				LeaderboardTableEntry leaderboardHighScoreEntry = leaderboardHighScoreEntries[i];

				JSONObject leaderboard = new JSONObject(JSONObject.Type.OBJECT);
				leaderboard.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_ID_PARAM, leaderboardHighScoreEntry.LeaderboardId);
				leaderboard.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_SCORE_PARAM, leaderboardHighScoreEntry.Value);
				leaderboard.AddField(BRATEVELCommunityServerConstants.ITEM_SERVER_NAME_FAKE, leaderboardHighScoreEntry.EntryName);
					
				leaderboardList.Add(leaderboard);
			}

			leaderboardListObject.AddField(BRATEVELCommunityServerConstants.LEADERBOARD_LIST_PARAM, leaderboardList);

			object[] parameters = { BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, Access.SessionId, 
									BRATEVELCommunityServerConstants.LEADERBOARD_LIST_PARAM, leaderboardListObject.ToString() };
			Access.WebService.Call("get_estimated_leaderboards_by_ids", onSuccess, new BRATEVELWebService.FailDelegate(OnWebServiceFail), callbacks, parameters);

		}

		/// <summary>
		/// Builds an estimated global table with the player inserted at the first entry that no
		/// longer stays ahead, and every later entry pushed one rank down. Because leaderboardCount
		/// is decremented on insertion, the loop stops one entry early and the table keeps its
		/// original length. Example, descending with the player at rank 3 and value 50, over
		/// entries (1,80), (2,60), (3,40), (4,30): the first two stay, the player is added, (3,40)
		/// becomes rank 4, and (4,30) is never visited.
		/// </summary>
		private IList<LeaderboardTableEntry> GetEstimatedGlobalRankings(LeaderboardTableEntry playerEntry, bool isAscending, IList<LeaderboardTableEntry> globalRankings)
		{
			IList<LeaderboardTableEntry> updatedRankings = new List<LeaderboardTableEntry>();
			
			// Keep track whether player has been inserted to the list yet
			bool hasPlayerBeenInserted = false;

			int leaderboardCount = globalRankings.Count;

			// Get the current player's information
			int playerRank = -1;
			// On a parse failure TryParse sets its out value to 0, not the -1 written above. An
			// unparseable rank or value therefore behaves as 0 in every comparison below.
			int.TryParse(playerEntry.Rank, out playerRank);
			
			float playerValue = -1f;
			float.TryParse(playerEntry.Value, out playerValue);

			for(int i = 0; i < leaderboardCount; ++i)
			{
				LeaderboardTableEntry entry = globalRankings[i];

				float entryValue = -1f;
				float.TryParse(entry.Value, out entryValue);
				
				int entryRank = -1;
				int.TryParse(entry.Rank, out entryRank);

				// An entry stays ahead if either its rank is better or its value is better in the
				// sort direction. A lower value is better when ascending, a higher one when
				// descending.
				if(isAscending)
				{
					//  Entries with a lower rank or a lower value stay ahead of the player
					if(entryRank < playerRank || entryValue < playerValue)
					{
						// Append to list
						updatedRankings.Add(entry);
						continue;
					}

					if(hasPlayerBeenInserted)
					{
						entry.Rank = (entryRank + 1).ToString();
						updatedRankings.Add(entry);
						continue;
					}
					
					// Insert the player in the list
					updatedRankings.Add(playerEntry);
					hasPlayerBeenInserted = true;
					leaderboardCount--;
					entry.Rank = (entryRank + 1).ToString();
					updatedRankings.Add(entry);
					
				}
				else
				{
					//  Entries with a higher rank or a higher value stay ahead of the player
					if(entryRank < playerRank || entryValue > playerValue)
					{
						// Append to list
						updatedRankings.Add(entry);
						continue;
					}
					
					if(hasPlayerBeenInserted)
					{
						entry.Rank = (entryRank + 1).ToString();
						updatedRankings.Add(entry);
						continue;
					}
				
					// Insert the player in the list
					updatedRankings.Add(playerEntry);
					hasPlayerBeenInserted = true;
					leaderboardCount--;
					entry.Rank = (entryRank + 1).ToString();
					updatedRankings.Add(entry);
				}
			}

			return updatedRankings;
		}

		/// <summary>
		/// Unlike the global estimate, no entry is inserted or dropped and order is kept; only rank
		/// strings change. An entry moves down one rank only when both its rank is at or after the
		/// player's and its value is not better. Example, descending with the player at rank 2 and
		/// value 50, over (1,70), (2,50), (3,20): the ranks become 1, 3 and 4.
		/// </summary>
		private  IList<LeaderboardTableEntry> GetEstimatedFriendsRankings(LeaderboardTableEntry playerEntry, bool isAscending, IList<LeaderboardTableEntry> friendsRankings)
		{
			IList<LeaderboardTableEntry> updatedRankings = new List<LeaderboardTableEntry>();

			// Get the current player's information
			int playerRank = -1;
			int.TryParse(playerEntry.Rank, out playerRank);
			
			float playerValue = -1f;
			float.TryParse(playerEntry.Value, out playerValue);

			foreach (LeaderboardTableEntry entry in friendsRankings)
			{	
				float entryValue = -1f;
				float.TryParse(entry.Value, out entryValue);
				
				int entryRank = -1;
				int.TryParse(entry.Rank, out entryRank);
				
				if(isAscending)
				{
					//  Entries with an equal or higher rank and an equal or higher value move down
					if(entryRank >= playerRank && entryValue >= playerValue)
					{
						entry.Rank = (entryRank + 1).ToString();
					}
				}
				else
				{
					//  Entries with an equal or higher rank and an equal or lower value move down
					if(entryRank >= playerRank && entryValue <= playerValue)
					{
						entry.Rank = (entryRank + 1).ToString();
					}
				}
				
				// Add value to updated rankings list
				updatedRankings.Add(entry);
			}
			
			return updatedRankings;
		}

		/// <summary>
		/// Asks the server whether the leaderboard has refreshed since the given timestamp and
		/// passes a single boolean to successDelegate.
		/// </summary>
		public void HasLeaderboardRefreshed(DateTime timestamp, HasLeaderboardRefreshedSuccessDelegate successDelegate, LeaderboardsFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate(LeaderboardsError.VersionNotUpToDate, string.Empty);
				return;
			}

			if (string.IsNullOrEmpty(Access.SessionId))
			{
				failDelegate(LeaderboardsError.SessionIdNotSet, "HasLeaderboardRefreshed");
				return;
			}

			RPCLeaderboardsCallbacks callbacks = new RPCLeaderboardsCallbacks(null, failDelegate);
			
			BRATEVELWebService.SuccessDelegate onSuccess = 
				(JSONObject serverResponse, object userData) =>
			{
				string error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				// Check for common community server errors
				if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON)
				{
					failDelegate(LeaderboardsError.InvalidJSON, error);
				}
				else if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_FACEBOOK_ACCOUNT)
				{
					failDelegate(LeaderboardsError.InvalidFacebookAccount, error);
				}
				else if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(LeaderboardsError.ParametersMissing, error);
				}
				else if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					if(!serverResponse.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_TIMESTAMP_PARAM))
					{
						failDelegate(LeaderboardsError.ServerError, "Server did not return the leaderboard timestamp field!");
						return;
					}
					
					// The same key is used for the timestamp sent and the flag returned, and the
					// flag is read as a string, not a number.
					string isRefreshedAsString = JSONObject.GetString(serverResponse.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_TIMESTAMP_PARAM));

					if(string.IsNullOrEmpty(isRefreshedAsString.ToString()))
					{
						failDelegate(LeaderboardsError.ServerError, "Server returned an empty JSON!");
						return;
					}
					
					// Only the exact string "1" counts as refreshed; "0", "true" or any other
					// non-empty text reports false.
					bool isLeaderboardRefreshed = (isRefreshedAsString == "1")? true : false;
					successDelegate(isLeaderboardRefreshed);
				}

				return;
			};
			
			// The timestamp is sent as a tick string under the same key the response flag is read
			// from.
			object[] parameters = { BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, Access.SessionId, BRATEVELCommunityServerConstants.LEADERBOARD_TIMESTAMP_PARAM, timestamp.Ticks.ToString() };
			Access.WebService.Call("get_leaderboard_timestamp", onSuccess, new BRATEVELWebService.FailDelegate(OnWebServiceFail), callbacks, parameters);
		}

		/// <summary>
		/// Fetches records for every combination of the listed leaderboards and users. The result
		/// has one inner list per non-null user element, in response order, and each inner list
		/// holds that user's non-null records.
		/// </summary>
		public void GetLeaderboardRecordsForUsers(IList<string> leaderboardIds, IList<string> userIds, GetLeaderboardRecordsForUsersSuccessDelegate successDelegate, LeaderboardsFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate)
			{
				failDelegate(LeaderboardsError.VersionNotUpToDate, string.Empty);
				return;
			}

			if (string.IsNullOrEmpty(Access.SessionId))
			{
				failDelegate(LeaderboardsError.SessionIdNotSet, "GetLeaderboardsFromUserList");
				return;
			}

			RPCLeaderboardsCallbacks callbacks = new RPCLeaderboardsCallbacks(null, failDelegate);

			BRATEVELWebService.SuccessDelegate onSuccess = 
				(JSONObject serverResponse, object userData) =>
			{
				string error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				// Check for common community server errors
				if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON)
				{
					failDelegate(LeaderboardsError.InvalidJSON, error);
				}
				else if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(LeaderboardsError.ParametersMissing, error);
				}
				else if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					if(!serverResponse.HasField(BRATEVELCommunityServerConstants.PROFILE_INFO_LIST))
					{
						failDelegate(LeaderboardsError.ServerError, "Server did not return the info list field.");
						return;
					}

					JSONObject profileInfoListJSON = serverResponse.GetField(BRATEVELCommunityServerConstants.PROFILE_INFO_LIST);
					
					IList<IList<LeaderboardTableEntry>> userLeaderboardHighScoreLists = new List<IList<LeaderboardTableEntry>>();
					foreach (JSONObject userInfoJSON in profileInfoListJSON.list)
					{
						if(userInfoJSON.type == JSONObject.Type.NULL)
						{
							continue;
						}

						// Records are nested under each user object, not grouped by leaderboard,
						// so the inner lists follow whatever record order the server uses.
						JSONObject leaderboardRecordsJSON = userInfoJSON.GetField(BRATEVELCommunityServerConstants.PROFILE_LEADERBOARD_RECORD_LIST);

						IList<LeaderboardTableEntry> leaderboardHighScores = new List<LeaderboardTableEntry>();

						foreach (JSONObject leaderboardRecordJSON in leaderboardRecordsJSON.list)
						{
							if(leaderboardRecordJSON.type == JSONObject.Type.NULL)
							{
								continue;
							}
							
							string rank = JSONObject.GetString(leaderboardRecordJSON.GetField(BRATEVELCommunityServerConstants.PROFILE_LEADERBOARD_RECORD_RANK));
							string value = JSONObject.GetString(leaderboardRecordJSON.GetField(BRATEVELCommunityServerConstants.PROFILE_LEADERBOARD_RECORD_VALUE));
							// The username comes from the enclosing user object and is repeated on
							// every record built for that user.
							string username = JSONObject.GetString(userInfoJSON.GetField(BRATEVELCommunityServerConstants.USERNAME_PARAM));

							leaderboardHighScores.Add(new LeaderboardTableEntry(rank, value, username));
						}

						userLeaderboardHighScoreLists.Add(leaderboardHighScores);
					}

					successDelegate(userLeaderboardHighScoreLists);
				}
				else
				{
					failDelegate(LeaderboardsError.ServerError, error);
				}
				
				return;
			};
			
			// Each leaderboard id is wrapped in its own object under PROFILE_LEADERBOARD_RECORD,
			// and the array is placed under PROFILE_LEADERBOARD_LIST.
			JSONObject leaderboardData = new JSONObject(JSONObject.Type.OBJECT);
			JSONObject leaderboardList = new JSONObject(JSONObject.Type.ARRAY);
			
			foreach(string leaderboardId in leaderboardIds)
			{
				JSONObject leaderboard = new JSONObject(JSONObject.Type.OBJECT);
				leaderboard.AddField(BRATEVELCommunityServerConstants.PROFILE_LEADERBOARD_RECORD, leaderboardId);
				
				leaderboardList.Add(leaderboard);
			}
			
			leaderboardData.AddField(BRATEVELCommunityServerConstants.PROFILE_LEADERBOARD_LIST, leaderboardList);

			JSONObject profileInfoListJSON = new JSONObject(JSONObject.Type.OBJECT);
			JSONObject userList = new JSONObject(JSONObject.Type.ARRAY);
			// Usernames are wrapped the same way, one object per name under USERNAME_PARAM, and
			// collected under PROFILE_USER_LIST.
			foreach(string username in userIds)
			{
				JSONObject user = new JSONObject(JSONObject.Type.OBJECT);
				user.AddField(BRATEVELCommunityServerConstants.USERNAME_PARAM, username);
				
				userList.Add(user);
			}
			
			profileInfoListJSON.AddField(BRATEVELCommunityServerConstants.PROFILE_USER_LIST, userList);

			// Three name/value pairs: the session id, then the user list and the leaderboard list,
			// each sent as its serialized JSON object string.
			object[] parameters = { BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, Access.SessionId, BRATEVELCommunityServerConstants.PROFILE_USER_LIST, profileInfoListJSON.ToString(), 
									BRATEVELCommunityServerConstants.PROFILE_LEADERBOARD_LIST, leaderboardData.ToString() };
			Access.WebService.Call("get_leaderboard_records_for_users", onSuccess, new BRATEVELWebService.FailDelegate(OnWebServiceFail), callbacks, parameters);
		}
	}
}
