/*
 * Holds the game's tuning values and fixed texts as static members of one class. They cover gear
 * and race physics constants, shift, wheelie and burnout bonuses, AI delay levels, race distances,
 * economy and reward numbers, and notification and invitation texts. Getter-only properties fix
 * most values, while public static fields can be reassigned at runtime. Only RUBBERBANDING_DOWN,
 * RUBBERBANDING_UP, NOS_ACCEL_CONSTANT and IsBotMode have setters, and the first three clamp what
 * is written.
 */
using UnityEngine;

public class GameParameters {
	
	// Game
	public static string 	GAME_ID		= "1";
	/// <summary>
	/// This is a const, unlike the other members, so it can't change at runtime. EasyShifter clamps
	/// gears to 1..6 with it, and six gear ratios are defined below.
	/// </summary>
	public const int 		NUM_GEARS	= 6;
	public static int 		NUM_RACE_SCENES	= 3;
	
	// Rubberbanding
	private static float rubberBandingDown = -0.5f;
	public static float RUBBERBANDING_DOWN {
		get { 
			return rubberBandingDown; 
			} 
		set
		{ 
			// Clamped to [-10, -0.01], so the stored value stays negative: setting 0 stores -0.01
			// and setting -20 stores -10.
			rubberBandingDown = Mathf.Clamp(value, -10.0f, -0.01f); 
		}
	}
	
	private static float rubberBandingUp = 0.5f;
	public static float RUBBERBANDING_UP {
		get { 
			return rubberBandingUp; 
			} 
		set
		{ 
			// Mirror of the down value, clamped to [0.01, 10]: setting 0 stores 0.01 and setting
			// 15 stores 10.
			rubberBandingUp = Mathf.Clamp(value, 0.01f, 10.0f); 
		}
	}
	
	// Racing delay
	public static  float 	RACE_SUSPENSE					= 0.6f;
	
	/// <summary>
	/// Each accel bonus is paired with a duration in the matching _TIME field. The bad-shift and
	/// burnout bonuses are below 1, while the perfect-shift and wheelie bonuses are above 1.
	/// </summary>
	public static float BAD_SHIFT_ACCEL_BONUS_TIME 			= 1.0f;
	public static float BAD_SHIFT_ACCEL_BONUS 				= 0.9f;

	public static float PERFECT_SHIFT_ACCEL_BONUS_TIME 		= 1.5f;
	public static float PERFECT_SHIFT_ACCEL_BONUS 			= 3.5f;

	/// <summary>
	/// The perfect wheelie bonus 1.5 lasts 2.0, while the plain wheelie bonus 2.0 lasts 3.0, so as
	/// set the perfect variant is both smaller and shorter.
	/// </summary>
	public static float WHEELIE_PERFECT_ACCEL_BONUS_TIME 	= 2.0f;
	public static float WHEELIE_PERFECT_ACCEL_BONUS 		= 1.5f;
		
	public static float WHEELIE_ACCEL_BONUS_TIME 			= 3.0f;
	public static float WHEELIE_ACCEL_BONUS 				= 2.0f;
	
	public static float BURNOUT_ACCEL_BONUS_TIME 			= 5.0f;
	public static float BURNOUT_ACCEL_BONUS 				= 0.9f;

	/// <summary>
	/// The wheelie RPM thresholds are ordered min 0.75 &lt; perfect 0.80 &lt; max 0.82, and
	/// RACE_OPTIMAL_RPM 0.79 sits between min and perfect.
	/// </summary>
	private static float wheelieMaxRPM = 0.82f;
	public static float WHEELIE_MAX_RPM {
		get {
			return wheelieMaxRPM;
		}
	}

	private static float wheeliePerfectRPM = 0.80f;
	public static float WHEELIE_PERFECT_RPM {
		get {
			return wheeliePerfectRPM;
		}
	}

	private static float wheelieMinRPM = 0.75f;
	public static float WHEELIE_MIN_RPM {
		get {
			return wheelieMinRPM;
		}
	}
	
