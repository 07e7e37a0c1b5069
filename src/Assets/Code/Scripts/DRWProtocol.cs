/// <summary>
/// Holds the key strings, plus two float coefficients, that name stored settings, profile fields
/// and car data entries, so that code writing an entry and code reading it share one spelling.
/// Every member is static readonly and the constructor sets nothing, so an instance carries no
/// state and callers use the class name. Unlike const, static readonly values are assigned when the
/// type is initialized, so these cannot serve as switch case labels or attribute arguments. Several
/// keys hold the same string as another key, which matters wherever two of them are used in one
/// object.
/// </summary>
public sealed class DRWProtocol
{
	/// <summary>
	/// Sets no fields; everything the class offers is static and reachable without an instance.
	/// </summary>
	public DRWProtocol()
	{
	}
	
	/// <summary>
	/// The keys from here to IS_ALERTS_ENABLED are long, readable names, while most keys further
	/// down are short abbreviations; an entry is found again only when the exact same string is
	/// used to write it and to read it.
	/// </summary>
	public static readonly string NOS_AMOUNT = "nos_amt";
	public static readonly string FUEL_AMOUNT = "fuel_amt";
	public static readonly string SHIFT_STYLE_PARAM = "shift_style";
	public static readonly string IS_SOUND_ENABLED = "sound_enabled";
	public static readonly string IS_ALERTS_ENABLED = "alerts_enabled";
	
	/// <summary>
	/// ACTIVE_CAR_ID ("acid") and CAR_ACTIVE_ID ("aid") are different strings, so data written
	/// under one is not read back through the other.
	/// </summary>
	public static readonly string ACTIVE_CAR_ID = "acid";
	
	public static readonly string OFFLINE_DIFFICULTY = "offlineDifficulty";
	
	// Tutorial variables.
	public static readonly string IS_TUTORIAL_DONE = "is_tutorial_done";

	/// <summary>
	/// Holds the same string as CAR_NAME_REAL, so inside a single object both keys address one
	/// entry.
	/// </summary>
	public static readonly string CAR_PART_NAME = "cn";
	public static readonly string CAR_PART_ENABLED = "cpe";
	public static readonly string CAR_PART_PURCHASED = "cpp";

	public static readonly string CAR_PART_COLOR_R = "cpColorR";
	public static readonly string CAR_PART_COLOR_G = "cpColorG";
	public static readonly string CAR_PART_COLOR_B = "cpColorB";
	public static readonly string CAR_PART = "cp";

	public static readonly string CAR_PART_LIST_NAME = "cpln";
	public static readonly string CAR_PART_LIST = "cpl";
	public static readonly string CAR_PARTLIST_LIST = "cpll";

	/// <summary>
	/// Holds the same string as CAR_BOOST_PRESSURE, so the two keys address one entry wherever they
	/// are used in the same object.
	/// </summary>
	public static readonly string CAR_BODY_PARTS = "cbp";
	public static readonly string CAR_CUSTOM_PARTS = "ccp";
	public static readonly string CAR_CUSTOM_PART_WING = "ccpw";
	public static readonly string CAR_CUSTOM_PART_RIM = "ccpr";

	public static readonly string CAR_LIST_ENTRY = "cle";
	/// <summary>
	/// Holds the same string as CAR_CL, so the two keys address one entry inside a single object.
	/// </summary>
	public static readonly string CAR_LIST = "cl";

	public static readonly string CAR_ID = "cid";

	public static readonly string CAR_NAME_REAL = "cn";
	public static readonly string CAR_NAME_FAKE = "cnf";
	public static readonly string CAR_INFO = "cinfo";

	public static readonly string NEXT_CAR_ID = "nid";
	public static readonly string CAR_ACTIVE_ID = "aid";
	public static readonly string PLAYER_CARS = "cars";

	// Individual car data.
	public static readonly string CAR_DATA = "dt";
	public static readonly string CAR_CLASS = "cClass";

	public static readonly string CAR_HP = "hp";
	public static readonly string CAR_TQ = "tq";
	public static readonly string CAR_CL = "cl";
	public static readonly string CAR_WT = "wt";
	public static readonly string CAR_COST = "cst";
	public static readonly string CAR_COST_DRP = "cdrp";

	// Upgrade slots - car stats.
	public static readonly string CAR_BOOST_PRESSURE = "cbp";
	public static readonly string CAR_DOWN_FORCE     = "cdf";
	public static readonly string CAR_STABILIZER     = "csb";
	public static readonly string CAR_TIRE_COMPOUND  = "ctc";
	public static readonly string CAR_GEAR_RATIOS    = "cgr";
	
	// Upgrade slots - mechanic info and multipliers.
	public static readonly string CAR_TUNING = "ctu";
	public static readonly string CAR_UPGRADE_LEVELS = "cul";
	public static readonly string CAR_UPGRADE_LEVELS_CONTAINER = "culc";
	/// <summary>
	/// Unlike the rest of the class, this and CAR_RANK_COEF_B are float values rather than key
	/// strings; both are 1.0f.
	/// </summary>
	public static readonly float CAR_RANK_COEF_A = 1.0f;
	public static readonly float CAR_RANK_COEF_B = 1.0f;

