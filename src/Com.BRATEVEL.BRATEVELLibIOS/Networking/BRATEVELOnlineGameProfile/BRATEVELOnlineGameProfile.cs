/*
 * Holds a player's account and game-progress state in memory and converts it to and from the JSON
 * text used by the online protocol. Construction goes through Init, which sets the credentials,
 * starting credits and a SWRVID, stamps FirstPlay and installs the static response handler that
 * every profile shares. SerializeProfileToJSON builds one string from the account info, the stats
 * block, the leaderboard entries, the cached leaderboard text and the unsynced-item list.
 * DeserializeProfile reads the same keys back by calling Init first and then overwriting fields,
 * while SerializeGameData and DeserializeGameData form a separate pair for lifetime statistics.
 * Session hooks add up play time, and SetLeaderboardListEntry keeps one best score per leaderboard
 * and records each improvement as a brand-new high score.
 */
global using Com.BRATEVEL.BRATEVELLib.Networking;
namespace Com.BRATEVEL.BRATEVELLib.Networking
{
    using System;
    using System.Text.RegularExpressions;
    using System.Collections;
    using System.Collections.Generic;

    using Com.BRATEVEL.UnityLib.Community;

    public abstract partial class BRATEVELOnlineGameProfile
    {
    /// <summary>
    /// Bundles the credentials for a new account; one constructor covers the FB-linked case and the
    /// other the name, password and email case.
    /// </summary>
    public struct BRATEVELAccountInfo
    {
        public string UserName;
        public string Password;
        public string Email;
        public string FBId;

        /// <summary>
        /// A struct constructor must assign every field, so the fields this login style does not
        /// use are set to null explicitly.
        /// </summary>
        public BRATEVELAccountInfo(string user, string facebookId)
        {
            UserName = user;
            FBId = facebookId;
            Email = null;
            Password = null;
        }

        /// <summary>
        /// Used by CreateNewGuestBasicInfo; FBId is left null, so a guest account has no FB link.
        /// </summary>
        public BRATEVELAccountInfo(string user, string pass, string inEmail)
        {
            UserName = user;
            Password = pass;
            Email = inEmail;
            FBId = null;
        }
    }

    /// <summary>
    /// One personal score per leaderboard Id, with the item name sent alongside it. Because this is
    /// a value type, a copy read from a list does not alias the stored entry.
    /// </summary>
    public struct BRATEVELLeaderboardProfileEntry
    {
        public string Id;
        public string ItemName;
        public long Score;

        /// <summary>
        /// The parameter order (id, score, itemName) differs from the order in which the fields are
        /// declared.
        /// </summary>
        public BRATEVELLeaderboardProfileEntry(string id, long score, string itemName)
        {
            Id = id;
            Score = score;
            ItemName = itemName;
        }
    }

        // Profile data
        private string userName = string.Empty;
        private string password = string.Empty;
        private string email = string.Empty;
        private string playerName = string.Empty;
        /// <summary>
        /// Holds the enum's zero value until Init runs; IsReal compares it against eReal.
        /// </summary>
        private AccountTypeEnum accountType;
        /// <summary>
        /// Starts at 1 and changes only through PlayerLevel, for example in DeserializeGameData.
        /// </summary>
        private int playerLevel = 1;
        private int experiencePoints = 0;
        /// <summary>
        /// Field initializers run before the constructor body, so a profile built with the
        /// protected parameterless constructor keeps defaultCredits (500000), because Init is never
        /// called there.
        /// </summary>
        private int gameCredits = defaultCredits;
        // Is the profile was refreshed succesfully
        private bool isProfileSynced;

        /// <summary>
        /// Backing store for XMGID; HasEverPlayedOnline reports whether it is non-empty.
        /// </summary>
        private string bratevelID = string.Empty;
        /// <summary>
        /// Backing store for SWRVID. Init sets it from a backed-up id or a newly created one, and
        /// DeserializeProfile then overwrites it with the stored value.
        /// </summary>
        private string swrvID = string.Empty;

        // Facebook ID might change upon login
        private string facebookId = string.Empty;
        private string pushToken = string.Empty;
        private string androidPushToken = string.Empty;

        /// <summary>
        /// Init sets this to 5 for every new or deserialized profile, before any stored value is
        /// applied.
        /// </summary>
        private int premiumCredits;
        /// <summary>
        /// Raw leaderboard JSON text kept next to leaderboardList so SerializeProfileToJSON can
        /// write it back without rebuilding it.
        /// </summary>
        private string serializedLeaderboards = string.Empty;
        private string leaderboardTimeStamp = string.Empty;
        /// <summary>
        /// Changed only by NewXMGID or the setter; it is tracked apart from whether bratevelID is
        /// empty.
        /// </summary>
        private bool hasValidXMGID;
        private bool wipedStatsReceived;
        private bool wipedItemsReceived;
        protected bool shouldShowNewsLetterSignup = true;
        protected bool hasSignedForNewsLetter;
        private bool hasCheckedVersion;

        /// <summary>
        /// The player's best score per leaderboard; SetLeaderboardListEntry keeps it to one entry
        /// per Id.
        /// </summary>
        protected List<BRATEVELLeaderboardProfileEntry> leaderboardEntryList = new List<BRATEVELLeaderboardProfileEntry>();

        /// <summary>
        /// Starts true, and Init sets it to true again.
        /// </summary>
        private bool isUpToDate = true;
        /// <summary>
        /// Holds friend names as strings; FriendExists casts every element to string, so an element
        /// of any other type throws there.
        /// </summary>
        protected ArrayList friendsList = new ArrayList();
        private IList<Leaderboard> leaderboardList = new List<Leaderboard>();

        /// <summary>
        /// Lifetime totals: RemoveCredits raises the spent counters, and DeserializeGameData
        /// restores all four from stored data.
        /// </summary>
        private int totalGameCreditsSpent;
        private int totalGameCreditsPurchased;
        private int totalPremiumCreditsSpent;
        private int totalPremiumCreditsPurchased;
        /// <summary>
        /// Value of UnityEngine.Time.time captured by NewSession; SessionEnd subtracts it to get
        /// the session length.
        /// </summary>
        private float sessionStartTime;

