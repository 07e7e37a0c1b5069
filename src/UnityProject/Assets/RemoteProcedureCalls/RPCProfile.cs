using System;
using System.Collections.Generic;
using Com.BRATEVEL.UnityLib.Community;
using Com.BRATEVEL.UnityLib.Util;

namespace Com.BRATEVEL.UnityLib.Community.RemoteProcedureCalls {

  /// <summary>
  /// RPCProfile wraps the profile calls
  /// </summary>
  public class RPCProfile {
    /// <summary>
    /// Boxed into the web service's userData and unboxed in OnWebServiceFail. Any other userData
    /// type makes that cast throw InvalidCastException. Both calls below leave SuccessDelegate null
    /// because a closure handles the success path.
    /// </summary>
    private struct RPCProfileCallbacks {
      public BRATEVELCommunitySuccessDelegate SuccessDelegate;
      public ProfileFailDelegate FailDelegate;

      public RPCProfileCallbacks(BRATEVELCommunitySuccessDelegate successDelegate,
                                  ProfileFailDelegate failDelegate) {
        SuccessDelegate = successDelegate;
        FailDelegate = failDelegate;
      }
    }

    public RPCProfile(CommunityAccess access) {
      Access = access;
    }

    public CommunityAccess Access { get; set; }

    /// <summary>
    /// Occurs when the web service successfully communicates with the server.
    /// </summary>
    /// <param name='serverResponse'>
    /// Server response.
    /// </param>
    private void OnWebServiceSuccess(JSONObject serverResponse, object userData) {
      string serverError = JSONObject.GetString(serverResponse.GetField( BRATEVELCommunityServerConstants.ERROR_PARAM));
      RPCProfileCallbacks rpcProfileCallbacks = (RPCProfileCallbacks)userData;

      if (serverError == BRATEVELCommunityServerConstants.NO_ERROR) {
        rpcProfileCallbacks.SuccessDelegate.Invoke();
      }
      else {
        if (serverError == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING) {
          rpcProfileCallbacks.FailDelegate.Invoke(ProfileError.ServerError, serverError);
        }
      }
    }

    /// <summary>
    /// Transport failures: logs first, then maps a timeout to ProfileError.ServerTimeout and every
    /// other code to ProfileError.ServerError, passing errorMessage through.
    /// </summary>
    private void OnWebServiceFail(BRATEVELWebService.ErrorCode error, string errorMessage, object userData) {
      BRATEVELWebService.LogWebServiceError(error, errorMessage);

      RPCProfileCallbacks rpcProfileCallbacks = (RPCProfileCallbacks)userData;

      if (error == BRATEVELWebService.ErrorCode.ServerTimeout) {
        rpcProfileCallbacks.FailDelegate.Invoke(ProfileError.ServerTimeout, errorMessage);
      }
      else {
        rpcProfileCallbacks.FailDelegate.Invoke(ProfileError.ServerError, errorMessage);
      }
    }

