/*
 * Builds and drives a race wall screen with a races list, a friends list and an invite panel.
 * Setup happens on every enable after the first. With a valid profile ID it requests challenges
 * and online opponents. Without one it fills the races list with career opponents, or with
 * tutorial challenges picked from the next-button flow node. Online filling is staged: active
 * challenges are added first, then coroutines poll the challengesAdded, friendsAdded and
 * opponentsAdded flags every `delay` seconds, appending random friends, then random opponents,
 * then inactive challenges. Each batch records its opponents in allOpponents and starts rank and
 * profile-picture lookups for entries still missing them, while ChangeTabState decides which list,
 * header and loading indicator is visible.
 */
using System.Collections.Generic;
using System.Collections;
using Com.BRATEVEL.UnityLib.Community;
using Com.BRATEVEL.UIFlow;

public class RaceWallScript : BRATEVELRootBase, INextButtonHandler
{
	/// <summary>
	/// Number of random no-challenge friends drawn into the races list per load; fewer are added
	/// when the pool runs out.
	/// </summary>
	private const int NUMBER_OF_RANDOM_FRIENDS				= 2;
	/// <summary>
	/// Number of random server opponents drawn into the races list per load; fewer are added when
	/// the pool runs out.
	/// </summary>
	private const int NUMBER_OF_RANDOM_OPPONENTS			= 3;
	public UnityEngine.GameObject bottomBar;
	public UnityEngine.GameObject listEntryPrefab;
	public UnityEngine.GameObject listContainerDummyPrefab;
	public UnityEngine.GameObject friendRedirectPrefab;
	public UnityEngine.GameObject careerModeEntryPrefab;
	public UnityEngine.GameObject dailyChallengeEntryPrefab;
	public UnityEngine.GameObject addRandomFriendOrOpponentPrefab;
	public UnityEngine.GameObject tutorialChallengeGameObject;
	public UnityEngine.GameObject tutorialSendChallengeGameObject;
	public UnityEngine.GameObject challengeYourFriendsPrefab;
	public UnityEngine.GameObject raceListHeader;
	public UnityEngine.GameObject friendListHeader;
	public UnityEngine.GameObject headerParent;
	public UnityEngine.GameObject invitePopup;
	public UnityEngine.GameObject loadingSpinnerPopup;
	/// <summary>
	/// Instance created by ShowLoadingPopup and destroyed by DestroyLoadingPopup; it is null
	/// whenever no loading popup is up.
	/// </summary>
	private UnityEngine.GameObject loadingPopup;
	public UnityEngine.GameObject loadingWheel;
	public AnimatedPopupScript addFriendByUserPopup;
	public UnityEngine.GameObject addUserText;
	public UnityEngine.GameObject userAddedText;
	public UnityEngine.GameObject requestSubmittedText;
	public UnityEngine.GameObject userNotExistsText;
	public UITextField fieldFriendName;
	/// <summary>
	/// Placeholder text read from fieldFriendName on enable; it is cleared from the field on focus
	/// and written back after a name is submitted.
	/// </summary>
	private string defaultFriendName;
	public UIScrollList scrollList;
	public UIScrollList scrollListFriends;
	public UnityEngine.GameObject smsButton;
	public UnityEngine.GameObject emailButton;
	public UnityEngine.GameObject refreshButton;
	public UnityEngine.GameObject friendButton;
	public UnityEngine.GameObject raceButton;
	public tk2dTextMesh  raceWallTitleText;

	public static readonly string PRIMARY_TUTORIAL_OPPONENT_NAME = "M. Shields";

	/// <summary>
	/// Challenges with status WIN or RECEIVED, shown near the top of the races list;
	/// inactiveChallenges holds LOSE, SENT and DECLINED ones, appended last.
	/// </summary>
	List<OpponentInfo> activeChallenges;
	List<OpponentInfo> inactiveChallenges;
	List<OpponentInfo> opponentList;
	/// <summary>
	/// Server user names that are neither friends nor part of any stored challenge; random
	/// opponents are drawn from it and removed, so each is shown at most once.
	/// </summary>
	List<OpponentInfo> opponentsWithoutActiveChallenges;

	List<OpponentInfo> friendsWithActiveChallenges;
	List<OpponentInfo> friendsWithInactiveChallenges;
	List<OpponentInfo> friendsWithoutChallenges;

	/// <summary>
	/// Working copy of friendsWithoutChallenges that random friends are drawn from and removed,
	/// leaving the original list intact for the friends tab.
	/// </summary>
	List<OpponentInfo> friendsCopy;

	/// <summary>
	/// Every opponent placed in a list so far; rank and picture results are matched back to entries
	/// here by user name.
	/// </summary>
	List<OpponentInfo> allOpponents;
	/// <summary>
	/// Stage flags polled by the Wait coroutines; OnEnable and RefreshButtonPressed reset them to
	/// false before reloading.
	/// </summary>
	bool challengesAdded;
	bool friendsAdded;
	bool opponentsAdded;
	/// <summary>
	/// Lets OpponentListFromServer handle only the first opponent list of each load.
	/// </summary>
	bool opponentsReturnedFromServer;

	protected bool challengesReturnedFromServer;

	/// <summary>
	/// The four status texts of the add-by-user popup; EnableText shows exactly one of them.
	/// </summary>
	public ArrayList userTextArrayList = new ArrayList();

	UnityEngine.Color disabledButtonColor = new UnityEngine.Color(0xAB/255.0F, 0xA1/255.0F, 0xA1/255.0F);

	/// <summary>
	/// Polling interval, in seconds, of the Wait coroutines; it affects only how soon a stage
	/// notices that the stage before it is done.
	/// </summary>
	private float delay = 0.5f; //No required reason for this float amount, just felt like a good value

	/// <summary>
	/// Which panel ChangeTabState shows: the races list, the friends list or the invite popup.
	/// </summary>
	enum eState
	{
		RACES,
		FRIENDS,
		INVITE
	}

	eState curTabState;

	bool isOnline;
	bool isLoggedInToFacebook;

	private System.DateTime currentServerTime;
	
	/// <summary>
	/// The first OnEnable happens during preloading, before Start hides the object; this flag makes
	/// that call skip the list setup.
	/// </summary>
	private bool isPreloading = true;

	/// <summary>
	/// The add-random list item created most recently; CheckAddListItemState hides its buttons once
	/// their pools are empty.
	/// </summary>
	IUIListObject addRandomListItem;

    /// <summary>
    /// How many career opponents below the current progress number are listed in the offline and
    /// fallback lists.
    /// </summary>
    private const int NUMBER_OF_OFFLINE_CAREER_OPPONENTS = 5;

	void Awake()
	{
		// Registers this screen with the scene manager as preloaded, so it is kept and shown later
		// instead of being loaded again.
		ManagerFactory.Instance.SceneManager.AddPreloadedScene(gameObject);
	}

