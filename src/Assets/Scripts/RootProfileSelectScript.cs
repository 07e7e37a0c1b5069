/*
 * Fills a scroll list with every online profile except the active one and pads it with three empty
 * items. It then wires the list's tk2d radio buttons so that one row is selected at a time.
 * profileSelected holds the name text of the chosen row, which SelectProfileButtonPressed uses to
 * switch accounts and change scene.
 */
using UnityEngine;
using static Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile;
using DRWOnlineLeaderboard;

public class RootProfileSelectScript : BRATEVELRootBase
{
	public GameObject containerPrefab;
	public GameObject emptyItemPrefab;
	public UIScrollList scrollList;
	public RadioButtonProfileSelect radioButton;
	
	public string profileSelected = string.Empty;
	
	
	void Start()
	{
		RootStart();
		// build the list of profiles
		for(int i = 0; i < PlayerManager.OnlineProfilesList.Count; ++i) {
			// The cast throws for an entry that is not a DRWProfile; null entries are skipped.
			DRWProfile profile = (DRWProfile)PlayerManager.OnlineProfilesList[i];
			if(profile != null)	{
				if(profile.UserName != PlayerManager.ActiveProfile.UserName)	{
					OnlineFriendData oneFriend = ScrollListLeaderboardHelper.Instance.GetData(profile);
					// Non-real profiles show the guest display name instead of their user name;
					// SelectProfileButtonPressed maps that name back to the guest user name.
					if(!profile.IsReal)	{
						oneFriend.name = GameParameters.GUEST_ACCOUNT_DISPLAY_NAME;
					}
					ScrollListLeaderboardHelper.Instance.AddOnlineFriendEntry(scrollList,containerPrefab,oneFriend,true);
				}
			}
		}
		
		// add enough empty items to the list so that it looks ok.
		for(int i = 0; i < 3; ++i)
		{
			scrollList.CreateItem(emptyItemPrefab);	
		}
		
		// set up the radio buttons
		radioButton.buttons = scrollList.gameObject.GetComponentsInChildren<tk2dRadioButtonWithSender>();
		
		radioButton.Init();
		// Row 0 exists even with no profiles, because of the padding items.
		scrollList.SetSelectedItem(0);
		SetSelectedProfileByItem(scrollList.SelectedItem);
		
			// set the tk2D radio buttons
		radioButton.PressButton(scrollList.SelectedItem
				.gameObject
				.GetComponentInChildren<tk2dButton>());

		
	}
	
	/// <summary>
	/// Reads the visible name text, so for a guest row this is the guest display name, not the
	/// stored user name.
	/// </summary>
	void SetSelectedProfileByItem(IUIListObject listItem)
	{
		// get the username from the new item
		profileSelected = listItem.gameObject.GetComponentInChildren<OnlineFriendListItem>().playerNameMesh.text;
	}
	
	public override void BackButtonPressed ()
	{
		ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.ONLINE_MAIN_SCENE);
	}
	
	void SelectProfileButtonPressed() 
	{			
		// Runs before SwitchAccount, while the outgoing account is still the active one.
		BRATEVELUnityHelper.Instance.NetworkManager.SaveProfileToServer(false); // re-save profile to server when switching profiles...maybe overkill
		
		// A guest row goes to the garage; any other name goes to the online main scene.
		if(profileSelected == GameParameters.GUEST_ACCOUNT_DISPLAY_NAME)
		{
			profileSelected = PlayerManager.GetGuestUserName();
			PlayerManager.SwitchAccount(profileSelected);
			ManagerFactory.Instance.SceneManager.LoadGarageScene(this.gameObject);
		}
		else
		{
			PlayerManager.SwitchAccount(profileSelected);
			ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.ONLINE_MAIN_SCENE);
		}
	}
	
  void CreateNewProfileButtonPressed() 
  {
    ManagerFactory.Instance.SceneManager.LoadProfileEnterScene(SceneEnum.PROFILE_SELECT_SCENE);
  }
		
	/// <summary>
	/// The first radio button whose senderTag matches the sender's is selected and recorded; if
	/// none match, nothing changes.
	/// </summary>
	void ProfileButtonPressed(object sender) 
	{
		string buttonTag = ((tk2dButtonWithSender)sender).senderTag;
		
		foreach(tk2dButtonWithSender item in radioButton.buttons)
		{
			if(item.senderTag.Equals(buttonTag))
			{
				SetSelectedProfileByItem(item.gameObject
					.GetComponent<ListObjectParent>()
					.listItemParent); 
				
				radioButton.PressButton(item);
				return;
			}
		}

	}
	
}
