/*
 * Links the game's player profile to an online server connection. The constructor builds the
 * connection and subscribes to a newsletter event. InitServerCommunication then checks
 * reachability and either asks the server whether it is online or falls back to OfflinePlay. When
 * online, the device's accounts are sorted into new, first-time-online or returning, which leads
 * either to creating a guest profile or to PlayerAuthenticated. Entry points such as
 * ProfileCreatedOnServer, PlayerAuthenticated, FatalServerError and PlayerLockedOnOtherDevice then
 * drive saving, friends, leaderboards and events, using the static PlayerManager state shared with
 * the rest of the game.
 */
using System;
using System.Collections;

using UnityEngine;

using Com.BRATEVEL.UnityLib.Community;
using static Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile;

public class BRATEVELNetworkManager {

    /// <summary>
    /// Every server call in this class goes through this one connection, built once in the
    /// constructor through the overridable factory.
    /// </summary>
    protected BRATEVELOnlineConnection onlineConnection;
    /// <summary>
    /// Written by DeterminePlayerOnlineStatus, OfflinePlay and ProfileCreatedOnServer, and read by
    /// PlayerAuthenticated to pick analytics events; it holds the enum's default until one of them
    /// runs.
    /// </summary>
    protected ProfileStateEnum profileState;

    public BRATEVELNetworkManager() {
        // A subclass override of CreateOnlineConnection runs here before the subclass's own
        // constructor body, so it cannot rely on fields that body assigns.
        onlineConnection = CreateOnlineConnection();
        // The NewsLetterConfirm event is handled by pushing the newsletter setting for the active
        // profile.
        BRATEVELEventManager.Instance.AddListener(NewsLetterConfirm, "NewsLetterConfirm");
    }

    protected virtual BRATEVELOnlineConnection CreateOnlineConnection() {
        return new BRATEVELOnlineConnection(GameParameters.GAME_ID, BRATEVELOnlineProtocol.SERVER_URL);
    }

    public BRATEVELCommunity Community {
        get {
            return onlineConnection.Community;
        }
    }

    // APPLICATION LIFECYCLE
    public void OnApplicationQuit() {
        // Quitting only saves locally; no session end or server save happens here.
        PlayerManager.Save();
    }

    public void OnApplicationPause(bool paused) {
        // Pausing ends the session and saves, and resuming opens a new session and refreshes
        // currency data; both sides do nothing when there is no active profile.
        if (paused) {
            if (PlayerManager.ActiveProfile != null) {
                PlayerManager.ActiveProfile.SessionEnd();
                PlayerManager.Save();
            }
        } else if (PlayerManager.ActiveProfile != null) {
            PlayerManager.ActiveProfile.NewSession();
            ManagerFactory.Instance.AdvertisementManager.GetCurrencyData();
        }
    }

    // RETRIEVE LOCAL/ONLINE PROFILES
    private void RetrieveAllAccountsFromPreferences() {
        PlayerManager.GetAccountsFromPrefs();
    }

    // Determine if a player is new or returning, have left the tutorial midway
    private void DeterminePlayerOnlineStatus() {
        Debug.Log("BRATEVELOnlineGameProfile.HasAccountsOnDevice" + BRATEVELOnlineGameProfile.HasAccountsOnDevice);
        if (!BRATEVELOnlineGameProfile.HasAccountsOnDevice) {
            Debug.Log("----Brand new player");
            profileState = ProfileStateEnum.NewPlayer;
            // This class is not a MonoBehaviour, so coroutines are started on the helper
            // singleton.
            BRATEVELUnityHelper.Instance.StartCoroutine(onlineConnection.CreateGuestProfile(false));
        } else if (BRATEVELOnlineGameProfile.HasAccountsOnDevice && !PlayerManager.ActiveProfile.HasEverPlayedOnline) {
            Debug.Log("----First time playing online - left during tutorial");
            profileState = ProfileStateEnum.FirstTimeOnline;

            if (!PlayerManager.ActiveProfile.IsPlayerReady()) {
                // Active profile is not ready - no tutorial/onboarding completed
                HandleNewPlayerCase();
            }

            // This runs whether or not the new-player handler above ran, because there is no else.
            HandleReturningPlayerCase();
        } else if (BRATEVELOnlineGameProfile.HasAccountsOnDevice && PlayerManager.ActiveProfile.HasEverPlayedOnline) {
            // ValidatedLastSession is written through the ValidatedLastSession method; when it is
            // false, only a log line is written and profileState is left unchanged.
            if (PlayerManager.ActiveProfile.ValidatedLastSession) {
                Debug.Log(" -----Returning Player");
                profileState = ProfileStateEnum.ReturningPlayer;
                if (!PlayerManager.HasActiveProfile) {
                    PlayerManager.SwitchToGuestAccountNoSave();
                } else {
                    // A returning player with a validated session goes straight to the
                    // authenticated flow, without a server round trip from this method.
                    PlayerAuthenticated();
                }
            } else {
                Debug.Log(" -----Account Recovered on another device. Switch to Guest");
            }
        }
    }