	void Start()
	{
		// Start runs after the preload OnEnable; deactivating the hierarchy keeps the screen
		// hidden until it is next activated, which runs the full OnEnable.
		RootStart();
		gameObject.SetActiveRecursively(false);
	}

	void OnEnable()
	{
		RootOnEnable();
	    
	    // Only the preload activation takes this branch; every later enable rebuilds the lists
	    // from scratch.
	    if (isPreloading)
	    {
	        isPreloading = false;
	        return;
	    }

        scrollList.ClearList(true);
		scrollListFriends.ClearList(true);

		// These objects are the prefabs passed to CreateItem; hiding them keeps the templates out
		// of view.
		invitePopup.SetActiveRecursively(false);
		listEntryPrefab.SetActiveRecursively(false);
		listContainerDummyPrefab.SetActiveRecursively(false);
		friendRedirectPrefab.SetActiveRecursively(false);
		careerModeEntryPrefab.SetActiveRecursively(false);
		dailyChallengeEntryPrefab.SetActiveRecursively(false);
		addRandomFriendOrOpponentPrefab.SetActiveRecursively(false);

		// The stages start unfinished, so the Wait coroutines of this load block until each stage
		// reports done.
		challengesAdded = false;
		friendsAdded = false;
		opponentsAdded = false;
		opponentsReturnedFromServer = false;
		challengesReturnedFromServer = false;

		allOpponents = new List<OpponentInfo>();

		isOnline = BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet();
		isLoggedInToFacebook = PlayerManager.ActiveProfile.HasValidXMGID;

		// The friends tab stays unusable until AddAllFriendsToFriendScrollList fills the friends
		// list and enables this button.
		friendButton.GetComponentInChildren<tk2dButton>().buttonDisabled = true;
		
		BRATEVELEventManager.Instance.AddListener(OpponentListFromServer, "OpponentListFromServer");
		BRATEVELEventManager.Instance.AddListener(FatalServerErrorGetUsersByLeaderboard, "FatalServerErrorGetUsersByLeaderboard");
		BRATEVELEventManager.Instance.AddListener(FacebookLogin, "RefreshRaceWallFacebookLogin");
		BRATEVELEventManager.Instance.AddListener(RaceWallAddFriendButtonPressed, "RaceWallAddFriendButtonPressed");

		// The race button is shown only while the friends tab is selected; the races tab starts
		// selected.
		raceButton.SetActiveRecursively(false);
		curTabState = eState.RACES;
		ChangeTabState(curTabState);
		loadingWheel.SetActiveRecursively(false);

		// Both requests answer asynchronously: GetChallenges through its delegates, and the
		// opponent names through the "OpponentListFromServer" event handled by
		// OpponentListFromServer.
		if(isLoggedInToFacebook)
		{
			GetChallenges();
			BRATEVELEventManager.Instance.TriggerEvent("GetOnlineOpponents");

			userTextArrayList.Add(addUserText);
			userTextArrayList.Add(userNotExistsText);
			userTextArrayList.Add(userAddedText);
			userTextArrayList.Add(requestSubmittedText);

			BRATEVELEventManager.Instance.AddListener(AddedNumberOfFriends, "AddedNumberOfFriends");
			defaultFriendName = fieldFriendName.Text;
			fieldFriendName.SetFocusDelegate(FriendNameFocused);
		}
		else
		{
			raceWallTitleText.text = "OFFLINE RACE WALL";
			raceWallTitleText.Commit();

			NextButtonUIFlowManager nextButtonUIFlowManager = ManagerFactory.Instance.NextButtonUIFlowManager;
			bool nextButtonUIFlowSet = true;
			// Each tutorial node shows its fixed tutorial challenge rows; any other node falls
			// through to the normal career list below.
			switch(nextButtonUIFlowManager.CurrentNodeEnum)
			{
                case NextButtonUIFlowEnum.RaceWall_Intro_Notification:
                case NextButtonUIFlowEnum.RaceWall_Intro:
					NextButtonUIFlow_FirstChallenge();
                    break;
                case NextButtonUIFlowEnum.RaceWall_ChallengeWon_Intro_Notification:
                case NextButtonUIFlowEnum.RaceWall_ChallengeWon_Intro:
					NextButtonUIFlow_FirstChallengeWon();
                    break;
                case NextButtonUIFlowEnum.RaceWall_SendChallenge_Intro:
					NextButtonUIFlow_SendChallenge();
                    break;
                case NextButtonUIFlowEnum.RaceWall_ChallengeSent_Notification:
                case NextButtonUIFlowEnum.RaceWall_ChallengeSent:
                case NextButtonUIFlowEnum.RaceWall_ChallengeSentWon:
                case NextButtonUIFlowEnum.RaceWall_ChallengeSentWon_Collect:
					NextButtonUIFlow_SentChallengeWon();
                    break;
                case NextButtonUIFlowEnum.FBConnect:
					NextButtonUIFlow_FBConnect();
                    break;
				default:
					nextButtonUIFlowSet = false;
					break;
			}

			if(!nextButtonUIFlowSet)
			{
				// Example: at progress number 7 this lists career opponent 7, then the daily
				// challenge items if online, then 6, 5, 4, 3 and 2.
				AddNextCareerOpponent();
				if(isOnline)
				{
					AddChallengeYourFriendsListItem();
					AddDailyChallengeToList();
				}
                AddPreviousCareerOpponents();
			}
			// A dummy container row is appended as the last races list entry.
			scrollList.CreateItem(listContainerDummyPrefab);
			scrollListFriends.gameObject.SetActiveRecursively(false);
			loadingSpinnerPopup.SetActiveRecursively(false);
			refreshButton.SetActiveRecursively(false);

			SetNextButton();
		}
	}

    /// <summary>
    /// Lists up to NUMBER_OF_OFFLINE_CAREER_OPPONENTS career entries below the current progress
    /// number, highest first. Example: progress 3 gives values 2, 1, 0, -1, -2, and only 2 and 1
    /// pass the check.
    /// </summary>
    private void AddPreviousCareerOpponents()
    {
        for (int i = 0; i < NUMBER_OF_OFFLINE_CAREER_OPPONENTS; ++i)
        {
            int val = PlayerManager.ActiveProfile.CareerModeOpponentProgressNumber - (i + 1);
            if (val >= 1)
                AddCareerModeToList(val);
        }
    }

	/// <summary>
	/// The waiting popup is shown only while the flow is on the notification node, and advancing
	/// moves it off that node; the RECEIVED tutorial row is added in both cases.
	/// </summary>
	private void NextButtonUIFlow_FirstChallenge()
	{
		if(ManagerFactory.Instance.NextButtonUIFlowManager.CurrentNodeEnum == NextButtonUIFlowEnum.RaceWall_Intro_Notification)
		{
			CreateChallengeWaitingNotificationPopup();
			ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
		}
		AddPrimaryTutorialChallengeToList(eUIChallengeStatus.RECEIVED);
	}

