/*
 * Drives one opponent entry on the race wall and the action its next button starts. Init finds the
 * opponent's challenge in the active profile's challenge dictionary, registers this item with the
 * opponent and calls OnEnable to refresh the panels, picture, rank and friend or world markers.
 * UpdateStatus turns on the panel for the opponent's status. Once ActivateNextButton has run, it
 * also swaps the per-status buttons for a short or long next button. NextButtonPressed dispatches
 * on opponent.status to start a challenge, accept one, collect winnings or fetch the opponent's
 * cars for a direct race, and the network callbacks then update the profile, the status and the
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Com.BRATEVEL.UnityLib.Community;
using Com.BRATEVEL.UIFlow;

public class OpponentSelectEnemyItem : MonoBehaviour, IOpponentDisplay, INextButtonHandler, INextButtonActivationHandler
{
    public tk2dTextMesh playerNameMesh;
    public tk2dTextMesh playerRankMesh;
    
    public GameObject parent;
    public GameObject lostParent;
    public GameObject sentParent;
    public GameObject readyParent;
    public GameObject wonParent;
    public GameObject receivedParent;
    public GameObject declinedParent;
    
    public GameObject buttonNextShort;
    public GameObject buttonNextLong;

    public GameObject declinedRaceButton;
    public GameObject lostRaceButton;
    public GameObject readyChallengeButton;
    public GameObject receivedChallengeButton;
    public GameObject sentRaceButton;
    public GameObject wonCollectButton;
    public GameObject nudgeButton;
    public GameObject nudgeButtonSent;
    
    public MeshRenderer facebookProfilePic;
    public GameObject defaultFacebookPic;
    public GameObject worldIcon;
    public GameObject friendIcon;
    public GameObject worldText;
    public GameObject friendText;

    /// <summary>
    /// Holds the status, name, picture and rank shown here. Init sets it, and OnDestroy unregisters
    /// from it.
    /// </summary>
    public OpponentInfo opponent;

    /// <summary>
    /// The race wall that owns the loading popup and the scroll lists. Every Init call sets it
    /// again.
    /// </summary>
    private RaceWallScript opponentSelectScript;
    /// <summary>
    /// Stays null unless the opponent's challengeId is in ChallengesDict. The SENT branch of
    /// UpdateStatus, nudge, delete and collect all dereference it.
    /// </summary>
    private DRWChallenge challenge;
    /// <summary>
    /// Computed once in Init. It decides whether the friend or the world icon and text are shown.
    /// </summary>
    private bool isFriend;
    /// <summary>
    /// Stays false until ActivateNextButton. While false, UpdateStatus hides both next buttons and
    /// leaves the per-status buttons untouched.
    /// </summary>
    private bool isNextButtonEnabled;
    
    #region Public Methods

    public void Init(OpponentInfo opponent, RaceWallScript raceWallScript)
    {
        this.opponentSelectScript = raceWallScript;

        playerNameMesh.text = opponent.userName;
        playerNameMesh.Commit();

        // The challenge is only assigned when the profile holds that id. Otherwise the field keeps
        // its earlier value.
        if(opponent.challengeId != null && PlayerManager.ActiveProfile.ChallengesDict.ContainsKey(opponent.challengeId) )
        {
            this.challenge = PlayerManager.ActiveProfile.ChallengesDict[opponent.challengeId];
        }

        if (opponent != null)
        {
            this.opponent = opponent;
            this.isFriend = PlayerManager.ActiveProfile.FriendExists(opponent.userName);
            this.opponent.Subscribe(this);
            // OnEnable is called directly because Unity may already have run it before opponent
            // was set.
            this.OnEnable();
        }
    }

    /// <summary>
    /// Takes the RaceWallScript from the active scene root object.
    /// </summary>
    public void Init(OpponentInfo opponent)
    {
        Init(opponent, ManagerFactory.Instance.SceneManager.ActiveRootObject.GetComponent<RaceWallScript>());
    }
    #endregion
    private void onFail(ProfileError error, string message)
    {
        if (this == null)
        {
            return;
        }
        Debug.Log("Failed to load opponent info: " + error + ": " + message);
    }

    /// <summary>
    /// Also runs on every activation. The friend and world markers are set even without an
    /// opponent, and then isFriend is false, so the world markers show.
    /// </summary>
    public void OnEnable()
    {
        if (this.opponent != null)
        {
            this.UpdateStatus(this.opponent.status);
            UpdateOpponentDisplayInfo();
        }

        worldText.SetActiveRecursively(!this.isFriend);
        worldIcon.SetActiveRecursively(!this.isFriend);
        friendText.SetActiveRecursively(this.isFriend);
        friendIcon.SetActiveRecursively(this.isFriend);
    }

    public void UpdateOpponentDisplayInfo()
    {
        setFacebookPicture();
        setRankText();
    }

    public void OnDestroy()
    {
        if (this.opponent != null)
        {
            this.opponent.Unsubscribe(this);
        }
    }

    /// <summary>
    /// Builds a direct race against the opponent's car whose rank is closest to the player's active
    /// car RValue. Example: with an RValue of 12.5 and ranks "10", "14" and "13", the differences
    /// are 2.5, 1.5 and 0.5, so "13" is picked. Because the comparison is strict, a tie keeps the
    /// earlier item.
    /// </summary>
    private void OpponentButtonPressed()
    {



        GetGameItemListSuccessDelegate dlg = delegate(IList<GameItem> gameItems)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // the callback returns if this item was destroyed while the request was pending.
            if (this == null)
            {
                return;
            }

            float pRank = PlayerManager.ActiveProfile.GetActiveCar().CarStats.RValue;
            float minDiff = float.MaxValue;
            GameItem closestCar = null;


            foreach (GameItem gameItem in gameItems)
            {

                float newDiff = Mathf.Abs(float.Parse(gameItem.Rank) - pRank);
                if (newDiff < minDiff)
                {
                    minDiff = newDiff;
                    closestCar = gameItem;
                }
            }

            // An empty item list leaves closestCar null.
            if (closestCar == null)
            {
                Debug.LogError("DANGER WILL ROBINSON: no opponent car found!");
                opponentSelectScript.DestroyLoadingPopup();
                ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Oops!","There was an error retrieving this player's cars.");
                return;
            }

            CarListEntry e = new CarListEntry();
            e.Id = closestCar.Id;
            e.NameFake = closestCar.Name;


            // The chosen car is copied onto the opponent, and its serialized data goes into a
            // static field for the versus scene.
            opponent.itemID = e.Id;
            opponent.itemNameFake = e.NameFake;
            opponent.itemRank = float.Parse(closestCar.Rank);
            RootOnlineVsScript.OpponentSerializedData = closestCar.Data.ToString();


            // The payout is derived from the chosen car's rank. The opponent is stored as the
            // current opponent before the scene changes.
            int credits = PlayerManager.ActiveProfile.CalculateCredits(opponent.itemRank);
            PlayerManager.ActiveProfile.CurrentOpponentInfo = this.opponent;
            PlayerManager.ActiveProfile.CurrentRaceData.credits = credits;
            opponentSelectScript.DestroyLoadingPopup();
            ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.ONLINE_VS_SCENE);
            ManagerFactory.Instance.NextButtonUIFlowManager.JumpToNode(NextButtonUIFlowEnum.OnlineAI);


        };

        GameItemFailDelegate fl = delegate(GameItemError error, string message)
        {
            if (this == null)
            {
                return;
            }

            Debug.Log("Error getting game items from server" + error + ": " + message);
            ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Error", "Error retrieving opponent information from server. Please check your internetconnection or try again later.");
            opponentSelectScript.DestroyLoadingPopup();
        };
        // The popup is shown before the request, and each callback destroys it on the paths that
        // reach it.
        opponentSelectScript.ShowLoadingPopup();
        BRATEVELUnityHelper.Instance.NetworkManager.Community.GetAllGameItemsFromUserId(opponent.userName, dlg, fl);
    }

    /// <summary>
    /// Passes the challenge setup to the preview scene as string-keyed race parameters. Setting
    /// isBeingChallenged to false marks this player as the challenger.
    /// </summary>
    private void ChallengeButtonPressed()
    {
        int chalBasePay = PlayerManager.ActiveProfile.CalculateCreditsChallengeMode();

        ManagerFactory.Instance.RaceStatsManager.AddParameter("isBeingChallenged", false);
        ManagerFactory.Instance.RaceStatsManager.AddParameter("challengeOpponent", opponent);
        ManagerFactory.Instance.RaceStatsManager.AddParameter("challengeCredits", chalBasePay);
        ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.CHALLENGE_PREVIEW_SCENE);
        ManagerFactory.Instance.NextButtonUIFlowManager.JumpToNode(NextButtonUIFlowEnum.Challenge);
    }

    /// <summary>
    /// Does nothing when Init resolved no challenge. Otherwise it also passes the challenge and its
    /// car entry.
    /// </summary>
    private void AcceptChallengeButtonPressed()
    {
        if (this.challenge == null)
        {
            return;
        }    

        ManagerFactory.Instance.RaceStatsManager.AddParameter("isBeingChallenged", true);
        ManagerFactory.Instance.RaceStatsManager.AddParameter("challengeOpponent", opponent);
        ManagerFactory.Instance.RaceStatsManager.AddParameter("currentChallenge", challenge);
        ManagerFactory.Instance.RaceStatsManager.AddParameter("challengeCarEntry", challenge.CarEntry);
        ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.CHALLENGE_PREVIEW_SCENE);
        ManagerFactory.Instance.NextButtonUIFlowManager.JumpToNode(NextButtonUIFlowEnum.Challenge);
    }

    /// <summary>
    /// The nudge button is swapped for its sent state right after Nudge, without waiting for any
    /// result.
    /// </summary>
    private void NudgeButtonPressed()
    {
        this.challenge.Nudge();
        nudgeButton.SetActiveRecursively(false);
        nudgeButtonSent.SetActiveRecursively(true);
    }

    /// <summary>
    /// Cancels the challenge on the server. On success it drops the challenge from the profile and
    /// shows the entry as READY again.
    /// </summary>
    private void DeleteRacerButtonPressed()
    {


        BRATEVELCommunitySuccessDelegate dlg = delegate()
        {
            Debug.Log("Challenge deleted successfuly.");
            PlayerManager.ActiveProfile.ChallengesDict.Remove(challenge.ChallengeId);
            opponent.status = eUIChallengeStatus.READY;
            this.UpdateStatus(opponent.status);
        };

        ChallengesFailDelegate fl = delegate(ChallengesError error, string message)
        {
            Debug.Log("delete challenge error: " + error + ": " + message);
            ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Network error", "There was an error cancelling this challenge. Please check your internet connection or try again later.");
        };

        BRATEVELUnityHelper.Instance.NetworkManager.Community.CancelChallenge(this.challenge.ChallengeId, dlg, fl);
    }

    /// <summary>
    /// Closes the won challenge on the server. On success it records whether the challenge came
    /// from this player, adds the challenge credits and shows a popup while the scroll lists are
    /// disabled.
    /// </summary>
    private void CollectCreditsButtonPressed()
    {

        BRATEVELCommunitySuccessDelegate dlg = delegate ()
        {

            if (this == null)
            {
                return;
            }

            if (challenge.FromMe)
            {
                ManagerFactory.Instance.AnalyticsManager.CompleteChallenge(true);
            } else
            {
                ManagerFactory.Instance.AnalyticsManager.CompleteChallenge(false);
            }

            PlayerManager.ActiveProfile.AddBonusCredits(challenge.Credits);

            // The listener is registered before the popup is created. The popup receives the same
            // event name so it can re-enable the lists.
            BRATEVELEventManager.Instance.AddListener(EnableScrollList, "enableScrollList");
            this.opponentSelectScript.SetScrollListsEnabled(false);
            ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Congratulations!", "You've won " + challenge.Credits + "CR!", "enableScrollList");
            PlayerManager.ActiveProfile.ChallengesDict.Remove(opponent.challengeId);
            // Keeps NumChallenges equal to the dictionary count after the removal.
            PlayerManager.ActiveProfile.NumChallenges = PlayerManager.ActiveProfile.ChallengesDict.Count;
            opponent.status = eUIChallengeStatus.READY;
            this.UpdateStatus(opponent.status);
        };

        ChallengesFailDelegate fl = delegate (ChallengesError error, string message)
        {

            if (this == null)
            {
                return;
            }

            Debug.Log("Opponent Select Enemy Server Call Success");
            ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("Error", "There was an error collecting your credits. Please check your internet or try again later");
        };

        BRATEVELUnityHelper.Instance.NetworkManager.Community.CloseChallenge(this.challenge.ChallengeId, dlg, fl);
    }

    /// <summary>
    /// Runs on the popup's event, re-enables the lists and detaches itself, so it acts once per
    /// collect.
    /// </summary>
    private bool EnableScrollList(object obj)
    {
        this.opponentSelectScript.SetScrollListsEnabled(true);
        BRATEVELEventManager.Instance.DetachListener(EnableScrollList, "enableScrollList");
        return true;
    }

    /// <summary>
    /// Deactivates the shared parent recursively and then activates only the panel for the status.
    /// A status outside the six cases leaves every panel hidden.
    /// </summary>
    private void UpdateStatus(eUIChallengeStatus status)
    {

        this.parent.SetActiveRecursively(false);

        switch (status)
        {
            case eUIChallengeStatus.READY:
                this.readyParent.SetActiveRecursively(true);
                break;
            case eUIChallengeStatus.WIN:
                this.wonParent.SetActiveRecursively(true);
                break;
            case eUIChallengeStatus.LOSE:
                this.lostParent.SetActiveRecursively(true);
                break;
            case eUIChallengeStatus.SENT:
                this.sentParent.SetActiveRecursively(true);
                // The SENT case needs a resolved challenge to pick the nudge button state.
                nudgeButton.SetActiveRecursively(!challenge.HasBeenNudged);
                nudgeButtonSent.SetActiveRecursively(challenge.HasBeenNudged);
                break;
            case eUIChallengeStatus.DECLINED:
                this.declinedParent.SetActiveRecursively(true);
                break;
            case eUIChallengeStatus.RECEIVED:
                this.receivedParent.SetActiveRecursively(true);
                break;
        }

        this.buttonNextLong.SetActiveRecursively(false);
        this.buttonNextShort.SetActiveRecursively(false);


        // The six per-status buttons are hidden. SENT, LOSE and DECLINED get the short next
        // button, and every other status gets the long one.
        if (this.isNextButtonEnabled)
        {
            this.declinedRaceButton.SetActiveRecursively(false);
            this.lostRaceButton.SetActiveRecursively(false);
            this.readyChallengeButton.SetActiveRecursively(false);
            this.receivedChallengeButton.SetActiveRecursively(false);
            this.sentRaceButton.SetActiveRecursively(false);
            this.wonCollectButton.SetActiveRecursively(false);
            switch (status)
            {
                case eUIChallengeStatus.SENT:
                case eUIChallengeStatus.LOSE:
                case eUIChallengeStatus.DECLINED:
                    this.buttonNextShort.SetActiveRecursively(true);
                    break;
                default:
                    this.buttonNextLong.SetActiveRecursively(true);
                    break;
            }
        }
    }

    #region INextButtonHandler implementation
    /// <summary>
    /// READY starts a challenge, RECEIVED accepts one and WIN collects credits. SENT, LOSE and
    /// DECLINED start a direct race against the opponent's closest-ranked car, and any other status
    /// does nothing.
    /// </summary>
    public void NextButtonPressed()
    {
        switch (opponent.status)
        {
            case eUIChallengeStatus.READY:
                ChallengeButtonPressed();
                break;

            case eUIChallengeStatus.RECEIVED:
                AcceptChallengeButtonPressed();
                break;

            case eUIChallengeStatus.WIN:
                CollectCreditsButtonPressed();
                break;

            case eUIChallengeStatus.SENT:
            case eUIChallengeStatus.LOSE:
            case eUIChallengeStatus.DECLINED:
                OpponentButtonPressed();
                break;
        }
    }
    #endregion

    #region INextButtonActivationHandler implementation
    /// <summary>
    /// Sets the flag first so that the refresh swaps in a next button.
    /// </summary>
    public void ActivateNextButton()
    {
        this.isNextButtonEnabled = true;
        this.UpdateStatus(opponent.status);
    }
    #endregion


    /// <summary>
    /// Only acts once the opponent's picture texture is loaded. It then shows the texture scaled to
    /// 50 by 50 and hides the default picture.
    /// </summary>
    private void setFacebookPicture()
    {
        if (opponent.userFacebookPicTexture != null)
        {
            this.facebookProfilePic.material.mainTexture = opponent.userFacebookPicTexture;
            this.facebookProfilePic.transform.localScale = new Vector3(50f, 50f, 1f);
            defaultFacebookPic.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// An empty or null rank leaves the mesh text as it was.
    /// </summary>
    private void setRankText()
    {
        if (!string.IsNullOrEmpty(opponent.userLeaderboardRank))
        {
            playerRankMesh.text = opponent.userLeaderboardRank;
            playerRankMesh.Commit();
        }

    }
}
