using System;
using UnityEngine;
using static Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile;

/// <summary>
/// Drives the login flow by showing one node at a time: network check, version check, Facebook
/// connect, loading, then racer name entry. Event-manager messages move it between nodes, and every
/// exit reports through OnLoginComplete.
/// </summary>
public class FacebookLoginPopup : BasePopupScript {
	
	public delegate void LoginCallback(bool didLogin);
	/// <summary>
	/// Starts with an empty delegate so ClosePopup can raise the event without a null check when
	/// nobody has subscribed.
	/// </summary>
	public event LoginCallback OnLoginComplete = delegate {};
	
	// References to Popups
	public GameObject nodeNetworkFound;
	public GameObject nodeNetworkDown;
	public GameObject nodeFacebookConnect;
	public GameObject nodeFacebookLoading;
	public GameObject nodeDragracerName;
	
	// References for text info and buttons
	public SpriteText textNameStatus;
	public UITextField textFieldName;
	public tk2dButton enterNameOkButton;
	public tk2dButton statusCheckmark;
	public tk2dButton closePopup;
	
	// Popup to transition when a button is pressed
	GameObject currentPopup;
	
	/// <summary>
	/// Holds the field's prefab placeholder text. A name equal to it is rejected, and focusing the
	/// field clears it.
	/// </summary>
	string defaultName;
	
	/// <summary>
	/// A name containing any of these substrings fails validation, whatever its length.
	/// </summary>
	private static string[] invalidUserNameChars = new string[] { "'" };

	// Should we attempt to suppress popups during an automatic login
	public static bool IsAutomaticLogin = false;
	
	void Start(){
		// Must be read before anything writes to the field, or the placeholder would be lost.
		defaultName = textFieldName.Text;
		textFieldName.RenderCamera = ManagerFactory.Instance.PopupManager.popupCamera;
		textFieldName.AddFocusDelegate(RacerNameFocused);
		textFieldName.AddValidationDelegate(CheckValidUserName);
		closePopup.targetObject = gameObject;
		
		// Turn off all popups
		nodeNetworkDown.SetActiveRecursively(false);
		// Every node starts hidden and currentPopup is still null, so TransitionToPopup has
		// nothing to hide on the first call.
		nodeNetworkFound.SetActiveRecursively(false);
		nodeFacebookConnect.SetActiveRecursively(false);
		nodeFacebookLoading.SetActiveRecursively(false);
		nodeDragracerName.SetActiveRecursively(false);
		
		// Event Listeners relating to signing in
		BRATEVELEventManager.Instance.AddListener(OnFacebookLogin, "SetFacebookUserData");
		BRATEVELEventManager.Instance.AddListener(OnFacebookError, "SetFacebookUserDataError");
		BRATEVELEventManager.Instance.AddListener(OnFacebookError, "facebookLoginFailed");
		BRATEVELEventManager.Instance.AddListener(OnFacebookError, "serverResponseError");
		BRATEVELEventManager.Instance.AddListener(NewRealAccountCreated, "NewRealAccountCreated");
		BRATEVELEventManager.Instance.AddListener(FirstRealAccountCreated, "FirstRealAccountCreated");
		BRATEVELEventManager.Instance.AddListener(ProfileFailCreationOnServer, "ProfileFailCreationOnServer");
		BRATEVELEventManager.Instance.AddListener(FatalErrorCreateProfile, "FatalErrorCreateProfile");
		BRATEVELEventManager.Instance.AddListener(ProfileFailCreationOnServerWrongInput, "ProfileFailCreationOnServerWrongInput");
		BRATEVELEventManager.Instance.AddListener(FatalErrorAuthenticatingNewPlayer, "FatalErrorAuthenticatingNewPlayer");
		BRATEVELEventManager.Instance.AddListener(FacebookAccountAlreadyExists, "AccountAlreadyExistsForFacebookId");
		BRATEVELEventManager.Instance.AddListener(AccountDoesNotExist, "AccountDoesntExist");
		BRATEVELEventManager.Instance.AddListener(CreatedOnlineAccount, "createdOnlineAccount");
		BRATEVELEventManager.Instance.AddListener(InvalidFacebookID, "InvalidFacebookID");
		
		// Once online, nothing is shown until this version-check result arrives.
		BRATEVELEventManager.Instance.AddListener(IsGameUpToDate, "IsGameUpToDate");
		
		//Analytics: Log that popup was created
		if(!IsAutomaticLogin)
			ManagerFactory.Instance.AnalyticsManager.FacebookRequest();
		
		// Background buttons stay disabled until ClosePopup or PlayOfflineBtnPressed enables them
		// again.
		DisableBackground();
		
		// Offline skips the version check and shows the network-down node straight away.
		if(BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet()){
			BRATEVELUnityHelper.Instance.NetworkManager.CheckGameVersion();
		} else {
			TransitionToPopup(nodeNetworkDown);	
		}
	}
	