	/// <summary>
	/// The win popup appears only on the notification node. A second WIN row is added when the flow
	/// reports that a response to the sent challenge is in progress or has arrived.
	/// </summary>
	private void NextButtonUIFlow_FirstChallengeWon()
	{
		NextButtonUIFlowManager nextButtonUIFlowManager = ManagerFactory.Instance.NextButtonUIFlowManager;
		if(nextButtonUIFlowManager.CurrentNodeEnum == NextButtonUIFlowEnum.RaceWall_ChallengeWon_Intro_Notification)
		{
			CreateChallengeWonNotificationPopup();
			nextButtonUIFlowManager.TransitionToNextNode();
		}
		if(nextButtonUIFlowManager.OpponentResponseInProgressToSentChallenge || nextButtonUIFlowManager.OpponentRespondedToSentChallenge)
		{
			AddPrimaryTutorialChallengeToList(eUIChallengeStatus.WIN);
			AddSecondaryTutorialChallengeToList(eUIChallengeStatus.WIN);
		}
		else
		{
			AddPrimaryTutorialChallengeToList(eUIChallengeStatus.WIN);
		}
	}

	private void NextButtonUIFlow_SendChallenge()
	{
		AddPrimaryTutorialChallengeToList(eUIChallengeStatus.READY);
	}

	private void NextButtonUIFlow_SentChallengeWon()
	{
		NextButtonUIFlowManager nextButtonUIFlowManager = ManagerFactory.Instance.NextButtonUIFlowManager;
		if(nextButtonUIFlowManager.CurrentNodeEnum == NextButtonUIFlowEnum.RaceWall_ChallengeSent_Notification)
		{
			CreateChallengeSentNotificationPopup();
			nextButtonUIFlowManager.TransitionToNextNode();
		}
		AddPrimaryTutorialChallengeToList(eUIChallengeStatus.WIN);
	}

	private void NextButtonUIFlow_FBConnect()
	{
		// Advances the flow to an explicitly named node; no rows are added for this node.
		ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode(NextButtonUIFlowEnum.FBConnect);
	}

	/// <summary>
	/// Returns the next-button handler on the first row of the visible list. It is null on the
	/// invite tab, on an empty list, or when that row has no such component.
	/// </summary>
	private INextButtonActivationHandler GetTopItemInActiveScrollList()
	{
		IUIListObject listObject = null;
		if(curTabState == eState.RACES)
		{
			listObject = scrollList.GetItem(0);
		}
		else if(curTabState == eState.FRIENDS)
		{
			listObject = scrollListFriends.GetItem(0);
		}

		if(listObject == null)
		{
			return null;
		}
		return listObject.gameObject.GetComponent(typeof(INextButtonActivationHandler)) as INextButtonActivationHandler;
	}

	/// <summary>
	/// Lets the top row of the visible list take over the next button; nothing happens when there
	/// is no handler.
	/// </summary>
	private void SetNextButton()
	{
		INextButtonActivationHandler nextButtonActivationHandler = GetTopItemInActiveScrollList();

		if(nextButtonActivationHandler != null)
		{
			nextButtonActivationHandler.ActivateNextButton();
		}
	}

	public void NextButtonPressed()
	{
		// Leaving the sent-challenge notification node comes first, so the flow has advanced
		// before the top row handles the press.
		NextButtonUIFlowManager nextButtonUIFlowManager = ManagerFactory.Instance.NextButtonUIFlowManager;
		if(nextButtonUIFlowManager.CurrentNodeEnum == NextButtonUIFlowEnum.RaceWall_ChallengeSent_Notification)
		{
			nextButtonUIFlowManager.TransitionToNextNode();
		}

		INextButtonActivationHandler nextButtonActivationHandler = GetTopItemInActiveScrollList();

		if(nextButtonActivationHandler != null)
		{
			nextButtonActivationHandler.NextButtonPressed();
		}
	}
	
	void OnDestroy()
	{
		// Detaches every listener OnEnable can attach, including AddedNumberOfFriends, which only
		// the logged-in branch attaches.
		RootOnDestroy();

		BRATEVELEventManager.Instance.DetachListener(OpponentListFromServer, "OpponentListFromServer");
		BRATEVELEventManager.Instance.DetachListener(FatalServerErrorGetUsersByLeaderboard, "FatalServerErrorGetUsersByLeaderboard");
		BRATEVELEventManager.Instance.DetachListener(AddedNumberOfFriends, "AddedNumberOfFriends");
		BRATEVELEventManager.Instance.DetachListener(FacebookLogin, "RefreshRaceWallFacebookLogin");
		BRATEVELEventManager.Instance.DetachListener(RaceWallAddFriendButtonPressed,"RaceWallAddFriendButtonPressed");
	}

	/// <summary>
	/// Shows a fixed connection error to the player; only the log records the error code and server
	/// message.
	/// </summary>
	private void CreateChallengeNoInternetErrorPopup(ChallengesError error, string message)
	{
		
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Error", "There was an error retrieving your challenges. Please check your internet connection or try again.");
		UnityEngine.Debug.Log("Challenge retrieval failed: "+error+": "+message);
	}

	private void CreateChallengeWaitingNotificationPopup()
	{
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Challenge Waiting", "You received a challenge. Winning an online challenge will give you 3x the CR of a regular race. Connect with Facebook to challenge your friends.");
	}
	private void CreateChallengeWonNotificationPopup()
	{
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Great Driving!", "Now collect your winnings!");
	}
	private void CreateChallengeSentNotificationPopup()
	{
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Challenge Sent!", "Great! Looks like "+PRIMARY_TUTORIAL_OPPONENT_NAME+" Has already responded to your challenge and YOU WON!");
	}

	/// <summary>
	/// Starts the asynchronous challenge fetch. On success the challenges are saved to the profile,
	/// then the challenge and friend lists are rebuilt and the stage chain starts. On failure the
	/// races list falls back to the offline career layout.
	/// </summary>
	private void GetChallenges()
	{
		GetChallengesSuccessDelegate onSuccess = delegate(System.Collections.Generic.IList<Challenge> fromMeList, System.Collections.Generic.IList<Challenge> toMeList, System.DateTime time)
		{
			// Unity reports a destroyed object as equal to null, so a reply that arrives after
			// this screen was destroyed is ignored.
			if (this == null)
			{
				return;
			}

			currentServerTime = time;

			// Saving must come first, because GenerateChallengeLists and GenerateFriendLists read
			// the profile's ChallengesDict rather than the lists received here.
			DRWChallenge.SaveChallengesFromServer(fromMeList, toMeList, time);

			GenerateChallengeLists();
			GenerateFriendLists();
			ChangeTabState(curTabState);
			challengesReturnedFromServer = true;
		};

		ChallengesFailDelegate onFail = delegate(ChallengesError error, string message)
		{
			if (this == null)
			{
				return;
			}

			CreateChallengeNoInternetErrorPopup(error, message);
			loadingSpinnerPopup.SetActiveRecursively(false);
			// Fallback layout: next career opponent, daily challenge (if online and not done),
			// earlier career opponents, then the dummy row.
			AddNextCareerOpponent();
			AddDailyChallengeToList();
            AddPreviousCareerOpponents();
			scrollList.CreateItem(listContainerDummyPrefab);
			SetNextButton();
		};

		BRATEVELUnityHelper.Instance.NetworkManager.Community.GetChallenges(onSuccess, onFail);
	}

