/*
 * Shows a preview of one challenge opponent and lets the player accept, send or decline the
 * challenge. Start reads the challenge settings from the race stats manager, draws whatever the
 * opponent object already holds, and starts up to three network requests: profile picture, game
 * profile and leaderboard records. Each request writes its result into the opponent object rather
 * than into the labels. The screen subscribes to that object as an IOpponentDisplay, and
 * UpdateOpponentDisplayInfo redraws the picture, rank, level and pie chart from it. Network
 * callbacks return early once this component has been destroyed, and the subscription is dropped
 * in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Com.BRATEVEL.UnityLib.Community;
using Com.BRATEVEL.UIFlow;

public class ChallengePreviewScript : BRATEVELRootBase, INextButtonHandler, IOpponentDisplay
{
	public SpriteText racerName;
	
	public tk2dTextMesh racerLevel;
	
	public tk2dTextMesh racerRank;
	
	public tk2dTextMesh racerBestTime;
	
	public tk2dTextMesh racerTopSpeed;
	
	public tk2dTextMesh creditCount;
	
	public tk2dTextMesh lossCount;
	
	public tk2dTextMesh winCount;
	
	public Animation pieChartAnimation;
	
	public MeshRenderer facebookProfilePic;
	
	public GameObject defaultFacebookPic;
	
	private bool beingChallenged;
	
	private bool isTutorialChallenge;
	
	/// <summary>
	/// The full pie chart animation spans this many frames, so a win ratio maps onto a frame
	/// position between 0 and 1000.
	/// </summary>
	private float numPieChartFrames = 1000f;
	
	private GameObject loadingPopup;
	
	private OpponentInfo opponent;
	
	/// <summary>
	/// Holds only the opponent's user name, which is why every request callback reads index 0 of
	/// its result.
	/// </summary>
	private IList<string> userList = new List<string>();
	
	public ChallengePreviewScript()
	{
	}
	
	private void Start()
	{
		RootStart();
		
		// Both parameters must already be set by the previous screen. Unboxing a missing
		// "isBeingChallenged" throws, and a missing opponent fails at the Subscribe call below.
		beingChallenged = (bool) ManagerFactory.Instance.RaceStatsManager.GetParameter("isBeingChallenged");
		opponent = (OpponentInfo) ManagerFactory.Instance.RaceStatsManager.GetParameter("challengeOpponent");
		
		// The tutorial flag is optional, so the field keeps its default of false when the
		// parameter is absent.
		if (ManagerFactory.Instance.RaceStatsManager.GetParameter("isTutorialChallenge") != null) {
			isTutorialChallenge = (bool) ManagerFactory.Instance.RaceStatsManager.GetParameter("isTutorialChallenge");	
		}
		
		opponent.Subscribe(this);
		
		userList.Add(opponent.userName);
		
		// Draws cached data straight away, before any network reply arrives.
		UpdateOpponentDisplayInfo();

		LoadFacebookPicture();
		LoadProfileData();
		LoadLeaderboardData();
		
		racerName.text = opponent.userName;
		racerRank.Commit();
		
		int credits;
		
		// A received, non-tutorial challenge shows the stake stored on that challenge. Sent and
		// tutorial challenges show the amount the active profile calculates for challenge mode.
		if (beingChallenged && !isTutorialChallenge) {
			DRWChallenge challenge = (DRWChallenge) ManagerFactory.Instance.RaceStatsManager.GetParameter("currentChallenge");
			credits = challenge.Credits;
		} else {
			credits = PlayerManager.ActiveProfile.CalculateCreditsChallengeMode();
		}
		
		creditCount.text = credits.ToString();
		creditCount.Commit();
	}
	
	void OnDestroy()
	{
		opponent.Unsubscribe(this);
	}
	
	public void UpdateOpponentDisplayInfo()
	{
		SetFacebookPicture();
		
		SetLeaderboardText();
		
		SetLevelText();
		
		SetPieChart();
	}
	
	private void onFailSilent(ProfileError error, string message)
	{
		// Unity's overloaded equality makes a destroyed MonoBehaviour compare equal to null, so a
		// late network reply does nothing.
		if (this == null) { // destroyed MonoBehaviour's callback
			return;
		}
		
		Debug.Log("Preview challenge: failed to load info: " + error + ": " + message);
	}
			
	private void LoadFacebookPicture()
	{
		// The picture is only requested when the opponent has none cached.
		if (opponent.userFacebookPicTexture == null)
		{
			GetUserProfileListSuccessDelegate successDelegate = delegate(IList<Com.BRATEVEL.UnityLib.Community.Profile> profiles)    // anonymous delegate
			{
				if (this == null) { // destroyed MonoBehaviour's callback
					return;
				}

				if (profiles[0] != null) {
					// The coroutine loads the picture into the opponent object, not into this
					// screen's material.
					StartCoroutine(opponent.LoadProfilePicture(profiles[0].FBId));
				}
			};
				
			BRATEVELUnityHelper.Instance.NetworkManager.Community.GetUserProfileFromUserList(userList, successDelegate, this.onFailSilent);
		}
	}
	
	private void LoadProfileData()
	{
		GetOpponentGameProfileListSuccessDelegate successDelegate = delegate(IList<OpponentGameProfile> profiles)    // anonymous delegate
		{
			if (this == null) { // destroyed MonoBehaviour's callback
				return;
			}
			
			if (profiles[0] != null && profiles[0].GameData != null) {
				// The level comes from a field of the profile's GameData JSON. If the field is
				// missing, a null level is passed on.
				JSONObject playerLevel = profiles[0].GameData.GetField(BRATEVELOnlineProtocol.PLAYER_LEVEL_PARAM);
				
				String playerLevelString = null;
				
				if (playerLevel != null) {
					playerLevelString = JSONObject.GetString(playerLevel);
				}
				
				opponent.SetProfileInfo(playerLevelString, profiles[0].Wins, profiles[0].Losses);
			}
		};
			
		BRATEVELUnityHelper.Instance.NetworkManager.Community.GetGameProfileFromOpponentList(userList, successDelegate, this.onFailSilent);
	}
	
	private void LoadLeaderboardData()
	{
		GetLeaderboardRecordsForUsersSuccessDelegate bratevelSuccessDelegate = delegate (IList<IList<LeaderboardTableEntry>> leaderboardRecordsPerUser)
		{
			if (this == null) { // destroyed MonoBehaviour's callback
				return;
			}

			// Records follow the order of tableIds: entry 0 is the time table (best time and rank)
			// and entry 1 is the speed table (top speed).
			if (leaderboardRecordsPerUser[0] != null) {
				if (leaderboardRecordsPerUser[0].Count > 0) {
					LeaderboardTableEntry timeEntry = leaderboardRecordsPerUser[0][0];
					LeaderboardTableEntry topSpeedEntry = leaderboardRecordsPerUser[0][1];
					
					if (topSpeedEntry != null && timeEntry != null) {
						string userBestTimeValue = timeEntry.Value;
						string userLeaderboardRank = timeEntry.Rank;
						string userTopSpeedValue = topSpeedEntry.Value;
						
						opponent.SetUserRankInfo(userLeaderboardRank, userBestTimeValue, userTopSpeedValue);
					}
				} else {
					Debug.Log("Empty leaderboard list.");
				}
			} else {
				Debug.Log("Null leaderboard list returned from server.");	
			}
		};
		
		LeaderboardsFailDelegate failDelegate = delegate(LeaderboardsError error, String message)
		{
			if (this == null) { // destroyed MonoBehaviour's callback
				return;
			}
			
			Debug.Log("Leaderboard server error " + error + ": " + message);	
		};
		
		// Skips the request when a rank is already known for this opponent.
		if (String.IsNullOrEmpty(opponent.userLeaderboardRank)) {
			IList<string> tableIds = new List<string>();
			tableIds.Add(LeaderBoardData.GLOBAL_LEADERBOARD_TIME_ID);
			tableIds.Add(LeaderBoardData.GLOBAL_LEADERBOARD_SPEED_ID);
			
			BRATEVELUnityHelper.Instance.NetworkManager.Community.GetLeaderboardRecordsForUsers(tableIds, userList, bratevelSuccessDelegate, failDelegate);
		}
	}
	
	private void SetPieChart()
	{
		float wins = opponent.numWins;
		float loses = opponent.numLosses;
		
		lossCount.text = loses.ToString();
		winCount.text = wins.ToString();
		lossCount.Commit();
		winCount.Commit();
		
		// For example, 3 wins and 1 loss give 3 / 4 * 1000 = 750 frames. At a target frame rate of
		// 60 that is 12.5 seconds into the clip.
		float currentTime = 500f; //pie chart measured in frame counts, 500 is half the pie (default behaviour);
		
		// If no challenges yet (new user) make the pie chart 1/2
		if (wins+loses != 0)
		{
			currentTime = wins / (wins + loses) * numPieChartFrames;	
		}
		
		float chartTime = currentTime / Application.targetFrameRate;
		
		pieChartAnimation["piechartturn"].time = chartTime;
		// A speed of zero freezes the clip at the computed time, so the pie shows a fixed wedge
		// instead of animating.
		pieChartAnimation["piechartturn"].speed = 0f;
		pieChartAnimation.Play("piechartturn");
	}
	
	private void SetLevelText()
	{
	    // The label is left unchanged until a level has been loaded.
	    if (opponent.level != null)
		{
			racerLevel.text = "LEVEL " + opponent.level;
			racerLevel.Commit();
		}
	}
	
	private void SetLeaderboardText()
	{
		if (!String.IsNullOrEmpty(opponent.userLeaderboardRank))
		{
			racerRank.text = opponent.userLeaderboardRank;
			racerRank.Commit();
		}
	
		float topSpeedFloat = 0;
		
		// The stored values are divided by 1000 for display, so "12345" shows as 12.345. If a
		// value is missing or cannot be parsed, its label is left as it is.
		if (Single.TryParse(opponent.userTopSpeed, out topSpeedFloat))
		{
			racerTopSpeed.text = (topSpeedFloat/1000).ToString();
			racerTopSpeed.Commit();
		}
		
		float bestTimeFloat = 0;
			
		if (Single.TryParse(opponent.userBestTime, out bestTimeFloat))
		{
			racerBestTime.text = (bestTimeFloat/1000).ToString();
			racerBestTime.Commit();
		}
	}
		
	/// <summary>
	/// There are four cases: receive tutorial, accept a real challenge, send tutorial, and send a
	/// real challenge. Each one that starts a race creates the race stats entry first, then loads a
	/// random race scene, then advances the UI flow.
	/// </summary>
	public void NextButtonPressed()
	{
		if (beingChallenged) {
			if (isTutorialChallenge) {
				ShowLoadingPopup();
				
				//update race stats
				ManagerFactory.Instance.RaceStatsManager.CreateNewRace(eRaceType.TUTORIAL_CHALLENGE_RECEIVE, GameParameters.RACE_400M);
				ManagerFactory.Instance.SceneManager.LoadRandomRaceScene();
				ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
			} else {
				// server call	
				BRATEVELCommunitySuccessDelegate challengesSuccessDelegate = delegate() 
				{
					if (this == null) { // destroyed MonoBehaviour's callback
						return;
					}

					Debug.Log("Challenge Accept succcessful");
					PlayerManager.ActiveProfile.CurrentOpponentInfo = opponent;
					ManagerFactory.Instance.RaceStatsManager.CreateNewRace(eRaceType.CHALLENGE, GameParameters.RACE_400M);
					ManagerFactory.Instance.SceneManager.LoadRandomRaceScene();
					ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();	
				};
				
				// Without fuel, no server call is made and the fuel screen opens instead.
				if (PlayerManager.ActiveProfile.DoesHaveFuel()) {
					ShowLoadingPopup();
					// Everything in the accept path waits for the server's success callback. On
					// failure, OnFailMessage clears the loading popup instead.
					BRATEVELUnityHelper.Instance.NetworkManager.Community.AcceptChallenge(opponent.challengeId, challengesSuccessDelegate, OnFailMessage);		
				} else {
					MenuEventHandler.Instance.FuelButtonPressed(gameObject);
				}
			}
			
		} else {
			if (isTutorialChallenge) {
				ShowLoadingPopup();
					
				//update race stats
				ManagerFactory.Instance.RaceStatsManager.CreateNewRace(eRaceType.TUTORIAL_CHALLENGE_SEND, GameParameters.RACE_400M);
				ManagerFactory.Instance.SceneManager.LoadRandomRaceScene();
				ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
			} else {
				// Sending a challenge makes no server call here. It runs a time trial race against
				// the stored opponent info.
				if (PlayerManager.ActiveProfile.DoesHaveFuel()) {
					ManagerFactory.Instance.AnalyticsManager.SentChallenge();
					PlayerManager.ActiveProfile.CurrentOpponentInfo = opponent;
					ManagerFactory.Instance.RaceStatsManager.CreateNewRace(eRaceType.TIME_TRIAL, GameParameters.RACE_400M);
					ManagerFactory.Instance.SceneManager.LoadRandomRaceScene();
					ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
				} else {
					MenuEventHandler.Instance.FuelButtonPressed(gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// For a received challenge, this rejects it on the server and, once that succeeds, removes it
	/// from the profile's challenge dictionary before returning. For a sent challenge it simply
	/// goes back.
	/// </summary>
	private void DeclineButtonPressed()
	{
		if (beingChallenged) {
			ManagerFactory.Instance.AnalyticsManager.RejectChallenge();
			
			// server call
			
			BRATEVELCommunitySuccessDelegate challengesSuccessDelegate = delegate() 
			{
				if (this == null) { // destroyed MonoBehaviour's callback
					return;
				}

				Debug.Log("Challenge Decline succcessful");
				
				// Also remove from common app list
				PlayerManager.ActiveProfile.ChallengesDict.Remove(opponent.challengeId);
				DestroyLoadingPopup();
				BackButtonPressed();			
			};
			
			ShowLoadingPopup();
			
			BRATEVELUnityHelper.Instance.NetworkManager.Community.RejectChallenge(opponent.challengeId, challengesSuccessDelegate, OnFailMessage);
		} else {
			BackButtonPressed();
		}
	}
	
	public override void BackButtonPressed()
	{	
		// Hides this screen, then asks the flow manager to load the race wall for whichever node
		// is current.
		gameObject.SetActiveRecursively(false);
		NextButtonUIFlowManager nextButtonUIFlowManager = ManagerFactory.Instance.NextButtonUIFlowManager;
		nextButtonUIFlowManager.LoadRaceWallFromNode(nextButtonUIFlowManager.CurrentNodeEnum);
	}
	
	/// <summary>
	/// This is the shared failure handler for accept and reject. It removes the loading popup,
	/// which also re-enables the buttons, and shows a generic network error.
	/// </summary>
	private void OnFailMessage(ChallengesError error, string message)
	{
		if (this == null) { // destroyed MonoBehaviour's callback
			return;
		}
		
		DestroyLoadingPopup();
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Network error", "Error contacting server. Please check your internet connection or try again later");	
		Debug.LogError("Preview script: server call fail! " + error.ToString() + ": " + message.ToString());
	}
	
	private void SetFacebookPicture()
	{
		if (opponent.userFacebookPicTexture != null)
		{
			// When a texture exists, it replaces the placeholder object, which is then hidden.
			facebookProfilePic.material.mainTexture = opponent.userFacebookPicTexture;
			facebookProfilePic.transform.localScale = new Vector3(50f, 50f, 1f);
			defaultFacebookPic.SetActiveRecursively(false);
		}
	}
	
	private void DestroyLoadingPopup()
	{
		// The null check and the reset below make repeat calls do nothing. EnableAllButtons undoes
		// the DisableAllButtons call made in ShowLoadingPopup.
		if (loadingPopup != null) {
			EnableAllButtons();
			ManagerFactory.Instance.PopupManager.RemovePopupFromList(loadingPopup);
			loadingPopup.SetActiveRecursively(false);
			Destroy(loadingPopup);
			loadingPopup = null;
		}
	}
	
	private void ShowLoadingPopup()
	{
		// The popup is loaded from Resources and registered with the popup manager. Buttons stay
		// disabled until DestroyLoadingPopup runs.
		loadingPopup = (GameObject)Instantiate(Resources.Load("UI/Loading online Popup"));
		ManagerFactory.Instance.PopupManager.AddPopup(loadingPopup, false);
		DisableAllButtons(false);
	}
}