	void OnDisable() {
		// Event Listeners relating to signing in
		BRATEVELEventManager.Instance.DetachListener(OnFacebookLogin, "SetFacebookUserData");
		BRATEVELEventManager.Instance.DetachListener(OnFacebookError, "SetFacebookUserDataError");
		BRATEVELEventManager.Instance.DetachListener(OnFacebookError, "facebookLoginFailed");
		BRATEVELEventManager.Instance.DetachListener(OnFacebookError, "serverResponseError");
		BRATEVELEventManager.Instance.DetachListener(NewRealAccountCreated, "NewRealAccountCreated");
		BRATEVELEventManager.Instance.DetachListener(FirstRealAccountCreated, "FirstRealAccountCreated");
		BRATEVELEventManager.Instance.DetachListener(ProfileFailCreationOnServer, "ProfileFailCreationOnServer");
		BRATEVELEventManager.Instance.DetachListener(FatalErrorCreateProfile, "FatalErrorCreateProfile");
		BRATEVELEventManager.Instance.DetachListener(ProfileFailCreationOnServerWrongInput, "ProfileFailCreationOnServerWrongInput");
		BRATEVELEventManager.Instance.DetachListener(FatalErrorAuthenticatingNewPlayer, "FatalErrorAuthenticatingNewPlayer");
		BRATEVELEventManager.Instance.DetachListener(FacebookAccountAlreadyExists, "AccountAlreadyExistsForFacebookId");
		BRATEVELEventManager.Instance.DetachListener(AccountDoesNotExist, "AccountDoesntExist");
		BRATEVELEventManager.Instance.DetachListener(CreatedOnlineAccount, "createdOnlineAccount");
		BRATEVELEventManager.Instance.DetachListener(InvalidFacebookID, "InvalidFacebookID");
		BRATEVELEventManager.Instance.DetachListener(IsGameUpToDate, "IsGameUpToDate");	
	}
	void Update() {
		// If the escape key is pressed cancel the login
		if(Input.GetKey(KeyCode.Escape) && string.IsNullOrEmpty(BRATEVELFacebookManager.AccessToken)){
			ClosePopup();
			ManagerFactory.Instance.PopupManager.CreateGenericPopup("Facebook Login", "There was a problem signing into Facebook. Please try again.");
		}
	}
	
	/// <summary>
	/// Transitions to a new popup
	/// </summary>
	/// <param name="popup">
	/// A <see cref="GameObject"/>
	/// </param>
	void TransitionToPopup(GameObject popup) {
		
		// Null before the first transition.
		if(currentPopup != null){
			// Hide previously shown popup
			currentPopup.SetActiveRecursively(false);
		}
		
		currentPopup = popup;
		currentPopup.SetActiveRecursively(true);
		// Setup elements based on transitions
		OnDisplayPopup(currentPopup);
	}
		
