/*
 * Shows a Facebook connect button until the flow activates the next button. Pressing either one
 * triggers the connect flow. When online, it opens the login popup with automatic login, and a
 * successful login fires "RefreshRaceWallFacebookLogin". When offline, the network manager shows
 * its offline notice instead.
 */
using UnityEngine;
using Com.BRATEVEL.UIFlow;

public class RaceWallChallengeYourFriendsListItem : MonoBehaviour, INextButtonActivationHandler, INextButtonHandler
{
    bool isNextButtonEnabled = false;

    #region configurable

    public GameObject nextButton;
    public GameObject fbConnectButton;

    #endregion

    static FacebookLoginPopup.LoginCallback fw;

    private void OnEnable()
    {
        nextButton.SetActiveRecursively(isNextButtonEnabled);
        fbConnectButton.SetActiveRecursively(!isNextButtonEnabled);
    }

    void FBConnectButtonPressed()
    {
        if (BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet())
        {
            FacebookLoginPopup.IsAutomaticLogin = true;
            ManagerFactory.Instance.PopupManager.CreateFacebookLoginPopup(ManagerFactory.Instance.PopupManager.gameObject, (bool didLogin) =>
    		{
                if (didLogin)
                {
                    BRATEVELEventManager.Instance.TriggerEvent("RefreshRaceWallFacebookLogin");
                }
            });
        }
        else
        {
            BRATEVELUnityHelper.Instance.NetworkManager.PopupOfflineNotification();
        }
    }

    #region INextButtonHandler implementation

    public void NextButtonPressed()
    {
        FBConnectButtonPressed();
    }

    #endregion

    #region INextButtonActivationHandler implementation

    public void ActivateNextButton()
    {
        isNextButtonEnabled = true;
        // OnEnable is reused here to refresh which button is visible.
        OnEnable();
    }

    #endregion
}
