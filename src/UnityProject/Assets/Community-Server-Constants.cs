/*
 * Holds the fixed strings that the community client and server share. These are the keys of
 * request and reply fields, grouped under headings for each service area, and the error texts that
 * replies carry under the "error" key. Code that builds requests or reads replies refers to these
 * members instead of repeating the literals, so a key or error text is changed in one place.
 * Several members hold the same text. Where a reply is read by key or by error string, its meaning
 * also depends on which call produced it.
 */
using System;

namespace Com.BRATEVEL.UnityLib.Community {

  /// <summary>
  /// Every member is static readonly rather than const, so the strings are read at run time and
  /// cannot appear as case labels in a switch statement. Compare them with == or string.Equals
  /// instead. Changing a value changes the key or text the client sends or expects, so each value
  /// has to stay exactly in step with the server's spelling, including case and spaces.
  /// </summary>
  public class BRATEVELCommunityServerConstants {
    
    // Mutual
    public static readonly string ACTION_PARAM = "action";
    public static readonly string TOKEN_PARAM = "token";
    public static readonly string FACEBOOK_AUTH_TOKEN = "at";
    public static readonly string SERVER_DEPRECATED_PARAM = "udid";

    // RPCGame
    public static readonly string BRATEVEL_ID_PARAM = "bratevel_id";
    public static readonly string GAME_ID_PARAM = "game_id";
    
    // RPCAuthentication
    public static readonly string USERNAME_PARAM = "user";
    /// <summary>
    /// The member names and texts cross over here: USERNAME_PARAM holds "user" while REALNAME_PARAM
    /// holds "username". Choose by member name, not by the text, or the value will land under the
    /// wrong key.
    /// </summary>
    public static readonly string REALNAME_PARAM = "username";
    public static readonly string GUEST_USERNAME_PARAM = "guest_user";
    public static readonly string PASSWORD_PARAM = "password";
    public static readonly string EMAIL_PARAM = "email";
    public static readonly string AGE_PARAM = "age";
    public static readonly string LANGUAGE_PARAM = "language";
    public static readonly string GENDER_PARAM = "gender";
    public static readonly string LOCATION_PARAM = "location";
    public static readonly string SWRVE_ID_PARAM = "swrve_id";
    public static readonly string PUSH_TOKEN = "ptoken";
    public static readonly string ANDROID_PUSH_TOKEN = "aptoken";
    public static readonly string UNITY_EDITOR = "UnityEditor";
    /// <summary>
    /// "status" is also the text of CHALLENGE_STATUS, so a reply that carries both meanings cannot
    /// tell them apart by key alone.
    /// </summary>
    public static readonly string ACCOUNT_TYPE = "status";
    public static readonly string ACCOUNTS_NUM = "num_accounts";
    public static readonly string DEVICE_TYPE = "device_type";

    
    public static readonly string ACCOUNT_INFO = "account_info";
    
    // game specific data
    public static readonly string GAME_STATS_PARAM = "game_info";
    
    // categories of data (but lumped together)
    public static readonly string GAME_CREDITS_PARAM = "gcredit";
    /// <summary>
    /// The keys in this group are all distinct texts, so each value can be read from the same reply
    /// object without clashing.
    /// </summary>
    public static readonly string GAME_XP_PARAM = "xp";
    public static readonly string PREMIUM_CREDIT_PARAM = "premium_credit";
    public static readonly string PLAYER_LEVEL_PARAM = "player_level";
    public static readonly string GAME_DATA_PARAM = "game_data";
    public static readonly string UNLOCK_PARAM = "unlock";
    public static readonly string ERROR_PARAM = "error";

    // profile info
    public static readonly string GAME_SPECIFIC_DATA = "gdata";
    public static readonly string NEWSLETTER_PARAM = "newsletter";


    // GameItem
    public static readonly string ITEM_SERVER_ID = "oid";
    public static readonly string ITEM_SERVER_INFO = "odata";
    public static readonly string ITEM_SERVER_NAME_FAKE = "oname";
    public static readonly string ITEM_SERVER_NAME_REAL = "cn";
    public static readonly string ITEM_SERVER_RANK = "orank";
    public static readonly string ITEM_SERVER_TYPE = "otype";
    
    // GAME ITEM LIST
    public static readonly string ITEM_SERVER_LIST = "olist";
    public static readonly string ITEM_FOUND = "found";
    