	private static float raceOptimalRPM = 0.79f;
	public static float RACE_OPTIMAL_RPM {
		get {
			return raceOptimalRPM;
		}
	}
	
	private static float wheelieBounceFalloff = 0.05f;
	public static float WHEELIE_BOUNCE_FALLOFF {
		get {
			return wheelieBounceFalloff;
		}
	}

	private static float wheeleWtFactor = 1.5f;
	public static float WHEELIE_WT_FACTOR {
		get {
			return wheeleWtFactor;
		}
	}

	private static float wheelieBalanceFactor = 0.1f;
	public static float WHEELIE_BALANCE_FACTOR {
		get {
			return wheelieBalanceFactor;
		}
	}

	private static float wheelieTqFactor = 2.0f;
	public static float WHEELIE_TQ_FACTOR {
		get {
			return wheelieTqFactor;
		}
	}

	/// <summary>
	/// The minimum angle -0.5 is nearer zero than the maximum -20, so the larger wheelie angle is
	/// the more negative number.
	/// </summary>
	private static float minWheelieAngle = -0.5f;
	public static float MIN_WHEELIE_ANGLE {
		get {
			return minWheelieAngle;
		}
	}

	private static float maxWheelieAngle = -20.0f;
	public static float MAX_WHEELIE_ANGLE {
		get {
			return maxWheelieAngle;
		}
	}

	private static float burnoutTime = 2.0f;
	public static float BURNOUT_TIME {
		get {
			return burnoutTime;
		}
	}

	private static float nosAccelConstant = 4.2f;
	public static float NOS_ACCEL_CONSTANT {
		get {
			return nosAccelConstant;
		}
		set {
			// Clamped to [1, 10]: writing 0.5 stores 1 and writing 12 stores 10.
			nosAccelConstant = Mathf.Clamp(value, 1.0f, 10.0f); 
		}
	}

	/// <summary>
	/// The player and AI NOS capacities are separate fields, both 60, so each can be tuned on its
	/// own.
	/// </summary>
	public static float NOS_MAX_AMOUNT			= 60.0f;
	public static float NOS_MAX_AMOUNT_AI		= 60.0f;

	private static float wheelieTime = 0.5f;
	public static float WHEELIE_TIME {
		get {
			return wheelieTime;
		}
	}
	
	// Car
	private static float maxHP = 1499.0f;
	public static float MAX_HP
	{
		get { return maxHP; }
	}
	
	private static float maxTQ = 1499.0f;
	public static float MAX_TQ
	{
		get { return maxTQ; }
	}
	
	private static float maxWT = 3000.0f;
	public static float MAX_WT
	{
		get { return maxWT; }
	}
	
	private static float minWT = 750.0f;
	public static float MIN_WT
	{
		get { return minWT; }
	}
	
	private static float maxCL = 12.0f;
	public static float MAX_CL
	{
		get { return maxCL; }
	}
	
	// The multiplier set here is the default multplier for the igm view in the car stats    
	// [This is a priority change. A magic number change. Be careful when changing it]
	private static float statMuliplier = 1.95f;
	public static float STAT_MULTIPLIER {
		get {
			return statMuliplier;
		}
	}

	// Car RACING and REDZONE Acceleration tweak
	private static float raceGasReleaseMaxAccel = -0.1f;
	public static float RACE_GASRELEASE_MAX_ACCEL
	{
		get { return raceGasReleaseMaxAccel; }
	}
	
	private static float raceGasReleaseMinAccel = -0.05f;
	public static float RACE_GASRELEASE_MIN_ACCEL
	{
		get { return raceGasReleaseMinAccel; }
	}

	public static float  RACE_REDZONE_ACCEL		= -0.8f;
	public static float RACE_MIN_ACCEL			= 0.05f;

	// Car PERFORMANCE Constants
	private static float accelConstant = 1.0f;
	public static float ACCEL_CONSTANT
	{
		get { return accelConstant; }
	}
	
