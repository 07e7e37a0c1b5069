/*
 * Drives one opponent entry of the tutorial race wall. It shows the panel matching the opponent's
 * challenge status and, once the tutorial enables its next button, turns each press into the step
 * for that status. Init stores the wall and opponent and redraws through OnEnable.
 * NextButtonPressed either pays out a sent challenge or dispatches on status to start a challenge,
 * accept one, collect a win or clear a loss, each step advancing the tutorial's flow manager and
 * some opening popups. A single static credit award is shared by all instances and replaced
 * whenever an opponent car is generated.
 */
using Com.BRATEVEL.UIFlow;
using UnityEngine;

public class TutorialChallengeListItem : MonoBehaviour, INextButtonActivationHandler, INextButtonHandler
{
    public GameObject parent;
    public GameObject lostParent;
    public GameObject sentParent;
    public GameObject readyParent;
    public GameObject wonParent;
    public GameObject receivedParent;

    public GameObject defaultFacebookPic;

    public GameObject worldIcon;
    public GameObject worldText;

    public tk2dTextMesh playerNameMesh;
    public tk2dTextMesh playerRankMesh;

    public OpponentInfo opponent;

    public GameObject nextButton;
    public GameObject receivedButton;
    public GameObject readyButton;
    public GameObject collectButton;

    private RaceWallScript raceWallScript;
    private bool isNextButtonEnabled = false;

    /// <summary>
    /// Static, so every list item shares it. It starts at 100 and is overwritten by
    /// GenerateOpponentCar, so later popups and challenges use the last generated value.
    /// </summary>
    private static int challengeCreditAward = 100;
    private RaceDifficultyEnum curDifficulty = RaceDifficultyEnum.eEasy;

    public void Init(RaceWallScript script, eUIChallengeStatus status, OpponentInfo opponent)
    {
        raceWallScript = script;

        // A null opponent leaves the name, the stored opponent and the display unchanged.
        if(opponent != null)
        {
            playerNameMesh.text = opponent.userName;
            playerNameMesh.Commit();
        }

        if(opponent != null)
        {
            this.opponent = opponent;
            OnEnable();
        }
    }

    /// <summary>
    /// Also called from Init and ActivateNextButton, so it simply redraws from the current opponent
    /// status.
    /// </summary>
    public void OnEnable()
    {
        if(opponent != null)
        {
            UpdateStatus(opponent.status);
        }
    }

    public void NextButtonPressed()
    {
        // While the tutorial sits on the sent-challenge node, a press only pays the award,
        // whatever the opponent's status.
        if(ManagerFactory.Instance.NextButtonUIFlowManager.CurrentNodeEnum == NextButtonUIFlowEnum.RaceWall_ChallengeSent)
        {
            PlayerWonSentChallenge();
            return;
        }

        switch(opponent.status)
        {
            case eUIChallengeStatus.READY:
                ChallengeButtonPressed();
                break;
            case eUIChallengeStatus.RECEIVED:
                AcceptChallengeButtonPressed();
                break;
            case eUIChallengeStatus.WIN:
                PlayerWon();
                break;
            case eUIChallengeStatus.LOSE:
                PlayerLost();
                break;
            default:
                Debug.LogWarning("Pressing next button in an invalid tutorial challenge state.");
                break;
        }
    }

    public void ActivateNextButton()
    {
        isNextButtonEnabled = true;
        OnEnable();
    }