    // unsynced item
    public static readonly string UNSYNCED_ITEM = "syncitem";
    /// <summary>
    /// The list key differs from the single-item key above only by a trailing "s" ("syncitems"
    /// against "syncitem"). A one-letter typo silently switches between the two.
    /// </summary>
    public static readonly string UNSYNCED_ITEMS_LIST = "syncitems";
    
    
    // Friends
    public static readonly string FRIEND_LIST = "flist";
    public static readonly string FRIEND_TYPE = "ftype";
    /// <summary>
    /// Count-like keys differ per area: "num_val" here, "num_accounts" for ACCOUNTS_NUM and "num"
    /// for CHALLENGES_COUNT. Use the member for the area being called rather than reusing another
    /// area's key.
    /// </summary>
    public static readonly string FRIEND_NUMBER = "num_val";
    public static readonly string FRIEND_RESPONSE = "response";
    public static readonly string FB_ID_PARAM = "fbid";
    public static readonly string SOURCE_USER = "suser";
    
    
    // Leaderboards
    public static readonly string SERIALIZED_LEADERBOARD_PARAM = "sleaders";
    
    // Version
    public static readonly string VERSION_NUMBER = "version";
    public static readonly string VERSION_UP_TO_DATE = "utd";
    public static readonly string PLATFORM = "platform";
    public static readonly string MESSAGE_PARAM = "message";
    public static readonly string URL_PARAM = "url";

    
    /// <summary>
    /// Holds the same text as LEADERBOARD_LIST_PARAM below, so either member reads or writes the
    /// same "leaderboards" field.
    /// </summary>
    public static readonly string LEADERBOARD_PARAM = "leaderboards";
    
    /// <summary>
    /// Two different keys name a leaderboard id: "id" here and "keyLB" in LEADERBOARD_ID_FIELD.
    /// Which one applies depends on the message being built or read.
    /// </summary>
    public static readonly string LEADERBOARD_ID_PARAM = "id";
    public static readonly string LEADERBOARD_ID_FIELD = "keyLB";
    public static readonly string LEADERBOARD_SCORE_PARAM = "oval";
    public static readonly string LEADERBOARD_LIST_PARAM = "leaderboards";
    public static readonly string LEADERBOARD_UNIT_PARAM = "unitName";
    public static readonly string LEADERBOARD_NAME_PARAM = "boardName";
    public static readonly string LEADERBOARD_ME_PARAM = "me";
    public static readonly string LEADERBOARD_TYPE_PARAM = "isAgg";
    public static readonly string LEADERBOARD_TIMESTAMP_PARAM = "ts";
    /// <summary>
    /// "rank" is also the value of PROFILE_LEADERBOARD_RECORD_RANK, so leaderboard and profile
    /// records use the same key for rank.
    /// </summary>
    public static readonly string LEADERBOARD_RANK = "rank";
    public static readonly string LEADERBOARD_GLOBAL_RANKING_PARAM = "ranking";
    public static readonly string LEADERBOARD_FRIENDS_RANKING_PARAM = "friendsRanking";
    public static readonly string LEADERBOARD_AROUND_ME_RANKING_PARAM = "nbRanking";
    public static readonly string LEADERBOARD_ASC_ORDER_PARAM = "isASC";
    /// <summary>
    /// The client and server timestamps are separate keys, so a single message can carry both
    /// values side by side.
    /// </summary>
    public static readonly string LEADERBOARD_CLIENT_TIMESTAMP_PARAM = "client_ts";
    public static readonly string LEADERBOARD_SERVER_TIMESTAMP_PARAM = "server_ts";
    public static readonly string LEADERBOARD_IS_UP_TO_DATE_PARAM = "is_up_to_date";

    
    // Challenges
    public static readonly string CHALLENGE_ID = "cid";
    public static readonly string CHALLENGE_DATA = "cdata";
    /// <summary>
    /// Same text as ACCOUNT_TYPE ("status").
    /// </summary>
    public static readonly string CHALLENGE_STATUS = "status";
    public static readonly string CHALLENGER_LIST = "chers_list";
    public static readonly string CHALLENGEE_LIST = "chees_list";
    public static readonly string CHALLENGE_MODIFIED_TIME = "modified";
    /// <summary>
    /// The challenger and challengee keys differ by only their last two letters ("cher" and
    /// "chee"), as do the list keys above ("chers_list" and "chees_list").
    /// </summary>
    public static readonly string CHALLENGER_ID = "cher";
    public static readonly string CHALLENGEE_ID = "chee";
    public static readonly string CHALLENGE_RESULT = "result";
    public static readonly string CHALLENGE_NOTIFIED = "notified";
    public static readonly string CHALLENGES_WON = "chwin";
    public static readonly string CHALLENGES_LOST = "chlose";
    public static readonly string CHALLENGES_COUNT = "num";

    // Profile
    public static readonly string PROFILE_INFO_LIST = "infolist";
    public static readonly string PROFILE_USER_LIST = "ulist";
    public static readonly string PROFILE_LEADERBOARD_LIST = "llist";
    public static readonly string PROFILE_LEADERBOARD_RECORD_LIST = "lbs";
    public static readonly string PROFILE_LEADERBOARD_RECORD = "lb";
    public static readonly string PROFILE_LEADERBOARD_RECORD_RANK = "rank";
    public static readonly string PROFILE_LEADERBOARD_RECORD_VALUE = "value";
    