    // FRIEND REQUEST METHODS
    private void GetFriends() {
        // The friend list is always requested, but GetAllFriendRequests only fetches for real
        // profiles.
        GetAllFriends();
        GetAllFriendRequests();
    }
 
    public void OfflinePlay() {
        // Offline, a new device still gets a guest profile, and a returning one only runs the
        // returning-player hook; PlayerAuthenticated is never reached from here.
        if (!BRATEVELOnlineGameProfile.HasAccountsOnDevice) {
            Debug.Log("Offline - Brand new player");
            profileState = ProfileStateEnum.OfflineNewPlayer;
            BRATEVELUnityHelper.Instance.StartCoroutine(onlineConnection.CreateGuestProfile(false));
        } else {
            Debug.Log("Offline - Returning player");
            profileState = ProfileStateEnum.OfflineReturningPlayer;
            HandleReturningPlayerCase();
        }
    }

    public bool IsConnectedToTheInternet() {
        // Only LAN or carrier reachability returns true. Unity reports just the kind of network,
        // so true does not prove the server can be reached, which is why IsOnline is asked
        // afterwards.
        if (Application.internetReachability != NetworkReachability.NotReachable &&
            (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ||
            Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)) {
            return true;
        }

        return false;
    }

    public void PopupOfflineNotification() {
        ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("No Internet", "Check if your phone is connected to the network.");
    }

    public void SetRemoteNotificationToken(string token) {
        onlineConnection.SetRemoteNotificationToken(PlayerManager.ActiveProfile, token);
    }

    public void SendPlayerLeaderboardRankingToServer(BRATEVELOnlineGameProfile gameProfile) {
        onlineConnection.SetLeaderboards(gameProfile);
    }

    // RECOVERING
    public void RecoverPlayerAccount() {
        // On success, the callback repeats most of PlayerAuthenticated's tail (ready flag, real
        // account type, notifications, profile push, friends, leaderboards, createdOnlineAccount
        // event) but makes no local or server save.
        onlineConnection.RecoverProfile(PlayerManager.ActiveProfile,
            (recovered) => {
                if (recovered) {
                    PlayerManager.ActiveProfile.SetPlayerReady(true);

                    // Clearing Recovering here lets a later PlayerAuthenticated take the normal
                    // path instead of recovering again.
                    PlayerManager.Status = ProfileStatusEnum.None;

                    PlayerManager.ActiveProfile.NewSession();

                    PlayerManager.ActiveProfile.AccountType = AccountTypeEnum.eReal;
                    PlayerManager.ActiveProfile.RegisterForRemoteNotifications();
                    PlayerManager.ActiveProfile.NewSession();
                    PlayerManager.AddFacebookFriends();

                    onlineConnection.SetProfile(PlayerManager.ActiveProfile);

                    GetFriends();
                    InitializeRefreshLeaderboards();
                    BRATEVELEventManager.Instance.TriggerEvent("createdOnlineAccount");
                } else {
                    // A failed recovery only shows a popup and leaves Status as it was.
                    ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Oops!", "There was an error recovering your profile from the BRATEVEL Community servers. Please log in and try again.");
                }
            });
    }

    public void CheckGameVersion() {
        onlineConnection.CheckVersionNumber();
    }

