using System;
using System.Collections;
using System.Collections.Generic;
using Com.BRATEVEL.UnityLib.Util;


namespace Com.BRATEVEL.UnityLib.Community.RemoteProcedureCalls
{
	/// <summary>
	/// Helper object to make Challenge RPCs.
	/// </summary>
	public class RPCChallenges
	{
		/// <summary>
		/// Helper structure to pass success and failure delegates to webservice calls.
		/// </summary>
		private struct RPCChallengesCallbacks
		{
			public BRATEVELCommunitySuccessDelegate SuccessDelegate;
			public BRATEVELCommunity.ChallengesFailDelegate FailDelegate;

			
			public RPCChallengesCallbacks(BRATEVELCommunitySuccessDelegate successDelegate, BRATEVELCommunity.ChallengesFailDelegate failDelegate)
			{
				this.SuccessDelegate = successDelegate;
				this.FailDelegate = failDelegate;
			}
		};
		

		/// <summary>
		/// Convenience to access outer BRATEVELCommunityAccess.
		/// </summary>
		public CommunityAccess Access { get; set; }


		// Constructors
		
		public RPCChallenges(CommunityAccess theAccess) {
			// Access is not null-checked here. Every public method reads Access.VersionStatus
			// first and would throw if it were null.
			this.Access = theAccess;
		}

		
		// Methods

		private void OnWebServiceSuccess(JSONObject serverResponse, System.Object userData)
		{
			string errorMessage = JSONObject.GetString(serverResponse.GetField(BRATEVELCommunityServerConstants.ERROR_PARAM));
			// userData must be the boxed RPCChallengesCallbacks that every Call in this class
			// passes; any other object makes this unboxing cast throw. Only CancelChallenge,
			// CloseChallenge, RejectChallenge, AcceptChallenge, CompleteChallenge and Nudge route
			// here, because they are the only callers whose callbacks carry a non-null
			// SuccessDelegate.
			RPCChallengesCallbacks callbacks = (RPCChallengesCallbacks)userData;

			if (errorMessage == BRATEVELCommunityServerConstants.NO_ERROR)
			{
				callbacks.SuccessDelegate();
			}
			else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
			{
				// This should never be called, but we may as well.
				callbacks.FailDelegate(BRATEVELCommunity.ChallengesError.ServerError, errorMessage);
			}
			else
			{
				// Every error text not handled above is reported as ServerError with the raw
				// server text. The per-call closures therefore have to test their specific codes
				// before forwarding here.
				callbacks.FailDelegate(BRATEVELCommunity.ChallengesError.ServerError, errorMessage);
			} // End if-elseif-else
		} // End OnWebServiceSuccess
		
		
		private void OnWebServiceFail(BRATEVELWebService.ErrorCode error, string errorMessage, System.Object userData)
		{
			BRATEVELWebService.LogWebServiceError(error, errorMessage);

			// The same cast rule as in OnWebServiceSuccess applies. It runs after the error is
			// logged, so logging happens even if the cast fails.
			RPCChallengesCallbacks callbacks = (RPCChallengesCallbacks)userData;
			// Only a timeout keeps its own category. Every other transport error collapses into
			// ServerError.
			if (error == BRATEVELWebService.ErrorCode.ServerTimeout) {
				callbacks.FailDelegate(BRATEVELCommunity.ChallengesError.ServerTimeout, errorMessage);
			} else {
				callbacks.FailDelegate(BRATEVELCommunity.ChallengesError.ServerError, errorMessage);
			} // End if-else
		} // End OnWebServiceFail


