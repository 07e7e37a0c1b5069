/*
 * Post-race handler for daily challenges. Enabling it reports the result to the controller, pays
 * and shows a reward on a win, reveals the garage button and logs analytics. Its buttons remove
 * the opponent car and go to the race wall or the garage; the next button works only after
 * enabling.
 */
using Com.BRATEVEL.UIFlow;
using UnityEngine;

public class PostRaceDailyChallenge : MonoBehaviour, IPostRaceScript
{
    public tk2dTextMesh crEarned;
    public GameObject garageButton;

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
		ManagerFactory mf = ManagerFactory.Instance;
		RaceStatsManager rsm = mf.RaceStatsManager;
		bool isRaceWon = rsm.IsRaceWon;

		DailyChallengeController dcc = mf.DailyChallengeController;
		dcc.Complete(isRaceWon);

		if (isRaceWon)
		{
			// The reward scales with the day count read after Complete has run; day 3 pays three
			// times DAILY_CHALLENGE_CR_REWARD.
			int totalReward = GameParameters.DAILY_CHALLENGE_CR_REWARD * dcc.DailyChallengeDayCompleted;
			PlayerManager.ActiveProfile.AddBonusCredits(totalReward);
			this.crEarned.text = totalReward.ToString();
			this.crEarned.Commit();
		}

		this.garageButton.SetActiveRecursively(true);

		mf.AnalyticsManager.DailyChallengeResult(isRaceWon);
		this.isOverrideEnabled = true;
    }

    private void RaceWallButtonPressed()
    {
        PostRaceMenuScript.DestroyOpponentCar();
        ManagerFactory.Instance.SceneManager.LoadRaceWall();
    }

    private void GarageButtonPressed()
    {
        PostRaceMenuScript.DestroyOpponentCar();
        ManagerFactory.Instance.SceneManager.LoadGarageScene();
    }

    private void NextButtonPressed()
    {
		if(!this.isOverrideEnabled){
			return;
		}

        PostRaceMenuScript.DestroyOpponentCar();
        ManagerFactory.Instance.SceneManager.LoadRaceWall();
		// Clears the enabled flag on every listening post-race script, this one included.
		BRATEVELEventManager.Instance.TriggerEvent("InvalidatePostRaceOverrideEnable");
    }
}