	/// <summary>
	/// Showing nodeNetworkFound immediately transitions again, so that node is never left as the
	/// current one.
	/// </summary>
	void OnDisplayPopup(GameObject activePopup) {
		
		// If the network popup is up, we might transition somewhere else
		if(activePopup == nodeNetworkFound){
			// Connectivity is checked again here because time has passed since the check in Start.
			if(!BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet()){
				TransitionToPopup(nodeNetworkDown);
			}
			else{
				TransitionToPopup(nodeFacebookConnect);
			}
			
		} 
		// If the network is down, we need to make sure our button gets a viewCamera
		else if (activePopup == nodeNetworkDown) {
			// Only the first tk2dButton found under the node gets the popup camera.
			activePopup.GetComponentInChildren<tk2dButton>().viewCamera = ManagerFactory.Instance.PopupManager.popupCamera;
		}
		// If the facebook connect popup is going to be displayed, its buttons need a viewCamera
		else if (activePopup == nodeFacebookConnect) {
			foreach(tk2dButton btn in activePopup.GetComponentsInChildren<tk2dButton>()){
					btn.viewCamera = ManagerFactory.Instance.PopupManager.popupCamera;
				}
		}
		// Nothing to set up while Facebook is loading
		else if (activePopup == nodeFacebookLoading) {
			return;
		}
		
		// Dragracer Name input box requires more setup
		else if (activePopup == nodeDragracerName) {
			// We should, at this point, clear any error message and enable the input field
			textNameStatus.Text = string.Empty;
			textNameStatus.enabled = false;
			textFieldName.enabled = true;
			textFieldName.controlIsEnabled = true;
			textFieldName.Text = string.Empty;
			// Commit pushes the cleared text to the display. This reset also wipes the status
			// text, which is why callers set status only after transitioning here.
			textFieldName.Commit();
			
			enterNameOkButton.viewCamera = ManagerFactory.Instance.PopupManager.popupCamera;
			UIManager.instance.FocusObject = textFieldName;
		}
	}
	
	
	// A function for skipping the confirmation screen, this case when we have automatically logged the player in
	public void SkipConfirmationScreen(){
		// Takes the same path as pressing Connect, analytics call included.
		ConnectBtnPressed();
	}
	
	// Turns off buttons of the active popup
	void DisableBackground()
	{
		GameObject activeRoot = ManagerFactory.Instance.SceneManager.ActiveRootObject;
		// If the active root has no BRATEVELRootBase, the background buttons are left as they are.
		BRATEVELRootBase root = activeRoot.GetComponent<BRATEVELRootBase>();
		if(root != null)
		{
			Debug.Log("Disabling all buttons on " + root.gameObject.name);
			root.DisableAllButtons(false);
		}
	}
	
	// Enables buttons on active popup
	void EnableBackground()
	{
		GameObject activeRoot = ManagerFactory.Instance.SceneManager.ActiveRootObject;
		BRATEVELRootBase root = activeRoot.GetComponent<BRATEVELRootBase>();
		if(root != null)
		{
			Debug.Log("Enabling all buttons on " + activeRoot.name);
			root.EnableAllButtons();
		}
	}
	
	/// <summary>
	/// Hides popup
	/// </summary>
	void PlayOfflineBtnPressed() {
		ClosePopup();
		EnableBackground();
	}
		
	void CreateRacerBtnPressed(){
		// Invalid names do nothing here. The checkmark sprite set by CheckValidUserName is the
		// only feedback.
		if(ValidateUserNameField(textFieldName.text)) {
			BRATEVELAccountInfo account = new BRATEVELAccountInfo(textFieldName.Text, BRATEVELFacebookManager.FacebookId);
			// The account is created on the server and locally from the same info. The loading
			// node then stays up until a creation or error event arrives.
			BRATEVELUnityHelper.Instance.NetworkManager.CreateNewRealAccount(account);
			PlayerManager.Instance.CreateNewRealAccount(account);
			TransitionToPopup(nodeFacebookLoading);
		}
		
	}
	
