/*
 * Wraps the game-item web-service endpoints: fetching one item, a user's items, or items of a
 * type, as well as saving and deleting an item. Each public method rejects the call synchronously
 * through failDelegate when the shared CommunityAccess is out of date or has no session id.
 * Otherwise it sends a name/value parameter array to Access.WebService.Call, together with a
 * per-call success lambda, the shared OnWebServiceFail, and an RPCGameItemCallbacks struct as
 * userData. The lambdas parse replies into GameItem objects built from JSON and map server error
 * strings to GameItemError values. DeleteGameItem is the one method whose lambda defers to the
 * shared OnWebServiceSuccess, which reads its delegates back from userData.
 */
namespace Com.BRATEVEL.UnityLib.Community.RemoteProcedureCalls {
public class RPCGameItems {
	public RPCGameItems(CommunityAccess theAccess)
	{
		Access = theAccess;
	}

	/// <summary>
	/// Each public method reads VersionStatus, SessionId and WebService from this object when it
	/// runs.
	/// </summary>
	public CommunityAccess Access { get; set; }

	/// <summary>
	/// Boxed into userData. Only DeleteGameItem fills SuccessDelegate, because its reply is
	/// finished by OnWebServiceSuccess. The other methods pass null and rely on the struct only for
	/// FailDelegate in OnWebServiceFail.
	/// </summary>
	private struct RPCGameItemCallbacks
	{
		public BRATEVELCommunitySuccessDelegate	SuccessDelegate;
		public GameItemFailDelegate			FailDelegate;

		public RPCGameItemCallbacks(BRATEVELCommunitySuccessDelegate successDelegate, GameItemFailDelegate failDelegate)
		{
			SuccessDelegate	= successDelegate;
			FailDelegate	= failDelegate;
		}
	};

	/// <summary>
	/// Finishes DeleteGameItem replies after its lambda has handled the item-specific codes.
	/// NO_ERROR calls the struct's SuccessDelegate. A missing-parameters code is reported as
	/// GameItemError.ServerError, not ParametersMissing as in the lambdas.
	/// </summary>
	private void OnWebServiceSuccess(JSONObject serverResponse, object userData)
	{
		var error				= JSONObject.GetString(serverResponse.GetField(BRATEVELCommunityServerConstants.ERROR_PARAM));
		// The cast unboxes a copy of the struct passed to Call; a userData that is not this struct
		// makes the cast throw.
		var itemCallbacks		= (RPCGameItemCallbacks)userData;

		if (error == BRATEVELCommunityServerConstants.NO_ERROR)
		{
			itemCallbacks.SuccessDelegate();
		}
		else
		if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
		{
			itemCallbacks.FailDelegate(GameItemError.ServerError, error);
		}
	}

	/// <summary>
	/// Transport failures of every game-item call land here. The error is logged first; then
	/// ServerTimeout keeps its category and any other code becomes ServerError, both passing the
	/// transport message.
	/// </summary>
	private void OnWebServiceFail(Util.BRATEVELWebService.ErrorCode error, string errorMessage, object userData)
	{
		Util.BRATEVELWebService.LogWebServiceError(error, errorMessage);

		var itemCallbacks = (RPCGameItemCallbacks)userData;
		if (error == Util.BRATEVELWebService.ErrorCode.ServerTimeout)
		{
			itemCallbacks.FailDelegate(GameItemError.ServerTimeout, errorMessage);
		}
		else
		{
			itemCallbacks.FailDelegate(GameItemError.ServerError, errorMessage);
		}
	}
	
