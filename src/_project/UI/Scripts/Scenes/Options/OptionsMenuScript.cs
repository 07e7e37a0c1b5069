/*
 * Runs the options screen root. Start shows the version and makes the alert, sound and shift
 * buttons match the active profile's settings. The toggle handlers flip those settings on the
 * profile and show the on or off button of each pair. The navigation handlers close the options
 * popup and go to the garage, the tutorial or the online menu, or open the device email composer
 * with system details.
 */
using UnityEngine;

public class OptionsMenuScript : BRATEVELRootBase
{

    public GameObject AlertsOnButton;
    public GameObject AlertsOffButton;
    public GameObject SoundOnButton;
    public GameObject SoundOffButton;

    public tk2dRadioButtonWithSender ShifterEasyButton;
    public tk2dRadioButtonWithSender ShifterMedButton;

    public tk2dTextMesh versionText;

    public AnimatedPopupScript optionsPopup;
	
    #region Unity Methods

    void Awake()
    {
    }

    void Start()
    {
        // Base root setup runs before the buttons are set.
        RootStart();



        versionText.text = "v " + GameParameters.VERSION_NUMBER;
        versionText.Commit();

        ToggleAlertsButton(PlayerManager.ActiveProfile.IsAlertsOn);
        ToggleSoundButton(PlayerManager.ActiveProfile.IsSoundOn);

        // OptionButtonPressed also writes the style back. So any stored style other than Easy
        // presses the medium button and is saved as Med.
        if (PlayerManager.ActiveProfile.ShiftStyle == eShiftStyle.Easy)
        {
            OptionButtonPressed(ShifterEasyButton);
        }
        else
        {
            OptionButtonPressed(ShifterMedButton);
        }

    }

    void OnEnable()
    {
        RootOnEnable();
    }

    #endregion


    /// <summary>
    /// obj must be a tk2dRadioButtonWithSender, or the cast throws. An unknown senderTag changes no
    /// setting but still shows the pressed sprite.
    /// </summary>
    private void OptionButtonPressed(object obj)
    {
        tk2dRadioButtonWithSender button = (tk2dRadioButtonWithSender)obj;

        if (button.senderTag.Equals("EasyShiftButton"))
        {
            PlayerManager.ActiveProfile.ShiftStyle = eShiftStyle.Easy;


        } else if (button.senderTag.Equals("MediumShiftButton")){

            PlayerManager.ActiveProfile.ShiftStyle = eShiftStyle.Med;

        }
        if (button.sprite != null)
        {
            button.sprite.spriteId = button.buttonDownSpriteId;
        }
    }

    private void ToggleAlerts()
    {

        // The log shows the value from before the flip.
        Debug.Log("Alerts enabled? " + PlayerManager.ActiveProfile.IsAlertsOn);
        PlayerManager.ActiveProfile.IsAlertsOn = !PlayerManager.ActiveProfile.IsAlertsOn;
        ToggleAlertsButton(PlayerManager.ActiveProfile.IsAlertsOn);
    }

    private void ToggleSound()
    {
        PlayerManager.ActiveProfile.IsSoundOn = !PlayerManager.ActiveProfile.IsSoundOn;

        // The sound manager is switched to match the new value before the buttons are updated.
        if (PlayerManager.ActiveProfile.IsSoundOn)
        {
            ManagerFactory.Instance.SoundManager.EnableSound();
        }
        else
        {
            ManagerFactory.Instance.SoundManager.DisableSound();
        }

        ToggleSoundButton(PlayerManager.ActiveProfile.IsSoundOn);
    }

    private void ToggleAlertsButton(bool enabled)
    {

        // Exactly one button of each on/off pair is active.
        AlertsOffButton.SetActiveRecursively(!enabled);
        AlertsOnButton.SetActiveRecursively(enabled);
    }    
    private void ToggleSoundButton(bool enabled)
    {
        SoundOffButton.SetActiveRecursively(!enabled);
        SoundOnButton.SetActiveRecursively(enabled);
    }


    #region Social Buttons

    private void BRATEVELButtonPressed()
    {
        ManagerFactory.Instance.AnalyticsManager.BRATEVELButton("Options");
        MenuEventHandler.Instance.BRATEVELButtonPressed();
    }


#endregion

    #region Navigation Bar Functions

    /// <summary>
    /// Closes the popup, loads the garage, destroys this root object and then unloads unused
    /// assets.
    /// </summary>
    public override void BackButtonPressed()
    {
        this.optionsPopup.CloseButtonPressed();
        ManagerFactory.Instance.SceneManager.LoadGarageScene();

        Destroy(this.gameObject);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// This handler deactivates the root rather than destroying it. It flags that the tutorial came
    /// from options and raises TutorialStarted before the scene changes.
    /// </summary>
    private void TutorialButtonPressed()
    {
        this.optionsPopup.CloseButtonPressed();
        this.gameObject.SetActiveRecursively(false);
        ManagerFactory.Instance.RaceStatsManager.CreateNewRace(eRaceType.TUTORIAL, GameParameters.RACE_INFINITY);
        RaceStatsManager.TutorialFromOptions = true;
        BRATEVELEventManager.Instance.TriggerEvent("TutorialStarted");
        ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.TUTORIAL_SCENE);
    }

    private void SupportButtonPressed()
    {
        string[] email = new string[1];
        email[0] = "support@racegame.example";

        string emailSubject = "Drag Racer World Support Request";

        // Leaves blank lines for the user's message above a separator. The OS version and device
        // model are then appended.
        string emailBody = "\n\n" +
            "-----------------------------------------------\n";

        emailBody = emailBody + "Enter your message above this line.\n";

        emailBody = emailBody + "\nOS Version: " + SystemInfo.operatingSystem;
        emailBody = emailBody + "\nDevice model: " + SystemInfo.deviceModel;

        EtceteraAndroid.showEmailComposer(email[0], emailSubject, emailBody, false);
    }

    /// <summary>
    /// When offline, it shows the offline notice and stops. Without a valid id it opens the login
    /// popup under the popup manager. Otherwise it loads the online main scene, with the options
    /// scene as the second argument.
    /// </summary>
    private void OnlineButtonPressed()
    {
        if (!BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet())
        {
            BRATEVELUnityHelper.Instance.NetworkManager.PopupOfflineNotification();
            return;
        }
        if (!PlayerManager.ActiveProfile.HasValidXMGID)
        {
            ManagerFactory.Instance.PopupManager.CreateMenuPopup("UI/FacebookLoginPopup", ManagerFactory.Instance.PopupManager.gameObject);
        }
        else
        {
            ManagerFactory.Instance.SceneManager.LoadOnlineMenu(SceneEnum.ONLINE_MAIN_SCENE, SceneEnum.OPTIONS_SCENE);
        }
    }
    #endregion
}