	void ConnectBtnPressed() {
		//Log with Analytics
		ManagerFactory.Instance.AnalyticsManager.FacebookLoginButton();
		// The loading node is shown before Login so that OnApplicationPause sees it if the login
		// leaves the app.
		TransitionToPopup(nodeFacebookLoading);
		BRATEVELFacebookManager.Instance.Login();
	}
	
	void CancelConnectButtonPressed() {
		//Log with Analytics
		ManagerFactory.Instance.AnalyticsManager.CancelFacebookLogin();
		ClosePopup();
	}
	
	void RacerNameFocused(UITextField field){
		// Only the untouched placeholder is cleared, so typed text survives refocusing.
		if(field.Text == defaultName){
			field.Text = string.Empty;
			field.Commit();
			
		}
	}
	
	/// <summary>
	/// A valid name has none of the invalid substrings, differs from the placeholder and is 2 to 14
	/// characters long, inclusive. "A" fails, "Ab" passes, and a 15-character name fails.
	/// </summary>
	bool ValidateUserNameField(string name){
		foreach(string invalidChar in invalidUserNameChars){
			if(name.Contains(invalidChar)) return false;
		}
		
		if(name == defaultName || name.Length < 2 || name.Length > 14) return false;
		return true;
	}
	
	/// <summary>
	/// Only swaps the checkmark sprite: down for valid, up for invalid. The text is always returned
	/// unchanged, so typing is never blocked.
	/// </summary>
	string CheckValidUserName(UITextField field, string text){
		if(ValidateUserNameField(text)){	
			if(statusCheckmark.sprite != null){
				statusCheckmark.sprite.spriteId = statusCheckmark.buttonDownSpriteId;
			}
		} else {
			if(statusCheckmark.sprite != null){
				statusCheckmark.sprite.spriteId = statusCheckmark.buttonUpSpriteId;
			}
		}
		
		return text;
	}
	
	void ClosePopup() {
		// Destroys all menu popups, not just this one, before re-enabling the background and
		// raising the callback.
		ManagerFactory.Instance.PopupManager.DestroyMenuPopups();
		EnableBackground();

		// Callback that an answer has been selected, whether or not they actually have an XMGID, because in this
		// case we want to show them the button to turn on notifications regardless
		OnLoginComplete(PlayerManager.ActiveProfile.HasValidXMGID);
	}
	
	// returns if the game is up to date. The results are from a network call
	bool IsGameUpToDate(object obj){
		// The event payload must be a boxed bool; anything else throws on the cast.
		bool isGameUpToDate = (bool)obj;
		// Game is up to date, transition to login pop up
		if (isGameUpToDate){
			if(!IsAutomaticLogin) {
				TransitionToPopup(nodeNetworkFound);
			}
			else {
				// An automatic login goes straight to the Facebook login. The flag is cleared so
				// the next popup asks for confirmation.
				SkipConfirmationScreen();
				IsAutomaticLogin = false;
			}
		}
		// Game is NOT up to date, close this popup and invoke the popup manager to get our download on
		else{
			ClosePopup();
			ManagerFactory.Instance.PopupManager.CreateUpdatePopup();
		}
		return false;
	}
	
	bool OnFacebookLogin(object obj) {
		// The local profile is recovered with the Facebook id and an empty name before server
		// authentication is requested.
		PlayerManager.Instance.RecoverOnlineAccount(new BRATEVELAccountInfo(string.Empty, BRATEVELFacebookManager.FacebookId));
		BRATEVELUnityHelper.Instance.NetworkManager.PerformFacebookAuthentication();
		return false;
	}
	
	bool OnFacebookError(object obj) {
		// Any Facebook or server error falls back to the network-down node and leaves the popup
		// open.
		TransitionToPopup(nodeNetworkDown);
		return false;
	}
	
	// Account Recovery belongs to a different flow (from the Settings Page), so we have to do things a bit differently from the other shared methods
	bool AccountRecoveryAccepted(object obj){
		// When the entered name equals the active profile's name, nothing is recovered and the
		// popup stays open.
		if(textFieldName.Text != PlayerManager.ActiveProfile.UserName){
			BRATEVELUnityHelper.Instance.NetworkManager.RecoverOnlineAccount();
			ClosePopup();
		}
		return false;
    }
	