	private static float raceRoot2Constant = 0.4f;
	public static float RACE_ROOT2_CONSTANT
	{
		get { return raceRoot2Constant; }
	}
	
	private static float raceRoot1Constant = 0.4f;
	public static float RACE_ROOT1_CONSTANT
	{
		get { return raceRoot1Constant; }
	}
	
	private static float raceHeightConstant = 1.0f;
	public static float RACE_HEIGHT_CONSTANT
	{
		get { return raceHeightConstant; }
	}
	
	private static float maxTopSpeed = 25.0f;
	public static float MAX_TOPSPEED
	{
		get { return maxTopSpeed; }
	}
		
	// Velocity/ Delta
	private static float gear1Ratio = 0.15f;
	public static float GEAR1_RATIO
	{
		get { return gear1Ratio; }
	}

	private static float gear2Ratio = 0.25f;
	public static float GEAR2_RATIO
	{
		get { return gear2Ratio; }
	}

	private static float gear3Ratio = 0.35f;
	public static float GEAR3_RATIO
	{
		get { return gear3Ratio; }
	}

	private static float gear4Ratio = 0.5f;
	public static float GEAR4_RATIO
	{
		get { return gear4Ratio; }
	}

	private static float gear5Ratio = 0.7f;
	public static float GEAR5_RATIO
	{
		get { return gear5Ratio; }
	}

	private static float gear6Ratio = 1.0f;
	public static float GEAR6_RATIO
	{
		get { return gear6Ratio; }
	}

	private static float defaultBoostPressure = 0.5f;
	public static float DefaultBoostPressure
	{
		get { return defaultBoostPressure; }
	}

	private static float defaultTireCompound = 0.5f;
	public static float DefaultTireCompound
	{
		get { return defaultTireCompound; }
	}

	
	// Computer Delay
	private static float L0ComputerDelay = 5.0f;
	public static float L0_COMPUTER_DELAY
	{
		get { return L0ComputerDelay; }
	}
	
	private static float L1ComputerDelay = 1.0f;
	public static float L1_COMPUTER_DELAY
	{
		get { return L1ComputerDelay; }
	}
	
	private static float L2ComputerDelay = 0.5f;
	public static float L2_COMPUTER_DELAY
	{
		get { return L2ComputerDelay; }
	}
	
	private static float L3ComputerDelay = 0.25f;
	public static float L3_COMPUTER_DELAY
	{
		get { return L3ComputerDelay; }
	}
	
	private static float L4ComputerDelay = 0.12f;
	public static float L4_COMPUTER_DELAY
	{
		get { return L4ComputerDelay; }
	}
	
	private static float L5ComputerDelay = 0.08f;
	public static float L5_COMPUTER_DELAY
	{
		get { return L5ComputerDelay; }
	}
	
	private static float L6ComputerDelay = 0.06f;
	public static float L6_COMPUTER_DELAY
	{
		get { return L6ComputerDelay; }
	}
	
	private static float L7ComputerDelay = 0.04f;
	public static float L7_COMPUTER_DELAY
	{
		get { return L7ComputerDelay; }
	}
	
	private static float L8ComputerDelay = 0.05f;
	public static float L8_COMPUTER_DELAY
	{
		get { return L8ComputerDelay; }
	}
	
	private static float L9ComputerDelay = 0.01f;
	public static float L9_COMPUTER_DELAY
	{
		get { return L9ComputerDelay; }
	}
	
	private static float L10ComputerDelay = 0.005f;
	public static float L10_COMPUTER_DELAY
	{
		get { return L10ComputerDelay; }
	}
	
	/// <summary>
	/// With no initializer, L11 reads 0.
	/// </summary>
	private static float L11ComputerDelay;
	public static float L11_COMPUTER_DELAY
	{
		get { return L11ComputerDelay; }
	}
	
	// Game Units
	private static float pixelsPerMeter = 15.0f;
	public static float PIXELS_PER_METER
	{
		get { return pixelsPerMeter; }
	}
	