        private BRATEVELSwrvePurchaseHistory paintPurchaseHistory = new BRATEVELSwrvePurchaseHistory();
        private BRATEVELSwrvePurchaseHistory rimPurchaseHistory = new BRATEVELSwrvePurchaseHistory();
        private BRATEVELSwrvePurchaseHistory wingPurchaseHistory = new BRATEVELSwrvePurchaseHistory();
        /// <summary>
        /// Session counters: NewSession increments totalSessions, and SessionEnd sets
        /// lastSessionLength and adds it to totalIngameSeconds.
        /// </summary>
        private int lastSessionLength;
        private int totalIngameSeconds;
        private int totalSessions;
        private float totalMoneySpent;
        private DateTime firstPlay;
        /// <summary>
        /// A static readonly field is initialized before any instance exists, so the gameCredits
        /// initializer above sees 500000.
        /// </summary>
        private static readonly int defaultCredits = 500000;
        /// <summary>
        /// Static, so one flag is shared by all profiles in the process.
        /// </summary>
        static private bool hasAccountsOnDevice;

        private bool isOnline;
        /// <summary>
        /// Scores first set or improved since the last ClearHighScores, at most one per Id.
        /// </summary>
        protected List<BRATEVELLeaderboardProfileEntry> brandNewHighScoreList = new List<BRATEVELLeaderboardProfileEntry>();
        private bool validatedLastSession;

        // Response handler
        static protected XMGJSONResponseHandler responseHandler = new XMGJSONResponseHandler();

        /// <summary>
        /// Subclasses decide how credits, losses and experience are awarded; nothing in this class
        /// calls these three methods.
        /// </summary>
        public abstract void AddCredits();

        public abstract void AddCreditsLoss();

        public abstract void AddExperience();

        /// <summary>
        /// The base profile always reports ready, and SetPlayerReady does nothing here, so
        /// readiness changes only in subclasses that override both.
        /// </summary>
        public virtual bool IsPlayerReady()
        {
            return true;
        }

        /// <summary>
        /// Only installs the response handler. Init is not called, so the credentials and SWRVID
        /// stay empty and FirstPlay keeps its default value.
        /// </summary>
        protected BRATEVELOnlineGameProfile()
        {
            InitializeResponseHandler();
        }

        /// <summary>
        /// The int is cast straight to AccountTypeEnum, so any value is accepted; the password and
        /// email start empty and credits start at defaultCredits.
        /// </summary>
        public BRATEVELOnlineGameProfile(string inUsername, int inAccountType)
        {
            Init(inUsername, string.Empty, string.Empty, (AccountTypeEnum)inAccountType, defaultCredits);
        }

        public BRATEVELOnlineGameProfile(string inUsername, string inPassword, string inEmail, AccountTypeEnum inAccountType, int inGameCredits)
        {
            Init(inUsername, inPassword, inEmail, inAccountType, inGameCredits);
        }

        /// <summary>
        /// Marks the id as valid and stores it; once the id is non-empty, HasEverPlayedOnline
        /// returns true.
        /// </summary>
        public void NewXMGID(string id)
        {
            HasValidXMGID = true;
            XMGID = id;
        }

        /// <summary>
        /// Does nothing in the base class; IsPlayerReady keeps returning true unless a subclass
        /// overrides it.
        /// </summary>
        public virtual void SetPlayerReady(bool isPlayerReady)
        {
        }

        /// <summary>
        /// Returns a new list on each call, and the entries are structs, so callers can change the
        /// result without touching the profile. Stored scores change through
        /// SetLeaderboardListEntry.
        /// </summary>
        public IList<BRATEVELLeaderboardProfileEntry> LeaderboardEntryList
        {
            get
            {
                IList<BRATEVELLeaderboardProfileEntry> result = new List<BRATEVELLeaderboardProfileEntry>();
                foreach (BRATEVELLeaderboardProfileEntry entry in leaderboardEntryList)
                {
                    result.Add(entry);
                }

                return result;
            }
        }

        public bool IsUpToDate
        {
            get
            {
                return isUpToDate;
            }
            set
            {
                isUpToDate = value;
            }
        }