    public void SetGameStatsToServer() {
        // Guest profiles never send stats. A profile that has never been online logs an error, but
        // its stats are still sent.
        if (!PlayerManager.ActiveProfile.IsReal) {
            return;
        }

        if (!PlayerManager.ActiveProfile.HasEverPlayedOnline) {
            Debug.LogError("Trying to set stats without authenticating the player with the server!!!");
        }

        onlineConnection.SetGameStats(PlayerManager.ActiveProfile);
    }

    public bool SaveProfileToServerWithProfile(object obj) {
        // A non-profile argument gives null here, and profile.HasBrandNewHighScores then throws;
        // stats and the leaderboard ranking still use ActiveProfile, while the items are sent for
        // the argument.
        BRATEVELOnlineGameProfile profile = obj as BRATEVELOnlineGameProfile;
        onlineConnection.SetGameStats(PlayerManager.ActiveProfile);
        foreach (string itemId in PlayerManager.ActiveProfile.ItemSyncList)
        {
            onlineConnection.SetPlayerItem(profile, itemId);
        }
        if (profile.HasBrandNewHighScores) {
            SendPlayerLeaderboardRankingToServer(PlayerManager.ActiveProfile);
        }
        // The object-in, bool-out shape matches NewsLetterConfirm, which is registered as an event
        // listener; the result is always false.
        return false;
    }

    public void SaveProfileToServer(bool willScheduleSaveTimer) {
        // Always save on toggle... Don't put this - "if willScheduleSaveTimer"
        SaveProfileToServerWithProfile(PlayerManager.ActiveProfile);

        // Schedule next save in X minutes
        if (willScheduleSaveTimer) {
            BRATEVELUnityHelper.Instance.StartCoroutine(
                onlineConnection.SaveProfileToServerTimer());
        }

    }

    public void ItemUpdated(string itemId)
    {
        // Items queued here are sent by the next SaveProfileToServerWithProfile, one SetPlayerItem
        // call per id in the sync list.
        PlayerManager.ActiveProfile.AddItemToSyncList(itemId);
    }


    // INITIALIZERS *************************************************
    public void InitGameProfiles() {
        RetrieveAllAccountsFromPreferences();
    }

    public void InitServerCommunication() {
        if (IsConnectedToTheInternet()) {
            // The server's answer arrives in IsOnlineDelegateNoNotification, which may still fall
            // back to OfflinePlay.
            onlineConnection.IsOnline(IsOnlineDelegateNoNotification);
        } else{
            OfflinePlay();
        }
    }

    public void ValidatedLastSession(bool isUpToDate) {
        PlayerManager.ActiveProfile.ValidatedLastSession = isUpToDate;
    }

    // Callback from onlineConnection after checking if the last session of the player was valid
    public void PlayerAuthenticated() {
        // This line is pretty informative. Don't remove
        Debug.Log("----Player: " + PlayerManager.ActiveProfile.UserName + "AccType: " + PlayerManager.ActiveProfile.AccountType + " Authenticated, Profile State: " + profileState + " IsTutorialDone: " + PlayerManager.ActiveProfile.IsPlayerReady());

        // While recovering, control passes to RecoverPlayerAccount and returns before the save,
        // profile push and friend steps below.
        if (PlayerManager.Status == ProfileStatusEnum.Recovering) {
            // Will authenticate later after recovering
            RecoverPlayerAccount();
            return;
        } else {
            Debug.Log("PlayerAuthenticated : (PlayerManager.Status == ProfileStatusEnum.Recovering) = false");
            if (!PlayerManager.ActiveProfile.IsProfileSynced) {
                // A returning player just finished the tutorial, authenticated
                //    OR
                // Guest Account Created

                // Track when the account becomes properly authenticated/ready to go online
                // Track player creation (retention curve calculated on server at player auth)
                if (profileState == ProfileStateEnum.NewPlayer && PlayerManager.ActiveProfile.IsPlayerReady()) {
                    BRATEVELEventManager.Instance.QueueEvent("FirstRealAccountCreated");
                    ManagerFactory.Instance.AnalyticsManager.Online();
                } else if (profileState == ProfileStateEnum.NewPlayer) {
                    BRATEVELEventManager.Instance.QueueEvent("NewRealAccountCreated");
                    PlayerManager.ActiveProfile.FirstPlay = DateTime.UtcNow;
                    ManagerFactory.Instance.AnalyticsManager.NewAccount();
                    if (PlayerManager.ActiveProfile.AccountType == AccountTypeEnum.eReal) {
                        ManagerFactory.Instance.AnalyticsManager.IsOnline();
                    }
                }
            }
        }

        // Marking the profile ready before PlayerManager.Save means the saved copy already records
        // it.
        if (PlayerManager.ActiveProfile.IsReal) {
            PlayerManager.ActiveProfile.SetPlayerReady(true);
        }

        PlayerManager.Save();
        // Passing true starts a save-timer coroutine on each authentication, on top of the
        // immediate save.
        SaveProfileToServer(true);

        onlineConnection.SetProfile(PlayerManager.ActiveProfile);

        PlayerManager.ActiveProfile.RegisterForRemoteNotifications();
        PlayerManager.ActiveProfile.NewSession();
        PlayerManager.AddFacebookFriends();

        GetFriends();
        InitializeRefreshLeaderboards();

        // used to notify the title screen that the user is able to participate in the online mode
        BRATEVELEventManager.Instance.TriggerEvent("createdOnlineAccount");
    }