    // Profile Game Data
    public static readonly string PROFILE_GAME_DATA_LIST_PARAM = "gdata";



    /**
     * ERROR MESSAGES
     */

    // BRATEVELCommunity Access Errors
    public static readonly string ERROR_PARAMETERS_MISSING = "parameters missing";
    /// <summary>
    /// The error texts below are matched whole against the string read from a reply's "error"
    /// field, so any change in wording, spacing or case stops a match.
    /// </summary>
    public static readonly string ERROR_INVALID_JSON = "invalid JSON";


    // General error
    public static readonly string NO_ERROR = "none";

    
    // Fb authentication errors
    public static readonly string ERROR_INVALID_ACCESS_TOKEN = "Invalid access token";
    /// <summary>
    /// The texts in this group mix sentence case with lower case, for example "Invalid access
    /// token" and "bad status". Copy each one exactly when adding or comparing.
    /// </summary>
    public static readonly string ERROR_INVALID_FACEBOOK_ID = "Invalid facebook ID";
    public static readonly string ERROR_FACEBOOK_ID_EXISTS = "This facebook ID already exists";
    public static readonly string ERROR_USER_EXISTS = "user name already exists";
    public static readonly string ERROR_ACCOUNT_NOT_FOUND = "No such account";
    public static readonly string ERROR_INVALID_FACEBOOK_ACCOUNT = "bad status";
    
    /// <summary>
    /// This text uses underscores ("no_friend_requests"), while its neighbours use spaces.
    /// </summary>
    public static readonly string ERROR_NO_FRIEND_REQUESTS = "no_friend_requests";
    
    public static readonly string ERROR_NO_RELATIONSHIP = "no such relationship";
    public static readonly string ERROR_FRIEND_NOT_EXIST = "no such user";
    public static readonly string ERROR_INVALID_FRIEND_TYPE = "invalid ftype";
    public static readonly string ERROR_NO_ITEM = "no such item";
    
    public static readonly string ERROR_NO_GAME_STATS_FOR_USER = "no game stats";
    public static readonly string ERROR_ITEM_USER_NOT_EXIST = "user not exist";
    
    // Version Errors
    public static readonly string ERROR_NO_STATS_FOR_GAME = "no stats yet";
    /// <summary>
    /// Some error texts are short codes rather than sentences; they are matched exactly as written,
    /// like the others.
    /// </summary>
    public static readonly string ERROR_VERSION_NOT_EXIST_FOR_GAME_ID_AND_PLATFORM = "ne";
    
    // Game Item Errors
    public static readonly string ERROR_BRATEVEL_ID_AND_GAME_ID_DOES_NOT_EXIST = "not exist";
    /// <summary>
    /// The line above holds "not exist", the same text as ERROR_CHALLENGES_CID_NOT_EXIST below.
    /// Comparing an error string with either constant therefore matches both, and only the call
    /// that produced the reply tells which one is meant.
    /// </summary>
    public static readonly string ERROR_SESSION_ID_DOES_NOT_EXIST = "basic";
    public static readonly string ERROR_SESSION_ID_DOES_NOT_MATCH = "wrong";
    
    // Challenges Errors
    public static readonly string ERROR_CHALLENGES_CID_NOT_EXIST = "not exist";
    /// <summary>
    /// The challenge errors are distinct texts apart from that shared "not exist", so a challenge
    /// failure can otherwise be identified from the error string alone.
    /// </summary>
    public static readonly string ERROR_CHALLENGES_CANNOT_ACCEPT = "not acceptable";
    public static readonly string ERROR_CHALLENGES_CANNOT_CANCEL = "not cancelable";
    public static readonly string ERROR_CHALLENGES_CANNOT_REJECT = "not rejectable";
    public static readonly string ERROR_CHALLENGES_CANNOT_ACCESS = "not accessable";
    public static readonly string ERROR_CHALLENGES_OPPONENT_NOT_EXIST = "the challengee does not exist";
    public static readonly string ERROR_CHALLENGES_ALREADY_ACCEPTED = "already accepted";
    public static readonly string ERROR_CHALLENGES_NOT_COMPLETED = "not completed";
    public static readonly string ERROR_CHALLENGES_WRONG_STATUS = "wrong status";
    public static readonly string ERROR_CHALLENGES_CANNOT_NUDGE_A_CHALLENGER = "only the challenger can nudge";
    public static readonly string ERROR_CHALLENGES_NOTHING_TO_NUDGE = "nothing to nudge";

    // Leaderboard Errors
    public static readonly string ERROR_INVALID_LEADERBOARD_ID = "invalid lb_id";
  }
}
#pragma warning restore 1591