        public bool HasCheckedVersion
        {
            get
            {
                return hasCheckedVersion;
            }
            set
            {
                hasCheckedVersion = value;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made by callers are seen by FriendExists;
        /// SetNewFriendsList replaces the reference.
        /// </summary>
        public ArrayList FriendsList
        {
            get
            {
                return friendsList;
            }
        }

        /// <summary>
        /// Live reference to the list most recently passed to SetUpdatedLeaderboard.
        /// </summary>
        public IList<Leaderboard> LeaderboardList
        {
            get
            {
                return leaderboardList;
            }
        }

        /// <summary>
        /// Each purchase history is created once per profile and then changed in place, for example
        /// by DeserializeGameData.
        /// </summary>
        public BRATEVELSwrvePurchaseHistory PaintPurchaseHistory
        {
            get
            {
                return paintPurchaseHistory;
            }
        }

        public BRATEVELSwrvePurchaseHistory RimPurchaseHistory
        {
            get
            {
                return rimPurchaseHistory;
            }
        }

        public BRATEVELSwrvePurchaseHistory WingPurchaseHistory
        {
            get
            {
                return wingPurchaseHistory;
            }
        }

        /// <summary>
        /// Builds a new Profile on every read. The demographic fields are read from the FB manager
        /// singleton at call time; the profile does not store them.
        /// </summary>
        public Profile CommunityProfile
        {
            get
            {
                return new Profile(userName, facebookId, email)
                {
                    IsSubscribedToNewsletter = hasSignedForNewsLetter,
                    Location = BRATEVELFacebookManager.Instance.location,
                    Age = BRATEVELFacebookManager.Instance.birthday,
                    Gender = BRATEVELFacebookManager.Instance.gender,
                    Language = BRATEVELFacebookManager.Instance.language,
                };
            }
        }

        /// <summary>
        /// Each read serializes the game data again through SerializeGameData, which is virtual, so
        /// subclass additions are included; the result is packaged with the ids and currency
        /// counts.
        /// </summary>
        public GameStats GameStats
        {
            get
            {
                JSONObject data = SerializeGameData();
                GameStats gameStats = new GameStats(swrvID, pushToken, androidPushToken, experiencePoints, gameCredits, premiumCredits, data);
                return gameStats;
            }
        }

        /// <summary>
        /// Combines the four virtual item getters. In the base class each one logs a warning and
        /// returns an empty string, so real item data needs subclass overrides.
        /// </summary>
        public GameItem GetGameItem(string itemId)
        {
            string name = GetSerializedItemName(itemId);
            string type = GetSerializedItemType(itemId);
            string rank = GetSerializedItemRank(itemId);
            JSONObject info = new JSONObject(GetSerializedItemInfo(itemId));

            GameItem result = new GameItem(itemId, name, type, rank, info);
            return result;
        }

        /// <summary>
        /// Base fallback; GetGameItem passes this empty string to the JSONObject constructor.
        /// </summary>
        public virtual string GetSerializedItemInfo(string id)
        {
            UnityEngine.Debug.LogWarning("Failed to get serialized item.");
            return string.Empty;
        }

        public virtual string GetSerializedItemName(string id)
        {
            UnityEngine.Debug.LogWarning("Failed to get serialized item name.");
            return string.Empty;
        }

        public virtual string GetSerializedItemRank(string id)
        {
            UnityEngine.Debug.LogWarning("Failed to get serialized item rank");
            return string.Empty;
        }

        public virtual string GetSerializedItemType(string id)
        {
            UnityEngine.Debug.LogWarning("Failed to get serialized item type");
            return string.Empty;
        }

        // Called by anyone to assign a new profile from another profile
        public virtual void TransferGameSpecificData<T>(T newUser) where T : BRATEVELOnlineGameProfile
        {
        }

        public bool IsOnline
        {
            get
            {
                return isOnline;
            }
            set
            {
                isOnline = value;
            }
        }

        public static int DefaultCredits
        {
            get
            {
                return defaultCredits;
            }
        }

        /// <summary>
        /// Static flag shared by all profiles.
        /// </summary>
        public static bool HasAccountsOnDevice
        {
            get
            {
                return hasAccountsOnDevice;
            }
            set
            {
                hasAccountsOnDevice = value;
            }
        }

        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                email = value;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }

        public string PlayerName
        {
            get
            {
                return playerName;
            }
            set
            {
                playerName = value;
            }
        }

        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
            }
        }

        public string FacebookID
        {
            get
            {
                return facebookId;
            }
            set
            {
                facebookId = value;
            }
        }

        public int PlayerLevel
        {
            get
            {
                return playerLevel;
            }
            set
            {
                playerLevel = value;
            }
        }

        public int ExperiencePoints
        {
            get
            {
                return experiencePoints;
            }
            set
            {
                experiencePoints = value;
            }
        }

        public int GameCredits
        {
            get
            {
                return gameCredits;
            }
            set
            {
                gameCredits = value;
            }
        }

        public int PremiumCredits
        {
            get
            {
                return premiumCredits;
            }
            set
            {
                premiumCredits = value;
            }
        }

        /// <summary>
        /// True only for eReal; every other account type, including the enum's default value, is
        /// reported as not real.
        /// </summary>
        public bool IsReal
        {
            get
            {
                return accountType == AccountTypeEnum.eReal;
            }
        }

        public AccountTypeEnum AccountType
        {
            get
            {
                return accountType;
            }
            set
            {
                accountType = value;
            }
        }

        public bool IsProfileSynced
        {
            get
            {
                return isProfileSynced;
            }
            set
            {
                isProfileSynced = value;
            }
        }

        public string XMGID
        {
            get
            {
                return bratevelID;
            }
            set
            {
                bratevelID = value;
            }
        }

        public string SWRVID
        {
            get
            {
                return swrvID;
            }
            set
            {
                swrvID = value;
            }
        }

        public string PushToken
        {
            get
            {
                return pushToken;
            }
            set
            {
                pushToken = value;
            }
        }

        public string AndroidPushToken
        {
            get
            {
                return androidPushToken;
            }
            set
            {
                androidPushToken = value;
            }
        }

        /// <summary>
        /// Based on XMGID rather than HasValidXMGID, so a stored id counts even when it is not
        /// flagged as valid.
        /// </summary>
        public bool HasEverPlayedOnline
        {
            get
            {
                return !String.IsNullOrEmpty(bratevelID);
            }
        }

        public bool HasValidXMGID
        {
            get
            {
                return hasValidXMGID;
            }

            set
            {
                hasValidXMGID = value;
            }
        }

        public bool ValidatedLastSession
        {
            get
            {
                return validatedLastSession;
            }

            set
            {
                validatedLastSession = value;
            }
        }

        /// <summary>
        /// False for a null id and for an empty id.
        /// </summary>
        public bool HasFacebookID
        {
            get
            {
                return (facebookId != string.Empty) && (facebookId != null);
            }
        }

        public bool HasLeaderboardEntries
        {
            get
            {
                return leaderboardEntryList.Count > 0;
            }
        }

        /// <summary>
        /// Stays true after any improving score until ClearHighScores runs.
        /// </summary>
        public bool HasBrandNewHighScores
        {
            get
            {
                return brandNewHighScoreList.Count > 0;
            }
        }

        public bool WipedItemsReceived
        {
            get
            {
                return wipedItemsReceived;
            }
            set
            {
                wipedItemsReceived = value;
            }
        }

        public bool WipedStatsReceived
        {
            get
            {
                return wipedStatsReceived;
            }
            set
            {
                wipedStatsReceived = value;
            }
        }

        /// <summary>
        /// The setter is private, so only DeserializeProfile and SetUpdatedLeaderboard change this
        /// value.
        /// </summary>
        public string SerializedLeaderboards
        {
            get
            {
                return serializedLeaderboards;
            }
            private set
            {
                serializedLeaderboards = value;
            }
        }

