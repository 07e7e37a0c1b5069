/*
 * Holds only fields and one property, with no behaviour beyond reading them. The first group
 * renames or repeats BRATEVELCommunityServerConstants values. The rest are literal strings: error
 * texts, server function names, and keys for daily challenge data, saved profiles and game data.
 * All are static readonly, not const, so they cannot serve as switch case labels; compare them
 * with == or Equals.
 */
using System;
using Com.BRATEVEL.UnityLib.Community;

/// <summary>
/// The game's names for the community server: its URL, the function (action) names, and the field names of
/// requests, answers and the saved profiles. Field names the server constants already give are theirs.
/// </summary>
public class BRATEVELOnlineProtocol
{
	// The server's base URL, from the setting DRW_SERVER_URL (default: the server stand-in on this machine),
	// ending in '/' so that function names can be appended to it. Read at each use, so a test can point it at its own server.
	public static string SERVER_URL
	{
		// The default applies only when the variable is unset. TrimEnd strips every trailing slash
		// before exactly one is added, so a value ending in "//" and one with no slash both end in
		// a single "/".
		get { return (Environment.GetEnvironmentVariable("DRW_SERVER_URL") ?? "http://127.0.0.1:8080").TrimEnd('/') + "/"; }
	}

	// Shared with the community server constants
	public static readonly string ACCOUNT_INFO = BRATEVELCommunityServerConstants.ACCOUNT_INFO;
	/// <summary>
	/// These are read from BRATEVELCommunityServerConstants when this class is first used and hold
	/// the same values, so either name works in a comparison.
	/// </summary>
	public static readonly string ACCOUNT_TYPE = BRATEVELCommunityServerConstants.ACCOUNT_TYPE;
	public static readonly string ACTION_PARAM = BRATEVELCommunityServerConstants.ACTION_PARAM;
	public static readonly string AGE_PARAM = BRATEVELCommunityServerConstants.AGE_PARAM;
	public static readonly string BRATEVEL_ID_PARAM = BRATEVELCommunityServerConstants.BRATEVEL_ID_PARAM;
	public static readonly string EMAIL_PARAM = BRATEVELCommunityServerConstants.EMAIL_PARAM;
	public static readonly string ERROR_FACEBOOK_ID_EXISTS = BRATEVELCommunityServerConstants.ERROR_FACEBOOK_ID_EXISTS;
	public static readonly string ERROR_INVALID_FACEBOOK_ID = BRATEVELCommunityServerConstants.ERROR_INVALID_FACEBOOK_ID;
	public static readonly string ERROR_NO_FRIEND_REQUESTS = BRATEVELCommunityServerConstants.ERROR_NO_FRIEND_REQUESTS;
	public static readonly string ERROR_PARAM = BRATEVELCommunityServerConstants.ERROR_PARAM;
	public static readonly string ERROR_USER_EXISTS = BRATEVELCommunityServerConstants.ERROR_USER_EXISTS;
	public static readonly string FB_ID_PARAM = BRATEVELCommunityServerConstants.FB_ID_PARAM;
	public static readonly string FRIEND_LIST = BRATEVELCommunityServerConstants.FRIEND_LIST;
	public static readonly string FRIEND_NUMBER = BRATEVELCommunityServerConstants.FRIEND_NUMBER;
	public static readonly string GAME_CREDITS_PARAM = BRATEVELCommunityServerConstants.GAME_CREDITS_PARAM;
	public static readonly string GAME_DATA_PARAM = BRATEVELCommunityServerConstants.GAME_DATA_PARAM;
	public static readonly string GAME_SPECIFIC_DATA = BRATEVELCommunityServerConstants.GAME_SPECIFIC_DATA;
	public static readonly string GAME_STATS_PARAM = BRATEVELCommunityServerConstants.GAME_STATS_PARAM;
	public static readonly string GAME_XP_PARAM = BRATEVELCommunityServerConstants.GAME_XP_PARAM;
	public static readonly string GENDER_PARAM = BRATEVELCommunityServerConstants.GENDER_PARAM;
	public static readonly string ITEM_SERVER_ID = BRATEVELCommunityServerConstants.ITEM_SERVER_ID;
	public static readonly string ITEM_SERVER_INFO = BRATEVELCommunityServerConstants.ITEM_SERVER_INFO;
	public static readonly string ITEM_SERVER_LIST = BRATEVELCommunityServerConstants.ITEM_SERVER_LIST;
	public static readonly string ITEM_SERVER_NAME_FAKE = BRATEVELCommunityServerConstants.ITEM_SERVER_NAME_FAKE;
	public static readonly string ITEM_SERVER_NAME_REAL = BRATEVELCommunityServerConstants.ITEM_SERVER_NAME_REAL;
	public static readonly string ITEM_SERVER_RANK = BRATEVELCommunityServerConstants.ITEM_SERVER_RANK;
	public static readonly string LANGUAGE_PARAM = BRATEVELCommunityServerConstants.LANGUAGE_PARAM;
	public static readonly string LEADERBOARD_ASC_ORDER_PARAM = BRATEVELCommunityServerConstants.LEADERBOARD_ASC_ORDER_PARAM;
	public static readonly string LEADERBOARD_ID_PARAM = BRATEVELCommunityServerConstants.LEADERBOARD_ID_PARAM;
	public static readonly string LEADERBOARD_LIST_PARAM = BRATEVELCommunityServerConstants.LEADERBOARD_LIST_PARAM;
	public static readonly string LEADERBOARD_PARAM = BRATEVELCommunityServerConstants.LEADERBOARD_PARAM;
	public static readonly string LEADERBOARD_SCORE_PARAM = BRATEVELCommunityServerConstants.LEADERBOARD_SCORE_PARAM;
	public static readonly string LEADERBOARD_TIMESTAMP_PARAM = BRATEVELCommunityServerConstants.LEADERBOARD_TIMESTAMP_PARAM;
	public static readonly string LOCATION_PARAM = BRATEVELCommunityServerConstants.LOCATION_PARAM;
	public static readonly string NO_ERROR = BRATEVELCommunityServerConstants.NO_ERROR;
	public static readonly string PASSWORD_PARAM = BRATEVELCommunityServerConstants.PASSWORD_PARAM;
	public static readonly string PLAYER_LEVEL_PARAM = BRATEVELCommunityServerConstants.PLAYER_LEVEL_PARAM;
	public static readonly string PREMIUM_CREDIT_PARAM = BRATEVELCommunityServerConstants.PREMIUM_CREDIT_PARAM;
	public static readonly string REALNAME_PARAM = BRATEVELCommunityServerConstants.REALNAME_PARAM;
	public static readonly string SERIALIZED_LEADERBOARD_PARAM = BRATEVELCommunityServerConstants.SERIALIZED_LEADERBOARD_PARAM;
	public static readonly string SWRVE_ID_PARAM = BRATEVELCommunityServerConstants.SWRVE_ID_PARAM;
	public static readonly string UNSYNCED_ITEM = BRATEVELCommunityServerConstants.UNSYNCED_ITEM;
	public static readonly string UNSYNCED_ITEMS_LIST = BRATEVELCommunityServerConstants.UNSYNCED_ITEMS_LIST;
	public static readonly string USERNAME_PARAM = BRATEVELCommunityServerConstants.USERNAME_PARAM;
	/// <summary>
	/// From here the names differ: GAME_PARAM holds GAME_ID_PARAM, and ERROR_ACCOUNT_DOESNT_EXIST
	/// holds ERROR_ACCOUNT_NOT_FOUND.
	/// </summary>
	public static readonly string GAME_PARAM = BRATEVELCommunityServerConstants.GAME_ID_PARAM;
	public static readonly string ERROR_ACCOUNT_DOESNT_EXIST = BRATEVELCommunityServerConstants.ERROR_ACCOUNT_NOT_FOUND;
	/// <summary>
	/// Same value as ERROR_FACEBOOK_ID_EXISTS, so an error text equal to one equals the other, and
	/// code checking the two cannot tell them apart.
	/// </summary>
	public static readonly string ERROR_FACEBOOK_ID_HAS_ACCOUNT = BRATEVELCommunityServerConstants.ERROR_FACEBOOK_ID_EXISTS;