	/// <summary>
	/// Reads one item by id for the session's user. The GameItem is built from the whole reply
	/// object, not from a nested field.
	/// </summary>
	public void GetGameItem(string itemId, GetGameItemSuccessDelegate successDelegate, GameItemFailDelegate failDelegate)
	{
		if (Access.VersionStatus != VersionStatus.UpToDate)
		{
			failDelegate(GameItemError.VersionNotUpToDate, string.Empty);
			return;
		}
		
		if (string.IsNullOrEmpty(Access.SessionId))
		{
			failDelegate(GameItemError.SessionIdNotSet, "GetGameItem");
			return;
		}

		// The lambda calls successDelegate directly, so null is stored; the struct is needed only
		// for OnWebServiceFail.
		var itemCallbacks = new RPCGameItemCallbacks(null, failDelegate);

		var onSuccess = new Util.BRATEVELWebService.SuccessDelegate(
			(serverResponse, userData) => {
				var error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				if (error == BRATEVELCommunityServerConstants.ERROR_NO_ITEM)
				{
					failDelegate(GameItemError.NoItemWithId, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(GameItemError.ParametersMissing, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					// Built from the top-level reply, the same way GetGameItemByUser builds its
					// item.
					var item = new GameItem(serverResponse);

					successDelegate(item);
				}
			}
		);

		var urlParms = new object[] {
			BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, 			Access.SessionId,
			BRATEVELCommunityServerConstants.ITEM_SERVER_ID,			itemId,
		};

		Access.WebService.Call(
			"get_game_item",
			onSuccess,
			OnWebServiceFail,
			itemCallbacks,
			urlParms);
	}
	
	/// <summary>
	/// Uploads an item's fields and, on success, hands the same gameItem instance back rather than
	/// one parsed from the reply.
	/// </summary>
	public void SetGameItem(GameItem gameItem, SetGameItemSuccessDelegate successDelegate, GameItemFailDelegate failDelegate)
	{
		if (Access.VersionStatus != VersionStatus.UpToDate)
		{
			failDelegate(GameItemError.VersionNotUpToDate, string.Empty);
			return;
		}
		
		if (string.IsNullOrEmpty(Access.SessionId))
		{
			failDelegate(GameItemError.SessionIdNotSet, "SetGameItem");
			return;
		}

		var itemCallbacks = new RPCGameItemCallbacks(null, failDelegate);

		var onSuccess = new Util.BRATEVELWebService.SuccessDelegate(
			(serverResponse, userData) =>
			{
				var error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				// Invalid JSON, missing game stats and missing parameters get their own
				// GameItemError values; unknown codes become ServerError with the raw string.
				if (error == BRATEVELCommunityServerConstants.ERROR_INVALID_JSON)
				{
					failDelegate(GameItemError.InvalidJSON, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_NO_GAME_STATS_FOR_USER)
				{
					failDelegate(GameItemError.NoGameStatsForUser, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(GameItemError.ParametersMissing, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					successDelegate(gameItem);
				}
				else
				{
					failDelegate(GameItemError.ServerError, error);
				}
			}
		);

		// Data is sent as its serialized text, and the name goes under ITEM_SERVER_NAME_FAKE. A
		// null gameItem or null Data throws here, after the guards have passed and before any
		// request is sent.
		var urlParms = new object[] {
			BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, 			Access.SessionId,
			BRATEVELCommunityServerConstants.ITEM_SERVER_ID, 		gameItem.Id,
			BRATEVELCommunityServerConstants.ITEM_SERVER_NAME_FAKE, 	gameItem.Name,
			BRATEVELCommunityServerConstants.ITEM_SERVER_INFO, 		gameItem.Data.ToString(),
			BRATEVELCommunityServerConstants.ITEM_SERVER_RANK, 		gameItem.Rank,
			BRATEVELCommunityServerConstants.ITEM_SERVER_TYPE, 		gameItem.Type,
		};

		Access.WebService.Call(
			"set_game_item",
			onSuccess,
			OnWebServiceFail,
			itemCallbacks,
			urlParms);
	}
	
	/// <summary>
	/// Lists the session user's items. Each item is built from one element of ITEM_SERVER_LIST and
	/// given the user name that the reply carries at top level.
	/// </summary>
	public void GetAllGameItems(GetGameItemListSuccessDelegate successDelegate, GameItemFailDelegate failDelegate)
	{
		if (Access.VersionStatus != VersionStatus.UpToDate)
		{
			failDelegate(GameItemError.VersionNotUpToDate, string.Empty);
			return;
		}
		
		if (string.IsNullOrEmpty(Access.SessionId))
		{
			failDelegate(GameItemError.SessionIdNotSet, "GetAllGameItems");
			return;
		}

		var itemCallbacks = new RPCGameItemCallbacks(null, failDelegate);

		var onSuccess = new Util.BRATEVELWebService.SuccessDelegate(
			(JSONObject serverResponse, object userData) =>
			{
				var error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				// Missing parameters is the only specifically mapped error here; any other string
				// except NO_ERROR becomes ServerError.
				if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(GameItemError.ParametersMissing, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					// Both the list field and the top-level user name are required. If either is
					// missing, the call fails as ServerError before any item is built.
					if (!serverResponse.HasField(BRATEVELCommunityServerConstants.ITEM_SERVER_LIST))
					{
						failDelegate(GameItemError.ServerError, "Server did not return the item list field.");
						return;
					}

					var serverResponseJson = serverResponse.GetField(BRATEVELCommunityServerConstants.ITEM_SERVER_LIST);

					if (!serverResponse.HasField(BRATEVELCommunityServerConstants.USERNAME_PARAM))
					{
						failDelegate(GameItemError.ServerError, "User name missing from get_all_game_items output.");
						return;
					}

					var userId = JSONObject.GetString(serverResponse.GetField(BRATEVELCommunityServerConstants.USERNAME_PARAM));

					var itemList = new System.Collections.Generic.List<GameItem>();

					// JSON null elements are skipped, so three elements with one null yield two
					// items, each with UserId set from the reply.
					foreach (var eachItem in serverResponseJson.list)
					{
						if (JSONObject.Type.NULL == eachItem.type)
						{
							continue;
						}
						
						var item = new GameItem(eachItem);
						item.UserId = userId;

						itemList.Add(item);
					}

					successDelegate(itemList);
				}
				else
				{
					failDelegate(GameItemError.ServerError, error);
				}
			}
		);

		var urlParms = new object[] {
			BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, 			Access.SessionId,
		};

		Access.WebService.Call(
			"get_all_game_items",
			onSuccess,
			OnWebServiceFail,
			itemCallbacks,
			urlParms);
	}
	
	/// <summary>
	/// Reads one item of another user. The item is built from the whole reply, and its UserId is
	/// set to the requested userId rather than to a value from the server.
	/// </summary>
	public void GetGameItemByUser(string userId, string itemId, GetGameItemSuccessDelegate successDelegate, GameItemFailDelegate failDelegate)
	{
		if (Access.VersionStatus != VersionStatus.UpToDate)
		{
			failDelegate(GameItemError.VersionNotUpToDate, string.Empty);
			return;
		}
		
		if (string.IsNullOrEmpty(Access.SessionId))
		{
			failDelegate(GameItemError.SessionIdNotSet, "GetGameItemByUser");
			return;
		}

		var itemCallbacks = new RPCGameItemCallbacks(null, failDelegate);

		var onSuccess = new Util.BRATEVELWebService.SuccessDelegate(
			(serverResponse, userData) =>
			{
				var error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				// User-not-found is checked before item-not-found, and unknown codes become
				// ServerError.
				if (error == BRATEVELCommunityServerConstants.ERROR_ITEM_USER_NOT_EXIST)
				{
					failDelegate(GameItemError.ItemUserDoesNotExist, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_NO_ITEM)
				{
					failDelegate(GameItemError.NoItemWithId, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(GameItemError.ParametersMissing, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					var item = new GameItem(serverResponse);
					item.UserId = userId;
					successDelegate(item);
				}
				else
				{
					failDelegate(GameItemError.ServerError, error);
				}
			}
		);

		var urlParms= new object[] {
			BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,			Access.SessionId,
			BRATEVELCommunityServerConstants.ITEM_SERVER_ID, 		itemId,
			BRATEVELCommunityServerConstants.USERNAME_PARAM,			userId
		};

		Access.WebService.Call(
			"get_game_item_by_user",
			onSuccess,
			OnWebServiceFail,
			itemCallbacks,
			urlParms);
	}
	
	/// <summary>
	/// The only method that places successDelegate in the struct, because final dispatch happens in
	/// OnWebServiceSuccess, which reads the delegates from userData.
	/// </summary>
	public void DeleteGameItem(string itemId, BRATEVELCommunitySuccessDelegate successDelegate, GameItemFailDelegate failDelegate)
	{
		if (Access.VersionStatus != VersionStatus.UpToDate)
		{
			failDelegate(GameItemError.VersionNotUpToDate, string.Empty);
			return;
		}
		
		if (string.IsNullOrEmpty(Access.SessionId))
		{
			failDelegate(GameItemError.SessionIdNotSet, "DeleteGameItem");
			return;
		}

		var itemCallbacks = new RPCGameItemCallbacks(successDelegate, failDelegate);

		var onSuccess = new Util.BRATEVELWebService.SuccessDelegate(
			(serverResponse, userData) => {
				var error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				// Codes specific to deletion are resolved here and return early. Everything else,
				// including NO_ERROR, is forwarded with the same userData so OnWebServiceSuccess
				// can reach successDelegate.
				if (error == BRATEVELCommunityServerConstants.ERROR_NO_ITEM)
				{
					failDelegate(GameItemError.NoItemWithId, error);
					return;
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_NO_GAME_STATS_FOR_USER)
				{
					failDelegate(GameItemError.NoGameStatsForUser, error);
					return;
				}
				
				OnWebServiceSuccess(serverResponse, userData);
			}
		);

		var urlParms = new object[] {
			BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, 			Access.SessionId,
			BRATEVELCommunityServerConstants.ITEM_SERVER_ID, 		itemId,
		};

		Access.WebService.Call(
			"delete_game_item",
			onSuccess,
			OnWebServiceFail,
			itemCallbacks,
			urlParms);
	}

	/// <summary>
	/// Requests get_friends_items_by_type for itemType and returns the parsed items as a list.
	/// </summary>
	public void GetFriendsItemsByType(string itemType, GetGameItemListSuccessDelegate successDelegate, GameItemFailDelegate failDelegate)
	{
		if (Access.VersionStatus != VersionStatus.UpToDate)
		{
			failDelegate(GameItemError.VersionNotUpToDate, string.Empty);
			return;
		}
		
		if (string.IsNullOrEmpty(Access.SessionId))
		{
			failDelegate(GameItemError.SessionIdNotSet, "GetFriendsItemsByType");
			return;
		}

		var itemCallbacks = new RPCGameItemCallbacks(null, failDelegate);

		var onSuccess = new Util.BRATEVELWebService.SuccessDelegate(
			(serverResponse, userData) =>
			{
				var error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(GameItemError.ParametersMissing, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					if (!serverResponse.HasField(BRATEVELCommunityServerConstants.ITEM_SERVER_LIST))
					{
						failDelegate(GameItemError.ServerError, "Server did not return the field for the list of items!");
						return;
					}

					var serverResponseJson  = serverResponse.GetField(BRATEVELCommunityServerConstants.ITEM_SERVER_LIST);

					var itemList            = new System.Collections.Generic.List<GameItem>();

					// Null elements are skipped. Type is set from the request after parsing, so
					// every returned item carries itemType whatever its element contained.
					foreach (var eachItem in serverResponseJson.list)
					{
						if (JSONObject.Type.NULL == eachItem.type)
						{
							continue;
						}
						
						var item = new GameItem(eachItem);
						item.Type = itemType;

						itemList.Add(item);
					}

					successDelegate(itemList);
				}
			}
		);

		var urlParms = new object[] {
			BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM, 			Access.SessionId,
			BRATEVELCommunityServerConstants.ITEM_SERVER_TYPE, 		itemType
		};

		Access.WebService.Call(
			"get_friends_items_by_type",
			onSuccess,
			OnWebServiceFail,
			itemCallbacks,
			urlParms);
	}
	
	/// <summary>
	/// Lists the items of userId via get_user_all_game_items. Unlike GetAllGameItems and
	/// GetGameItemByUser, it does not set UserId on the items, so they keep what the GameItem
	/// constructor set.
	/// </summary>
	public void GetAllGameItemsFromUserId(string userId, GetGameItemListSuccessDelegate successDelegate, GameItemFailDelegate failDelegate)
	{
		if (Access.VersionStatus != VersionStatus.UpToDate)
		{
			failDelegate(GameItemError.VersionNotUpToDate, string.Empty);
			return;
		}
		
		if (string.IsNullOrEmpty(Access.SessionId))
		{
			failDelegate(GameItemError.SessionIdNotSet, "GetAllGameItemsFromUserId");
			return;
		}

		var itemCallbacks = new RPCGameItemCallbacks(null, failDelegate);

		var onSuccess = new Util.BRATEVELWebService.SuccessDelegate(
			(serverResponse, userData) =>
			{
				var error = BRATEVELCommunity.GetDeserializedJSONServerError(serverResponse);

				// User-not-found and missing parameters have dedicated values; any other
				// non-success string becomes ServerError.
				if (error == BRATEVELCommunityServerConstants.ERROR_ITEM_USER_NOT_EXIST)
				{
					failDelegate(GameItemError.ItemUserDoesNotExist, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.ERROR_PARAMETERS_MISSING)
				{
					failDelegate(GameItemError.ParametersMissing, error);
				}
				else
				if (error == BRATEVELCommunityServerConstants.NO_ERROR)
				{
					if (!serverResponse.HasField(BRATEVELCommunityServerConstants.ITEM_SERVER_LIST))
					{
						failDelegate(GameItemError.ServerError, "Server did not return the game item list field.");
						return;
					}

					var serverResponseJson  = serverResponse.GetField(BRATEVELCommunityServerConstants.ITEM_SERVER_LIST);

					var itemList            = new System.Collections.Generic.List<GameItem>();

					// Null elements are skipped, and each remaining element is parsed into one
					// GameItem, in list order.
					foreach (var eachItem in serverResponseJson.list)
					{
						if (JSONObject.Type.NULL == eachItem.type)
						{
							continue;
						}
						
						var item = new GameItem(eachItem);

						itemList.Add(item);
					}

					successDelegate(itemList);
				}
				else
				{
					failDelegate(GameItemError.ServerError, error);
				}
			}
		);

		var urlParms = new object[] {
			BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM,			Access.SessionId,
			BRATEVELCommunityServerConstants.USERNAME_PARAM,			userId,
		};

		Access.WebService.Call(
			"get_user_all_game_items",
			onSuccess,
			OnWebServiceFail,
			itemCallbacks,
			urlParms);
	}
}
}