    public void ReCreateNewGuestAccount()
    {
        // Only sets the flag, which ProfileCreatedOnServer reads to skip Facebook authentication
        // and reset Status to None.
        PlayerManager.Status = ProfileStatusEnum.RecreatingGuest;
    }

    public void CreateNewRealAccount(BRATEVELAccountInfo accountInfo) {
        onlineConnection.CreateRealProfile(accountInfo);
    }

    // Callback from onlineConnection after creating the profile on server: async, obviously
    public void ProfileCreatedOnServer() {
        // Always NewPlayer, so the PlayerAuthenticated that follows treats the profile as new for
        // analytics.
        profileState = ProfileStateEnum.NewPlayer;

        if (PlayerManager.Status != ProfileStatusEnum.RecreatingGuest) {
            // NOTE: Every time a new character is created, we AUTHENTICATE the profile here
            onlineConnection.AuthenticateFacebook(PlayerManager.ActiveProfile);
        } else {
            PlayerManager.Status = ProfileStatusEnum.None;
        }
    }


    public void FatalServerError() {
        // Server errors during recovery are ignored here; otherwise play continues offline.
        if (PlayerManager.Status != ProfileStatusEnum.Recovering) {
            OfflinePlay();
        }
    }

    public void PlayerLockedOnOtherDevice() {
        Debug.LogError(PlayerManager.Status);
        // Only a real profile outside recovery is switched to guest; the status is logged as an
        // error first in every case.
        if (PlayerManager.Status != ProfileStatusEnum.Recovering && PlayerManager.ActiveProfile.IsReal) {
            ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Account Locked", "Your account has been recovered on another device. You will be switched to the guest account");
            PlayerManager.SwitchToGuestAccountNoSave();
        }
    }

    public void AuthenticationErrorWrongLogin() {
        // Assert (player is in loading state and player isn't in the process of recovering)
        if (PlayerManager.Status == ProfileStatusEnum.Loading && PlayerManager.Status != ProfileStatusEnum.Recovering) {
            // Flow is: server is broken, state is ProfileStatusEnum.Loading, they exit the loading screen, remain in guest mode
            PlayerManager.SwitchToGuestAccountNoSave();
        }
    }

    public void ProfileFullyRecovered() {
        // Finishing the save-back after recovering (this might conflict if the player is on his new device)
        onlineConnection.SetGameStats(PlayerManager.ActiveProfile);
        // This fires the same startLoading event as an online result in
        // IsOnlineDelegateNoNotification.
        BRATEVELEventManager.Instance.TriggerEvent("startLoading");
    }

    public void AddFriendByUser(string friendName) {
        // AddFriends takes a list, so the single name is wrapped in one.
        ArrayList list = new ArrayList();
        list.Add(friendName);
        onlineConnection.AddFriends(PlayerManager.ActiveProfile, list, FriendServiceTypeEnum.eUsername);
    }

    public bool AddFacebookFriends(object obj) {
        // If obj is not an ArrayList, null is passed on to AddFriends.
        onlineConnection.AddFriends(PlayerManager.ActiveProfile, obj as ArrayList, FriendServiceTypeEnum.eFacebook);
        return false;
    }

