global using static Com.BRATEVEL.UnityLib.Community.BRATEVELCommunity;
using System;
using System.Collections;
using UnityEngine;

namespace Com.BRATEVEL.UnityLib.Community
{
	/// <summary>
	/// Members take the values 0, 1, 2 in declaration order. Inserting a member mid-list renumbers
	/// every later one, so append new codes at the end if values are ever stored or sent as
	/// integers.
	/// </summary>
	public enum AuthenticationError
	{
		ServerError,                 // All unknown 500 web errors.
        ServerTimeout,               // 500 http timeout errors.
		VersionNotUpToDate,          // Version not up to date. 
		SessionIdNotSet,             // Session ID is not set. 
		ParametersMissing,           // Parameters are missing in the request, 
		InvalidAccessToken,          // Facebook access token is not valid, 
		InvalidFacebookId,           // Facebook id is not valid.
		InvalidJSON,                 // Error occured when parsing the web response.
		FacebookIdAlreadyExists,     // This facebook account is already registered in the server.
		FacebookIdDoesNotExist,	     // Facebook account is not found in the server.
		UserIdAlreadyExists,		 // Creation of userId is not success because userId already exists.
		GameVersionDoesNotExist,     // Game version does not exist.
		NoStatsForGame,
	}

	public partial class BRATEVELCommunity {
	/// <summary>
	/// Unlike the sibling enums, this is nested in BRATEVELCommunity. The global using static at
	/// the top of this file lets every file name it and the delegates below without the class
	/// prefix.
	/// </summary>
	public enum ChallengesError
    {
		ServerError,                 // All unknown 500 web errors.
        ServerTimeout,               // 500 http timeout errors.
		VersionNotUpToDate,          // Version not up to date. 
		SessionIdNotSet,             // Session ID is not set. 
		ParametersMissing,           // Parameters are missing in the request, 
		InvalidJSON,                 // Error occured when parsing the web response.
		ChallengeIdentifierDoesNotExist,		// Cannot find a challenge with the specified identifier.
		CannotAccept,				// Can't accept the challenge.
		CannotCancel,				// Can't cancel the challenge.
		CannotReject,               // Can't reject the challenge.
		CannotAccess,				// Doesn't have access to the challenge.
		OpponentNotExist,			// Opponent you are trying to challenge does not exist.
		AlreadyAccepted,			// Already accepted.
		NotCompleted,				// The challenge is not yet completed,
		WrongStatus,				// Wrong challenge status.
        CannotNudgeAChallanger,
        NothingToNudge
    }
	public delegate void AddChallengeSuccessDelegate(string challengeId);
	public delegate void ChallengesFailDelegate(ChallengesError error, string message);
	/// <summary>
	/// Challenges sent to an opponent and challenges received from one arrive as two separate
	/// lists, with a time value alongside.
	/// </summary>
	public delegate void GetChallengesSuccessDelegate(System.Collections.Generic.IList<Challenge> challengeToOpponentList, System.Collections.Generic.IList<Challenge> challengeFromOpponentList, System.DateTime time);
	public delegate void GetNumberOfChallengesSuccessDelegate(int numChallenges);
	}
	
	/// <summary>
	/// Shared names such as ServerError keep the same position here, but not in every error enum;
	/// see BRATEVELCommunityError.
	/// </summary>
	public enum FriendsError
    {
		ServerError,                 // All unknown 500 web errors.
        ServerTimeout,               // 500 http timeout errors.
		VersionNotUpToDate,          	// Version not up to date.
		SessionIdNotSet,             	// Session ID is not set.
		ParametersMissing,           	// Parameters are missing in the request. 
		InvalidJSON,		         	// Error occured when parsing the web response.
		InvalidFacebookAccount,      	// The specified facebook account is not registered in the DRW server.
		NoFriendRequests,			 	// Player did not specified any friend list.
		NoFriendRelationshipToUser,		// Don't have permission to confirm friend request.
		NoFriendWithId,          	 	// Can't find a friend with the specified id.
		InvalidFriendType,              // friendType is not valid.
    }
	
	public enum GameItemError
    {
		ServerError,                 // All unknown 500 web errors.
        ServerTimeout,               // 500 http timeout errors.
		VersionNotUpToDate,          // Version not up to date. 
		SessionIdNotSet,             // Session ID is not set. 
		ParametersMissing,           // Parameters are missing in the request,
		NoItemWithId,                // No game item with the specified id.
		InvalidJSON,		         // Error occured when parsing the web response.
		NoGameStatsForUser,          // No game stats for the specified user.
		ItemUserDoesNotExist,		 // User with the specified FB Id does not exist.
		InconsistentGetItemByRankResult
    }
	
