/*
 * Wraps the friends web-service endpoints behind asynchronous callbacks: adding friends, answering
 * a friend request, and listing friends or pending requests. Each public method first checks the
 * shared CommunityAccess for an up-to-date version and a session id. If either check fails, it
 * reports through failDelegate synchronously and sends nothing. Otherwise it builds a flat
 * name/value parameter array and calls Access.WebService.Call with an endpoint name, a per-call
 * success lambda, the shared OnWebServiceFail, and a callbacks struct as userData. The lambda maps
 * server-reported error strings to FriendsError values, while transport failures reach
 * failDelegate through the struct.
 */
namespace Com.BRATEVEL.UnityLib.Community.RemoteProcedureCalls {
public class RPCFriends
{
	public RPCFriends(CommunityAccess theAccess)
	{
		Access = theAccess;
	}

	/// <summary>
	/// Each public method reads VersionStatus, SessionId and WebService from this object when it
	/// runs, so replacing it affects only calls made afterwards.
	/// </summary>
	public CommunityAccess Access { get; set; }

	/// <summary>
	/// Boxed into the userData argument of each web-service call so the shared handlers can find
	/// the caller's delegates. In this class only FailDelegate is given a real delegate, and
	/// OnWebServiceFail reads it.
	/// </summary>
	private struct RPCFriendsCallbacks
	{
		public BRATEVELCommunitySuccessDelegate	SuccessDelegate;
		public FriendsFailDelegate			FailDelegate;

		public RPCFriendsCallbacks(BRATEVELCommunitySuccessDelegate successDelegate, FriendsFailDelegate failDelegate)
		{
			SuccessDelegate	= successDelegate;
			FailDelegate	= failDelegate;
		}
	};

	/// <summary>
	/// Dispatches on the reply's top-level error string using the delegates carried in userData.
	/// NO_ERROR calls SuccessDelegate, and a missing-parameters code is reported as
	/// FriendsError.ServerError with the raw code as message.
	/// </summary>
	private void OnWebServiceSuccess(JSONObject serverResponse, object userData)
	{
		var error			= JSONObject.GetString(serverResponse.GetField(BRATEVELCommunityServerConstants.ERROR_PARAM));
		var friendsCallbacks= (RPCFriendsCallbacks)userData;

		if (error == BRATEVELCommunityServerConstants.NO_ERROR)
		{
			friendsCallbacks.SuccessDelegate();
		}
		else
		if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
		{
			friendsCallbacks.FailDelegate(FriendsError.ServerError, error);
		}
	}

	/// <summary>
	/// Shared handler for transport-level failures of every friends call. It logs first, then turns
	/// the web-service error code into a FriendsError for the failDelegate packed into userData.
	/// </summary>
	private void OnWebServiceFail(Util.BRATEVELWebService.ErrorCode error, string errorMessage, object userData)
	{
		Util.BRATEVELWebService.LogWebServiceError(error, errorMessage);

		// The cast unboxes a copy of the struct handed to Call; a userData that is not an
		// RPCFriendsCallbacks makes it throw.
		var friendsCallbacks= (RPCFriendsCallbacks)userData;

		// Only a timeout keeps its own category; every other transport error is reported as
		// ServerError, passing the transport message along.
		if (error == Util.BRATEVELWebService.ErrorCode.ServerTimeout)
		{
			friendsCallbacks.FailDelegate(FriendsError.ServerTimeout, errorMessage);
		}
		else
		{
			friendsCallbacks.FailDelegate(FriendsError.ServerError, errorMessage);
		}
	}