    public void GetAllFriendRequests() {
        if (PlayerManager.ActiveProfile.IsReal) {
            BRATEVELUnityHelper.Instance.StartCoroutine(onlineConnection.GetAllFriendRequests(PlayerManager.ActiveProfile));
        }
    }

    public void GetAllFriends() {
        onlineConnection.GetAllFriends(PlayerManager.ActiveProfile);
    }

    public void FriendListUpdated(ArrayList friendsList) {
        // The server's list replaces the profile's friend list; it does not merge with it.
        PlayerManager.ActiveProfile.SetNewFriendsList(friendsList);
    }

    public void AcceptFriendRequest(string friendName) {
        onlineConnection.ConfirmFriendRequest(PlayerManager.ActiveProfile, friendName, FriendConfirmResponseEnum.eAccept);
    }

    public void RejectFriendRequest(string friendName) {
        onlineConnection.ConfirmFriendRequest(PlayerManager.ActiveProfile, friendName, FriendConfirmResponseEnum.eReject);
    }

    public void PerformFacebookAuthentication() {
        onlineConnection.AuthenticateFacebook(PlayerManager.ActiveProfile);
    }

    public void RecoverOnlineAccount() {
        RecoverPlayerAccount();
    }

    public void InitializeRefreshLeaderboards() {
        BRATEVELUnityHelper.Instance.StartCoroutine(RefreshLeaderboards());
    }

    public IEnumerator RefreshLeaderboards() {
        // The fetch goes through the helper's NetworkManager rather than this instance; then,
        // after the delay, a fresh coroutine of this method is started, so the refresh repeats
        // with no stop condition.
        BRATEVELUnityHelper.Instance.NetworkManager.GetAllLeaderboardsFromServer();
        yield return new WaitForSeconds(BRATEVELOnlineConnection.LEADERBOARD_REFRESH_DELAY);

        BRATEVELUnityHelper.Instance.StartCoroutine(RefreshLeaderboards());
    }

    public void GetAllLeaderboardsFromServer() {
        // Guests skip the fetch, but the refresh loop keeps ticking for them.
        if (PlayerManager.ActiveProfile.IsReal) {
            onlineConnection.GetLeaderboards(PlayerManager.ActiveProfile);
        }
    }

    private bool NewsLetterConfirm (object sender) 
    {
        onlineConnection.SetNewsletter(PlayerManager.ActiveProfile);
        return false;
    } 

    private void IsOnlineDelegate(bool isOnline) {
        if (isOnline) {
            // Online goes to the online main scene by transition, and offline loads the
            // network-failure scene.
            ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.ONLINE_MAIN_SCENE);
        } else {
            ManagerFactory.Instance.SceneManager.LoadScene(SceneEnum.FINDING_NETWORK_FAIL_SCENE);
        }
    }

    private void IsOnlineDelegateNoNotification(bool isOnline) {
        if (isOnline) {
            BRATEVELEventManager.Instance.TriggerEvent("startLoading");
            // Profiles that have already played online skip sorting here and get no further step
            // from this handler.
            if (!PlayerManager.HasActiveProfile || !PlayerManager.ActiveProfile.HasEverPlayedOnline) {
                DeterminePlayerOnlineStatus();
            }
        } else {
            OfflinePlay();
        }
    }

    protected virtual void HandleReturningPlayerCase() {
        // This hook queues a GetAllFriends event for real profiles instead of calling
        // GetAllFriends directly.
        if (PlayerManager.ActiveProfile.IsReal) {
            BRATEVELEventManager.Instance.QueueEvent("GetAllFriends");
        }
    }

    protected virtual void HandleNewPlayerCase() {
        if (PlayerManager.ActiveProfile.IsReal) {
            BRATEVELEventManager.Instance.QueueEvent("GetAllFriends");
        }
        // The new-player hook also logs out of Facebook, for guests as well.
        BRATEVELFacebookManager.Instance.Logout();
    }

    protected virtual void HandleItemRecoveryFromServer() {
        // This asks the connection for all of the active profile's items.
        onlineConnection.GetAllPlayerItems(PlayerManager.ActiveProfile);
    }
}