	private static float speedMultiplier = 28.0f;
	public static float SPEED_MULTIPLIER
	{
		get { return speedMultiplier; }
	}
	
	// Race distances
	private static float race400M = 2500.0f;
	public static float RACE_400M
	{
		get { return race400M; }
	}
	
	private static float race800M = 4000.0f;
	public static float RACE_800M
	{
		get { return race800M; }
	}
	
	private static float race1600M = 5000.0f;
	public static float RACE_1600M
	{
		get { return race1600M; }
	}

	/// <summary>
	/// Positive infinity is greater than any finite value, so a comparison such as distance &gt;=
	/// RACE_INFINITY is false for every finite distance.
	/// </summary>
	private static float raceInfinity = float.PositiveInfinity;
	public static float RACE_INFINITY
	{
		get { return raceInfinity; }
	}
	
	/// <summary>
	/// With DailyChallengeRace's modifier of (20 + discount) / 100, a discount at this cap gives
	/// 1.0.
	/// </summary>
	private static int dailyChallengeDiscountCap = 80;
	public static int DAILY_CHALLENGE_DISCOUNT_CAP {
		get {
			return dailyChallengeDiscountCap;
		}
	}
	
	/// <summary>
	/// 3600 seconds is one hour, matching the 60 minutes in NOTIFY_DAILY_CHALLENGE; in the same
	/// unit, DAILY_CHALLENGE_INTERVAL of 86400 is 24 hours.
	/// </summary>
	private static int dailyChallengeReminderTime = 3600;
	public static int DAILY_CHALLENGE_REMINDER_TIME{
		get {
			return dailyChallengeReminderTime;
		}
	}	

	private static int dailyChallengeInterval = 86400;
	public static int DAILY_CHALLENGE_INTERVAL {
		get {
			return dailyChallengeInterval;
		}
	}
	
	private static int dailyChallengeCrReward = 100;
	public static int DAILY_CHALLENGE_CR_REWARD {
		get {
			return dailyChallengeCrReward;
		}
	}
	
	private static int careerMondeNumberOfOpponents = 100;
	public static int CAREER_MODE_NUMBER_OF_OPPONENTS {
		get {
			return careerMondeNumberOfOpponents;
		}
	}
	
	// Appstore constants
	public static int MAX_CREDITS = 999999999;

	// Player
	public static int START_CREDITS = 3500;
	public static int BONUS_CREDITS = 500;

	public static int NITROUS_START_AMOUNT = 3;

	// Offline Racing
	public static float OFFLINE_RACE_DELAY_MIN = 0.3f;
	public static float OFFLINE_RACE_DELAY_CURVE = 2.0f;
	public static float OFFLINE_RACE_RANK_SPREAD = 4.0f;
	public static float OFFLINE_RACE_MAX_R_MULTIPLIER = 1.2f;
	public static float OFFLINE_RACE_EASY_R_MULTIPLIER = 1.1f;
	/// <summary>
	/// The R multipliers are ordered max 1.2 &gt; easy 1.1 &gt; medium 0.85 &gt; min 0.7.
	/// </summary>
	public static float OFFLINE_RACE_MEDIUM_R_MULTIPLIER = 0.85f;
	public static float OFFLINE_RACE_MIN_R_MULTIPLIER = 0.7f;		

	public static float OFFLINE_RACE_EASY_PERCENT = 0.3f;
	public static float OFFLINE_RACE_MEDIUM_PERCENT = 0.7f;

	public static float BASE_LEVEL_REWARD = 135.0f;
	public static float LEVEL_REWARD_INCREMENT = 5.0f;

	public static float CAR_GAIN_MODIFIER = 10.0f;

	public static int CREDIT_FACTOR_EASY = -1;
	/// <summary>
	/// With no initializer, CREDIT_FACTOR_MEDIUM is 0, between easy at -1 and hard at 1.
	/// </summary>
	public static int CREDIT_FACTOR_MEDIUM;
	public static int CREDIT_FACTOR_HARD = 1;

	public static int CONCURRENT_GOALS = 3;

