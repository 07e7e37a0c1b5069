/*
 * Adds online-race behaviour to the results screen. PostRaceMenuScript calls OverrideEnable, which
 * shows race-again only while the friend button is inactive, arms this component and moves the
 * next-button flow to Race_OnlineAI. A later next press, only while armed, destroys the opponent
 * car, advances the flow and fires the invalidate event, which disarms this and the sibling
 * components.
 */
using Com.BRATEVEL.UIFlow;
using UnityEngine;

public class PostRaceOnline : MonoBehaviour, IPostRaceScript
{
	public GameObject raceAgainButton;
	public GameObject friendButton;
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
		// Reads the friend button's own active flag at the moment OverrideEnable is called.
		if(friendButton.active)
		{
			raceAgainButton.SetActiveRecursively(false);
		}
		else
		{
			raceAgainButton.SetActiveRecursively(true);
		}
        isOverrideEnabled = true;
        ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode(NextButtonUIFlowEnum.Race_OnlineAI);        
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
