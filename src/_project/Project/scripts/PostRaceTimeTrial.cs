/*
 * Adds time-trial behaviour to the results screen. OverrideEnable shows the challenge-sent button,
 * advances the next-button flow and then arms the component. A next press while armed destroys the
 * opponent car, advances the flow again and fires the invalidate event, which disarms this and the
 * other post-race components.
 */
using Com.BRATEVEL.UIFlow;
using UnityEngine;

public class PostRaceTimeTrial : MonoBehaviour, IPostRaceScript 
{
	public GameObject challengeSentButton;
    private bool isOverrideEnabled = false;

    private void Awake()
    {
        BRATEVELEventManager.Instance.AddListener(OnInvalidatePostRaceOverrideEnabled,
            "InvalidatePostRaceOverrideEnable");
    }

    public bool OnInvalidatePostRaceOverrideEnabled(object obj)
    {
        isOverrideEnabled = false;
        return false;
    }

    public void OverrideEnable()
    {
        challengeSentButton.SetActiveRecursively(true);
        ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
        isOverrideEnabled = true;
    }

    private void NextButtonPressed()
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