	/// <summary>
	/// Sends the ids as one serialized JSON string and reports the server's count of friends added.
	/// The type is sent as its integer enum value.
	/// </summary>
	public void AddFriends(BRATEVELCommunity.OnlineServiceType type, System.Collections.Generic.IList<string> friendIdList, AddFriendsSuccessDelegate successDelegate, FriendsFailDelegate failDelegate)
	{
		// Both guards run before any request is built, so failDelegate may be invoked
		// synchronously from inside this call.
		if (Access.VersionStatus != VersionStatus.UpToDate)
		{
			failDelegate(FriendsError.VersionNotUpToDate, string.Empty);
			return;
		}
		
		if (string.IsNullOrEmpty(Access.SessionId))
		{
			// The message is this method's own name, as in the other guards of this class.
			failDelegate(FriendsError.SessionIdNotSet, "AddFriends");
			return;
		}

		// Success is reported by the lambda below, which captures successDelegate directly. The
		// struct only carries failDelegate for OnWebServiceFail.
		var friendsCallbacks= new RPCFriendsCallbacks(null, failDelegate);

		var onSuccess = new Util.BRATEVELWebService.SuccessDelegate(
			(serverResponse, userData) => {
				// Known error strings map to dedicated FriendsError values; any unrecognised
				// string falls through to ServerError with the raw string as message.
				var error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON)
				{
					failDelegate(FriendsError.InvalidJSON, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_FACEBOOK_ACCOUNT)
				{
					failDelegate(FriendsError.InvalidFacebookAccount, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_FRIEND_TYPE)
				{
					failDelegate(FriendsError.InvalidFriendType, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(FriendsError.ParametersMissing, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					// A NO_ERROR reply without the count field is treated as a server error rather
					// than as zero friends added.
					if (serverResponse.HasField(BRATEVELCommunityServerConstants.FRIEND_NUMBER) == false)
					{
						failDelegate(FriendsError.ServerError, "Server did not provide a field for the number of friends added.");
						return;
					}

					// The JSON number is cast to int, so a fractional value would be truncated
					// toward zero; 2.0 gives 2.
					var friendsAdded = (int)JSONObject.GetNumber(serverResponse.GetField(BRATEVELCommunityServerConstants.FRIEND_NUMBER));

					successDelegate(friendsAdded);
				}
				else
				{
					failDelegate(FriendsError.ServerError, error);
				}
			}
		);

		// Builds a wrapper object whose FRIEND_LIST member is an array holding one object per id,
		// each with the id under USERNAME_PARAM. For ids "a" and "b" that gives two array
		// elements. An empty list yields an empty array, and a null list throws at the foreach.
		var friendListJSONObject = new JSONObject(JSONObject.Type.OBJECT);

		var friendListJSONArray = new JSONObject(JSONObject.Type.ARRAY);

		foreach (var friendToAdd in friendIdList)
		{
			var jsonUser = new JSONObject(JSONObject.Type.OBJECT);
			jsonUser.AddField(BRATEVELCommunityServerConstants.USERNAME_PARAM, friendToAdd);

			friendListJSONArray.Add(jsonUser);
		}

		friendListJSONObject.AddField(BRATEVELCommunityServerConstants.FRIEND_LIST, friendListJSONArray);

		// Entries alternate parameter name and value. The friend list is sent as the wrapper
		// object's serialized text, not as a bare array.
		var urlParms = new object[]
			{
				BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,	Access.SessionId,
				BRATEVELCommunityServerConstants.FRIEND_TYPE,	(int)type,
				BRATEVELCommunityServerConstants.FRIEND_LIST,	friendListJSONObject.ToString(),
			}; // urlParms[]

		Access.WebService.Call(
			"add_friends",
			onSuccess,
			OnWebServiceFail,
			friendsCallbacks,
			urlParms);
	}
	
	/// <summary>
	/// Answers a pending request from userId, sending willAccept as 1 for accept and 0 for decline.
	/// On NO_ERROR successDelegate always receives true; every other outcome goes to failDelegate.
	/// </summary>
	public void ConfirmFriendRequest(string userId, bool willAccept, ConfirmFriendRequestSuccessDelegate successDelegate, FriendsFailDelegate failDelegate)
	{
		if (Access.VersionStatus != VersionStatus.UpToDate)
		{
			failDelegate(FriendsError.VersionNotUpToDate, string.Empty);
			return;
		}
		
		if (string.IsNullOrEmpty(Access.SessionId))
		{
			failDelegate(FriendsError.SessionIdNotSet, "ConfirmFriendRequest");
			return;
		}

		var friendsCallbacks= new RPCFriendsCallbacks(null, failDelegate);

		var onSuccess = new Util.BRATEVELWebService.SuccessDelegate(
			(serverResponse, userData) => {
				var error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				// Relationship and missing-friend codes get their own FriendsError values, and
				// unknown codes become ServerError.
				if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_FACEBOOK_ACCOUNT)
				{
					failDelegate(FriendsError.InvalidFacebookAccount, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_NO_RELATIONSHIP)
				{
					failDelegate(FriendsError.NoFriendRelationshipToUser, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_FRIEND_NOT_EXIST)
				{
					failDelegate(FriendsError.NoFriendWithId, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(FriendsError.ParametersMissing, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					successDelegate(true);
				}
				else
				{
					failDelegate(FriendsError.ServerError, error);
				}
			}
		);

		var urlParms = new object[] {
			BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, 		Access.SessionId,
			BRATEVELCommunityServerConstants.USERNAME_PARAM, 	userId,
			BRATEVELCommunityServerConstants.FRIEND_RESPONSE,	(true == willAccept)? 1 : 0,
		};

		Access.WebService.Call(
			"confirm_friend_request",
			onSuccess,
			OnWebServiceFail,
			friendsCallbacks,
			urlParms);
	}

	/// <summary>
	/// Fetches the ids of pending friend requests and passes them to successDelegate as a
	/// List&lt;string&gt; in the order the server listed them.
	/// </summary>
	public void GetAllFriendRequests(GetFriendListSuccessDelegate successDelegate, FriendsFailDelegate failDelegate)
	{
		if (Access.VersionStatus != VersionStatus.UpToDate)
		{
			failDelegate(FriendsError.VersionNotUpToDate, string.Empty);
			return;
		}

		if (string.IsNullOrEmpty(Access.SessionId))
		{
			failDelegate(FriendsError.SessionIdNotSet, "GetAllFriendRequests");
			return;
		}

		var friendsCallbacks= new RPCFriendsCallbacks(null, failDelegate);

		var onSuccess = new Util.BRATEVELWebService.SuccessDelegate(
			(serverResponse, userData) => {
				var error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				// NO_ERROR is tested first here. The reply must carry the FRIEND_LIST field, or
				// the call fails as ServerError.
				if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					if (!serverResponse.HasField(BRATEVELCommunityServerConstants.FRIEND_LIST))
					{
						failDelegate(FriendsError.ServerError, "Server did not return the friend list field!");
						return;
					}

					var friendListJson = serverResponse.GetField(BRATEVELCommunityServerConstants.FRIEND_LIST);

					var friendRequestsList = new System.Collections.Generic.List<string>();

					// JSON null entries are skipped, so a list of entry, null, entry yields two
					// ids. Each id is read from the entry's USERNAME_PARAM field.
					foreach (var eachFriendJson in friendListJson.list)
					{
						if (JSONObject.Type.NULL == eachFriendJson.type)
						{
							continue;
						}

						var friendId = JSONObject.GetString(eachFriendJson.GetField(BRATEVELCommunityServerConstants.USERNAME_PARAM));

						friendRequestsList.Add(friendId);
					}

					successDelegate(friendRequestsList);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(FriendsError.ParametersMissing, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_FACEBOOK_ACCOUNT)
				{
					failDelegate(FriendsError.InvalidFacebookAccount, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_NO_FRIEND_REQUESTS)
				{
					failDelegate(FriendsError.NoFriendRequests, error);
				}
				else
				{
					failDelegate(FriendsError.ServerError, error);
				}
			}
		);

		var urlParms = new object[] {
			BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, 	Access.SessionId.ToString(),
		};

		Access.WebService.Call(
			"get_all_friend_requests",
			onSuccess,
			OnWebServiceFail,
			friendsCallbacks,
			urlParms);
	}

	/// <summary>
	/// Same guards, request shape and list parsing as GetAllFriendRequests, but against the
	/// get_all_friends endpoint.
	/// </summary>
	public void GetAllFriends(GetFriendListSuccessDelegate successDelegate, FriendsFailDelegate failDelegate)
	{
		if (Access.VersionStatus != VersionStatus.UpToDate)
		{
			failDelegate(FriendsError.VersionNotUpToDate, string.Empty);
			return;
		}

		if (string.IsNullOrEmpty(Access.SessionId))
		{
			failDelegate(FriendsError.SessionIdNotSet, "GetAllFriends");
			return;
		}

		var friendsCallbacks= new RPCFriendsCallbacks(null, failDelegate);

		var onSuccess = new Util.BRATEVELWebService.SuccessDelegate(
			(serverResponse, userData) => {
				var error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					if (!serverResponse.HasField(BRATEVELCommunityServerConstants.FRIEND_LIST))
					{
						failDelegate(FriendsError.ServerError, "Server did not return the friend list field!");
						return;
					}

					var friendListJson = serverResponse.GetField(BRATEVELCommunityServerConstants.FRIEND_LIST);

					var friendList = new System.Collections.Generic.List<string>();

					foreach (var eachFriendJson in friendListJson.list)
					{
						if (JSONObject.Type.NULL == eachFriendJson.type)
						{
							continue;
						}

						var friendId = JSONObject.GetString(eachFriendJson.GetField(BRATEVELCommunityServerConstants.USERNAME_PARAM));

						friendList.Add(friendId);
					}

					successDelegate(friendList);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(FriendsError.ParametersMissing, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_FACEBOOK_ACCOUNT)
				{
					failDelegate(FriendsError.InvalidFacebookAccount, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_NO_FRIEND_REQUESTS)
				{
					failDelegate(FriendsError.NoFriendRequests, error);
				}
				else
				{
					failDelegate(FriendsError.ServerError, error);
				}
			}
		);

		var urlParms = new object[] {
			BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, 	Access.SessionId.ToString(),
		};

		Access.WebService.Call(
			"get_all_friends",
			onSuccess,
			OnWebServiceFail,
			friendsCallbacks,
			urlParms);
	}
}
}
