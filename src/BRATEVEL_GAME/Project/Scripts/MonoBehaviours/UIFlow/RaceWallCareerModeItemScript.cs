/*
 * Race wall entry for one career opponent. Init stores the index, sets the face sprite, the "Level
 * n" text and the opponent's name, then applies the visibility states. OnEnable shows the
 * next-opponent or previous-opponent text depending on whether the index equals the profile's
 * career progress number. It shows the challenge button until the flow activates the next button.
 * Pressing next loads that career opponent from the race wall scene and jumps the flow to its
 * Career node.
 */
using UnityEngine;
using Com.BRATEVEL.UIFlow;

public class RaceWallCareerModeItemScript : MonoBehaviour, INextButtonActivationHandler, INextButtonHandler
{
    #region configurable

    [SerializeField]
    GameObject nextButton;
    [SerializeField]
    GameObject challengeButton;
    [SerializeField]
    tk2dTextMesh racerNameText;
    [SerializeField]
    tk2dTextMesh racerLevelText;
    [SerializeField]
    tk2dSprite faceIconSprite;

    #endregion

    int index;
    bool isNextButtonEnabled;

    public void Init(int careerModeIndex)
    {
        index = careerModeIndex;
        isNextButtonEnabled = false;

        faceIconSprite.spriteId = faceIconSprite.GetSpriteIdByName(CareerModeScript.GetSpriteNameByIndex(careerModeIndex));

        racerLevelText.text = "Level " + index;
        racerLevelText.Commit();

        racerNameText.text = CareerModeScript.GetCareerModeOpponentInfo(index, "Name");
        racerNameText.Commit();
        // Called directly because Init may run while the object is already enabled, and Unity
        // would not call OnEnable again.
        OnEnable();
    }

    [SerializeField]
    GameObject previousOpponentText;
    [SerializeField]
    GameObject nextOpponentText;

    public void OnEnable()
    {
        // Index 3 with progress 3 shows the next-opponent text; any other index shows the
        // previous-opponent text.
        bool hasCompleted = (index == PlayerManager.ActiveProfile.CareerModeOpponentProgressNumber);
        previousOpponentText.SetActiveRecursively(!hasCompleted);
        nextOpponentText.SetActiveRecursively(hasCompleted);
        nextButton.SetActiveRecursively(isNextButtonEnabled);
        challengeButton.SetActiveRecursively(!isNextButtonEnabled);
    }

    #region INextButtonActivationHandler implementation

    public void ActivateNextButton()
    {
        isNextButtonEnabled = true;
        OnEnable();
    }

    #endregion

    #region INextButtonHandler implementation

    public void NextButtonPressed()
    {
        CareerButtonPressed();
    }

    #endregion

    void CareerButtonPressed()
    {
        CareerModeScript.LoadCareerOpponent(SceneEnum.RACE_WALL_SCENE, index);
        ManagerFactory.Instance.NextButtonUIFlowManager.JumpToNode(NextButtonUIFlowEnum.Career);
        OnEnable();
    }
}