		/// <summary>
		/// Returns a lost of challenges, including the list sent from challenger and the list send by challengee.
		/// </summary>
		/// <param name="successDelegate">
		/// On call success, this delegate will be called with two challenges list, and a timestamp.
		/// Both lists contain the same challenge object with their last changes.
		/// </param>
		/// <param name="failDelegate">On fail, this delegate will be called.</param>
		public void GetChallenges(BRATEVELCommunity.GetChallengesSuccessDelegate successDelegate, BRATEVELCommunity.ChallengesFailDelegate failDelegate)
		{
			// The version check comes before the session check, so an outdated client reports
			// VersionNotUpToDate even without a session. Both guards call failDelegate
			// synchronously and send no request.
			if (Access.VersionStatus != VersionStatus.UpToDate) {
				failDelegate( BRATEVELCommunity.ChallengesError.VersionNotUpToDate, String.Empty );
				return;
			} // End if
			if (String.IsNullOrEmpty( Access.SessionId )) {
				// For SessionIdNotSet the message argument is the method name rather than server
				// text, so callers can tell which request was refused.
				failDelegate( BRATEVELCommunity.ChallengesError.SessionIdNotSet, "GetChallenges");
				return;
			} // End if
			
			// SuccessDelegate stays null because the typed successDelegate is captured by the
			// closure below. This response must never be forwarded to OnWebServiceSuccess, which
			// would invoke the null delegate.
			RPCChallengesCallbacks callbacks = new RPCChallengesCallbacks(null, failDelegate);
			BRATEVELWebService.SuccessDelegate onSuccess = delegate(JSONObject serverResponse, System.Object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
				// Each branch ends in exactly one call to failDelegate or successDelegate. The
				// returns inside the NO_ERROR branch keep a partial response from reaching
				// successDelegate.
				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(BRATEVELCommunity.ChallengesError.ParametersMissing, errorMessage); 
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					// Build the response. Create a objects seperated by datatype.
					if (!(serverResponse.HasField(BRATEVELCommunityServerConstants.CHALLENGEE_LIST))) {
						failDelegate(BRATEVELCommunity.ChallengesError.ServerError, "Server did not return the challengee list!");
						return;
					} // End if
					if (!(serverResponse.HasField(BRATEVELCommunityServerConstants.LEADERBOARD_TIMESTAMP_PARAM))) {
						failDelegate(BRATEVELCommunity.ChallengesError.ServerError, "Server did not return the current timestamp.");
						return;
					} // End if

					DateTime serverTime = new DateTime(0, DateTimeKind.Utc);
					// DateTime.TryParse uses the current culture and always overwrites serverTime,
					// so the initial UTC zero value never reaches the caller. A failed parse is
					// reported as InvalidJSON, not ServerError.
					bool parseSuccess = DateTime.TryParse(JSONObject.GetString(serverResponse.GetField(BRATEVELCommunityServerConstants.LEADERBOARD_TIMESTAMP_PARAM)), out serverTime);
					if (!parseSuccess) {
						failDelegate(BRATEVELCommunity.ChallengesError.InvalidJSON, "Cannot parse server timestamp");
						return;
					} // End if

					JSONObject jChallengee = serverResponse.GetField(BRATEVELCommunityServerConstants.CHALLENGEE_LIST);
					IList<Challenge> challengeeList = new List<Challenge>();
					foreach (JSONObject jOpponent in jChallengee.list) {
						// JSON null entries are skipped, so a list can be shorter than the server
						// array. For example, an array of five with one null yields four
						// challenges.
						if (jOpponent.type == JSONObject.Type.NULL) {
							continue;
						} // End if
						challengeeList.Add(new Challenge(jOpponent));
					} // End foreach
					
					if (!(serverResponse.HasField(BRATEVELCommunityServerConstants.CHALLENGER_LIST))) {
						failDelegate(BRATEVELCommunity.ChallengesError.ServerError, "Server did not return the challenger list!");
						return;
					} // End if
					JSONObject jChallenger = serverResponse.GetField(BRATEVELCommunityServerConstants.CHALLENGER_LIST);
					IList<Challenge> challengerList = new List<Challenge>();
					foreach (JSONObject jChallenge in jChallenger.list) {
						if (jChallenge.type == JSONObject.Type.NULL) {
							continue;
						} // End if
						challengerList.Add(new Challenge(jChallenge));
					} // End foreach
					
					// The argument order is challengee list, challenger list, then server time.
					// Swapping the first two silently mixes up the roles, because both have the
					// same type.
					successDelegate(challengeeList, challengerList, serverTime);
				}
				else
				{
					failDelegate(BRATEVELCommunity.ChallengesError.ServerError, errorMessage);
				} // End if-else
			}; // End delegate

			object[] args = new object[] 
			{
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,				Access.SessionId,
			};
			
			// The callbacks struct is boxed as userData. OnWebServiceFail relies on it to reach
			// failDelegate when the request itself fails.
			Access.WebService.Call("get_challenges", onSuccess, OnWebServiceFail, callbacks, args);
		} // End GetChallenge