	// Resources
	public static readonly string FUEL_LAST_SAVED_TIME = "fuel_last_saved_time"; // date/time u were last playing
	public static readonly string FUEL_SCHEDULE_DIFF = "fuel_schedule_diff"; // refill cooldown counter

	public static readonly string BEST_TIME = "bt"; // best time ever
	public static readonly string BEST_SPEED = "bs"; // best speed ever
	
	/// <summary>
	/// Online and offline results use separate keys ("ow"/"ol" versus "ofw"/"ofl"), so the two
	/// tallies are stored apart.
	/// </summary>
	public static readonly string ONLINE_WINS = "ow";
	public static readonly string ONLINE_LOSSES = "ol";

	public static readonly string OFFLINE_WINS = "ofw";
	public static readonly string OFFLINE_LOSSES = "ofl";

	public static readonly string CR_EARNED_ACHIEVEMENTS = "crea";
	public static readonly string CR_EARNED_RACE = "crer";
	
	public static readonly string GOALS_COMPLETED = "gc";
	
	public static readonly string RACES_LAST_LEVEL = "rll";
	public static readonly string SESSIONS_LAST_LEVEL = "sll";
	public static readonly string TIME_LAST_IAP = "tli";
	public static readonly string SESSIONS_LAST_IAP = "sli";
	public static readonly string LEVEL_LAST_IAP = "lli";
	public static readonly string TIME_LAST_STORE_PURCHASE = "tlsp";
	public static readonly string SESSIONS_LAST_STORE_PURCHASE = "slsp";
	public static readonly string LEVEL_LAST_STORE_PURCHASE = "llsp";
	public static readonly string HAS_PAINTED_CAR = "hpc";
	public static readonly string HAS_TUNED_CAR = "htc";
	/// <summary>
	/// These three keys begin with a digit; that is allowed because they are string values, even
	/// though such a name would not be valid as a C# identifier.
	/// </summary>
	public static readonly string HAS_1_DAY_RETENTION = "1ret";
	public static readonly string HAS_5_DAY_RETENTION = "5ret";
	public static readonly string HAS_14_DAY_RETENTION = "14ret";
	public static readonly string NUM_FACEBOOK_LOGIN_ATTEMPTS = "nfla";
	public static readonly string HAS_ACCEPTED_FACEBOOK_LOGIN = "hafl";
	
	/// <summary>
	/// From here some keys are hyphenated; the hyphen is part of the string that has to match the
	/// stored entry.
	/// </summary>
	public static readonly string HAS_ADDED_FACEBOOK_FRIENDS = "fb-added";
	
	public static readonly string RANDOM_USER_SEGMENT = "rand-user";
	public static readonly string HAS_SENT_A_CHALLENGE = "sent-chal";
	
	public static readonly string CAREER_MODE_OPPONENT_NUMBER = "cmon";
	public static readonly string IS_LEADERBOARD_CLEARED = "ilc";
	public static readonly string CAREER_MODE_NUM_OF_TRIES = "cmnot";
	
	public static readonly string HAS_SEEN_STARTER_PACKS = "hssp";
	public static readonly string HAS_PURCHASED_STARTER_PACK = "hpsp";
	public static readonly string HAS_SEEN_BODY_SHOP_TUTORIAL = "hsbst";
	
	public static readonly string CAR_BONUSES = "cbs";
	public static readonly string PAINT_XP_BONUS = "pxpb";
	public static readonly string PAINT_CR_BONUS = "pcrb";
	
	public static readonly string RIM_XP_BONUS = "rxpb";
	public static readonly string RIM_CR_BONUS = "rcrb";
	public static readonly string WING_XP_BONUS = "wxpb";
	public static readonly string WING_CR_BONUS = "wcrb";
	
	public static readonly string NUM_CHALLENGES = "noc";
	
	public static readonly string FACEBOOK_LIKE = "fbl";
	public static readonly string TWITTER_FOLLOW = "twtf";
	public static readonly string YOUTUBE_SUBSCRIBE = "ytsb";
	
	/// <summary>
	/// The daily challenge keys share the "dc" prefix, except DAILY_CHALLENGE_BEGAN, which is
	/// stored as "idcb".
	/// </summary>
	public static readonly string DAILY_CHALLENGE_DATA = "dcdat";
	public static readonly string DAILY_CHALLENGE_COMPLETED = "dcc";
	public static readonly string DAILY_CHALLENGE_DISCOUNT = "dcdisc";
	public static readonly string DAILY_CHALLENGE_CAR_NAME = "dccn";
	public static readonly string DAILY_CHALLENGE_DAY_NUMBER = "dcdn";
	public static readonly string DAILY_CHALLENGE_BEGAN = "idcb";
	public static readonly string DAILY_CHALLENGE_TIMESTAMP = "dcts";

	public static readonly string TAP_POINTS = "tp";
}