	/// <summary>
	/// First-time bonuses are 5 for a boss and 2 for a minion, while the single _SECOND_TIME value
	/// of 1 has no boss or minion split.
	/// </summary>
	public static int CAREER_MODE_REWARD_BONUS_BOSS_FIRST_TIME = 5;
	public static int CAREER_MODE_REWARD_BONUS_MINION_FIRST_TIME = 2;
	public static int CAREER_MODE_REWARD_BONUS_SECOND_TIME = 1;

	/// <summary>
	/// Together with the height below, this sets a reference resolution of 960 by 640, a 3:2
	/// aspect.
	/// </summary>
	private static 	float 	defaultScreenWidth = 960f;
	public static float DEFAULT_SCREEN_WIDTH
	{
		get { return defaultScreenWidth; }
	}

	private static 	float 	defaultScreenHeight = 640f;
	public static float DEFAULT_SCREEN_HEIGHT
	{
		get { return defaultScreenHeight; }
	}

	/// <summary>
	/// These are readonly, so they can be set only here, unlike the neighbouring static fields.
	/// </summary>
	public static readonly float POST_RACE_UPGRADE_BUTTON_PROBABILITY = 0.3f;
	public static readonly float POST_RACE_FREE_DRP_BUTTON_PROBABILITY = 0.3f;

	// UPGRADE
	public static float UPGRADE_COEFF = 1.00f; 
	public static float DRP_UPGRADE_COEFF = 1.00f; 
	public static int UPGRADE_DRP_LEVEL = 15;

	public static int UPGRADE_MULTI_C = 1;
	public static int UPGRADE_MULTI_I = 2;
	public static int UPGRADE_MULTI_M = 3;
	public static int UPGRADE_MULTI_R = 4;
			
	// CREDITS
	public static int FUEL_PER_RACE = 10; 
	public static float FILL_TANK_COST_MULTIPLIER = 1.0f; 
	public static int BASE_XP = 100; 
	public static int XP_MULTIPLIER = 25; 
	/// <summary>
	/// Online credit multipliers rise with difficulty: 0.2 easy, 0.5 medium and 0.8 hard.
	/// </summary>
	public static float ONLINE_CREDITS_MULTIPLIER_EASY = 0.2f; 
	public static float ONLINE_CREDITS_MULTIPLIER_MEDIUM = 0.5f; 
	public static float ONLINE_CREDITS_MULTIPLIER_HARD = 0.8f; 
	public static int CAR_LEVEL_COST_MULTIPLIER = 50; 
	public static int CAR_LEVEL_COST_BASE = 100; 
	public static float CR_CONVERSION_FACTOR = 0.01f; 
	
	// PAINTING
	public static int PAINT_FRAME_COST = 200;
	public static int PAINT_PART_COST = 75;

	/// <summary>
	/// An auto-property with no initializer, so it starts false until some code sets it.
	/// </summary>
	public static bool IsBotMode {
		get;
		set;
	}

	private static float carRatioA = 1.0f; 
	public static float CAR_RATIO_A{
		get{ return carRatioA; }
	} 

	private static float carRatioB = 1.0f; 
	public static float CAR_RATIO_B{
		get{ return carRatioB; }
	} 

	// FUEL
	public static int FUEL_RECHARGE_TIME = 420;

	// SERVER Constants
	public static int PROFILE_SAVE_INTERVAL = 300;

	// RESULT / GOALS
	public static float LOSS_FACTOR = 0.1F;

	// "The Power Up"
	public static int LEVEL_UP_NITROUS = 3;
	public static int LEVEL_UP_DRP = 5;
	
	// Strings
	public static string GUEST_ACCOUNT_DISPLAY_NAME = "Guest Account";
	public static string RECOVERY_DISPLAY_TEXT = "If you are recovering " +
                                                 "this account from a " +
												 "different device, please " +
												 "switch the profile on that " +
												 "device to the Guest Account " +
												 "or you may experience data loss.";

