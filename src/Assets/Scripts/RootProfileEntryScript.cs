/*
 * Runs the screen for creating or recovering an online racer profile. Start looks up the name,
 * email and password fields, stores their placeholder texts and wires focus and validation
 * delegates. It also registers listeners for the network replies. Create and recover validate the
 * fields, send the request and show a loading popup. The loading popup stays until a success or
 * error event arrives, and OnDestroy detaches the listeners. Each field's check toggle is
 * refreshed through LostFocus when focus moves away or popups close.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using Com.BRATEVEL.BRATEVELLib.Networking;

public class RootProfileEntryScript : BRATEVELRootBase 
{
	/// <summary>
	/// Scene to return to on back; it defaults to the garage and is reset to the garage after each
	/// use.
	/// </summary>
	private static SceneEnum previousScene = SceneEnum.GARAGE_SCENE;
	public static SceneEnum PreviousScene 
	{
		get {
			return previousScene;
		}
		set {
			previousScene = value;
		}
	}
	
	public GameObject createRacerObject;
	
	private UITextField fieldRacerName;
	private UITextField fieldEmail;
	private UITextField fieldPassword;
	
	private string defaultName;
	private string defaultEmail;
	private string defaultPassword;
	
	private UITextField focusedField;
	
	/// <summary>
	/// At most one loading popup exists at a time; null means none is showing.
	/// </summary>
	private GameObject loadingPopup;
	
	// Use this for initialization
	void Start () 
	{
		RootStart();
		
		// The three fields are found by scene object name, so those objects must exist when Start
		// runs.
		fieldRacerName = GameObject.Find("info_entry_spot1").GetComponent<UITextField>();
		fieldEmail = GameObject.Find("info_entry_spot2").GetComponent<UITextField>();
		fieldPassword = GameObject.Find("info_entry_spot3").GetComponent<UITextField>();
	
		defaultName = fieldRacerName.Text;
		defaultEmail = fieldEmail.Text;
		defaultPassword = fieldPassword.Text;
		
		fieldRacerName.AddFocusDelegate(RacerNameFocused);
		fieldEmail.AddFocusDelegate(RacerEmailFocused);	
		fieldPassword.AddFocusDelegate(RacerPasswordFocused);
		
		fieldRacerName.AddValidationDelegate(TextFieldValueChanged);
		fieldEmail.AddValidationDelegate(TextFieldValueChanged);
		fieldPassword.AddValidationDelegate(TextFieldValueChanged);
		
		// A guest profile that already has a car gets an info popup on entry.
		if (PlayerManager.ActiveProfile.IsReal == false && PlayerManager.ActiveProfile.HasActiveCar)
			ManagerFactory.Instance.PopupManager.CreateInfoPopup(string.Empty, string.Empty);
		
		// Without an active car, the create-racer section is hidden.
		if (PlayerManager.ActiveProfile.HasActiveCar == false) // active profile = guest (do NOT allow entry into online profile)
			createRacerObject.SetActiveRecursively(false);
		
		RemoveCheckCollider(fieldRacerName);
		RemoveCheckCollider(fieldEmail);
		RemoveCheckCollider(fieldPassword);
		
		BRATEVELEventManager.Instance.AddListener(NewRealAccountCreated, "NewRealAccountCreated");
		BRATEVELEventManager.Instance.AddListener(FirstRealAccountCreated, "FirstRealAccountCreated");
		BRATEVELEventManager.Instance.AddListener(FatalErrorCreateProfile, "FatalErrorCreateProfile");
		BRATEVELEventManager.Instance.AddListener(FatalErrorAuthenticatingNewPlayer, "FatalErrorAuthenticatingNewPlayer");
		BRATEVELEventManager.Instance.AddListener(AuthenticationErrorWrongLogin, "AuthenticationErrorWrongLogin");
		BRATEVELEventManager.Instance.AddListener(AccountRecoveryAccepted, "AccountRecoveryAccepted");
	}
	
	/// <summary>
	/// Shrinks the collider of the field's check toggle to zero size, so the toggle shows state but
	/// can't be tapped.
	/// </summary>
	void RemoveCheckCollider(UITextField field)
	{				
		BoxCollider c = field.GetComponentInChildren<UIStateToggleBtn>().gameObject.GetComponent<BoxCollider>();
		if (c) {
			c.size = Vector3.zero;
		}
	}
	
	void OnDestroy()
	{
		RootOnDestroy();
		DestroyLoadingPopup();
		BRATEVELEventManager.Instance.DetachListener(NewRealAccountCreated, "NewRealAccountCreated");
		BRATEVELEventManager.Instance.DetachListener(FirstRealAccountCreated, "FirstRealAccountCreated");
		BRATEVELEventManager.Instance.DetachListener(FatalErrorCreateProfile, "FatalErrorCreateProfile");
		BRATEVELEventManager.Instance.DetachListener(FatalErrorAuthenticatingNewPlayer, "FatalErrorAuthenticatingNewPlayer");
		BRATEVELEventManager.Instance.DetachListener(AuthenticationErrorWrongLogin, "AuthenticationErrorWrongLogin");
		BRATEVELEventManager.Instance.DetachListener(AccountRecoveryAccepted, "AccountRecoveryAccepted");
	}
	
	void CreateOnlineProfile()
	{
		// The account goes to the network manager and to the local player manager; the loading
		// popup then waits for a reply event.
		BRATEVELOnlineGameProfile.BRATEVELAccountInfo newProfile = new BRATEVELOnlineGameProfile.BRATEVELAccountInfo(fieldRacerName.Text, fieldPassword.Text, fieldEmail.Text);
		BRATEVELUnityHelper.Instance.NetworkManager.CreateNewRealAccount(newProfile);
		PlayerManager.Instance.CreateNewRealAccount(newProfile);
		
		CreateLoadingPopup();
	}
	
	void RecoverOnlineAccount()
	{
		// The popup fires "AccountRecoveryAccepted" on confirm, which reaches
		// AccountRecoveryAccepted below.
		ManagerFactory.Instance.PopupManager.CreateGenericPopup("Warning",
		     									GameParameters.RECOVERY_DISPLAY_TEXT, "AccountRecoveryAccepted", null);
	}
	
	void CreateLoadingPopup()
	{
		if (loadingPopup == null) {
			loadingPopup = (GameObject)Instantiate( Resources.Load("UI/LoadingPopup") );
			ManagerFactory.Instance.PopupManager.AddPopup(loadingPopup, false);
		}
	}
	
	void DestroyLoadingPopup()
	{
		if (loadingPopup != null) {
			// Removed from the popup manager's list before it is destroyed. Nulling the field
			// makes later calls do nothing.
			ManagerFactory.Instance.PopupManager.RemovePopupFromList(loadingPopup);
			loadingPopup.SetActiveRecursively(false);
			Destroy(loadingPopup);
			loadingPopup = null;
		}		
	}

	/// <summary>
	/// Checks the name, then the email, then the password, and shows a popup only for the first
	/// failure. Returns true only when all three pass.
	/// </summary>
	bool ValidateAllInput()
	{
		if (ValidateUserNameField())
		{
			ManagerFactory.Instance.PopupManager.CreateConfirmationPopup("Invalid UserName", "Please enter a valid userName");
		}
		else if (ValidateEmailField())
		{
			ManagerFactory.Instance.PopupManager.CreateConfirmationPopup("Invalid Email", "Please enter a valid email");
		}
		else if (ValidatePasswordField())
		{
			ManagerFactory.Instance.PopupManager.CreateConfirmationPopup("Invalid Pasword", "Your password has to be at least 6 characters");
		}
		else
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same as ValidateAllInput without the email check, for account recovery.
	/// </summary>
	bool ValidateNamePasswordInput()
	{
		if (ValidateUserNameField())
		{
			ManagerFactory.Instance.PopupManager.CreateConfirmationPopup("Invalid UserName", "Please enter a valid userName");
		}
		else if (ValidatePasswordField())
		{
			ManagerFactory.Instance.PopupManager.CreateConfirmationPopup("Invalid Pasword", "Your password has to be at least 6 characters");
		}
		else
		{
			return true;
		}
		
		return false;
	}
	
	bool ValidateInputByField(UITextField field)
	{
	    if (field == fieldRacerName) {
	        return ValidateUserNameField();
	    } else if (field == fieldEmail) {
	        return ValidateEmailField();
	    } else if (field == fieldPassword) {
	        return ValidatePasswordField();
	    }
		
	    return true;
	}

	/// <summary>
	/// Returns true when the name is invalid: still the placeholder or shorter than 2 characters.
	/// </summary>
	bool ValidateUserNameField()
	{
		string str = fieldRacerName.Text;
		
		return ((str == defaultName) || str.Length < 2 );
	}

	bool ValidateEmailField()
	{
		string str = fieldEmail.Text;
		Match match = Regex.Match(str, @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
		
		// Returns true when the email is invalid.
		return ((str == defaultEmail) || str.Length < 2 || match.Success == false);
	}
	
	bool ValidatePasswordField()
	{
		string str = fieldPassword.Text;
		
		// Returns true when the password has fewer than 6 characters.
		return (str.Length < 6);
	}
	
	bool AccountRecoveryAccepted(System.Object obj)
	{
		// Recovery only starts when the typed name differs from the active profile's name.
		if (fieldRacerName.Text != PlayerManager.ActiveProfile.UserName) {
			BRATEVELUnityHelper.Instance.NetworkManager.RecoverOnlineAccount();
			CreateLoadingPopup();
		}
		
		return false;
	}
	
	/// <summary>
	/// On success, the loading popup is removed, the garage loads, and "createdOnlineAccount"
	/// fires. FirstRealAccountCreated continues the scene sequence instead.
	/// </summary>
	bool NewRealAccountCreated(System.Object obj)
	{
		DestroyLoadingPopup();	
		ManagerFactory.Instance.SceneManager.LoadGarageSceneAndDestroyPrevious();
		BRATEVELEventManager.Instance.TriggerEvent("createdOnlineAccount");
		return false;
	}
	
	bool FirstRealAccountCreated(System.Object obj)
	{
		DestroyLoadingPopup();
		ManagerFactory.Instance.SceneManager.ContinueSequence();
		BRATEVELEventManager.Instance.TriggerEvent("createdOnlineAccount");
		return false;
	}
	
	/// <summary>
	/// Each error handler shows a popup and removes the loading popup so the player can retry.
	/// </summary>
	bool AuthenticationErrorWrongLogin(System.Object obj)
	{
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Authentication Failed", "Wrong Credentials");
		
		DestroyLoadingPopup();
		return false;
	}
	
	bool FatalErrorCreateProfile(System.Object obj)
	{
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Connection Error", 
		  															"Please ensure you are connected to the internet and then try again.");
		
		DestroyLoadingPopup();
		return false;
	}
	
	bool FatalErrorAuthenticatingNewPlayer(System.Object obj)
	{
		ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Connection Error", 
		  															"Please ensure you are connected to the internet and then try again.");

		DestroyLoadingPopup();
		return false;
	}

	void PressButtonCreateRacer()
	{
		if (ValidateAllInput())
		{
			// The profile is saved to the server before the new account request is sent.
			BRATEVELUnityHelper.Instance.NetworkManager.SaveProfileToServer(false);
			CreateOnlineProfile();
		}
	}
	
	void PressButtonProfileSelect()
	{
		// Passing null refreshes the last focused field's check toggle and clears focus before
		// validating.
		HasPreviousLostFocus(null);
		
		if (ValidateNamePasswordInput()) {
			RecoverOnlineAccount();
		}
	}
	
	void BackButtonPressed()
	{
		// The sequence is cancelled first, then the stored scene loads and the stored scene resets
		// to the garage.
		ManagerFactory.Instance.SceneManager.CancelSequence(this.gameObject);
		
		ManagerFactory.Instance.SceneManager.LoadPreviousSceneFromProfileEntry(previousScene);
		previousScene = SceneEnum.GARAGE_SCENE;
	}
	
	void RacerNameFocused(UITextField field)
	{
		HasPreviousLostFocus(field);
		
		// The placeholder is cleared on the first focus only; typed text stays.
		if (fieldRacerName.Text == defaultName)
		{
			field.Text = string.Empty;
			field.Commit();
		}
	}
	
	void RacerEmailFocused(UITextField field)
	{
		HasPreviousLostFocus(field);
		
		if (fieldEmail.Text == defaultEmail)
		{
			field.Text = string.Empty;
			field.Commit();
		}
	}
	
	void RacerPasswordFocused(UITextField field)
	{
		HasPreviousLostFocus(field);
		
		if (fieldPassword.Text == defaultPassword)
		{
			field.Text = string.Empty;
			field.Commit();
		}
	}
	
	/// <summary>
	/// Sets the field's check toggle to state 1 when ValidateInputByField returns true for it, and
	/// to state 0 otherwise.
	/// </summary>
	void LostFocus(UITextField field) {
		UIStateToggleBtn toggleBtn = field.gameObject.GetComponentInChildren<UIStateToggleBtn>();
		if (toggleBtn) {
			if (ValidateInputByField(field))
				toggleBtn.SetState(1);
			else
				toggleBtn.SetState(0);
		}
	}
	
	/// <summary>
	/// Returns the text unchanged, so this validation delegate only refreshes the check toggle.
	/// </summary>
	string TextFieldValueChanged(UITextField obj, string text)
	{
	    LostFocus(obj);
		return text;
	}
	
	/// <summary>
	/// After popups close, every field's check toggle is refreshed.
	/// </summary>
	protected override bool PopupsOffScreen(System.Object obj)
	{
		bool retVal = base.PopupsOffScreen(obj);
		ResetFocus();
		return retVal;
	}
	
	/// <summary>
	/// When focus moves to a different field or to null, the field that had focus runs LostFocus
	/// first.
	/// </summary>
	void HasPreviousLostFocus(UITextField field)
	{
		if (focusedField != null && focusedField != field) {
			LostFocus(focusedField);
			focusedField = field;
		} else {
			focusedField = field;
		}
	}
	
	/// <summary>
	/// Focusing each field in turn makes the one before run LostFocus. Password, name, email, then
	/// null refreshes all three fields and leaves no field focused.
	/// </summary>
	void ResetFocus()
	{
		HasPreviousLostFocus(fieldPassword);
		HasPreviousLostFocus(fieldRacerName);
		HasPreviousLostFocus(fieldEmail);
		HasPreviousLostFocus(null);;
	}
	
}
