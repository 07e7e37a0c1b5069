/*
 * Gives a game one object through which it reaches the community server. Most public methods hand
 * their arguments and the caller's success and fail delegates straight to one of six service
 * objects (authentication, game items, friends, leaderboards, challenges and profile) and return
 * nothing themselves. The services are created on first use from a shared CommunityAccess, which
 * carries the web service, game id, an id slot that starts as null, and the version status.
 * Authenticate replaces that access with one holding the returned id and hands it to every service
 * before the caller's success delegate runs. The static methods take a CommunityAccess directly
 * and work without an instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Com.BRATEVEL.UnityLib.Util;
using Com.BRATEVEL.UnityLib.Community.RemoteProcedureCalls;

#pragma warning disable 1591

namespace Com.BRATEVEL.UnityLib.Community {
  /// <summary>
  /// BRATEVELCommunity is the main interface to the BRATEVEL server, providing convenient
  /// game developer methods for the use of the game. Wrapper functions are
  /// provided for RPC functionality, including:
  /// - Game Item Services
  /// - Friends Services
  /// - Leaderboard Services
  /// 
  /// Everything returned in the callback happens on the main Unity Thread.
  /// You don't have to use MainThreadBroadcaster.Instance.Enqueue in any callback
  /// </summary>
  public partial class BRATEVELCommunity {
    /// <summary>
    /// The explicit numbers fix each member's integer value, so reordering members or inserting new
    /// ones does not shift the value of an existing one. AddFriends passes the chosen value through
    /// to the friends service unchanged.
    /// </summary>
    public enum OnlineServiceType : int {
      Facebook = 0,
      Twitter = 1,
      User = 2,
      Email = 3
    };

    /// <summary>
    /// Built in either constructor and given to the first access. Authenticate later takes the web
    /// service from the current access, not from this field.
    /// </summary>
    private BRATEVELWebService webService;
    private BRATEVELWebService webServiceOffline;

    /// <summary>
    /// The access shared by all services. Both constructors set this field directly with null in
    /// the id slot; afterwards it is replaced only through the Access setter, which Authenticate
    /// uses.
    /// </summary>
    private CommunityAccess access;

    /// <summary>
    /// Each service field stays null until its property getter is first read. That getter builds
    /// the service from whatever the access field holds at that moment, and later reads return the
    /// same object.
    /// </summary>
    private RPCAuthentication authenticationService;
    private RPCGameItems gameItemsService;
    private RPCFriends friendsService;
    private RPCLeaderboards leaderboardsService;
    private RPCChallenges challengesService;
    private RPCProfile profileService;

    /// <summary>
    /// Records the game id and version status and builds the first access with no id. Until
    /// Authenticate succeeds, every service is therefore built from an access whose id slot is
    /// null.
    /// </summary>
    public BRATEVELCommunity(string url,
                        string theGameId,
                        VersionStatus versionStatus) {
      webService = new BRATEVELWebService(url);

      GameId = theGameId;
      VersionStatus = versionStatus;

      this.access = new CommunityAccess(webService, GameId, null, versionStatus);
    }

    /// <summary>
    /// Does the same as the other constructor, but sets the version status to
    /// VersionStatus.Unknown.
    /// </summary>
    public BRATEVELCommunity(string url,
                        string theGameId) {
      webService = new BRATEVELWebService(url);

      GameId = theGameId;
      VersionStatus = VersionStatus.Unknown;

      // Passes the property, which already holds Unknown at this point, so both constructors leave
      // the same kind of state behind.
      this.access = new CommunityAccess(webService, GameId, null, VersionStatus);
    }
  
    private CommunityAccess Access {
      get {
        return access;
      }
      set {
        // The field must change before the getters below run. A getter that creates its service
        // here builds it from this field, so the new service also gets the new access. Assigning
        // through the getters also means all six services exist once the setter returns.
        access = value;
        AuthenticationService.Access = access;
        ChallengesService.Access = access;
        FriendsService.Access = access;
        GameItemsService.Access = access;
        LeaderboardsService.Access = access;
		ProfileService.Access = access;
      }
    }
  
    public string GameId{ get; private set;}
    
    /// <summary>
    /// The first read creates the service from the access field, not the Access property. Later
    /// reads return the same instance until DestroyRPCs sets the field back to null.
    /// </summary>
    private RPCAuthentication AuthenticationService { 
      get {
        if (authenticationService == null) {
          authenticationService = new RPCAuthentication(access);
        }
        return authenticationService;
      }
    }
  
    private RPCGameItems GameItemsService { 
      get {
        if (gameItemsService == null) {
          gameItemsService = new RPCGameItems(access);
        }
        return gameItemsService;
      }
    }

    private RPCFriends FriendsService {
      get {
        if (friendsService == null) {
          friendsService = new RPCFriends(access);
        }
        return friendsService;
      }
    }
    
    private RPCLeaderboards LeaderboardsService {
      get {
        if (leaderboardsService == null) {
          leaderboardsService = new RPCLeaderboards(access);
        }
        return leaderboardsService;
      }
    }
    
    private RPCChallenges ChallengesService {
      get {
        if (challengesService == null) {
          challengesService = new RPCChallenges(access);
        }
        return challengesService;
      }
    }

    private RPCProfile ProfileService {
      get {
        if (profileService == null) {
          profileService = new RPCProfile(access);
        }
        return profileService;
      }
    }
    

    /// <summary>
    /// Returns whatever the current access reports. Authenticate swaps in a new access, so values
    /// read before and after a successful Authenticate come from different CommunityAccess objects.
    /// </summary>
    public string GetSessionId() {
      return access.SessionId;
    }

    /// <summary>
    /// Set only by the constructors. Authenticate copies the version status from the current
    /// access, not from this property.
    /// </summary>
    public VersionStatus VersionStatus { get; private set;}


    #region Community Authentication

    /// <summary>
    /// Static and given its access explicitly, so it can run before any BRATEVELCommunity exists,
    /// or with an access other than this object's.
    /// </summary>
    public static void OnlineCheck(CommunityAccess communityAccess,
									BRATEVELCommunitySuccessDelegate successDelegate,
									AuthenticationFailDelegate failDelegate) {
      RPCAuthentication.OnlineCheck(communityAccess, successDelegate, failDelegate);
    }

    /// <summary>
    /// Besides the access, the session id, token, udid and game id are all passed in explicitly, so
    /// the caller chooses which session is checked.
    /// </summary>
    public static void IsLastSession(CommunityAccess communityAccess,
                                     string sessionId,
                                     string token,
                                     string udid,
                                     string gameId,
                                     IsLastSessionSuccessDelegate successDelegate,
                                     AuthenticationFailDelegate failDelegate) {

      RPCAuthentication.IsLastSession(communityAccess, 
                                      sessionId, 
                                      token, 
                                      udid,
                                      gameId,
                                      successDelegate, 
                                      failDelegate);
    }

    /// <summary>
    /// Passes the caller's delegates through unchanged. Unlike Authenticate, it does not replace
    /// the access, so the services keep their current access afterwards.
    /// </summary>
    public void CreateProfile(string facebookId, 
                              string facebookAuthenticationToken,
                              string userId,
                              BRATEVELCommunitySuccessDelegate successDelegate, 
                              AuthenticationFailDelegate failDelegate) {

      AuthenticationService.CreateProfile(facebookId, 
                                         facebookAuthenticationToken,
                                         userId,
                                         successDelegate,
                                         failDelegate);
    }
    
    public void GetProfile(GetUserProfileSuccessDelegate successDelegate, 
                           AuthenticationFailDelegate failDelegate) {

      // Like most wrappers here, it returns at once; the result arrives later through one of the
      // two delegates.
      AuthenticationService.GetProfile(successDelegate, failDelegate);
    }

    public void Authenticate(string facebookId,
                             string facebookAuthenticationToken,
                             AuthenticateSuccessDelegate successDelegate,
                             AuthenticationFailDelegate failDelegate) {

      // When we authenticate, we also need to update the Access so all the services
      // know about the new session id and user id
      AuthenticateSuccessDelegate authSuccessDelegate = delegate(string bratevelId) {
        // Builds a new access instead of altering the old one. It copies the web service, game id
        // and version status from the current access and puts the returned id in the third slot.
        // Assigning through Access then hands the new access to every service.
        Access = new CommunityAccess(Access.WebService, Access.GameId, bratevelId, Access.VersionStatus);
        // The caller's delegate runs only after the swap, so code inside it already sees the new
        // access. A path that invokes only failDelegate never reaches this wrapper and leaves the
        // old access in place.
        successDelegate(bratevelId);
      };

      // The wrapper, not the caller's delegate, goes to the service; that is what ties the access
      // swap to a successful reply.
      AuthenticationService.Authenticate(facebookId,
                                         facebookAuthenticationToken,
                                         authSuccessDelegate,
                                         failDelegate);
    }
    
    public void SetProfile(Profile profile,
                           BRATEVELCommunitySuccessDelegate successDelegate, 
                           AuthenticationFailDelegate failDelegate) {

      AuthenticationService.SetProfile(profile, successDelegate, failDelegate);
    }

    public void SetIsPlayerSubscribedToNewsletter(bool isSubscribed,
                                           BRATEVELCommunitySuccessDelegate successDelegate, 
                                           AuthenticationFailDelegate failDelegate) {

      AuthenticationService.SetIsPlayerSubscribedToNewsletter(isSubscribed, successDelegate, failDelegate);
    }

    public void GetGameStats(
                          GetGameStatsSuccessDelegate successDelegate, 
                          AuthenticationFailDelegate failDelegate) {

      AuthenticationService.GetGameStats(successDelegate, failDelegate);
    }

    public void SetGameStats(GameStats gameStats,
                          BRATEVELCommunitySuccessDelegate  successDelegate, 
                          AuthenticationFailDelegate failDelegate) {

      AuthenticationService.SetGameStats(gameStats, successDelegate, failDelegate);
    }

    /// <summary>
    /// Static like OnlineCheck. The game id is passed separately from the access, so a version can
    /// be checked for a game id other than the one the access holds.
    /// </summary>
    public static void CheckGameVersion(CommunityAccess communityAccess,
                                        string gameId,
                                        string platform,
                                        string version,
                                        CheckGameVersionSuccessDelegate successDelegate,
                                        AuthenticationFailDelegate failDelegate) {

      RPCAuthentication.CheckGameVersion(communityAccess, gameId, platform, version, successDelegate, failDelegate);
    }
    #endregion

    
    #region Game Items
    public void GetGameItem(string itemId,
                            GetGameItemSuccessDelegate successDelegate,
                            GameItemFailDelegate failDelegate) {

      GameItemsService.GetGameItem(itemId, successDelegate, failDelegate);
    }
    
    public void SetGameItem(
                            GameItem gameItem,
                            SetGameItemSuccessDelegate successDelegate,
                            GameItemFailDelegate failDelegate) {

      GameItemsService.SetGameItem(gameItem, successDelegate, failDelegate);
    }
    
    public void GetAllGameItems(GetGameItemListSuccessDelegate successDelegate,
                                GameItemFailDelegate failDelegate) {

      GameItemsService.GetAllGameItems(successDelegate, failDelegate);
    }
    
    /// <summary>
    /// Unlike GetGameItem, this takes the other user's id explicitly, so an item can be read for
    /// someone other than the authenticated user.
    /// </summary>
    public void GetGameItemByUser(string userId, 
                                  string itemId,
                                  GetGameItemSuccessDelegate successDelegate,
                                  GameItemFailDelegate failDelegate) {

      GameItemsService.GetGameItemByUser(userId, itemId, successDelegate, failDelegate);
    }
    
    public void DeleteGameItem(string itemId,
                               BRATEVELCommunitySuccessDelegate successDelegate,
                               GameItemFailDelegate failDelegate) {

      GameItemsService.DeleteGameItem(itemId, successDelegate, failDelegate);
    }
    
    /// <summary>
    /// The item type string is forwarded unchanged, and the matching items arrive as a list through
    /// successDelegate.
    /// </summary>
    public void GetFriendsItemsByType(string itemType, 
                                      GetGameItemListSuccessDelegate successDelegate,
                                      GameItemFailDelegate failDelegate) {

      GameItemsService.GetFriendsItemsByType(itemType, successDelegate, failDelegate);
    }
    
    public void GetAllGameItemsFromUserId(
                                        string userId, 
                                        GetGameItemListSuccessDelegate successDelegate,
                                        GameItemFailDelegate failDelegate) {

      GameItemsService.GetAllGameItemsFromUserId(userId, successDelegate, failDelegate);
    }
    #endregion
    
    
    #region Friends
    /// <summary>
    /// The type and the id list are forwarded unchanged; the outcome arrives through
    /// successDelegate or failDelegate.
    /// </summary>
    public void AddFriends(OnlineServiceType type, 
                           IList<string> friendIdList,
                           AddFriendsSuccessDelegate successDelegate, 
                           FriendsFailDelegate failDelegate) {

      FriendsService.AddFriends(type, friendIdList, successDelegate, failDelegate);
    }

    public void GetAllFriendRequests(GetFriendListSuccessDelegate successDelegate, 
                                     FriendsFailDelegate failDelegate) {

      FriendsService.GetAllFriendRequests(successDelegate, failDelegate);
    }

    public void GetAllFriends(GetFriendListSuccessDelegate successDelegate, 
                              FriendsFailDelegate failDelegate) {

      FriendsService.GetAllFriends(successDelegate, failDelegate);
    }

    /// <summary>
    /// One call covers both outcomes: willAccept tells the friends service whether to accept or
    /// decline the request from userId.
    /// </summary>
    public void ConfirmFriendRequest(
                         string userId,
                         bool willAccept,
                         ConfirmFriendRequestSuccessDelegate successDelegate,
                         FriendsFailDelegate failDelegate) {

      FriendsService.ConfirmFriendRequest(userId, willAccept, successDelegate, failDelegate);
    }
    #endregion
    
    
    #region Leaderboards
    /// <summary>
    /// Takes two success delegates, and the service decides which one to invoke. The caller has to
    /// handle both, as well as failDelegate.
    /// </summary>
    public void GetAllLeaderboardsByTimestamp(DateTime timestamp,
              GetLeaderboardsByTimestampSuccessDelegate successDelegate,
              GetLeaderboardsByTimestampUpToDateSuccessDelegate upToDateSuccessDelegate,
              LeaderboardsFailDelegate failDelegate) {

      LeaderboardsService.GetAllLeaderboardsByTimestamp(timestamp, successDelegate, upToDateSuccessDelegate, failDelegate);
    }

    public void SetAllLeaderboards(IList<LeaderboardTableEntry> leaderboards, 
                                   BRATEVELCommunitySuccessDelegate successDelegate,
                                   LeaderboardsFailDelegate failDelegate) {
      LeaderboardsService.SetAllLeaderboards(leaderboards, successDelegate, failDelegate);
    }
    
    /// <summary>
    /// Takes whole leaderboard entries rather than bare ids, so each entry's data goes to the
    /// service along with its id.
    /// </summary>
    public void GetEstimatedLeaderboardsByIds(IList<LeaderboardTableEntry> leaderboardHighScoreEntries, 
                                              GetEstimatedLeaderboardsByIdsSuccessDelegate successDelegate, 
                                              LeaderboardsFailDelegate failDelegate) {

      LeaderboardsService.GetEstimatedLeaderboardsByIds(leaderboardHighScoreEntries, successDelegate, failDelegate);
    }
    
    public void HasLeaderboardRefreshed(DateTime timestamp,
                                        HasLeaderboardRefreshedSuccessDelegate successDelegate,
                                        LeaderboardsFailDelegate failDelegate) {
      LeaderboardsService.HasLeaderboardRefreshed(timestamp, successDelegate, failDelegate);
    }
    
    /// <summary>
    /// Both lists are forwarded as given, so the service receives every pairing of the leaderboard
    /// ids and user ids it chooses to make.
    /// </summary>
    public void GetLeaderboardRecordsForUsers(IList<string> leaderboardIds,
                                              IList<string> userIds,
                                              GetLeaderboardRecordsForUsersSuccessDelegate successDelegate,
                                              LeaderboardsFailDelegate failDelegate) {

      LeaderboardsService.GetLeaderboardRecordsForUsers(leaderboardIds, userIds, successDelegate, failDelegate);
    }
    #endregion


    #region Challenges
    public void AcceptChallenge(
                         string challengeId,
                         BRATEVELCommunitySuccessDelegate successDelegate,
                         ChallengesFailDelegate failDelegate) {

      ChallengesService.AcceptChallenge(challengeId, successDelegate, failDelegate);
    }

    /// <summary>
    /// The challenge data object is passed through as is; this method does not copy or check it.
    /// </summary>
    public void AddChallenge(
                         string opponentUserId,
                         JSONObject jChallengeData,
                         AddChallengeSuccessDelegate successDelegate,
                         ChallengesFailDelegate failDelegate) {

      ChallengesService.AddChallenge(opponentUserId, jChallengeData, successDelegate, failDelegate);
    }

    public void CancelChallenge(
                         string challengeId,
                         BRATEVELCommunitySuccessDelegate successDelegate,
                         ChallengesFailDelegate failDelegate) {

      ChallengesService.CancelChallenge(challengeId, successDelegate, failDelegate);
    }

    public void CloseChallenge(
                         string challengeId,
                         BRATEVELCommunitySuccessDelegate successDelegate,
                         ChallengesFailDelegate failDelegate) {

      ChallengesService.CloseChallenge(challengeId, successDelegate, failDelegate);
    }

    public void RejectChallenge(
                         string challengeId,
                         BRATEVELCommunitySuccessDelegate successDelegate,
                         ChallengesFailDelegate failDelegate) {

      ChallengesService.RejectChallenge(challengeId, successDelegate, failDelegate);
    }

    /// <summary>
    /// The status is passed as a plain string, and the constants define no set of allowed values
    /// for it.
    /// </summary>
    public void CompleteChallenge(
                         string challengeId,
                         string status,
                         BRATEVELCommunitySuccessDelegate successDelegate,
                         ChallengesFailDelegate failDelegate) {

      ChallengesService.CompleteChallenge(challengeId, status, successDelegate, failDelegate);
    }

    public void GetChallenges(
                         GetChallengesSuccessDelegate successDelegate,
                         ChallengesFailDelegate failDelegate) {

      ChallengesService.GetChallenges(successDelegate, failDelegate);
    }

    public void Nudge(
                         string challengeId,
                         BRATEVELCommunitySuccessDelegate successDelegate,
                         ChallengesFailDelegate failDelegate) {

      ChallengesService.Nudge(challengeId, successDelegate, failDelegate);
    }

    public void GetNumberOfChallenges(
                         GetNumberOfChallengesSuccessDelegate successDelegate,
                         ChallengesFailDelegate failDelegate) {

      ChallengesService.GetNumberOfChallenges(successDelegate, failDelegate);
    }
    #endregion


    #region Profile
    /// <summary>
    /// Sits in the Profile region but goes to the leaderboards service, so failures arrive through
    /// a LeaderboardsFailDelegate rather than a ProfileFailDelegate.
    /// </summary>
    public void GetUsersByLeaderboard(string leaderboardId,
                                        GetUsersByLeaderboardSuccessDelegate successDelegate, 
                                        LeaderboardsFailDelegate failDelegate){
      LeaderboardsService.GetUsersByLeaderboard(leaderboardId, successDelegate, failDelegate);
    }

    /// <summary>
    /// The user id list is forwarded unchanged to the profile service, which answers through
    /// successDelegate with a profile list.
    /// </summary>
    public void GetUserProfileFromUserList(IList<string> userIds, 
                                        GetUserProfileListSuccessDelegate successDelegate, 
                                        ProfileFailDelegate failDelegate){
      ProfileService.GetUserProfileFromUserList(userIds, successDelegate, failDelegate);
    }


    public void GetGameProfileFromOpponentList(IList<string> userIds,
                                        GetOpponentGameProfileListSuccessDelegate successDelegate, 
                                        ProfileFailDelegate failDelegate){

      ProfileService.GetGameProfileFromOpponentList(userIds, successDelegate, failDelegate);
    }

    #endregion


    /// <summary>
    /// Reads the value stored under the "error" key and converts it with JSONObject.GetString. The
    /// result can be compared with the error texts in BRATEVELCommunityServerConstants, keeping in
    /// mind that some texts, such as "not exist", belong to more than one constant. serverResponse
    /// must not be null, since GetField is called on it directly.
    /// </summary>
    public static string GetDeserializedJSONServerError(JSONObject serverResponse) {
      return JSONObject.GetString(serverResponse.GetField(BRATEVELCommunityServerConstants.ERROR_PARAM));
    }
    
    /// <summary>
    /// Sets the cached authentication, game item, friend and leaderboard services back to null. The
    /// next read of any of those properties builds a new service from the current access field.
    /// </summary>
    private void DestroyRPCs() {
      authenticationService = null;
      gameItemsService = null;
      friendsService = null;
      leaderboardsService = null;
    }

  }
}
#pragma warning restore 1591
