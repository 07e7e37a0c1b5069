/*
 * Shows an add-friend button until the UI flow activates the next button, after which only the
 * next button shows. Pressing next fires the same "RaceWallAddFriendButtonPressed" event as add
 * friend.
 */
using UnityEngine;
using Com.BRATEVEL.UIFlow;

public class RaceWallAddAFriendListItem : MonoBehaviour, INextButtonActivationHandler, INextButtonHandler
{
    #region configurable

    public GameObject nextButton;
    public GameObject addFriendButton;

    #endregion

    bool isNextButtonEnabled = false;
    
    private void OnEnable()
    {
        Update();
    }

    void Update()
    {
        // Re-applied every frame, so the two buttons always mirror the flag.
        nextButton.SetActiveRecursively(isNextButtonEnabled);
        addFriendButton.SetActiveRecursively(!isNextButtonEnabled);
    }

    void AddFriendButtonPressed()
    {
        BRATEVELEventManager.Instance.TriggerEvent("RaceWallAddFriendButtonPressed");
    }

    #region INextButtonHandler implementation

    public void NextButtonPressed()
    {
        AddFriendButtonPressed();
    }

    #endregion

    #region INextButtonActivationHandler implementation

    public void ActivateNextButton()
    {
        isNextButtonEnabled = true;
        Update();
    }

    #endregion
}