    /// <summary>
    /// Both guards below call failDelegate synchronously and return before any request is made, so
    /// failDelegate can run before this method returns. The version is checked before the session.
    /// </summary>
    public void GetGameProfileFromOpponentList(
                                        IList<string> userIds,
                                        GetOpponentGameProfileListSuccessDelegate successDelegate,
                                        ProfileFailDelegate failDelegate) {
      
      // VERSION STATUS CHECK FIRST
      if (Access.VersionStatus != VersionStatus.UpToDate) {
        failDelegate(ProfileError.VersionNotUpToDate, string.Empty);
        return;
      }

      if (string.IsNullOrEmpty(Access.SessionId)) {
        failDelegate(ProfileError.SessionIdNotSet, "GetProfileFromUser");
        return;
      }

      RPCProfileCallbacks rpcProfileCallbacks = new RPCProfileCallbacks(null, failDelegate);
      // Error texts are checked in this order. Any text other than the three known ones reaches
      // failDelegate as ServerError, with the text as the message.
      BRATEVELWebService.SuccessDelegate successHandler = delegate (JSONObject serverResponse, object userData) {

        // SERVER DESERIALIZED JSON ERROR HANDLING
        string serverError = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
        if (serverError == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON) {
          failDelegate(ProfileError.InvalidJSON, serverError);
        }
        else if (serverError == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING) {
          failDelegate(ProfileError.ParametersMissing, serverError);
        }
        else if (serverError == BRATEVELCommunityServerConstants.NO_ERROR) {

          // A reply with no error but without "infolist" is still reported as a failure, and
          // successDelegate is not called.
          if (!serverResponse.HasField(BRATEVELCommunityServerConstants.PROFILE_INFO_LIST)){
            failDelegate(ProfileError.ServerError, "Server did not return the profile info list field.");
            return;
          }        
          JSONObject profileInfoListObject = serverResponse.GetField(BRATEVELCommunityServerConstants.PROFILE_INFO_LIST);

          IList<OpponentGameProfile> profileList = new List<OpponentGameProfile>();
          foreach (JSONObject profileObject in profileInfoListObject.list) {
            OpponentGameProfile profile = new OpponentGameProfile(profileObject);
            profileList.Add(profile);
          }
          successDelegate(profileList);
        }
        else {
          failDelegate(ProfileError.ServerError, serverError);
        }
      };
      
      // Example: userIds ["a","b"] is sent as {"ulist":[{"user":"a"},{"user":"b"}]}. An empty list
      // sends an empty array. A null list throws NullReferenceException here, after the guards
      // have passed.
      JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
      JSONObject jsonUsers = new JSONObject(JSONObject.Type.ARRAY);

      foreach (string userId in userIds) {
        JSONObject jUser = new JSONObject(JSONObject.Type.OBJECT);
        jUser.AddField(BRATEVELCommunityServerConstants.USERNAME_PARAM, userId);
        jsonUsers.Add(jUser);
      }
      jsonObject.AddField(BRATEVELCommunityServerConstants.PROFILE_USER_LIST, jsonUsers);

      // Alternating key and value: the session id goes under "bratevel_id", and the JSON above, as
      // text, goes under "ulist".
      object[] formFields = new object[] { BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, Access.SessionId,
        BRATEVELCommunityServerConstants.PROFILE_USER_LIST, jsonObject.ToString() };

      this.Access.WebService.Call("get_game_profile_from_users", successHandler, OnWebServiceFail, rpcProfileCallbacks,
          formFields);
    }
    
    /// <summary>
    /// Same request shape, guards and error mapping as GetGameProfileFromOpponentList. Only the
    /// action name and the result type, Profile, differ.
    /// </summary>
    public void GetUserProfileFromUserList(IList<string> userIds, 
                                        GetUserProfileListSuccessDelegate successDelegate, 
                                        ProfileFailDelegate failDelegate) {
      
      // VERSION STATUS CHECK FIRST
      if (Access.VersionStatus != VersionStatus.UpToDate) {
        failDelegate(ProfileError.VersionNotUpToDate, string.Empty);
        return;
      }
      
      if (string.IsNullOrEmpty(Access.SessionId)) {
        failDelegate(ProfileError.SessionIdNotSet, "GetProfileFromUsers");
        return;
      }

      RPCProfileCallbacks rpcProfileCallbacks = new RPCProfileCallbacks(null, failDelegate);
      BRATEVELWebService.SuccessDelegate successHandler = delegate (JSONObject serverResponse, object userData) {
        
        // SERVER DESERIALIZED JSON ERROR HANDLING
        string serverError = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);
        if (serverError == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON) {
          failDelegate(ProfileError.InvalidJSON, serverError);
        }
        else if (serverError == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING) {
          failDelegate(ProfileError.ParametersMissing, serverError);
        }
        else if (serverError == BRATEVELCommunityServerConstants.NO_ERROR) {
          
          if (!serverResponse.HasField(BRATEVELCommunityServerConstants.PROFILE_INFO_LIST)){
            failDelegate(ProfileError.ServerError, "Server did not return the profile info list field.");
            return;
          }         
          JSONObject profileInfoListObject = serverResponse.GetField(BRATEVELCommunityServerConstants.PROFILE_INFO_LIST);
          
          IList<Profile> profileList = new List<Profile>();
          foreach (JSONObject profileObject in profileInfoListObject.list) {
            Profile profile = new Profile(profileObject);
            profileList.Add(profile);
          }
          successDelegate(profileList);
        }
        else {
          failDelegate(ProfileError.ServerError, serverError);
        }
      };
      
      JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
      JSONObject jsonUsers = new JSONObject(JSONObject.Type.ARRAY);
      
      foreach (string userId in userIds) {
        JSONObject jUser = new JSONObject(JSONObject.Type.OBJECT);
        jUser.AddField(BRATEVELCommunityServerConstants.USERNAME_PARAM, userId);
        jsonUsers.Add(jUser);
      }
      jsonObject.AddField(BRATEVELCommunityServerConstants.PROFILE_USER_LIST, jsonUsers);

      object[] formFields = new object[] { BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, Access.SessionId,
        BRATEVELCommunityServerConstants.PROFILE_USER_LIST, jsonObject.ToString() };

      this.Access.WebService.Call("get_user_profile_from_users", successHandler, OnWebServiceFail, rpcProfileCallbacks,
          formFields);
    }
  }
}