        public string LeaderboardTimeStamp
        {
            get
            {
                return leaderboardTimeStamp;
            }
            set
            {
                leaderboardTimeStamp = value;
            }
        }

        public bool HasSignedForNewsLetter
        {
            get
            {
                return hasSignedForNewsLetter;
            }
            set
            {
                hasSignedForNewsLetter = value;
            }
        }

        public int TotalGameCreditsSpent
        {
            get
            {
                return totalGameCreditsSpent;
            }
            set
            {
                totalGameCreditsSpent = value;
            }
        }

        public int TotalGameCreditsPurchased
        {
            get
            {
                return totalGameCreditsPurchased;
            }
            set
            {
                totalGameCreditsPurchased = value;
            }
        }

        public int TotalPremiumCreditsSpent
        {
            get
            {
                return totalPremiumCreditsSpent;
            }
            set
            {
                totalPremiumCreditsSpent = value;
            }
        }

        public int TotalPremiumCreditsPurchased
        {
            get
            {
                return totalPremiumCreditsPurchased;
            }
            set
            {
                totalPremiumCreditsPurchased = value;
            }
        }

        public int LastSessionLength
        {
            get
            {
                return lastSessionLength;
            }
            set
            {
                lastSessionLength = value;
            }
        }

        public int TotalIngameSeconds
        {
            get
            {
                return totalIngameSeconds;
            }
            set
            {
                totalIngameSeconds = value;
            }
        }

        public int TotalSessions
        {
            get
            {
                return totalSessions;
            }
            set
            {
                totalSessions = value;
            }
        }

        public float TotalMoneySpent
        {
            get
            {
                return totalMoneySpent;
            }
            set
            {
                totalMoneySpent = value;
            }
        }

        public DateTime FirstPlay
        {
            get
            {
                return firstPlay;
            }
            set
            {
                firstPlay = value;
            }
        }

        /// <summary>
        /// Builds guest credentials from two separate GenerateNewItemId values. The name is "Guest"
        /// followed by one hex id, the password is a second hex id, and the email is derived from
        /// the name.
        /// </summary>
        public static BRATEVELAccountInfo CreateNewGuestBasicInfo()
        {
            string userName = "Guest" + GenerateNewItemId();
            string password = GenerateNewItemId();
            string email = userName + "@guest-players.example";
            BRATEVELAccountInfo guestInfo = new BRATEVELAccountInfo(userName, password, email);

            return guestInfo;
        }

        /// <summary>
        /// responseHandler is static, so each call replaces the handler for every profile; FromJSON
        /// uses whichever handler was installed last. Overrides can install a different handler.
        /// </summary>
        protected virtual void InitializeResponseHandler()
        {
            responseHandler = new XMGJSONResponseHandler();
        }

        /// <summary>
        /// Order matters: the user name must be assigned before CreateSWRVID uses it, and callers
        /// such as DeserializeProfile overwrite fields afterwards. premiumCredits is reset to 5 on
        /// every call.
        /// </summary>
        protected void Init(string inUsername, string inPassword, string inEmail, AccountTypeEnum inAccountType, int inGameCredits)
        {
            userName = inUsername;
            password = inPassword;
            email = inEmail;
            accountType = inAccountType;
            gameCredits = inGameCredits;
            premiumCredits = 5;

            // Reuse SWRVE ID if it has been backed up to PlayerManager
            if (!String.IsNullOrEmpty(PlayerManager.NoActiveProfileSWRVID))
            {
                // Clearing the backup after use means only one profile takes over that id; the
                // next Init creates a new one.
                SWRVID = PlayerManager.NoActiveProfileSWRVID;
                PlayerManager.NoActiveProfileSWRVID = String.Empty;
            }
            else
            {
                // Derived from the user name assigned a few lines above.
                SWRVID = BRATEVELOnlineConnection.CreateSWRVID(userName);
            }

            // Every Init stamps the current UTC time. A deserialized profile keeps its original
            // first-play time only if DeserializeGameData runs after Init.
            FirstPlay = DateTime.UtcNow;
            InitializeResponseHandler();
            IsUpToDate = true;
        }

        /// <summary>
        /// Removes every newline and tab in the text, including those inside JSON string values;
        /// for example, "a\n\tb" becomes "ab". Carriage returns are kept.
        /// </summary>
        protected string CleanInput(string strIn)
        {
            return Regex.Replace(strIn, @"[\n\t]", String.Empty);
        }

        /// <summary>
        /// Acts on PlayerManager.ActiveProfile, not on this instance, so the active profile must
        /// already point here when this is called.
        /// </summary>
        public virtual void BecameActiveProfile()
        {
            PlayerManager.ActiveProfile.NewSession();
        }

        /// <summary>
        /// Ends the session of whichever profile is active at call time, so this must run before
        /// the active profile is switched away.
        /// </summary>
        public virtual void BecameInactiveProfile()
        {
            PlayerManager.ActiveProfile.SessionEnd();
        }

        /// <summary>
        /// Increments the session count before reporting it, then reports lifetime play in whole
        /// minutes by integer division: 125 seconds reports 2. The start time is captured last,
        /// from Unity's Time.time.
        /// </summary>
        public virtual void NewSession()
        {
            ++totalSessions;
            ManagerFactory.Instance.AnalyticsManager.TotalSessions(totalSessions);
            ManagerFactory.Instance.AnalyticsManager.TotalIngameMinutes(TotalIngameSeconds / 60);
            ManagerFactory.Instance.AnalyticsManager.DRPCurrentAmount();
            ManagerFactory.Instance.AnalyticsManager.CRCurrentAmount();
            ManagerFactory.Instance.AnalyticsManager.CREarned();
            sessionStartTime = UnityEngine.Time.time;
        }

        public virtual void SessionEnd()
        {
            // Elapsed seconds are truncated: a session started at 120.2 and ended at 300.5 records
            // 180. Without a preceding NewSession, the start time is 0.
            LastSessionLength = (int)(UnityEngine.Time.time - sessionStartTime);
            TotalIngameSeconds += LastSessionLength;
        }