	/// <summary>
	/// Opens the invite panel; the friend button is shown so the player can go back to the friends
	/// list.
	/// </summary>
	private void AddFriendButtonPressed()
	{
		ChangeTabState(eState.INVITE);
		raceButton.gameObject.SetActiveRecursively(false);
		friendButton.gameObject.SetActiveRecursively(true);
	}

	private void FacebookButtonPressed()
	{
		// Login is requested first, then the add-friend flow through Facebook.
		BRATEVELFacebookManager.Instance.Login();
		BRATEVELFacebookManager.Instance.AddFriendViaFacebookConnect();
	}

	private void EmailButtonPressed()
	{
		// The email composer opens with no recipient, and the player's name replaces the
		// placeholder in the body.
		EtceteraAndroid.showEmailComposer(string.Empty, GameParameters.EMAIL_FRIEND_SUBJECT, GameParameters.EMAIL_FRIEND_BODY_ANDROID.Replace(GameParameters.USERNAME_FIELD, PlayerManager.ActiveProfile.UserName), true);
	}

	/// <summary>
	/// Opens the add-by-user popup with the prompt text showing, hiding the invite panel and bottom
	/// bar; CloseAddFriendByUser restores both.
	/// </summary>
	private void BRATEVELFriendButtonPressed()
	{
		EnableText(addUserText);
		addFriendByUserPopup.PlayAnimation();
		invitePopup.SetActiveRecursively(false);
		bottomBar.SetActiveRecursively(false);
	}

	private void CloseAddFriendByUser()
	{
		addFriendByUserPopup.ResetAnimation();
		invitePopup.SetActiveRecursively(true);
		bottomBar.SetActiveRecursively(true);
		AddFriendButtonPressed();
	}

	/// <summary>
	/// One button with two roles, chosen by the visible text. With the prompt or "not found" text
	/// showing, it submits the name and shows the submitted text. With the added text showing, it
	/// closes the popup. A press while the submitted text shows does nothing until
	/// AddedNumberOfFriends switches the text.
	/// </summary>
	private void PressButtonAddFriendByUserName()
	{
		if(addUserText.active || userNotExistsText.active)
		{
			BRATEVELUnityHelper.Instance.NetworkManager.AddFriendByUser(fieldFriendName.Text);

			EnableText(requestSubmittedText);
			fieldFriendName.Text = defaultFriendName;
			fieldFriendName.Commit();
		}
		if(userAddedText.active)
		{
			CloseAddFriendByUser();
		}
	}

	private void SMSButtonPressed()
	{
		EtceteraAndroid.showSMSComposer(GameParameters.SMS_FRIEND_TEXT_ANDROID.Replace(GameParameters.USERNAME_FIELD, PlayerManager.ActiveProfile.UserName));
	}
	
	/// <summary>
	/// Back closes the add-by-user popup when it is up, reporting analytics as not connected unless
	/// a user was added; otherwise it leaves for the garage scene.
	/// </summary>
	public override void BackButtonPressed()
	{
		if(addFriendByUserPopup.IsOnScreen)
		{
			if(!userAddedText.active)
			{
				ManagerFactory.Instance.AnalyticsManager.ConnectBRATEVELProfile(false);
			}
			CloseAddFriendByUser();
		}
		else
		{
			ManagerFactory.Instance.SceneManager.LoadGarageScene();
		}
	}

	private void AddCareerModeToList(int index)
	{
		ScrollListLeaderboardHelper.Instance.AddCareerModeEntry(scrollList, careerModeEntryPrefab, index);
	}

	/// <summary>
	/// Adds the daily challenge row only when online, a current challenge exists and today's
	/// challenge is not yet complete.
	/// </summary>
	private void AddDailyChallengeToList()
	{
		if (isOnline && ManagerFactory.Instance.DailyChallengeController.CurrentChallenge != null && !ManagerFactory.Instance.DailyChallengeController.IsTodaysChallengeComplete)
			scrollList.CreateItem(dailyChallengeEntryPrefab);
	}

	/// <summary>
	/// Creates a tutorial row and passes it this script, its display status and the opponent data.
	/// </summary>
	private void AddTutorialChallengeToList(eUIChallengeStatus challengeStatus, OpponentInfo opponent)
	{
		IUIListObject uiListObject = scrollList.CreateItem(tutorialChallengeGameObject);
		TutorialChallengeListItem tutorialChallengeListItem = uiListObject.gameObject.GetComponent<TutorialChallengeListItem>();
		tutorialChallengeListItem.Init(this, challengeStatus, opponent);
	}

	/// <summary>
	/// Builds a local tutorial opponent at level "1"; no server data is involved.
	/// </summary>
	private void AddPrimaryTutorialChallengeToList(eUIChallengeStatus challengeStatus)
	{
		OpponentInfo opponentInfo = new OpponentInfo();
		opponentInfo.level = "1";
		opponentInfo.status = challengeStatus;
		opponentInfo.userName = PRIMARY_TUTORIAL_OPPONENT_NAME;
		AddTutorialChallengeToList(challengeStatus, opponentInfo);
	}

	private void AddSecondaryTutorialChallengeToList(eUIChallengeStatus challengeStatus)
	{
		OpponentInfo opponentInfo = new OpponentInfo();
		opponentInfo.level = "2";
		opponentInfo.status = challengeStatus;
		opponentInfo.userName = "Rush";
		AddTutorialChallengeToList(challengeStatus, opponentInfo);
	}

	/// <summary>
	/// The two tab buttons swap visibility: each tab shows only the button that leads to the other
	/// tab.
	/// </summary>
	private void RaceButtonPressed()
	{
		raceButton.SetActiveRecursively(false);
		friendButton.SetActiveRecursively(true);

		if(curTabState!=eState.RACES)
			ChangeTabState(eState.RACES);
	}

	private void FriendsButtonPressed()
	{
		if(curTabState!=eState.FRIENDS)
		{
			ChangeTabState(eState.FRIENDS);
			raceListHeader.active = false;
			friendListHeader.active = true;
		}
		friendButton.SetActiveRecursively(false);
		raceButton.SetActiveRecursively(true);
	}