	/**************************** EVENT LISTENERS ***************************/	
	bool NewRealAccountCreated(object obj) {
		Debug.Log("Signed into account");
		
		ClosePopup();
		
		BRATEVELEventManager.Instance.TriggerEvent("createdOnlineAccount");
		return false;
	}
		
	bool FirstRealAccountCreated(object obj){
		Debug.Log("Signed into account");
		
		ClosePopup();
		
		BRATEVELEventManager.Instance.TriggerEvent("createdOnlineAccount");
		return false;
	}
	
	bool AuthenticationErrorWrongLogin(object obj){
		ClosePopup();
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Authentication Failed", "Wrong Credentials");
		return false;
	}
	
	bool ProfileFailCreationOnServer(object obj){
		// The transition must come first, because OnDisplayPopup clears and hides textNameStatus
		// for this node.
		TransitionToPopup(nodeDragracerName);
		textNameStatus.Text = "This drag racer name is already in use, please choose another.";
		textNameStatus.enabled = true;
		return false;
	}

	bool FatalErrorCreateProfile(object obj){
		ClosePopup();
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Connection Error", "Please ensure you are connected to the internet and then try again.");
		return false;
	}
	
	bool ProfileFailCreationOnServerWrongInput(object obj){
		ClosePopup();
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Wrong Input", "Wrong Input");
		return false;
	}
	
	bool FatalErrorAuthenticatingNewPlayer(object obj){
		ClosePopup();
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Connection Error", "Please ensure you are connected to the internet and then try again.");
		return false;
	}
	
	bool FacebookAccountAlreadyExists(object obj){
		// Recover the online account
		PlayerManager.Instance.RecoverOnlineAccount(new BRATEVELAccountInfo(string.Empty, BRATEVELFacebookManager.FacebookId));
		// The local profile is recovered by Facebook id before the network manager is asked to
		// recover the online account.
		BRATEVELUnityHelper.Instance.NetworkManager.RecoverOnlineAccount();
		return false;
	}
	
	bool AccountDoesNotExist(object obj){
		// No account exists for this Facebook id, so ask the player for a racer name.
		TransitionToPopup(nodeDragracerName);
		return false;
	}
	
	bool CreatedOnlineAccount(object obj){
		Debug.Log("Account login/creation sucsessful");
		ClosePopup();

		return false;
	}
	
	bool InvalidFacebookID(object obj){
		Debug.Log("Invalid Facebook ID");
		ClosePopup();
		ManagerFactory.Instance.PopupManager.CreateGenericPopup("Oops!", "There was a problem signing into Facebook. Please try again.");
		return false;
	}
	
	
	/*************************** UNITY DELEGATES *************************/
	/// <summary>
	/// Called when app gains or loses focus. Some Facebook operations take place out of the app, so in those cases
	/// we are looking out for a problem. If the authentication doesn't return after 2 seconds, display the facebook 
	/// connection error.
	/// </summary>
	void OnApplicationPause(bool didGetFocus){
		// Make sure the app is losing focus
		if(!didGetFocus){
			// The watchdog is only started while the connect or loading node is showing.
			if((currentPopup == nodeFacebookLoading || currentPopup == nodeFacebookConnect)){
				StartCoroutine(FacebookAbortWatchdog());
			}
		}
	}
	
	System.Collections.IEnumerator FacebookAbortWatchdog(){
		// Counts scaled game time. Unity also stops this coroutine if the GameObject is destroyed
		// or deactivated first.
		yield return new WaitForSeconds(2.0f);
		if(string.IsNullOrEmpty(BRATEVELFacebookManager.AccessToken))
		{
			ClosePopup();
			ManagerFactory.Instance.PopupManager.CreateGenericPopup("Facebook Login", "There was a problem signing into Facebook. Please try again.");
		}
	}
}