        /// <summary>
        /// Any currency type other than Regular is charged to premium credits. The balance drops by
        /// price as given, the matching spent total rises by price, and the method returns true on
        /// every path.
        /// </summary>
        public bool RemoveCredits(int price, eCurrencyType currencyType)
        {
            if (currencyType.Equals(eCurrencyType.Regular))
            {
                GameCredits -= price;
                TotalGameCreditsSpent += price;
                ManagerFactory.Instance.AnalyticsManager.TotalCRSpent(TotalGameCreditsSpent);
            }
            else
            {
                PremiumCredits -= price;
                TotalPremiumCreditsSpent += price;
                ManagerFactory.Instance.AnalyticsManager.TotalDRPSpent(TotalPremiumCreditsSpent);
            }

            return true;
        }

        /// <summary>
        /// Account-level fields; DeserializeProfile reads the same keys back. The demographic
        /// values come from the FB manager singleton at call time.
        /// </summary>
        public virtual JSONObject SerializeAccountInfo()
        {
            JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
            j.AddField(BRATEVELOnlineProtocol.USERNAME_PARAM, UserName);
            j.AddField(BRATEVELOnlineProtocol.PASSWORD_PARAM, Password);
            j.AddField(BRATEVELOnlineProtocol.ACCOUNT_TYPE, (int)AccountType);
            j.AddField(BRATEVELOnlineProtocol.BRATEVEL_ID_PARAM, XMGID);
            j.AddField(BRATEVELOnlineProtocol.FB_ID_PARAM, FacebookID);
            j.AddField(BRATEVELOnlineProtocol.PROFILE_IS_SYNCED, IsProfileSynced);
            j.AddField(BRATEVELOnlineProtocol.SHOW_NEWSLETTER_POPUP, shouldShowNewsLetterSignup);
            j.AddField(BRATEVELOnlineProtocol.HAS_SIGNED_FOR_NEWSLETTER, hasSignedForNewsLetter);
            // FB info
            j.AddField(BRATEVELOnlineProtocol.EMAIL_PARAM, Email);
            j.AddField(BRATEVELOnlineProtocol.LOCATION_PARAM, BRATEVELFacebookManager.Instance.location);
            j.AddField(BRATEVELOnlineProtocol.GENDER_PARAM, BRATEVELFacebookManager.Instance.gender);
            j.AddField(BRATEVELOnlineProtocol.AGE_PARAM, BRATEVELFacebookManager.Instance.birthday);
            j.AddField(BRATEVELOnlineProtocol.LANGUAGE_PARAM, BRATEVELFacebookManager.Instance.language);
            j.AddField(BRATEVELOnlineProtocol.REALNAME_PARAM, BRATEVELFacebookManager.Instance.real_name);

            return j;
        }

        /// <summary>
        /// SerializeProfileToJSON writes this object under GAME_DATA_PARAM, and DeserializeProfile
        /// reads it back from there.
        /// </summary>
        public virtual JSONObject SerializeGameStats()
        {
            JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
            j.AddField(BRATEVELOnlineProtocol.GAME_CREDITS_PARAM, GameCredits);
            j.AddField(BRATEVELOnlineProtocol.GAME_XP_PARAM, ExperiencePoints);
            j.AddField(BRATEVELOnlineProtocol.PREMIUM_CREDIT_PARAM, PremiumCredits);
            j.AddField(BRATEVELOnlineProtocol.SWRVE_ID_PARAM, SWRVID);

            return j;
        }

        /// <summary>
        /// Lifetime statistics, paired with DeserializeGameData and sent out through the GameStats
        /// property. FirstPlay is written as the string form of DateTime.ToBinary, so it
        /// round-trips through Int64.Parse and DateTime.FromBinary with its Kind kept.
        /// </summary>
        public virtual JSONObject SerializeGameData()
        {
            JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
            j.AddField(BRATEVELOnlineProtocol.PLAYER_LEVEL_PARAM, PlayerLevel);
            j.AddField(BRATEVELOnlineProtocol.TOTAL_GAME_CREDITS_PURCHASED, TotalGameCreditsPurchased);
            j.AddField(BRATEVELOnlineProtocol.TOTAL_GAME_CREDITS_SPENT, TotalGameCreditsSpent);
            j.AddField(BRATEVELOnlineProtocol.TOTAL_PREMIUM_CREDITS_PURCHASED, TotalPremiumCreditsPurchased);
            j.AddField(BRATEVELOnlineProtocol.TOTAL_PREMIUM_CREDITS_SPENT, TotalPremiumCreditsSpent);
            j.AddField(BRATEVELOnlineProtocol.TOTAL_SESSIONS, TotalSessions);
            j.AddField(BRATEVELOnlineProtocol.LAST_SESSION_LENGTH, LastSessionLength);
            j.AddField(BRATEVELOnlineProtocol.TOTAL_INGAME_SECONDS, TotalIngameSeconds);
            j.AddField(BRATEVELOnlineProtocol.TOTAL_MONEY_SPENT, TotalMoneySpent);
            j.AddField(BRATEVELOnlineProtocol.FIRST_PLAY, FirstPlay.ToBinary().ToString());
            j.AddField(BRATEVELOnlineProtocol.TOTAL_PAINT_PURCHASES, paintPurchaseHistory.Total.ToString());
            j.AddField(BRATEVELOnlineProtocol.PAINT_PURCHASE_HISTORY, paintPurchaseHistory.History);
            j.AddField(BRATEVELOnlineProtocol.TOTAL_RIM_PURCHASES, rimPurchaseHistory.Total.ToString());
            j.AddField(BRATEVELOnlineProtocol.RIM_PURCHASE_HISTORY, rimPurchaseHistory.History);
            j.AddField(BRATEVELOnlineProtocol.TOTAL_WING_PURCHASES, wingPurchaseHistory.Total.ToString());
            j.AddField(BRATEVELOnlineProtocol.WING_PURCHASE_HISTORY, wingPurchaseHistory.History);
            return j;
        }