	// Other errors
	public static readonly string ERROR_MSG_PARAM = "error_msg";
	/// <summary>
	/// These are matched as exact strings, so case, spaces and underscores must agree with the
	/// server's text: "auth failed" and "wrong login" use a space, while "no_friends" uses an
	/// underscore.
	/// </summary>
	public static readonly string ERROR_STATUS_FATAL = "fatal";
	public static readonly string ERROR_AUTH_FAILED = "auth failed";
	public static readonly string ERROR_LOCKED = "locked";
	public static readonly string ERROR_WRONG_LOGIN = "wrong login";
	/// <summary>
	/// ERROR_NO_FRIENDS is a literal here, while ERROR_NO_FRIEND_REQUESTS comes from the server
	/// constants; the two are not interchangeable names.
	/// </summary>
	public static readonly string ERROR_NO_FRIENDS = "no_friends";

	// Server functions
	public static readonly string actionIsLastSession = "is_last_session";
	/// <summary>
	/// The field name and the function name it holds often differ: actionCreateProfile holds
	/// "create_profile_fb" and actionGetLeaderboards holds "get_all_leaderboards_by_timestamp". A
	/// misspelled value compiles and fails only at run time.
	/// </summary>
	public static readonly string actionCreateProfile = "create_profile_fb";
	/// <summary>
	/// Profile creation and one authentication carry the _fb suffix, while convert_profile and
	/// authenticate_me do not.
	/// </summary>
	public static readonly string actionConvertProfile = "convert_profile";
	public static readonly string actionAuthenticateMe = "authenticate_me";
	public static readonly string actionAuthenticateFacebook = "authenticate_fb";
	public static readonly string actionSetFBID = "set_fbid";
	public static readonly string actionGetProfile = "get_profile";
	public static readonly string actionGetGameStats = "get_game_stats";
	public static readonly string actionSetGameStats = "set_game_stats";
	/// <summary>
	/// Game items can be read five ways (single item, all items, by rank, friends' items by type
	/// and one user's item) and written with one set_game_item.
	/// </summary>
	public static readonly string actionGetItem = "get_game_item";
	public static readonly string actionSetItem = "set_game_item";
	public static readonly string actionGetAllItems = "get_all_game_items";
	public static readonly string actionGetItemsByRank = "get_game_items_by_rank";
	public static readonly string actionGetFriendItemsByType = "get_friends_items_by_type";
	public static readonly string actionGetGameItemByUser = "get_game_item_by_user";
	public static readonly string actionAddFriends = "add_friends";
	public static readonly string actionGetAllFriends = "get_all_friends";
	public static readonly string actionGetAllFriendRequests = "get_all_friend_requests";
	/// <summary>
	/// Three leaderboard functions: all boards, estimated boards for given ids, and the timestamp.
	/// </summary>
	public static readonly string actionGetLeaderboards = "get_all_leaderboards_by_timestamp";
	public static readonly string actionGetPotentialLeaderboards = "get_estimated_leaderboards_by_ids";
	public static readonly string actionGetLeaderboardTimestamp = "get_leaderboard_timestamp";
	public static readonly string actionGetDailyChallenge = "get_daily_challenge";