	public static string NOTIFY_TANK_FULL = "Your fuel tank is full! Time for a quick race?";
	public static string NOTIFY_TANK_INCREMENT = "You got some fuel! Time for a race?";
	public static string NOTIFY_DAILY_CHALLENGE = "Only 60 minutes remains for today's daily challenge. Race in time and get your reward.";

	public static string SMS_FRIEND_TEXT_IPHONE = "Let's race in Drag Racer World! Get it in the app store: http://games.example/drw and add me, my username is: {username}";
	public static string SMS_FRIEND_TEXT_ANDROID = "Let's race in Drag Racer World! Get it on Google Play: http://games.example/drwandroid and add me, my username is: {username}";

	public static string EMAIL_FRIEND_SUBJECT = "You Have Been Challenged to a Race in Drag Racer World";
	public static string EMAIL_FRIEND_BODY_IPHONE = "Hey,<br><br>I wanted to race against you in this great game - Drag Racer World. If you don't have it yet download it in the app store here: <a href='http://games.example/drw'>http://games.example/drw</a>. The game lets you customize and tune your car, and you can even race with your friends online. <br><br>Remember to add me as a friend - my username is: {username} <br><br>Thanks!";
	public static string EMAIL_FRIEND_BODY_ANDROID = "Hey,<br><br>I wanted to race against you in this great game - Drag Racer World. If you don't have it yet download it on Google Play here: <a href='http://games.example/drwandroid'>http://games.example/drwandroid</a>. The game lets you customize and tune your car, and you can even race with your friends online. <br><br>Remember to add me as a friend - my username is: {username} <br><br>Thanks!";

	/// <summary>
	/// Matches the {username} token written into the SMS and email texts above.
	/// </summary>
	public static string USERNAME_FIELD = "{username}";
	

	// User Data
	private static string versionNumber = "1.3.0";
	
	public static string VERSION_NUMBER { 
		get{ 
			return versionNumber;
		}
	}

	/// <summary>
	/// There are four record rates but only three end times: the phases end at 10, 20 and 30, and
	/// the fourth rate has no end time here.
	/// </summary>
	public static float TIME_TRIAL_RECORD_RATE_PHASE_1 = 30f;
	public static float TIME_TRIAL_RECORD_RATE_PHASE_2 = 20f;
	public static float TIME_TRIAL_RECORD_RATE_PHASE_3 = 5f;
	public static float TIME_TRIAL_RECORD_RATE_PHASE_4 = 1f;

	public static float TIME_TRIAL_PHASE_1_END_TIME = 10.0f;
	public static float TIME_TRIAL_PHASE_2_END_TIME = 20.0f;
	public static float TIME_TRIAL_PHASE_3_END_TIME = 30.0f;

	public static int CHALLENGE_MODE_CREDIT_MULITPLIER = 3;
	public static int DAYS_FOR_A_CHALLENGE_TO_EXPIRE = 5;
	public static int SOCIAL_REWARD_FACEBOOK_LIKE = 50;
	public static int SOCIAL_REWARD_TWITTER_FOLLOW = 50;
	public static int SOCIAL_REWARD_YOUTUBE_SUBSCRIBE = 50;
	
	public static string VERSION_UPDATE_MESSAGE = "A new update is available.Ú Download it now?";
	public static string VERSION_UPDATE_URL_IOS = "http://itunes.apple.com/us/app/drag-racer-world/idYOUR_APP_ID?ls=1&mt=8";
	public static string VERSION_UPDATE_URL_ANDROID = "https://play.google.com/store/apps/details?id=YOUR_APP_ID";
	public static string APP_ID = "YOUR_APP_ID";


	// Swrve
	public static int SWRVE_VERSION = 9; // Note: This is different from drw version. Swrve seems to only allow Integer version numbers
	public static int SWRVE_EVENT_INTERVAL = 60; // Publish events every 60 seconds


	public static string SERVER_STATUS_MESSAGE = "Sorry, the server is currenly undergoing maintenance. Offline races are still available but some online functionality will be unavailable.";

}
