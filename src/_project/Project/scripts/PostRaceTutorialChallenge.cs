/*
 * Adds tutorial-challenge behaviour to the results screen for both send and receive races.
 * OverrideEnable shows the challenge-complete button, advances the next-button flow and arms the
 * component. Its public next handler works only while armed: it destroys the opponent car,
 * advances the flow and fires the invalidate event that disarms every post-race component.
 */
using Com.BRATEVEL.UIFlow;
using UnityEngine;

public class PostRaceTutorialChallenge : MonoBehaviour, INextButtonHandler, IPostRaceScript
{
    public GameObject challengeCompleteButton;
    private bool isOverrideEnabled = false;

    private void Awake()
    {
        BRATEVELEventManager.Instance.AddListener(OnInvalidatePostRaceOverrideEnabled, "InvalidatePostRaceOverrideEnable");
    }

    public bool OnInvalidatePostRaceOverrideEnabled(object obj)
    {
        isOverrideEnabled = false;
        return false;
    }

    public void OverrideEnable()
    {
        challengeCompleteButton.SetActiveRecursively(true);
        ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
        isOverrideEnabled = true;
    }
    
    public void NextButtonPressed()
    {
        if (!isOverrideEnabled)
        {
            return;
        }

        PostRaceMenuScript.DestroyOpponentCar();
        ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
        BRATEVELEventManager.Instance.TriggerEvent("InvalidatePostRaceOverrideEnable");
    }
}