	private void CareerModeButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadCareerModeScene(SceneEnum.RACE_WALL_SCENE);
	}

	/// <summary>
	/// Offline shows the offline notice; a valid profile ID opens the online menu, returning to the
	/// race wall; otherwise a Facebook login popup is created.
	/// </summary>
	private void OnlineButtonPressed()
	{
		if(!BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet())
		{
			BRATEVELUnityHelper.Instance.NetworkManager.PopupOfflineNotification();
		}
		else if(PlayerManager.ActiveProfile.HasValidXMGID)
		{
			ManagerFactory.Instance.SceneManager.LoadOnlineMenu(SceneEnum.ONLINE_MAIN_SCENE, SceneEnum.RACE_WALL_SCENE);
		}
		else
		{
			ManagerFactory.Instance.PopupManager.CreateMenuPopup("UI/FacebookLoginPopup", ManagerFactory.Instance.PopupManager.gameObject);
		}
	}

	private void GoOnlineAndAddFriendButtonPressed()
	{
		OnlineButtonPressed();
	}

	private bool RaceWallAddFriendButtonPressed(object obj)
	{
		AddFriendButtonPressed();
		return false;
	}

	private void OnChallengesFail(ChallengesError error, string message)
	{
		if (this == null)
		{
			return;
		}
		UnityEngine.Debug.LogError("Challenge fail: "+error.ToString()+": "+message);
	}


	/// <summary>
	/// The event payload is cast to a list of user names; a payload of another type makes the cast
	/// throw. Only the first list of each load is used.
	/// </summary>
	private bool OpponentListFromServer(object obj)
	{
		if (!opponentsReturnedFromServer)
		{
			GenerateOpponentLists( (List<string>)obj);
			opponentsReturnedFromServer = true;
			StartCoroutine(WaitToAddOpponents());
		}
		
		return false;
	}

	/// <summary>
	/// Random opponents wait for the random-friends stage, so they appear below those friends in
	/// the races list.
	/// </summary>
	IEnumerator WaitToAddOpponents()
	{
		while(!friendsAdded)
		{
			yield return new UnityEngine.WaitForSeconds(delay);
		}
		AddRandomOpponentsToScrollList();
	}

	/// <summary>
	/// Inactive challenges wait for all three earlier stages, so they and the add-random row always
	/// end up at the bottom.
	/// </summary>
	IEnumerator WaitToAddInactiveChallenges()
	{
		while(!challengesAdded || !opponentsAdded || !friendsAdded)
		{
			yield return new UnityEngine.WaitForSeconds(delay);
		}
		AddInactiveChallengesToScrollList();
	}
	
	/// <summary>
	/// friendsAdded is set even when no friends were drawn, so the stages waiting on it are never
	/// blocked by an empty friend list.
	/// </summary>
	IEnumerator WaitToAddRandomFriends()
	{
		while(!challengesAdded)
		{
			yield return new UnityEngine.WaitForSeconds(delay);
		}
		AddRandomFriendsToScrollList();
		//There could have been no random friends to add
		friendsAdded = true;
	}

	//Generates the list of all the friends who have challenges, sent, received, and done, as well as the list of all friends without challenges
	private void GenerateFriendLists()
	{
		// Names are removed from this copy as challenges are matched, so what remains are friends
		// with no stored challenge. Example: friends A, B and C, with A at WIN and B at SENT,
		// gives active [A], inactive [B] and without [C].
		ArrayList allFriends = new ArrayList(PlayerManager.ActiveProfile.FriendsList);
		friendsWithActiveChallenges = new List<OpponentInfo>();
		friendsWithoutChallenges = new List<OpponentInfo>();
		friendsWithInactiveChallenges = new List<OpponentInfo>();

		List<DRWChallenge> sortableChallengeList;
		sortableChallengeList = new List<DRWChallenge>(PlayerManager.ActiveProfile.ChallengesDict.Values);

		// Sorting uses DRWChallenge's own comparison, which sets the order of both challenge
		// groups.
		sortableChallengeList.Sort();
		
		foreach(DRWChallenge challenge in sortableChallengeList)
		{
			OpponentInfo friend = challenge.Opponent;
			if( PlayerManager.ActiveProfile.FriendExists(friend.userName) )
			{
				allFriends.Remove(friend.userName);
				// Challenges with any other status still remove the friend from allFriends, but
				// they enter neither group.
				if(friend.status==eUIChallengeStatus.WIN || friend.status==eUIChallengeStatus.RECEIVED)
				{
					friendsWithActiveChallenges.Add(friend);
				}
				else if(friend.status==eUIChallengeStatus.LOSE || friend.status==eUIChallengeStatus.SENT || friend.status==eUIChallengeStatus.DECLINED)
				{
					friendsWithInactiveChallenges.Add(friend);
				}
			}
		}
		
		// Friends without challenges get READY entries; they join allOpponents here because
		// random-friend draws do not add them again.
		foreach(string userName in allFriends)
		{
			OpponentInfo empty = new OpponentInfo();
			empty.userName = userName;
			empty.status = eUIChallengeStatus.READY;
			friendsWithoutChallenges.Add(empty);
			allOpponents.Add(empty);
		}
		// The friends list is filled before the random-friends coroutine starts, which waits for
		// challengesAdded.
		AddAllFriendsToFriendScrollList();
		StartCoroutine(WaitToAddRandomFriends());
	}

	//Generates the list of all opponents in the level
	private void GenerateOpponentLists(List<string> userNames)
	{
		//Generates lists of all users
		opponentList = new List<OpponentInfo>();
		foreach(string s in userNames)
		{
			OpponentInfo o = new OpponentInfo();
			o.userName = s;
			opponentList.Add(o);
		}

		//Generates list of all users without any challenges
		opponentsWithoutActiveChallenges = new List<OpponentInfo>();
		foreach(OpponentInfo o in opponentList)
		{
			bool hasAChallenge=false;
			string oUserId = o.userName;
			if(PlayerManager.ActiveProfile.FriendExists(oUserId))
				continue;
			foreach (DRWChallenge challenge in PlayerManager.ActiveProfile.ChallengesDict.Values)
			{
				if(challenge.isUserInvolvedInChallenge(oUserId))
				{
					hasAChallenge = true;
					break;
				}
			}
			if(!hasAChallenge)
			{
				opponentsWithoutActiveChallenges.Add(o);
			}
		}
	}

	/// <summary>
	/// Marks the opponent stage done with empty pools, so the inactive-challenge stage can still
	/// run and the add-random checks see no opponents.
	/// </summary>
	private bool FatalServerErrorGetUsersByLeaderboard(object obj)
	{
		opponentsAdded = true;
		opponentList = new List<OpponentInfo>();
		opponentsWithoutActiveChallenges = new List<OpponentInfo>();
		loadingWheel.SetActiveRecursively(false);
		return false;
	}

	IEnumerator AddChallengesWaitAFrame()
	{
		yield return null;
		AddActiveChallengesToScrollList();
	}

	/// <summary>
	/// A null ChallengesDict makes this return before any lists are built or stages started.
	/// </summary>
	private void GenerateChallengeLists()
	{
		if(PlayerManager.ActiveProfile.ChallengesDict == null || PlayerManager.ActiveProfile.ChallengesDict.Values == null)
			return;

		List<DRWChallenge> sortableChallengeList;
		sortableChallengeList = new List<DRWChallenge>(PlayerManager.ActiveProfile.ChallengesDict.Values);

		sortableChallengeList.Sort();

		activeChallenges = new List<OpponentInfo>();
		inactiveChallenges = new List<OpponentInfo>();

		foreach (DRWChallenge challenge in sortableChallengeList)
		{
			if (challenge != null)
			{
				OpponentInfo opponent = challenge.Opponent;
				//Split challenges up due to color requirements
				if(opponent.status==eUIChallengeStatus.WIN || opponent.status==eUIChallengeStatus.RECEIVED)
				{
					activeChallenges.Add(opponent);
				}
				else if(opponent.status==eUIChallengeStatus.LOSE || opponent.status==eUIChallengeStatus.SENT || opponent.status==eUIChallengeStatus.DECLINED)
				{
					inactiveChallenges.Add(opponent);
				}
			}
			else
			{
				UnityEngine.Debug.LogError("Null challenge!");
			}
		}
		// Active challenges go in at once; inactive ones wait in a coroutine for the other stages.
		AddActiveChallengesToScrollList();
		StartCoroutine(WaitToAddInactiveChallenges());

	}

	//Adds active challenges to the scroll list
	private void AddActiveChallengesToScrollList()
	{
		foreach(OpponentInfo opponent in activeChallenges)
		{
			ScrollListLeaderboardHelper.Instance.AddOnlineOpponentEntry(scrollList, listEntryPrefab, opponent);
			allOpponents.Add(opponent);
		}
		// Setting this flag releases WaitToAddRandomFriends and is one of the three conditions
		// WaitToAddInactiveChallenges waits on.
		challengesAdded=true;
		// With rows already visible, the full-screen spinner gives way to the smaller loading
		// wheel while the later stages run.
		if(activeChallenges.Count>0)
		{
			loadingSpinnerPopup.SetActiveRecursively(false);
			loadingWheel.SetActiveRecursively(true);
		}
		ChangeTabState(curTabState);
		StartCoroutine(GetFBAndRankInfo());
	}

	//Adds challenges that aren't active to the scroll list
	private void AddInactiveChallengesToScrollList()
	{
		foreach(OpponentInfo opponent in inactiveChallenges)
		{
			ScrollListLeaderboardHelper.Instance.AddOnlineOpponentEntry(scrollList, listEntryPrefab, opponent);
			allOpponents.Add(opponent);
		}
		AddRandomFriendOrOpponentListItem();
		ChangeTabState(curTabState);
		StartCoroutine (GetFBAndRankInfo());
		// Re-enables the refresh button that RefreshButtonPressed disabled, once the last stage
		// has filled the list.
		refreshButton.GetComponent<tk2dButton>().buttonDisabled = false;
	}

	//Adds random opponents to the scroll list
	private void AddRandomOpponentsToScrollList()
	{
		// No opponent list has been built yet, so the draw is skipped and opponentsAdded stays
		// false.
		if (opponentsWithoutActiveChallenges == null)
		{
			return;
		}
		for(int i=0;i<NUMBER_OF_RANDOM_OPPONENTS;i++)
		{
			AddRandomOpponentToScrollList();
		}
		opponentsAdded = true;
		if(loadingSpinnerPopup.active)
		{
			loadingSpinnerPopup.SetActiveRecursively(false);
		}
		loadingWheel.SetActiveRecursively(false);
		AddDailyChallengeToList();
		ChangeTabState(curTabState);
		StartCoroutine(GetFBAndRankInfo());
	}

	//Adds a single random opponent to the scroll list
	private void AddRandomOpponentToScrollList()
	{
		if(opponentsWithoutActiveChallenges.Count==0)
		{
			return;
		}
		// The integer Range excludes its upper bound. Example: with 4 names, i is 0 to 3, and
		// RemoveAt stops the same name from being drawn twice.
		int i=UnityEngine.Random.Range(0, opponentsWithoutActiveChallenges.Count);
		OpponentInfo op = opponentsWithoutActiveChallenges[i];
		opponentsWithoutActiveChallenges.RemoveAt(i);
		ScrollListLeaderboardHelper.Instance.AddOnlineOpponentEntry(scrollList, listEntryPrefab, op);
		allOpponents.Add(op);
	}

	//Adds all friends, including those without challenges, in the friends tab scroll list
	private void AddAllFriendsToFriendScrollList()
	{
		// Friends tab order: active challenges, friends without challenges, inactive challenges,
		// then the redirect row.
		ScrollListLeaderboardHelper.Instance.AddRaceWallFriendEntries(scrollListFriends, listEntryPrefab, friendsWithActiveChallenges);
		ScrollListLeaderboardHelper.Instance.AddRaceWallFriendEntries(scrollListFriends, listEntryPrefab, friendsWithoutChallenges);
		ScrollListLeaderboardHelper.Instance.AddRaceWallFriendEntries(scrollListFriends, listEntryPrefab, friendsWithInactiveChallenges);
		scrollListFriends.CreateItem(friendRedirectPrefab);
		ChangeTabState(curTabState);
        // GetComponentInChildren skips inactive objects, so the button is activated just long
        // enough to enable its tk2dButton, then set back to its earlier active state.
        bool boo = friendButton.active;
        friendButton.gameObject.SetActiveRecursively(true);
		friendButton.GetComponentInChildren<tk2dButton>().buttonDisabled = false;
		friendButton.gameObject.SetActiveRecursively(boo);
		StartCoroutine(GetFBAndRankInfo());
	}

	//Add random friends to the friends scroll list
	private void AddRandomFriendsToScrollList()
	{
		if (friendsWithoutChallenges == null)
		{
			return;
		}

		friendsCopy = new List<OpponentInfo>(friendsWithoutChallenges);
		// With friend rows about to appear, the full-screen spinner gives way to the smaller
		// loading wheel.
		if(friendsWithoutChallenges.Count>0 && loadingSpinnerPopup.active)
		{
			loadingSpinnerPopup.SetActiveRecursively(false);
			loadingWheel.SetActiveRecursively(true);
		}
		
		for(int i=0;i<NUMBER_OF_RANDOM_FRIENDS;i++)
		{
			AddRandomFriendToScrollList();
		}
		AddNextCareerOpponent();
		ChangeTabState(curTabState);
	}

	private void AddNextCareerOpponent()
	{
		// Example: progress 100 lists career opponent 100, while progress 101 adds no career row.
		if (PlayerManager.ActiveProfile.CareerModeOpponentProgressNumber <= 100)
			AddCareerModeToList(PlayerManager.ActiveProfile.CareerModeOpponentProgressNumber);
	}

	private void AddChallengeYourFriendsListItem()
	{
		scrollList.CreateItem(challengeYourFriendsPrefab);
	}

	//Add single random friend to the friends scroll list
	private void AddRandomFriendToScrollList()
	{
		if(friendsCopy.Count==0)
		{
			return;
		}
		int i=UnityEngine.Random.Range(0, friendsCopy.Count);
		OpponentInfo f = friendsCopy[i];
		friendsCopy.RemoveAt(i);
		ScrollListLeaderboardHelper.Instance.AddRaceWallFriendEntry(scrollList, listEntryPrefab, f);
	}

	/// <summary>
	/// Hides every panel and indicator, then shows only those for the chosen tab. While this object
	/// is inactive the call is ignored, and curTabState keeps its old value.
	/// </summary>
	private void ChangeTabState(eState curState)
	{
		if (!gameObject.active)
			return;

		curTabState = curState;
		headerParent.SetActiveRecursively(false);
		loadingWheel.SetActiveRecursively(false);
		loadingSpinnerPopup.SetActiveRecursively(false);
		scrollList.gameObject.SetActiveRecursively(false);
		scrollListFriends.gameObject.SetActiveRecursively(false);

		SetNextButton();

		if(addFriendByUserPopup.IsOnScreen)
		{
			addFriendByUserPopup.ResetAnimation();
			bottomBar.SetActiveRecursively(true);
		}
		invitePopup.SetActiveRecursively(false);
		if(curTabState==eState.RACES)
		{
			// An empty races list shows the full-screen spinner; a partly filled list shows the
			// wheel until random opponents are in.
			if(scrollList.Count==0)
			{
				loadingSpinnerPopup.SetActiveRecursively(true);
			}
			else if(!opponentsAdded)
			{
				loadingWheel.SetActiveRecursively(true);
			}
			scrollList.gameObject.SetActiveRecursively(true);
			EnableAllScrollListItems(scrollList);
			raceListHeader.SetActiveRecursively(true);
			if(isLoggedInToFacebook)
			{
				refreshButton.SetActiveRecursively(true);
			}
		}
		else if(curTabState==eState.FRIENDS)
		{
			scrollListFriends.gameObject.SetActiveRecursively(true);
			EnableAllScrollListItems(scrollListFriends);
			friendListHeader.SetActiveRecursively(true);
			if(isLoggedInToFacebook)
			{
				refreshButton.SetActiveRecursively(true);
			}
		}
		else if(curTabState==eState.INVITE)
		{
			invitePopup.SetActiveRecursively(true);
			refreshButton.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Calls OnEnable directly on each opponent and career row under the list, so the rows refresh
	/// themselves after the list is shown again.
	/// </summary>
	private void EnableAllScrollListItems(UIScrollList s)
	{
		OpponentSelectEnemyItem[] leaderBoardList = s.GetComponentsInChildren<OpponentSelectEnemyItem>();
		foreach(OpponentSelectEnemyItem item in leaderBoardList)
		{
			item.OnEnable();
		}
		RaceWallCareerModeItemScript[] careerList = s.GetComponentsInChildren<RaceWallCareerModeItemScript>();
		foreach(RaceWallCareerModeItemScript item in careerList)
		{
			item.OnEnable();
		}
	}

	/// <summary>
	/// Shows the given status text and hides the others; a text that is not in the list hides all
	/// of them.
	/// </summary>
	private void EnableText(UnityEngine.GameObject obj)
	{
		foreach(UnityEngine.GameObject go in userTextArrayList)
		{
			if(go==obj)
				go.SetActiveRecursively(true);
			else
				go.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Clears the field only while it still holds the placeholder, so text the player typed is
	/// kept.
	/// </summary>
	private void FriendNameFocused(UITextField field)
	{
		if(field.Text==defaultFriendName)
		{
			field.Text=string.Empty;
			field.Commit();
		}
	}

	/// <summary>
	/// The payload is the number of friends added: above zero shows success and reports a connected
	/// profile; zero or less shows "user does not exist".
	/// </summary>
	private bool AddedNumberOfFriends(object obj)
	{
		if((int)obj>0)
		{
			EnableText(userAddedText);
			ManagerFactory.Instance.AnalyticsManager.ConnectBRATEVELProfile(true);
		}
		else
		{
			EnableText(userNotExistsText);
		}
		return false;
	}

	/// <summary>
	/// Disables input on the visible list and on the buttons, then shows a loading popup from
	/// Resources. DestroyLoadingPopup undoes these steps.
	/// </summary>
	public void ShowLoadingPopup()
	{
		SetScrollListsEnabled(false);
		DisableAllButtons(false);
		loadingPopup = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Loading online Popup"));
		ManagerFactory.Instance.PopupManager.AddPopup(loadingPopup, false);
	}

	/// <summary>
	/// Toggles the list's own collider and every collider beneath it, on the visible tab only; on
	/// the invite tab nothing changes.
	/// </summary>
	public void SetScrollListsEnabled(bool enabled)
	{
		if(curTabState==eState.RACES)
		{
			scrollList.gameObject.GetComponent<UnityEngine.BoxCollider>().enabled = enabled;
			UnityEngine.BoxCollider[] boxColliders = scrollList.gameObject.GetComponentsInChildren<UnityEngine.BoxCollider>();
			foreach(UnityEngine.BoxCollider collider in boxColliders)
			{
				collider.enabled = enabled;
			}
		}
		else if(curTabState==eState.FRIENDS)
		{
			scrollListFriends.gameObject.GetComponent<UnityEngine.BoxCollider>().enabled = enabled;
			UnityEngine.BoxCollider[] boxColliders = scrollListFriends.gameObject.GetComponentsInChildren<UnityEngine.BoxCollider>();
			foreach(UnityEngine.BoxCollider collider in boxColliders)
			{
				collider.enabled = enabled;
			}
		}
	}

	/// <summary>
	/// Does nothing when no loading popup exists, so a second call is harmless.
	/// </summary>
	public void DestroyLoadingPopup()
	{
		if(loadingPopup!=null)
		{
			SetScrollListsEnabled(true);
			EnableAllButtons();
			ManagerFactory.Instance.PopupManager.RemovePopupFromList(loadingPopup);
			loadingPopup.SetActiveRecursively(false);
			UnityEngine.Object.Destroy(loadingPopup);
			loadingPopup = null;
		}
	}

	/// <summary>
	/// Requests time and speed leaderboard records for opponents that have no rank yet. For each
	/// user, the rank and value come from the first record and a second value from the second
	/// record.
	/// </summary>
	IEnumerator LoadLeaderboardInfo()
	{
		GetLeaderboardRecordsForUsersSuccessDelegate onLeaderSuccess = delegate(IList<IList<LeaderboardTableEntry>> leaderboardRecordsPerUser)
		{
			if (this == null)
			{
				return;
			}

			foreach (IList<LeaderboardTableEntry> userList in leaderboardRecordsPerUser)
			{
				// A name missing from allOpponents ends the loop, so later users in the same reply
				// get no rank info.
				OpponentInfo torem = findOpponentInList(userList[0].UserName);
				if (torem == null)
				{
					UnityEngine.Debug.Log("An opponent "+userList[0].UserName+" is no longer in the list of all opponents.");
					break;
				}
				torem.SetUserRankInfo(userList[0].Rank, userList[0].Value, userList[1].Value);
			}
		};

		LeaderboardsFailDelegate onLeaderFail = delegate(LeaderboardsError error, string message)
		{
			if (this == null)
			{
				return;
			}

			UnityEngine.Debug.Log("Leaderboard server error "+error+": "+message);
		};

		// The order of the IDs here decides which record is first and which is second in each
		// user's reply.
		List<string> leaderboardIds = new List<string>();
		leaderboardIds.Add(LeaderBoardData.GLOBAL_LEADERBOARD_TIME_ID);
		leaderboardIds.Add(LeaderBoardData.GLOBAL_LEADERBOARD_SPEED_ID);

		List<string> uids = new List<string>();
		foreach (OpponentInfo op in allOpponents)
		{
			if(string.IsNullOrEmpty(op.userLeaderboardRank))
			{
				uids.Add(op.userName);
			}
		}
		if (uids.Count > 0)
		{
			BRATEVELUnityHelper.Instance.NetworkManager.Community.GetLeaderboardRecordsForUsers(leaderboardIds, uids, onLeaderSuccess, onLeaderFail);
		}
		yield break;
	}

	/// <summary>
	/// Requests profiles for opponents without a picture, then starts a picture-loading coroutine
	/// on this script for each matched profile.
	/// </summary>
	IEnumerator LoadFBInfo()
	{
		GetUserProfileListSuccessDelegate onUserProfileSuccess = delegate(IList<Profile> profiles)
		{
			if (this == null)
			{
				return;
			}

			foreach(Profile profile in profiles)
			{
				OpponentInfo torem = findOpponentInList(profile.UserId);
				if(torem==null)
				{
					UnityEngine.Debug.Log("An opponent "+profile.UserId+" is no longer in the list of all opponents.");
					break;
				}
				StartCoroutine(torem.LoadProfilePicture(profile.FBId));
			}
		};

		ProfileFailDelegate onFail = delegate(ProfileError error, string message)
		{
			if (this == null)
			{
				return;
			}

			UnityEngine.Debug.Log("Error retrieving FB info: "+error+": "+message);
		};

		List<string> uids = new List<string>();
		foreach(OpponentInfo op in allOpponents)
		{
			if(op.userFacebookPicTexture==null)
			{
				uids.Add(op.userName);
			}
		}
		if (uids.Count > 0)
		{
			BRATEVELUnityHelper.Instance.NetworkManager.Community.GetUserProfileFromUserList(uids, onUserProfileSuccess, onFail);
		}
		yield break;
	}

	/// <summary>
	/// Returns the first opponent whose userName matches exactly (ordinal, case-sensitive), or null
	/// when none does.
	/// </summary>
	private OpponentInfo findOpponentInList(string name)
	{
		foreach(OpponentInfo op in allOpponents)
		{
			if(op.userName.Equals(name))
			{
				return op;
			}
		}
		return null;
	}

	/// <summary>
	/// Called after each batch; the missing-rank and missing-picture filters limit each request to
	/// entries that do not have the data yet.
	/// </summary>
	IEnumerator GetFBAndRankInfo()
	{
		StartCoroutine(LoadLeaderboardInfo());
		StartCoroutine(LoadFBInfo());
		yield break;
	}

	/// <summary>
	/// Clears both lists, resets the stage flags and runs the whole online load again, with refresh
	/// disabled until the inactive stage re-enables it.
	/// </summary>
	private void RefreshButtonPressed()
	{
		refreshButton.GetComponent<tk2dButton>().buttonDisabled = true;
		loadingSpinnerPopup.SetActiveRecursively(true);
		loadingWheel.SetActiveRecursively(false);
		scrollList.ClearList(true);
		scrollListFriends.ClearList(true);
		challengesAdded = false;
		friendsAdded = false;
		opponentsAdded = false;
		opponentsReturnedFromServer = false;
		challengesReturnedFromServer = false;

		GetChallenges();
		BRATEVELEventManager.Instance.TriggerEvent("GetOnlineOpponents");
		allOpponents.Clear();
	}

	/// <summary>
	/// After a Facebook login the title switches to the online wall and a full refresh runs.
	/// </summary>
	private bool FacebookLogin(object obj)
	{
		raceWallTitleText.text = "ONLINE RACE WALL";
		raceWallTitleText.Commit();
		refreshButton.SetActiveRecursively(true);
		RefreshButtonPressed();
		return false;
	}

	/// <summary>
	/// Waits one frame after the add-random row is created before its buttons are checked.
	/// </summary>
	IEnumerator WaitAFrameCheckAddListItemState()
	{
		yield return null;
		CheckAddListItemState();
	}

	/// <summary>
	/// The row is added only while either pool can still supply someone to draw.
	/// </summary>
	private void AddRandomFriendOrOpponentListItem()
	{
		if(friendsCopy.Count>0 || opponentsWithoutActiveChallenges.Count>0)
		{
			addRandomListItem = scrollList.CreateItem(addRandomFriendOrOpponentPrefab);
			StartCoroutine(WaitAFrameCheckAddListItemState());
		}
		
	}

	/// <summary>
	/// Relies on the add-random row being the last list entry. It is removed, a friend is drawn,
	/// the row is added again at the end, and the scroll position is restored.
	/// </summary>
	private void AddRandomFriendButtonPressed()
	{
		float listPosition = scrollList.ScrollPosition;
		scrollList.RemoveItem(scrollList.Count-1, true);
		AddRandomFriendToScrollList();
		AddRandomFriendOrOpponentListItem();
		scrollList.ScrollListTo(listPosition);
		StartCoroutine(GetFBAndRankInfo());
	}

	private void AddRandomOpponentButtonPressed()
	{
		float listPosition = scrollList.ScrollPosition;
		scrollList.RemoveItem(scrollList.Count-1, true);
		AddRandomOpponentToScrollList();
		AddRandomFriendOrOpponentListItem();
		scrollList.ScrollListTo(listPosition);
		StartCoroutine(GetFBAndRankInfo());
	}

	/// <summary>
	/// Removes the add-random row, assumed to be last, when both pools are empty. Otherwise it
	/// hides the button whose pool is empty, finding it by child name.
	/// </summary>
	private void CheckAddListItemState()
	{
		if(friendsCopy.Count==0 && opponentsWithoutActiveChallenges.Count==0)
		{
			scrollList.RemoveItem(scrollList.Count-1, true);
			return;
		}
		if(friendsCopy.Count==0)
		{
			UnityEngine.GameObject addRandomFriendButton = addRandomListItem.transform.FindChild("Button Add Friend").gameObject;
			addRandomFriendButton.SetActiveRecursively(false);
		}
		if(opponentsWithoutActiveChallenges.Count==0)
		{
			UnityEngine.GameObject addRandomOpponentButton = addRandomListItem.transform.FindChild("Button Add Random").gameObject;
			addRandomOpponentButton.SetActiveRecursively(false);
		}
	}
}