		/// <summary>
		/// Adds a challenge object for the specified opponentUserName. There must NOT be already an ongoing challenge for this opponent.
		/// </summary>
		/// <param name="opponent">Opponent.</param>
		/// <param name="successDelegate">
		/// On call success, this delegate will be called with the new challenge identifier.</param>
		/// <param name="failDelegate">On fail, this delegate will be called.</param>
		public void AddChallenge(string opponentUserId, JSONObject jChallengeData, BRATEVELCommunity.AddChallengeSuccessDelegate successDelegate, BRATEVELCommunity.ChallengesFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate) {
				failDelegate( BRATEVELCommunity.ChallengesError.VersionNotUpToDate, String.Empty );
				return;
			} // End if
			if (String.IsNullOrEmpty(Access.SessionId)) {
				failDelegate( BRATEVELCommunity.ChallengesError.SessionIdNotSet, "AddChallenge");
				return;
			} // End if
			
			// SuccessDelegate stays null for the same reason as in GetChallenges. The closure
			// calls the typed successDelegate itself and never forwards to OnWebServiceSuccess.
			RPCChallengesCallbacks callbacks = new RPCChallengesCallbacks( null, failDelegate );
			BRATEVELWebService.SuccessDelegate onSuccess = delegate(JSONObject serverResponse, System.Object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
				
				// The three known error codes are tested before NO_ERROR. Any other text falls
				// through to ServerError with the raw message.
				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON) {
					failDelegate( BRATEVELCommunity.ChallengesError.InvalidJSON, errorMessage );
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_OPPONENT_NOT_EXIST) {
					failDelegate( BRATEVELCommunity.ChallengesError.OpponentNotExist, errorMessage );
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING) {
					failDelegate( BRATEVELCommunity.ChallengesError.ParametersMissing, errorMessage );
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					// A NO_ERROR response without CHALLENGE_ID counts as a server error, so
					// successDelegate is only called with an identifier read from the response.
					if (!(serverResponse.HasField( BRATEVELCommunityServerConstants.CHALLENGE_ID ))) {
						failDelegate( BRATEVELCommunity.ChallengesError.ServerError, "Server did not return the challenge identifier field!");
						return;
					} // End if

					string challengeId = JSONObject.GetString( serverResponse.GetField( BRATEVELCommunityServerConstants.CHALLENGE_ID ) );
					successDelegate(challengeId);
				}
				else
				{
					failDelegate( BRATEVELCommunity.ChallengesError.ServerError, errorMessage );
				} // End if-elseif-else
			}; // End delegate
			
			// Arguments are flat key/value pairs, and the order inside each pair matters. The
			// opponent id is sent under USERNAME_PARAM. jChallengeData is serialised here with
			// ToString, so a null jChallengeData throws before any request is made.
			object[] args = new object[] 
			{
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, 				Access.SessionId,
				BRATEVELCommunityServerConstants.USERNAME_PARAM, 			opponentUserId,
				BRATEVELCommunityServerConstants.CHALLENGE_DATA, 			jChallengeData.ToString()
			};
			
			Access.WebService.Call("add_challenge", onSuccess, OnWebServiceFail, callbacks, args);
		} // End AddChallenge
				
		
		/// <summary>
		/// Cancels the specified openChallengeId, unless it has been accepted by the opponent.
		/// </summary>
		/// <param name="openChallengeId">Open challenge identifier.</param>
		/// <param name="successDelegate">
		/// On call success, this delegate will be called.</param>
		/// <param name="failDelegate">On fail, this delegate will be called.</param>
		public void CancelChallenge(string challengeId, BRATEVELCommunitySuccessDelegate successDelegate, BRATEVELCommunity.ChallengesFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate) {
				failDelegate( BRATEVELCommunity.ChallengesError.VersionNotUpToDate, String.Empty );
				return;
			} // End if
			if (String.IsNullOrEmpty( Access.SessionId )) {
				failDelegate( BRATEVELCommunity.ChallengesError.SessionIdNotSet, "CancelChallenge");
				return;
			} // End if
			
			RPCChallengesCallbacks callbacks = new RPCChallengesCallbacks(successDelegate, failDelegate);
			BRATEVELWebService.SuccessDelegate onSuccess = delegate(JSONObject serverResponse, System.Object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
				// The call-specific codes are mapped first, and each one returns so that the
				// response is not also passed to OnWebServiceSuccess, which would raise a second
				// failure. A code added for this call must be tested here; otherwise it ends up as
				// ServerError.
				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_CID_NOT_EXIST) {
					failDelegate(BRATEVELCommunity.ChallengesError.ChallengeIdentifierDoesNotExist, errorMessage);
					return;
				} // End if
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_CANNOT_CANCEL) {
					failDelegate(BRATEVELCommunity.ChallengesError.CannotCancel, errorMessage);
					return;
				} 
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_ALREADY_ACCEPTED) {
					failDelegate(BRATEVELCommunity.ChallengesError.AlreadyAccepted, errorMessage);
					return;
				} // End if
				
				OnWebServiceSuccess(serverResponse, userData);
			}; // End delegate
			
			object[] args = new object[] 
			{
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,				Access.SessionId,
				BRATEVELCommunityServerConstants.CHALLENGE_ID,				challengeId,
			};
			
			Access.WebService.Call("cancel_challenge", onSuccess, OnWebServiceFail, callbacks, args);
		} // End CancelChallenge
		
		
		/// <summary>
		/// Close the specified completed challange and add score to overall score. 
		/// </summary>
		/// <param name="challengeId">Challenge identifier.</param>
		/// <param name="successDelegate">
		/// On call success, this delegate will be called.</param>
		/// <param name="failDelegate">On fail, this delegate will be called.</param>
		public void CloseChallenge(string challengeId, BRATEVELCommunitySuccessDelegate successDelegate, BRATEVELCommunity.ChallengesFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate) {
				failDelegate( BRATEVELCommunity.ChallengesError.VersionNotUpToDate, String.Empty );
				return;
			} // End if
			if (String.IsNullOrEmpty( Access.SessionId )) {
				failDelegate( BRATEVELCommunity.ChallengesError.SessionIdNotSet, "CloseChallenge");
				return;
			} // End if

			RPCChallengesCallbacks callbacks = new RPCChallengesCallbacks(successDelegate, failDelegate);
			BRATEVELWebService.SuccessDelegate onSuccess = delegate(JSONObject serverResponse, System.Object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
				// Same pattern as CancelChallenge: specific codes first, each followed by a
				// return, then the generic handling.
				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_CID_NOT_EXIST) {
					failDelegate(BRATEVELCommunity.ChallengesError.ChallengeIdentifierDoesNotExist, errorMessage);
					return;
				} // End if
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_NOT_COMPLETED) {
					failDelegate(BRATEVELCommunity.ChallengesError.NotCompleted, errorMessage);
					return;
				} // End if
				
				OnWebServiceSuccess(serverResponse, userData);
			}; // End delegate
			
			object[] args = new object[] 
			{
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,				Access.SessionId,
				BRATEVELCommunityServerConstants.CHALLENGE_ID,				challengeId,
			};
			
			Access.WebService.Call("close_challenge", onSuccess, OnWebServiceFail, callbacks, args);			
		} // End CloseChallenge 
		
		
		/// <summary>
		/// Rejects the specified openChallengeId.
		/// </summary>
		/// <param name="openChallengeId">Open challenge identifier.</param>
		/// <param name="successDelegate">
		/// On call success, this delegate will be called.</param>
		/// <param name="failDelegate">On fail, this delegate will be called.</param>
		public void RejectChallenge(string challengeId, BRATEVELCommunitySuccessDelegate successDelegate, BRATEVELCommunity.ChallengesFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate) {
				failDelegate( BRATEVELCommunity.ChallengesError.VersionNotUpToDate, String.Empty );
				return;
			} // End if
			if (String.IsNullOrEmpty( Access.SessionId )) {
				failDelegate( BRATEVELCommunity.ChallengesError.SessionIdNotSet, "RejectChallenge");
				return;
			} // End if
			
			RPCChallengesCallbacks callbacks = new RPCChallengesCallbacks(successDelegate, failDelegate);
			BRATEVELWebService.SuccessDelegate onSuccess = delegate(JSONObject serverResponse, System.Object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
				// Same pattern as CancelChallenge: specific codes first, each followed by a
				// return, then the generic handling.
				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_CID_NOT_EXIST) {
					failDelegate(BRATEVELCommunity.ChallengesError.ChallengeIdentifierDoesNotExist, errorMessage);
					return;
				} // End if
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_CANNOT_REJECT) {
					failDelegate(BRATEVELCommunity.ChallengesError.CannotReject, errorMessage);
					return;
				} // End if
				
				OnWebServiceSuccess(serverResponse, userData);
			}; // End delegate
			
			object[] args = new object[] 
			{
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,				Access.SessionId,
				BRATEVELCommunityServerConstants.CHALLENGE_ID,				challengeId,
			};
			
			Access.WebService.Call("reject_challenge", onSuccess, OnWebServiceFail, callbacks, args);
		} // End RejectChallenge
		
		
		/// <summary>
		/// Accept the ongoingchallenge with the specified identifier.
		/// </summary>
		/// <param name="openChallengeId">Open challenge identifier.</param>
		/// <param name="successDelegate">
		/// On call success, this delegate will be called.</param>
		/// <param name="failDelegate">On fail, this delegate will be called.</param>
		public void AcceptChallenge(string challengeId, BRATEVELCommunitySuccessDelegate successDelegate, BRATEVELCommunity.ChallengesFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate) {
				failDelegate( BRATEVELCommunity.ChallengesError.VersionNotUpToDate, String.Empty );
				return;
			} // End if
			if (String.IsNullOrEmpty( Access.SessionId )) {
				failDelegate( BRATEVELCommunity.ChallengesError.SessionIdNotSet, "AcceptChallenge");
				return;
			} // End if
			
			RPCChallengesCallbacks callbacks = new RPCChallengesCallbacks(successDelegate, failDelegate);
			BRATEVELWebService.SuccessDelegate onSuccess = delegate(JSONObject serverResponse, System.Object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
				// Same pattern as CancelChallenge: specific codes first, each followed by a
				// return, then the generic handling.
				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_CID_NOT_EXIST) {
					failDelegate(BRATEVELCommunity.ChallengesError.ChallengeIdentifierDoesNotExist, errorMessage);
					return;
				} // End if
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_CANNOT_ACCEPT) {
					failDelegate(BRATEVELCommunity.ChallengesError.CannotAccept, errorMessage);
					return;
				}
				
				OnWebServiceSuccess(serverResponse, userData);
			}; // End delegate
			
			object[] args = new object[] 
			{
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,				Access.SessionId,
				BRATEVELCommunityServerConstants.CHALLENGE_ID,				challengeId,
			};
			
			Access.WebService.Call("accept_challenge", onSuccess, OnWebServiceFail, callbacks, args);
		} // End AcceptChallenge
		
		
		/// <summary>
		/// Updates the ongoing challenge with the specified identifier to the specified status.
		/// </summary>
		/// <param name="challengeId">Challenge identifier.</param>
		/// <param name="status">Challenge status.</param>
		/// <param name="successDelegate">
		/// On call success, this delegate will be called.</param>
		/// <param name="failDelegate">On fail, this delegate will be called.</param>
		public void CompleteChallenge(string challengeId, string status, BRATEVELCommunitySuccessDelegate successDelegate, BRATEVELCommunity.ChallengesFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate) {
				failDelegate( BRATEVELCommunity.ChallengesError.VersionNotUpToDate, String.Empty );
				return;
			} // End if
			if (String.IsNullOrEmpty( Access.SessionId )) {
				failDelegate( BRATEVELCommunity.ChallengesError.SessionIdNotSet, "CompleteChallenge");
				return;
			} // End if
			
			RPCChallengesCallbacks callbacks = new RPCChallengesCallbacks(successDelegate, failDelegate);
			BRATEVELWebService.SuccessDelegate onSuccess = delegate(JSONObject serverResponse, System.Object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
				// Same pattern as CancelChallenge: specific codes first, each followed by a
				// return, then the generic handling.
				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_CID_NOT_EXIST) {
					failDelegate(BRATEVELCommunity.ChallengesError.ChallengeIdentifierDoesNotExist, errorMessage);
					return;
				} // End if
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_WRONG_STATUS) {
					failDelegate(BRATEVELCommunity.ChallengesError.WrongStatus, errorMessage);
					return;
				} // End if
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_CANNOT_ACCESS) {
					failDelegate(BRATEVELCommunity.ChallengesError.CannotAccess, errorMessage);
					return;
				}
				
				OnWebServiceSuccess(serverResponse, userData);
			}; // End delegate
			
			object[] args = new object[] 
			{
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,				Access.SessionId,
				BRATEVELCommunityServerConstants.CHALLENGE_ID,				challengeId,
				BRATEVELCommunityServerConstants.CHALLENGE_STATUS, 			status
			};
			Access.WebService.Call("complete_challenge", onSuccess, OnWebServiceFail, callbacks, args);
		} // End CompleteChallenge
		
		
		/// <summary>
		/// Nudge the specified opponent.
		/// </summary>
		/// <param name="challengeId">Challenge identifier.</param>
		/// <param name="successDelegate">
		/// On call success, this delegate will be called.</param>
		/// <param name="failDelegate">On fail, this delegate will be called.</param>
		public void Nudge(string challengeId, BRATEVELCommunitySuccessDelegate successDelegate, BRATEVELCommunity.ChallengesFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate) {
				failDelegate( BRATEVELCommunity.ChallengesError.VersionNotUpToDate, String.Empty );
				return;
			} // End if
			if (String.IsNullOrEmpty( Access.SessionId )) {
				failDelegate( BRATEVELCommunity.ChallengesError.SessionIdNotSet, "Nudge");
				return;
			} // End if
			
			RPCChallengesCallbacks callbacks = new RPCChallengesCallbacks( successDelegate, failDelegate);
			// The second parameter is the userData object passed to Call, here named serverData.
			// It must be forwarded unchanged so that OnWebServiceSuccess can cast it.
			BRATEVELWebService.SuccessDelegate onSuccess = delegate(JSONObject serverResponse, System.Object serverData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
				// Unlike the other calls, Nudge has no ERROR_CHALLENGES_CID_NOT_EXIST mapping, so
				// that code reaches the caller as ServerError.
				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_CANNOT_NUDGE_A_CHALLENGER) {
					failDelegate( BRATEVELCommunity.ChallengesError.CannotNudgeAChallanger, errorMessage );
					return;
				}
				else if (errorMessage == BRATEVELCommunityServerConstants.ERROR_CHALLENGES_NOTHING_TO_NUDGE) {
					failDelegate( BRATEVELCommunity.ChallengesError.NothingToNudge, errorMessage );
					return;
				}
				
				OnWebServiceSuccess(serverResponse, serverData);
			}; // End delegate
			
			object[] args = new object[] 
			{
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,				Access.SessionId,
				BRATEVELCommunityServerConstants.CHALLENGE_ID,				challengeId,
			};
			
			Access.WebService.Call("nudge", onSuccess, OnWebServiceFail, callbacks, args);
		} // End Nudge
		
		
		/// <summary>
		/// Returns the challenges count.
		/// </summary>
		/// <param name="successDelegate">On success, this delegate is called with the specified number of open challenges.</param>
		/// <param name="failDelegate">On fail, this delegate is called.</param>
		public void GetNumberOfChallenges(BRATEVELCommunity.GetNumberOfChallengesSuccessDelegate successDelegate, BRATEVELCommunity.ChallengesFailDelegate failDelegate)
		{
			if (Access.VersionStatus != VersionStatus.UpToDate) {
				failDelegate( BRATEVELCommunity.ChallengesError.VersionNotUpToDate, String.Empty );
				return;
			} // End if
			if (String.IsNullOrEmpty( Access.SessionId )) {
				failDelegate( BRATEVELCommunity.ChallengesError.SessionIdNotSet, "GetNumberOfChallenges");
				return;
			} // End if
			
			// SuccessDelegate stays null because successDelegate takes an int and is called from
			// the closure directly. Do not forward this response to OnWebServiceSuccess.
			RPCChallengesCallbacks callbacks = new RPCChallengesCallbacks(null, failDelegate);
			BRATEVELWebService.SuccessDelegate onSuccess = delegate(JSONObject serverResponse, System.Object userData)
			{
				string errorMessage = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
				if (errorMessage == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING) {
					failDelegate(BRATEVELCommunity.ChallengesError.ParametersMissing, errorMessage); 
				} // End if
				else if (errorMessage == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					// A missing count field is a server error rather than zero, so successDelegate
					// never receives an invented value.
					if (!(serverResponse.HasField(BRATEVELCommunityServerConstants.CHALLENGES_COUNT))) {
						failDelegate(BRATEVELCommunity.ChallengesError.ServerError, "Server did not return the number of challenges!"); 
						return;
					} // End if
					
					// The cast truncates toward zero, so 4.0 gives 4 and 4.7 would give 4. The
					// local is named score but holds the challenge count.
					int score = (int)JSONObject.GetNumber(serverResponse.GetField(BRATEVELCommunityServerConstants.CHALLENGES_COUNT));
					successDelegate(score);
				}
				else
				{
					failDelegate(BRATEVELCommunity.ChallengesError.ServerError, errorMessage);
				} // End if-else
			}; // End delegate
			
			object[] args = new object[] 
			{
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,				Access.SessionId,
			};
			
			Access.WebService.Call("get_number_of_challenges", onSuccess, OnWebServiceFail, callbacks, args);
		}
	} // End RPCChallenges
} // End namespace
