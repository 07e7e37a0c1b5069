/*
 * Post-race handler for challenge races. Enabling it advances the next-button flow and shows the
 * challenge and friend buttons. After that, the next button removes the opponent car, advances the
 * flow again and switches off all listening post-race scripts.
 */
using Com.BRATEVEL.UIFlow;
using UnityEngine;

public class PostRaceChallenge : MonoBehaviour, IPostRaceScript
{
    public GameObject challengeCompleteButton;
    public GameObject friendButton;

	/// <summary>
	/// Cleared by the shared invalidate event.
	/// </summary>
	private bool isOverrideEnabled = false;

    private void Awake()
    {
		BRATEVELEventManager.Instance.AddListener(this.OnInvalidatePostRaceOverrideEnabled, "InvalidatePostRaceOverrideEnable");
    }
    
	public bool OnInvalidatePostRaceOverrideEnabled(object obj)
	{
		this.isOverrideEnabled = false;
		return false;
	}

    public void OverrideEnable()
    {
		ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode(NextButtonUIFlowEnum.Race_Challenge);
        this.challengeCompleteButton.SetActiveRecursively(true);
        this.friendButton.SetActiveRecursively(true);
		this.isOverrideEnabled = true;

    }

    private void NextButtonPressed()
    {
		if(!this.isOverrideEnabled){
			return;
		}

        PostRaceMenuScript.DestroyOpponentCar();
		ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
		BRATEVELEventManager.Instance.TriggerEvent("InvalidatePostRaceOverrideEnable");
    }
}
