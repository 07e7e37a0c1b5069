/*
 * Builds the online friends screen and runs its friend popups. Start adds the active profile's
 * entry to the scroll list, then merges every aggregate friends leaderboard into one record per
 * friend with both a time and a speed value, adds those records, and ends with two empty filler
 * rows. The add-friend, add-by-username and edit-profile popups each disable the scene buttons
 * while open. The add-by-username flow swaps four status texts through EnableText, sends the
 * request and waits for the "AddedNumberOfFriends" event. That listener is registered at the end
 * of Start and detached in OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class RootMainOnlineScript : BRATEVELRootBase
{
	/// <summary>
	/// Chooses which field of an OnlineFriendData record a leaderboard entry's value fills.
	/// </summary>
	enum EntryTypeEnum {
		eTime,
		eSpeed
	}
	
	public UIScrollList scrollList;
	public AnimatedPopupScript addFriendPopup;
	public AnimatedPopupScript editProfilePopup;
	public AnimatedPopupScript addFriendByUserPopup;
	public GameObject myEntry;
	public GameObject friendEntry;
	public GameObject emptyEntryPrefab;
	public GameObject gameCenterButton;
	public GameObject smsButton;
	public GameObject bratevelMoreGamesButton;
	public GameObject emailButton;
	public GameObject switchUserButton;
	/// <summary>
	/// Buttons locked while any popup is open and unlocked again through EnableSceneButtons(true).
	/// </summary>
	public tk2dButton[] buttonsToDisableOnPopup;
	public GameObject addUserText;
	public GameObject userAddedText;
	public GameObject requestSubmittedText;
	public GameObject userNotExistsText;
	public UITextField fieldFriendName;
	
	/// <summary>
	/// Placeholder text read from the friend-name field in Start, used to tell an untouched field
	/// from real input.
	/// </summary>
	private string defaultFriendName;
	/// <summary>
	/// The four status texts of the add-by-username popup, filled in Start; EnableText shows
	/// exactly one of them.
	/// </summary>
	public System.Collections.ArrayList userTextArrayList = new System.Collections.ArrayList();

	// Use this for initialization
	void Start () 
	{
		RootStart();
		defaultFriendName = fieldFriendName.Text;
		fieldFriendName.SetFocusDelegate(FriendNameFocused);
		
		// The player's own entry goes in first, so it sits at the top of the list above all
		// friends.
		OnlineFriendData myDriverData = ScrollListLeaderboardHelper.Instance.GetData(PlayerManager.ActiveProfile);
		ScrollListLeaderboardHelper.Instance.AddOnlineFriendEntry(scrollList, myEntry, myDriverData, true);
		System.Collections.ArrayList onlineFriendDataArray = new System.Collections.ArrayList();
		
		foreach (Com.BRATEVEL.UnityLib.Community.Leaderboard leaderTable in PlayerManager.ActiveProfile.LeaderboardList) {
			if (leaderTable.IsAggregate == true) {
				// Only the Friends ranking of each aggregate leaderboard is read; non-aggregate
				// boards are skipped entirely.
				Com.BRATEVEL.UnityLib.Community.LeaderboardTable table = leaderTable.LeaderboardTablesByRanking[Com.BRATEVEL.UnityLib.Community.Leaderboard.RankingEnum.Friends];
				EntryTypeEnum entryType = EntryTypeEnum.eTime;
				// The test is case-sensitive; any board name without "Speed" is treated as a time
				// board.
				if (leaderTable.LeaderboardName.Contains("Speed"))
					entryType = EntryTypeEnum.eSpeed;
				
				foreach (Com.BRATEVEL.UnityLib.Community.LeaderboardTableEntry entry in table.Table) {
					// The player's own rows are left out because the player already has the top
					// entry.
					if (entry.UserName.Equals(PlayerManager.ActiveProfile.UserName) == false)
						AddFriendToArray(onlineFriendDataArray, entry, entryType);
				}
			}
		}
		
		ScrollListLeaderboardHelper.Instance.AddOnlineFriendEntries(scrollList, friendEntry, onlineFriendDataArray);
		
		// Two empty rows are appended after the last friend.
		for (int bufferEntryCount = 0; bufferEntryCount < 2; bufferEntryCount++)
			scrollList.CreateItem(emptyEntryPrefab);
		
		// Only one of the Game Center and more-games buttons is visible; the other is hidden by
		// scaling it to zero.
		if (BRATEVELSocialGamingManager.Instance.IsGameCenterAvailable == false)
		{
			gameCenterButton.transform.localScale = Vector3.zero;
			bratevelMoreGamesButton.transform.localScale = Vector3.one;
		}
		else
		{
			gameCenterButton.transform.localScale = Vector3.one;
			bratevelMoreGamesButton.transform.localScale = Vector3.zero;
		}
		
		userTextArrayList.Add(addUserText);
		userTextArrayList.Add(userNotExistsText);
		userTextArrayList.Add(userAddedText);
		userTextArrayList.Add(requestSubmittedText);
		BRATEVELEventManager.Instance.AddListener(AddedNumberOfFriends, "AddedNumberOfFriends");
	}
	
	void OnDestroy()
	{
		BRATEVELEventManager.Instance.DetachListener(AddedNumberOfFriends, "AddedNumberOfFriends");
	}
	
	void OnDisable()
	{
		RootOnDisable();
	}
	
	/// <summary>
	/// Merges one leaderboard row into the list, keyed by user name. A new friend gets a record
	/// with the row's value in the matching slot and "0" in the other; a known friend only has that
	/// slot overwritten. The raw value is parsed as a float and divided by 1000, so "12345" becomes
	/// "12.345".
	/// </summary>
	void AddFriendToArray(System.Collections.ArrayList onlineFriendDataArray, Com.BRATEVEL.UnityLib.Community.LeaderboardTableEntry tableEntry, EntryTypeEnum leaderType)
	{
		OnlineFriendData currFriendData = ContainsFriend(onlineFriendDataArray, tableEntry.UserName);
		if (currFriendData == null) {
			string timeValue = (leaderType == EntryTypeEnum.eTime) ? ((float.Parse(tableEntry.Value) / 1000)).ToString() : "0";
			string speedValue = (leaderType == EntryTypeEnum.eSpeed) ? ((float.Parse(tableEntry.Value) / 1000)).ToString() : "0";
			currFriendData = new OnlineFriendData(tableEntry.UserName, tableEntry.EntryName, timeValue, speedValue);
			onlineFriendDataArray.Add(currFriendData);
		}
		else {
			if (leaderType == EntryTypeEnum.eTime)
				currFriendData.time = (float.Parse(tableEntry.Value) / 1000).ToString();
			else if (leaderType == EntryTypeEnum.eSpeed)
				currFriendData.speed = (float.Parse(tableEntry.Value) / 1000).ToString();
		}
	}
	
	OnlineFriendData ContainsFriend(System.Collections.ArrayList onlineFriendDataArray, string name)
	{
		foreach (OnlineFriendData data in onlineFriendDataArray) {
			if (data.name == name) {
				return data;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Handles back in priority order: the first open popup is closed, and only when none is open
	/// does the garage scene load.
	/// </summary>
	public override void BackButtonPressed() {
		if (addFriendPopup.IsOnScreen == true)
		{
			CloseAddFriend();
		}
		else if (editProfilePopup.IsOnScreen == true)
		{
			CloseEditProfile();
		}
		else if (addFriendByUserPopup.IsOnScreen == true)
		{
			// Closing the add-by-username popup before any user was added is reported to analytics
			// as an unconnected profile.
			if (userAddedText.active == false)
				ManagerFactory.Instance.AnalyticsManager.ConnectBRATEVELProfile(false);
				
			CloseAddFriendByUser();
		}
		else {
			ManagerFactory.Instance.SceneManager.LoadGarageScene(this.gameObject);
		}
	}
	
	void AddFriendButtonPressed()
	{
		addFriendPopup.PlayAnimation();
		EnableSceneButtons(false);
	}

	void GameCenterButtonPressed()
	{
		BRATEVELSocialGamingManager.Instance.ShowGameCenterLeaderboards();
	}
	
	void MoreGamesButtonPressed()
	{
		ManagerFactory.Instance.AnalyticsManager.BRATEVELButton("Online");
		MenuEventHandler.Instance.BRATEVELButtonPressed();
	}
	
	void LeaderboardsButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadLeaderboardScene();
	}
	
	/// <summary>
	/// The switch-user button is only shown when more than one account exists.
	/// </summary>
	void EditProfileButtonPressed()
	{
		if (PlayerManager.NumAccounts > 1)
			switchUserButton.SetActiveRecursively(true);
		else
			switchUserButton.SetActiveRecursively(false); 
			
		editProfilePopup.PlayAnimation();
		EnableSceneButtons(false);
	}
	
	void BRATEVELFriendButtonPressed()
	{
		// Swaps the add-friend popup for the add-by-username popup and resets its status text to
		// the "add user" prompt.
		addFriendPopup.ResetAnimation();
		EnableText(addUserText);
		addFriendByUserPopup.PlayAnimation();
		EnableSceneButtons(false);
	}
	
	void PressButtonAddFriendByUserName()
	{
		// A request is only sent while the prompt or the "user not exists" text is visible.
		// Showing "request submitted" right after blocks repeat sends until AddedNumberOfFriends
		// replies. It also keeps the second check below false within the same tap.
		if (addUserText.active || userNotExistsText.active)
		{
			BRATEVELUnityHelper.Instance.NetworkManager.AddFriendByUser(fieldFriendName.Text);
			EnableText(requestSubmittedText);
			fieldFriendName.Text = defaultFriendName;
			fieldFriendName.Commit();
		}
		
		if (userAddedText.active)
		{
			CloseAddFriendByUser();	
		}
	}
	
	/// <summary>
	/// Event handler for the friend-add reply. The payload is cast to int: any count above zero
	/// shows "user added" and reports the connection to analytics, and zero or less shows "user not
	/// exists".
	/// </summary>
	bool AddedNumberOfFriends(System.Object obj)
	{
		if ((int)obj > 0)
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
	/// Makes obj the only visible status text. An object not in userTextArrayList hides all four.
	/// </summary>
	void EnableText(GameObject obj)
	{
		foreach (GameObject textObj in userTextArrayList)
		{
			if (textObj == obj)
			{
				textObj.SetActiveRecursively(true);
			}
			else
			{
				textObj.SetActiveRecursively(false);
			}
		}		
	}
	
	void SMSButtonPressed()
	{
		EtceteraAndroid.showSMSComposer(GameParameters.SMS_FRIEND_TEXT_ANDROID.Replace(GameParameters.USERNAME_FIELD, PlayerManager.ActiveProfile.UserName));	
	}
	
	void FacebookButtonPressed()
	{
		BRATEVELFacebookManager.Instance.AddFriendViaFacebookConnect();
	}
	
	void EmailButtonPressed()
	{
		EtceteraAndroid.showEmailComposer(string.Empty, GameParameters.EMAIL_FRIEND_SUBJECT, GameParameters.EMAIL_FRIEND_BODY_ANDROID.Replace(GameParameters.USERNAME_FIELD, PlayerManager.ActiveProfile.UserName), true);
	}
	
	void ForumButtonPressed()
	{
		MenuEventHandler.Instance.ForumButtonPressed();
	}
	
	void CloseAddFriend()
	{
		addFriendPopup.ResetAnimation();
		EnableSceneButtons(true);		
	}
	
	void CloseEditProfile()
	{
		editProfilePopup.ResetAnimation();
		EnableSceneButtons(true);
	}
	
	/// <summary>
	/// Returns to the add-friend popup instead of the main screen, so the scene buttons stay
	/// disabled.
	/// </summary>
	void CloseAddFriendByUser()
	{
		addFriendByUserPopup.ResetAnimation();
		AddFriendButtonPressed();
	}

	void SwitchUserButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadScene(SceneEnum.PROFILE_SELECT_SCENE);
	}
	
	void CreateProfileButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadProfileEnterScene(SceneEnum.ONLINE_MAIN_SCENE);
	}

	/// <summary>
	/// Besides the listed buttons, every object tagged "AddFriendButton" that exists at call time
	/// is toggled. This covers the per-entry buttons created in the scroll list.
	/// </summary>
	void EnableSceneButtons(bool toEnable)
	{
		foreach (tk2dButton button in buttonsToDisableOnPopup)
		{
			button.ButtonDisabled = !toEnable;
		}
		
		// to disable Entry add friend button
		GameObject[] entryButtons = GameObject.FindGameObjectsWithTag("AddFriendButton");
		foreach (GameObject entryButton in entryButtons) {
			entryButton.GetComponentInChildren<tk2dButton>().ButtonDisabled = !toEnable;
		}
	}
	
	/// <summary>
	/// Clears the placeholder on first focus so the player types into an empty field; typed text is
	/// left as is.
	/// </summary>
	void FriendNameFocused(UITextField field)
	{
		if (field.Text == defaultFriendName)
		{
			field.Text = string.Empty;
			field.Commit();
		}
	}
}