	public enum LeaderboardsError {
		ServerError,                 			// All unknown 500 web errors.
        ServerTimeout,               			// 500 http timeout errors.
		VersionNotUpToDate,          			// Version not up to date. 
		SessionIdNotSet,             			// Session ID is not set. 
		ParametersMissing,           			// Parameters are missing in the request,
		InvalidJSON,               				// Error occured when parsing the web response.
		InvalidLeaderboardId,             		// Leaderboard ID does not exist. 
		InvalidFacebookAccount,      			// Facebook account does not exist.
	}
	
	public enum ProfileError
    {
		ServerError,                 // All unknown 500 web errors.
        ServerTimeout,               // 500 http timeout errors.
		VersionNotUpToDate,          // Version not up to date. 
		SessionIdNotSet,             // Session ID is not set. 
		ParametersMissing,           // Parameters are missing in the request,
		InvalidJSON,		         // Error occured when parsing the web response.
	}
	
	/// <summary>
	/// UpToDate is 0 and so is the default of an unset field. Unknown (2) has to be assigned
	/// explicitly.
	/// </summary>
	public enum VersionStatus
    {
		UpToDate,
		NotUpToDate,
		Unknown,
	}
	
	/// <summary>
	/// This enum has only three members. SessionIdNotSet is 2 here but 3 in the other error enums,
	/// so convert between them by name rather than by integer cast.
	/// </summary>
	public enum BRATEVELCommunityError
    {
		ServerError,                 // All unknown 500 web errors.
        ServerTimeout,               // 500 http timeout errors.
		SessionIdNotSet,             // Session ID is not set. 
	}
	
	public delegate void AddFriendsSuccessDelegate(int numFriendsAdded);
	public delegate void AuthenticateSuccessDelegate(string bratevelId);
	/// <summary>
	/// Each fail delegate pairs an area-specific error enum with a free-text message.
	/// </summary>
	public delegate void AuthenticationFailDelegate(AuthenticationError error, string message);
	public delegate void CheckGameVersionSuccessDelegate(bool isUpToDate, string message, string url);
	public delegate void ConfirmFriendRequestSuccessDelegate(bool isConfirmed);
	public delegate void FriendsFailDelegate(FriendsError error, string message);
	public delegate void GameItemFailDelegate(GameItemError error, string message);
	public delegate void GetEstimatedLeaderboardsByIdsSuccessDelegate(System.Collections.Generic.IList<Leaderboard> leaderboard);
	public delegate void GetFriendListSuccessDelegate(System.Collections.Generic.IList<string> friends);
	public delegate void GetGameItemListSuccessDelegate(System.Collections.Generic.IList<GameItem> gameItems);
	public delegate void GetGameItemSuccessDelegate(GameItem gameItem);
	public delegate void GetGameStatsSuccessDelegate(GameStats gameStats);
	/// <summary>
	/// The outer list holds one inner list of entries per user.
	/// </summary>
	public delegate void GetLeaderboardRecordsForUsersSuccessDelegate(System.Collections.Generic.IList<System.Collections.Generic.IList<LeaderboardTableEntry>> leaderboardRecordsPerUser);
	public delegate void GetLeaderboardsByTimestampSuccessDelegate(System.Collections.Generic.IList<Leaderboard> leaderboards, System.DateTime serverTimestamp);
	/// <summary>
	/// This counterpart of the delegate above takes no arguments, so it carries no leaderboards or
	/// timestamp.
	/// </summary>
	public delegate void GetLeaderboardsByTimestampUpToDateSuccessDelegate();
	public delegate void GetOpponentGameProfileListSuccessDelegate(System.Collections.Generic.IList<OpponentGameProfile> profiles);
	public delegate void GetUserProfileListSuccessDelegate(System.Collections.Generic.IList<Profile> profiles);
	public delegate void GetUsersByLeaderboardSuccessDelegate(System.Collections.Generic.IList<string> users);
	public delegate void GetUserProfileSuccessDelegate(Profile profile);
	public delegate void HasLeaderboardRefreshedSuccessDelegate(bool hasRefreshed);
	public delegate void IsLastSessionSuccessDelegate(bool isLastSession);
	public delegate void LeaderboardsFailDelegate(LeaderboardsError error, string message);
	public delegate void ProfileFailDelegate(ProfileError error, string message);
	public delegate void SetGameItemSuccessDelegate( GameItem gameItem );
	public delegate void BRATEVELCommunityFailDelegate(BRATEVELCommunityError error, string message);
	public delegate void BRATEVELCommunitySuccessDelegate();
}