        /// <summary>
        /// The top level starts from the account object, with the stats nested under
        /// GAME_DATA_PARAM. The unsynced list is taken from PlayerManager.ActiveProfile, not from
        /// this instance. SerializeItems lets subclasses add owned items before the whole text goes
        /// through CleanInput.
        /// </summary>
        public string SerializeProfileToJSON()
        {
            JSONObject j = SerializeAccountInfo();
            JSONObject gameStats = SerializeGameStats();

            j.AddField(BRATEVELOnlineProtocol.GAME_DATA_PARAM, gameStats);

            j.AddField(BRATEVELOnlineProtocol.LEADERBOARD_PARAM, SerializeLeaderboardEntries());
            j.AddField(BRATEVELOnlineProtocol.SERIALIZED_LEADERBOARD_PARAM, SerializedLeaderboards);
            j.AddField(BRATEVELOnlineProtocol.UNSYNCED_ITEMS_LIST, SerializeUnsyncedItems(PlayerManager.ActiveProfile.ItemSyncList));

            // Serialize items owned
            SerializeItems(j);

            return CleanInput(j.ToString());
        }

        public JSONObject SerializeLeaderboardEntries()
        {
            return SerializeLeaderEntriesByList(leaderboardEntryList);
        }

        public JSONObject SerializeBrandNewHighScores()
        {
            return SerializeLeaderEntriesByList(brandNewHighScoreList);
        }

        /// <summary>
        /// Produces a JSON array string with one object per item id, stored under UNSYNCED_ITEM;
        /// two ids give two objects. An empty list gives string.Empty instead of an empty array.
        /// Every element must be a string, or the foreach cast throws.
        /// </summary>
        public string SerializeUnsyncedItems(ArrayList items)
        {
            JSONObject unsyncedItems = new JSONObject(JSONObject.Type.ARRAY);
            foreach (string currentUnsyncedItem in items)
            {
                JSONObject item = new JSONObject(JSONObject.Type.OBJECT);
                item.AddField(BRATEVELOnlineProtocol.UNSYNCED_ITEM, currentUnsyncedItem);
                unsyncedItems.Add(item);
            }

            if (items.Count > 0)
            {
                return CleanInput(unsyncedItems.ToString());
            }

            return string.Empty;
        }

        /// <summary>
        /// Wraps the entries in an object with a single LEADERBOARD_LIST_PARAM array. An empty list
        /// still produces that key with an empty array, which DeserializeLeaderboardEntries expects
        /// to find.
        /// </summary>
        protected JSONObject SerializeLeaderEntriesByList(List<BRATEVELLeaderboardProfileEntry> inLeaderboardEntryList)
        {
            JSONObject jLeaderboard = new JSONObject(JSONObject.Type.OBJECT);
            JSONObject jLeaderboardList = new JSONObject(JSONObject.Type.ARRAY);

            foreach (BRATEVELLeaderboardProfileEntry entry in inLeaderboardEntryList)
            {
                JSONObject jLeaderboardEntry = new JSONObject(JSONObject.Type.OBJECT);

                jLeaderboardEntry.AddField(BRATEVELOnlineProtocol.LEADERBOARD_ID_PARAM, entry.Id);
                // The score is written as a float and read back as a long by
                // DeserializeLeaderboardEntries.
                jLeaderboardEntry.AddField(BRATEVELOnlineProtocol.LEADERBOARD_SCORE_PARAM, (float)entry.Score);
                jLeaderboardEntry.AddField(BRATEVELOnlineProtocol.ITEM_SERVER_NAME_FAKE, entry.ItemName);

                jLeaderboardList.Add(jLeaderboardEntry);
            }

            jLeaderboard.AddField(BRATEVELOnlineProtocol.LEADERBOARD_LIST_PARAM, jLeaderboardList);
            return jLeaderboard;
        }

        protected virtual void SerializeItems(JSONObject j)
        {
        }