	// Daily challenge
	public static readonly string DAILY_CHALLENGE_CAR = "car";
	/// <summary>
	/// These are plain key names; the daily challenge prefix exists only on the C# side, and the
	/// strings themselves carry none, such as "car" and "time_left".
	/// </summary>
	public static readonly string DAILY_CHALLENGE_DESCRIPTION = "description";
	public static readonly string DAILY_CHALLENGE_CAR_COLOR = "car_color";
	public static readonly string DAILY_CHALLENGE_TIME_LEFT = "time_left";
	public static readonly string DAILY_CHALLENGE_DAY_NUMBER = "day_number";

	// Saved profiles
	public static readonly string PROFILE_LIST = "profiles";
	/// <summary>
	/// Keys for the saved profile data, covering the last active user, sync state and two
	/// newsletter flags.
	/// </summary>
	public static readonly string LAST_ACTIVE_USER = "last_active_user";
	public static readonly string PROFILE_IS_SYNCED = "synced";
	public static readonly string SHOW_NEWSLETTER_POPUP = "show_newsletter";
	public static readonly string HAS_SIGNED_FOR_NEWSLETTER = "signed_newsletter";

	// Game data
	public static readonly string TOTAL_GAME_CREDITS_PURCHASED = "total_gcredit_purchased";
	/// <summary>
	/// Counters kept in the game data; game and premium credits are each tracked as both purchased
	/// and spent.
	/// </summary>
	public static readonly string TOTAL_GAME_CREDITS_SPENT = "total_gcredit_spent";
	public static readonly string TOTAL_PREMIUM_CREDITS_PURCHASED = "total_premium_credit_purchased";
	public static readonly string TOTAL_PREMIUM_CREDITS_SPENT = "total_premium_credit_spent";
	public static readonly string LAST_SESSION_LENGTH = "last_session_length";
	public static readonly string TOTAL_INGAME_SECONDS = "total_ingame_seconds";
	/// <summary>
	/// Session keys: the last session's length, total in-game seconds and the session count.
	/// </summary>
	public static readonly string TOTAL_SESSIONS = "total_sessions";
	public static readonly string TOTAL_MONEY_SPENT = "total_money_spent";
	public static readonly string FIRST_PLAY = "first_play";
	/// <summary>
	/// Paint, rim and wing each get a pair of keys: a purchase count and a purchase history.
	/// </summary>
	public static readonly string TOTAL_PAINT_PURCHASES = "total_paint_purchases";
	public static readonly string PAINT_PURCHASE_HISTORY = "paint_purchase_history";
	public static readonly string TOTAL_RIM_PURCHASES = "total_rim_purchases";
	public static readonly string RIM_PURCHASE_HISTORY = "rim_purchase_history";
	public static readonly string TOTAL_WING_PURCHASES = "total_wing_purchases";
	public static readonly string WING_PURCHASE_HISTORY = "wing_purchase_history";
}