    private void AcceptChallengeButtonPressed()
    {
        RaceStatsManager raceStatsManager = ManagerFactory.Instance.RaceStatsManager;
        // Marks the race as a tutorial challenge received from the opponent, the reverse of
        // ChallengeButtonPressed.
        raceStatsManager.AddParameter("isBeingChallenged", true); 
        raceStatsManager.AddParameter("isTutorialChallenge", true); 
        
        raceStatsManager.AddParameter("challengeOpponent", this.opponent);

        // Generating the car also replaces the shared credit award.
        GameObject opponentCar = GenerateOpponentCar();
        ManagerFactory.Instance.CarManager.HandleSavedOpponentCar(opponentCar);

        ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.CHALLENGE_PREVIEW_SCENE);

        ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
    }

    private void PlayerWonSentChallenge()
    {
        PlayerManager.ActiveProfile.AddBonusCredits(challengeCreditAward);
        CreateCollectWinningsNotificationPopup();
    }
    
    private void PlayerWon()
    {
        // Each popup helper advances the flow before opening its popup, so with the last call one
        // press can advance it up to three times.
        PlayerManager.ActiveProfile.AddBonusCredits(challengeCreditAward);
        CreateCollectWinningsNotificationPopup();
        CreateChallengeWaitingNotificationPopup();
        // Reset to READY so the item offers a new challenge next.
        this.opponent.status = eUIChallengeStatus.READY;
        UpdateStatus(this.opponent.status);

        ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
    }

    private void PlayerLost()
    {
        this.opponent.status = eUIChallengeStatus.READY;
        UpdateStatus(this.opponent.status);

        ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
    }

    private void CreateCollectWinningsNotificationPopup()
    {
        ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
        // Passes the event name that EnableScrollList detaches from.
        ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Congratulations!", "You've won " + challengeCreditAward + "CR!", "enableScrollList");
    }

    private void CreateChallengeWaitingNotificationPopup()
    {
        NextButtonUIFlowManager flowManager = ManagerFactory.Instance.NextButtonUIFlowManager;
        // Skips both the popup and the flow step once the sent-challenge node is in the trail.
        if(flowManager.ContainsNodeInUIFlowTrail(NextButtonUIFlowEnum.RaceWall_ChallengeSent))
        {
            return;
        }
        flowManager.TransitionToNextNode();
        ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Send a Challenge", "Challenges can be sent to your friends or other online players. Send " + RaceWallScript.PRIMARY_TUTORIAL_OPPONENT_NAME + " a challenge.");
    }

    private void ChallengeButtonPressed()
    {
        RaceStatsManager raceStatsManager = ManagerFactory.Instance.RaceStatsManager;
        raceStatsManager.AddParameter("isBeingChallenged", false);
        raceStatsManager.AddParameter("isTutorialChallenge", true);
        
        raceStatsManager.AddParameter("challengeOpponent", this.opponent);
        // Passes the shared award as it stands, which may come from an earlier generated car.
        raceStatsManager.AddParameter("challengeCredits", challengeCreditAward);

        ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.CHALLENGE_PREVIEW_SCENE);

        ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode();
    }

    private GameObject GenerateOpponentCar()
    {
        float lowRange = 1f;
        // Targets 1.7 times the player's R value in the player's car class (R 100 gives 170), then
        // picks a random car from the rank that value maps to. Integer Random.Range excludes its
        // upper bound, so every list entry can be chosen, and the list must not be empty.
        float myTotalR = PlayerManager.ActiveProfile.GetActiveCar().CarStats.RValue;
        float totalRValue = myTotalR * 1.7f;

        CarDatabase cdb = ManagerFactory.Instance.CarDatabase;
        string carClass = cdb.getCarClassByRealName(PlayerManager.ActiveProfile.GetActiveCar().NameReal);
        int index = ManagerFactory.Instance.CarDatabase.CalculateCarRankIndex(totalRValue, carClass);

        System.Collections.Generic.List<string> carsByRank = cdb.getCarListByRank(carClass, index);
        int randomCar = UnityEngine.Random.Range(0, carsByRank.Count);
        GameObject go = ManagerFactory.Instance.CarManager.LoadCarByName(carsByRank[randomCar]);
        go.transform.parent = this.transform;

        //random color
        Color randomColor = new Color(UnityEngine.Random.Range(0f,1f), UnityEngine.Random.Range(0f,1f), UnityEngine.Random.Range(0f,1f));
        CarPart[] parts = go.GetComponentsInChildren<CarPart>();
        foreach (CarPart p in parts)
        {
            // Tints every sprite part with one shared random color, except parts whose parent is
            // named window or windows.
            if(p.gameObject.GetComponent<tk2dSprite>() != null && !p.transform.parent.name.Equals("window") && !p.transform.parent.name.Equals("windows"))
            {
                p.gameObject.GetComponent<tk2dSprite>().color = randomColor;
            }
        }

        //now the car data, we want to tweak to lack some wt but have better hp and torque
        CarData cd = go.GetComponent<CarData>();
        CarDataModel cdm = cdb.GetCarDataModelByRealName(carsByRank[randomCar]);
        cd.CopyData(cdm);
        CarStats stats = cd.CarStats;

        // Counts the rank steps from the chosen car's own rank to the target rank. Weight then
        // drops by a random whole number below 33 per step, so two steps remove 0 to 65.
        int numIncrementsToMiddleRank = index - stats.CarRankIndex(true, carClass);
        stats.wt = stats.baseWt - UnityEngine.Random.Range(0, numIncrementsToMiddleRank * 33);
        // Splits the target R value between hp and torque by the base hp share scaled by 0.9, with
        // torque taking the rest. hp and torque are then derived from the new weight and capped at
        // MAX_HP and MAX_TQ.
        float hpPerc = stats.baseHp / (stats.baseHp + stats.baseTq) * 0.9f;
        float tqPerc = 1 - hpPerc;
        
        float totalPR = hpPerc * totalRValue;
        float totalRC = tqPerc * totalRValue;

        stats.hp = Mathf.Min(GameParameters.MAX_HP, stats.wt * (GameParameters.CAR_RATIO_A / totalPR));
        stats.tq = Mathf.Min(GameParameters.MAX_TQ, stats.wt * (GameParameters.CAR_RATIO_B / totalRC));

        stats.accelCoefficient = stats.baseAccelCoefficient;

        //credits
        challengeCreditAward = PlayerManager.ActiveProfile.CalculateCredits(stats.RValue, curDifficulty, lowRange);

        return go;
    }

    private bool EnableScrollList(object obj)
    {
        // Detaches itself after running, so each attachment re-enables the wall's scroll lists
        // once.
        raceWallScript.SetScrollListsEnabled(true);
        BRATEVELEventManager.Instance.DetachListener(EnableScrollList, "enableScrollList");
        return true;
    }

    private void UpdateStatus(eUIChallengeStatus status)
    {
        // Hides every status panel first, so a status with no case leaves all of them hidden.
        parent.SetActiveRecursively(false);
        switch(status)
        {
            case eUIChallengeStatus.READY:
                readyParent.SetActiveRecursively(true);
                break;
            case eUIChallengeStatus.WIN:
                wonParent.SetActiveRecursively(true);
                break;
            case eUIChallengeStatus.LOSE:
                lostParent.SetActiveRecursively(true);
                break;
            case eUIChallengeStatus.SENT:
                sentParent.SetActiveRecursively(true);
                break;
            case eUIChallengeStatus.RECEIVED:
                receivedParent.SetActiveRecursively(true);
                break;
        }
        
        // When the next button is shown, the status's usual action button is hidden. LOSE and SENT
        // have no such button and log a warning.
        nextButton.SetActiveRecursively(isNextButtonEnabled);
        if(isNextButtonEnabled)
        {
            switch(status) 
            {
                case eUIChallengeStatus.RECEIVED:
                    receivedButton.SetActiveRecursively(false);
                    break;
                case eUIChallengeStatus.READY:
                    readyButton.SetActiveRecursively(false);
                    break;
                case eUIChallengeStatus.WIN:
                    collectButton.SetActiveRecursively(false);
                    break;
                default:
                    Debug.LogWarning("Something broke with the tutorial challenge.");
                    break;
            }
        }
    }
}
