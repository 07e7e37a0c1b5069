/*
 * Race wall entry for the daily challenge. On enable, it fills in the challenge car name and the
 * completed-day count, sets the challenge or next button and refreshes the countdown. If the
 * countdown reads "0:00:00", it asks the controller for a new challenge from the server. Update
 * refreshes the timer every frame through the controller. Pressing next or challenge requests the
 * challenge with both flags true.
 */
using UnityEngine;
using Com.BRATEVEL.UIFlow;
using System.Collections;

public class RaceWallDailyChallengeItemScript : MonoBehaviour, INextButtonActivationHandler, INextButtonHandler
{
    [SerializeField]
    tk2dTextMesh carNameText;
    [SerializeField]
    tk2dTextMesh dayText;
    [SerializeField]
    tk2dTextMesh dayCounter1;
    [SerializeField]
    tk2dTextMesh dayCounter2;
    [SerializeField]
    tk2dTextMesh timerText;

    [SerializeField]
    GameObject nextButton;
    [SerializeField]
    GameObject challengeButton;

    bool isNextButtonEnabled;

    private void OnEnable()
    {
        DailyChallengeController dailyChallengeController = ManagerFactory.Instance.DailyChallengeController;
        // With no current challenge, the texts, buttons and timer are left as they were.
        if (dailyChallengeController.CurrentChallenge == null) return;
        carNameText.text = dailyChallengeController.CurrentChallenge.CarName;
        carNameText.Commit();

        string dayString = dailyChallengeController.DailyChallengeDayCompleted.ToString();
        dayText.text = "Day " + dayString;
        dayCounter1.text = dayString;
        dayCounter2.text = dayString;

        dayText.Commit();
        dayCounter1.Commit();
        dayCounter2.Commit();

        SetButtonStates();

        // Button states are applied now and again one frame later through WaitAFrame.
        StartCoroutine(WaitAFrame());

        // Refreshes timerText before the zero check below, so the check reads the current
        // countdown.
        Update();

        if (timerText.text.Equals("0:00:00")) ManagerFactory.Instance.DailyChallengeController.GetDailyChallengeFromServer(gameObject, false, false);
    }

    void Update()
    {
        DailyChallengeController dailyChallengeController = ManagerFactory.Instance.DailyChallengeController;

        dailyChallengeController.UpdateDailyChallengeTimer(timerText, null);
    }

    private IEnumerator WaitAFrame()
    {
        yield return null;
        SetButtonStates();
    }

    void SetButtonStates()
    {
        challengeButton.SetActiveRecursively(!isNextButtonEnabled);
        nextButton.SetActiveRecursively(isNextButtonEnabled);
    }

    #region INextButtonActivationHandler implementation

    public void ActivateNextButton()
    {
        isNextButtonEnabled = true;
        // Rerunning OnEnable refreshes the buttons, restarts the one-frame wait and may request
        // the server again if the timer is at zero.
        OnEnable();
    }

    #endregion

    #region INextButtonHandler implementation

    public void NextButtonPressed()
    {
        DailyChallengeButtonPressed();
    }

    #endregion

    void DailyChallengeButtonPressed()
    {
        ManagerFactory.Instance.DailyChallengeController.GetDailyChallengeFromServer(gameObject, true, true);
    }
}