        /// <summary>
        /// Multiplies (byte + 1) over all 16 GUID bytes, so a zero byte never zeroes the product,
        /// subtracts the current local ticks, and formats the result as lowercase hex. In an
        /// unchecked context, long arithmetic wraps, and a negative result prints as its 16-digit
        /// two's complement, e.g. -1 as ffffffffffffffff.
        /// </summary>
        public static string GenerateNewItemId()
        {
            long i = 1;
            Guid randomGuid = Guid.NewGuid();
            foreach (byte b in randomGuid.ToByteArray())
            {
                i *= ((int)b + 1);
            }

            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        /// <summary>
        /// Stores the given list itself, not a copy.
        /// </summary>
        public void SetNewFriendsList(ArrayList inFriendList)
        {
            friendsList = inFriendList;
        }

        /// <summary>
        /// Scans the list in order and matches names exactly, with case mattering.
        /// </summary>
        public bool FriendExists(string friendName)
        {
            foreach (string currentFriend in friendsList)
            {
                if (friendName == currentFriend)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Static: parses the text and passes it to the shared responseHandler, so the result
        /// depends on which handler InitializeResponseHandler installed last. Returns false when
        /// the text parses to a JSON null.
        /// </summary>
        public static bool FromJSON(string data)
        {
            JSONObject response = new JSONObject(data);
            if (response == null || response.type == JSONObject.Type.NULL)
            {
                return false;
            }

            return responseHandler.AccessData(response);
        }

        /// <summary>
        /// Mirrors SerializeProfileToJSON. Init runs first, resetting credits, FirstPlay and SWRVID
        /// and possibly taking PlayerManager's backed-up SWRVID; the stored values read afterwards
        /// overwrite those defaults. Lifetime statistics are not read here; DeserializeGameData
        /// handles them.
        /// </summary>
        public virtual void DeserializeProfile(JSONObject jObj)
        {
            string username = JSONObject.GetString(jObj.GetField(BRATEVELOnlineProtocol.USERNAME_PARAM));
            string password = JSONObject.GetString(jObj.GetField(BRATEVELOnlineProtocol.PASSWORD_PARAM));
            string email = JSONObject.GetString(jObj.GetField(BRATEVELOnlineProtocol.EMAIL_PARAM));
            AccountTypeEnum acctType = (AccountTypeEnum)((int)JSONObject.GetNumber(jObj.GetField(BRATEVELOnlineProtocol.ACCOUNT_TYPE)));

            JSONObject jGameData = jObj.GetField(BRATEVELOnlineProtocol.GAME_DATA_PARAM);

            // GAME_DATA_PARAM holds the block written by SerializeGameStats.
            int gameCredits = (int)JSONObject.GetNumber(jGameData.GetField(BRATEVELOnlineProtocol.GAME_CREDITS_PARAM));
            Init(username, password, email, acctType, gameCredits);

            IsProfileSynced = JSONObject.GetBoolean(jObj.GetField(BRATEVELOnlineProtocol.PROFILE_IS_SYNCED));
            XMGID = JSONObject.GetString(jObj.GetField(BRATEVELOnlineProtocol.BRATEVEL_ID_PARAM));
            shouldShowNewsLetterSignup = JSONObject.GetBoolean(jObj.GetField(BRATEVELOnlineProtocol.SHOW_NEWSLETTER_POPUP));
            hasSignedForNewsLetter = JSONObject.GetBoolean(jObj.GetField(BRATEVELOnlineProtocol.HAS_SIGNED_FOR_NEWSLETTER));
            FacebookID = JSONObject.GetString(jObj.GetField(BRATEVELOnlineProtocol.FB_ID_PARAM));
            ExperiencePoints = (int)JSONObject.GetNumber(jGameData.GetField(BRATEVELOnlineProtocol.GAME_XP_PARAM));
            PremiumCredits = (int)JSONObject.GetNumber(jGameData.GetField(BRATEVELOnlineProtocol.PREMIUM_CREDIT_PARAM));
            SWRVID = JSONObject.GetString(jGameData.GetField(BRATEVELOnlineProtocol.SWRVE_ID_PARAM));

            // Appends to leaderboardEntryList without clearing it first.
            DeserializeLeaderboardEntries(jObj.GetField(BRATEVELOnlineProtocol.LEADERBOARD_PARAM));

            // The raw text is stored and then parsed; DeserializeLeaderboards replaces it with the
            // re-serialized form of the parsed JSON.
            SerializedLeaderboards = JSONObject.GetString(jObj.GetField(BRATEVELOnlineProtocol.SERIALIZED_LEADERBOARD_PARAM));
            DeserializeLeaderboards(new JSONObject(SerializedLeaderboards));

            // Get unsynced item list
            JSONObject jList = new JSONObject(JSONObject.GetString(jObj.GetField(BRATEVELOnlineProtocol.UNSYNCED_ITEMS_LIST)));

            if (jList != null)
            {
                // The stored field is a string holding the JSON array that SerializeUnsyncedItems
                // produces; each element's id is added to the sync list through the DRWProfile
                // cast.
                foreach (JSONObject item in jList.list)
                {
                    string itemId = JSONObject.GetString(item.GetField(BRATEVELOnlineProtocol.UNSYNCED_ITEM));
                    ((DRWProfile)this).AddItemToSyncList(itemId);
                }
            }
        }

        /// <summary>
        /// A missing or JSON-null list leaves the current leaderboards unchanged. Otherwise every
        /// element becomes a Leaderboard, and both the list and its text are replaced.
        /// </summary>
        protected void DeserializeLeaderboards(JSONObject jLeaderboardsList)
        {
            if (jLeaderboardsList == null || jLeaderboardsList.type == JSONObject.Type.NULL)
            {
                return;
            }

            List<Leaderboard> deserializedLeaderboards = new List<Leaderboard>();
            foreach (JSONObject jLeaderboard in jLeaderboardsList.list)
            {
                var tempEntry = new Leaderboard(jLeaderboard);
                deserializedLeaderboards.Add(tempEntry);
            }

            SetUpdatedLeaderboard(deserializedLeaderboards, jLeaderboardsList.ToString());
        }

        /// <summary>
        /// Reads the block that SerializeGameData produces. The counters are read unconditionally,
        /// while the purchase-history fields are checked with HasField, so profiles saved before
        /// those fields existed keep their defaults.
        /// </summary>
        public virtual void DeserializeGameData(JSONObject jData)
        {
            PlayerLevel = (int)JSONObject.GetNumber(jData.GetField(BRATEVELOnlineProtocol.PLAYER_LEVEL_PARAM));
            TotalGameCreditsPurchased = (int)JSONObject.GetNumber(jData.GetField(BRATEVELOnlineProtocol.TOTAL_GAME_CREDITS_PURCHASED));
            TotalGameCreditsSpent = (int)JSONObject.GetNumber(jData.GetField(BRATEVELOnlineProtocol.TOTAL_GAME_CREDITS_SPENT));
            TotalPremiumCreditsPurchased = (int)JSONObject.GetNumber(jData.GetField(BRATEVELOnlineProtocol.TOTAL_PREMIUM_CREDITS_PURCHASED));
            TotalPremiumCreditsSpent = (int)JSONObject.GetNumber(jData.GetField(BRATEVELOnlineProtocol.TOTAL_PREMIUM_CREDITS_SPENT));
            LastSessionLength = (int)JSONObject.GetNumber(jData.GetField(BRATEVELOnlineProtocol.LAST_SESSION_LENGTH));
            TotalIngameSeconds = (int)JSONObject.GetNumber(jData.GetField(BRATEVELOnlineProtocol.TOTAL_INGAME_SECONDS));
            TotalSessions = (int)JSONObject.GetNumber(jData.GetField(BRATEVELOnlineProtocol.TOTAL_SESSIONS));
            TotalMoneySpent = (float)JSONObject.GetNumber(jData.GetField(BRATEVELOnlineProtocol.TOTAL_MONEY_SPENT));

            // Protect from User logging in with old profile (Pre-dates new feature)
            if (jData.HasField(BRATEVELOnlineProtocol.TOTAL_PAINT_PURCHASES))
            {
                paintPurchaseHistory.Total = (int)JSONObject.GetNumber(jData.GetField(BRATEVELOnlineProtocol.TOTAL_PAINT_PURCHASES));
            }

            if (jData.HasField(BRATEVELOnlineProtocol.PAINT_PURCHASE_HISTORY))
            {
                paintPurchaseHistory.History = JSONObject.GetString(jData.GetField(BRATEVELOnlineProtocol.PAINT_PURCHASE_HISTORY));
            }

            if (jData.HasField(BRATEVELOnlineProtocol.TOTAL_WING_PURCHASES))
            {
                wingPurchaseHistory.Total = (int)JSONObject.GetNumber(jData.GetField(BRATEVELOnlineProtocol.TOTAL_WING_PURCHASES));
            }

            if (jData.HasField(BRATEVELOnlineProtocol.WING_PURCHASE_HISTORY))
            {
                wingPurchaseHistory.History = JSONObject.GetString(jData.GetField(BRATEVELOnlineProtocol.WING_PURCHASE_HISTORY));
            }

            if (jData.HasField(BRATEVELOnlineProtocol.TOTAL_RIM_PURCHASES))
            {
                rimPurchaseHistory.Total = (int)JSONObject.GetNumber(jData.GetField(BRATEVELOnlineProtocol.TOTAL_RIM_PURCHASES));
            }

            if (jData.HasField(BRATEVELOnlineProtocol.RIM_PURCHASE_HISTORY))
            {
                rimPurchaseHistory.History = JSONObject.GetString(jData.GetField(BRATEVELOnlineProtocol.RIM_PURCHASE_HISTORY));
            }

            string firstPlayString = JSONObject.GetString(jData.GetField(BRATEVELOnlineProtocol.FIRST_PLAY));
            // An empty or missing value falls back to zero ticks, which equals DateTime.MinValue;
            // a non-numeric string makes Int64.Parse throw.
            FirstPlay = !String.IsNullOrEmpty(firstPlayString) ? DateTime.FromBinary(Int64.Parse(firstPlayString)) : DateTime.FromBinary(0);
        }

        /// <summary>
        /// Each score is cast from the JSON number to long. The list key must be present, because
        /// its result is iterated directly.
        /// </summary>
        protected void DeserializeLeaderboardEntries(JSONObject jLeaderboard)
        {
            JSONObject jLeaderboardList = jLeaderboard.GetField(BRATEVELOnlineProtocol.LEADERBOARD_LIST_PARAM);
            foreach (JSONObject jLeaderboardEntry in jLeaderboardList.list)
            {
                BRATEVELLeaderboardProfileEntry tempEntry;
                tempEntry = new BRATEVELLeaderboardProfileEntry();
                tempEntry.Id = JSONObject.GetString(jLeaderboardEntry.GetField(BRATEVELOnlineProtocol.LEADERBOARD_ID_PARAM));
                tempEntry.Score = (long)JSONObject.GetNumber(jLeaderboardEntry.GetField(BRATEVELOnlineProtocol.LEADERBOARD_SCORE_PARAM));
                tempEntry.ItemName = JSONObject.GetString(jLeaderboardEntry.GetField(BRATEVELOnlineProtocol.ITEM_SERVER_NAME_FAKE));
                leaderboardEntryList.Add(tempEntry);
            }
        }

        /// <summary>
        /// Replaces the list with a new instance instead of clearing it, so a reference taken
        /// earlier keeps the old entries.
        /// </summary>
        public void ClearHighScores()
        {
            brandNewHighScoreList = new List<BRATEVELLeaderboardProfileEntry>();
        }

        /// <summary>
        /// Upsert by Id: an existing entry for the same leaderboard is replaced in place, otherwise
        /// the entry is appended, so the list holds at most one entry per Id.
        /// </summary>
        private void AddBrandNewHighScoreEntry(BRATEVELLeaderboardProfileEntry entry)
        {
            for (int i = 0; i < brandNewHighScoreList.Count; ++i)
            {
                BRATEVELLeaderboardProfileEntry brandNewEntry = brandNewHighScoreList[i];
                if (brandNewEntry.Id == entry.Id)
                {
                    brandNewHighScoreList[i] = entry;
                    return;
                }
            }

            brandNewHighScoreList.Add(entry);
        }

        // Swrve integration =========================
        // ===========================================
        public void SetLeaderboardListEntry(string leaderID, long score, string itemName, SortingOrderEnum order)
        {
            // For a known Id, the stored entry is replaced only when the new score improves in the
            // given order. Ascending with a stored 50 accepts 40 and ignores 60; descending does
            // the opposite. Equal scores are ignored, and so is the new item name in that case.
            for (int i = 0; i < leaderboardEntryList.Count; ++i)
            {
                BRATEVELLeaderboardProfileEntry entry = leaderboardEntryList[i];
                if (entry.Id == leaderID)
                {
                    if (((order == SortingOrderEnum.eAscending) && (score < entry.Score)) || (order == SortingOrderEnum.eDescending && score > entry.Score))
                    {
                        leaderboardEntryList[i] = new BRATEVELLeaderboardProfileEntry(leaderID, score, itemName);
                        AddBrandNewHighScoreEntry(leaderboardEntryList[i]);
                    }

                    return;
                }
            }

            // The first score for an Id is stored and recorded as a brand-new high score whatever
            // the sort order.
            BRATEVELLeaderboardProfileEntry pEntry = new BRATEVELLeaderboardProfileEntry(leaderID, score, itemName);
            leaderboardEntryList.Add(pEntry);
            AddBrandNewHighScoreEntry(pEntry);
        }

        /// <summary>
        /// Stores the list reference and its text together, so LeaderboardList and
        /// SerializedLeaderboards always come from the same call.
        /// </summary>
        public void SetUpdatedLeaderboard(IList<Leaderboard> leaderboards, string inSerializedLeaderbords)
        {
            leaderboardList = leaderboards;
            SerializedLeaderboards = inSerializedLeaderbords;
        }
    }
}
