/*
 * Drives the main-menu daily challenge popup. Start fills the day counters and subscribes three
 * button-event handlers, which OnDestroy detaches by the same names, while Update refreshes the
 * countdown each frame through the daily challenge controller. The OK handler starts a daily
 * challenge race. The post-race OK handler prices the challenge car at the discount and opens
 * either a purchase confirmation or a buy-more-currency popup.
 */
using UnityEngine;
using Com.BRATEVEL.BRATEVELLib.Networking;

/// <summary>
/// Used to handle main menu daily challenge popup
/// </summary>
public class DailyChallengePopup : MonoBehaviour
{
    public Transform CarPositionTransform;
    public SpriteText popupMessageText;
    public tk2dTextMesh timerText;
    public tk2dButton okButton;
    public tk2dTextMesh topDayText;
    public tk2dTextMesh botDayText;
    public GameObject blackBacking;
    public SegmentedProgressBar timeProgressBar;

    private void Start()
    {
        // update the daily challenge text
        DailyChallengeController dailyChallengeController = ManagerFactory.Instance.DailyChallengeController;

        // Both day labels are optional. When today's challenge is complete the bottom label shows
        // the next day, so with 3 days completed the labels read 3 and 4; otherwise the bottom
        // label's parent is hidden.
        if (topDayText != null && botDayText != null)
        {
            topDayText.text = dailyChallengeController.DailyChallengeDayCompleted.ToString();
            topDayText.Commit();

            if (dailyChallengeController.IsTodaysChallengeComplete)
            {
                botDayText.text = (dailyChallengeController.DailyChallengeDayCompleted + 1).ToString();
                botDayText.Commit();
            }
            else
            {
                botDayText.transform.parent.gameObject.SetActiveRecursively(false);
            }
        }

        BRATEVELEventManager.Instance.AddListener(DailyChallengeOkPressed, "DailyChallengeOkPressed");
        BRATEVELEventManager.Instance.AddListener(DailyChallengeCancelPressed, "DailyChallengeCancelPressed");
        BRATEVELEventManager.Instance.AddListener(DailyChallengePostRaceOkPressed, "DailyChallengePostRaceOkPressed");
    }

    private void OnDestroy()
    {
        BRATEVELEventManager.Instance.DetachListener(DailyChallengeOkPressed, "DailyChallengeOkPressed");
        BRATEVELEventManager.Instance.DetachListener(DailyChallengeCancelPressed, "DailyChallengeCancelPressed");
        BRATEVELEventManager.Instance.DetachListener(DailyChallengePostRaceOkPressed, "DailyChallengePostRaceOkPressed");
    }

    private void Update()
    {
        // keep the timer updated
        ManagerFactory.Instance.DailyChallengeController.UpdateDailyChallengeTimer(timerText, timeProgressBar);
    }

    // daily challange takes you to race immediatly
    private bool DailyChallengeOkPressed (object sender)
    {
        ManagerFactory factory = ManagerFactory.Instance;
        // The race is created with the daily challenge type and the RACE_400M distance before the
        // race scene is loaded.
        factory.RaceStatsManager.CreateNewRace(eRaceType.DAILY_CHALLENGE , GameParameters.RACE_400M);
        factory.AnalyticsManager.DailyChallengeAccessedFrom(gameObject);
        factory.SceneManager.LoadRandomRaceScene();

        return false;
    }

    // disabled while waiting for res
    public void SetOkButton (bool isEnabled)
    {
        // The same flag sets the button's disabled state and the backing's active state. Either
        // reference may be unassigned, and it is then left alone.
        if (okButton != null)
        {
            okButton.ButtonDisabled = isEnabled;
        }

        if (blackBacking != null)
        {
            blackBacking.active = isEnabled;
        }
    }

    private bool DailyChallengeCancelPressed(object sender)
    {
        return false;
    }

    // takes the player to the purchase popup after winning the daily challenge
    private bool DailyChallengePostRaceOkPressed(object sender)
    {
        // get the amount of money the player should be able to purchase the car for 
        DailyChallengeController dailyChallengeController = ManagerFactory.Instance.DailyChallengeController;
        DailyChallenge challenge = dailyChallengeController.CurrentChallenge;

        string carFakeName = challenge.CarName;
        CarStats carStats = ManagerFactory.Instance.CarDatabase.GetCarDataModelByFakeName(carFakeName).CarStats;
        // FloorToInt rounds down, so a 30 discount on 999 gives floor(699.3) = 699. The price is
        // stored in curCost before the purchase check.
        int adjustedPrice = Mathf.FloorToInt(((100 - dailyChallengeController.DailyChallengeDiscount) / 100.0f) * carStats.CalculateCostIfCarHigherLevelThanPlayer());

        dailyChallengeController.curCost = adjustedPrice;

        // TryPurchase's result chooses the path: true opens a confirmation naming the price, and
        // false opens a buy-more popup for the car's currency.
        if (ManagerFactory.Instance.PurchaseManager.TryPurchase(adjustedPrice, carStats.PurchaseCurrencyType))
        {
            // Regular currency is labelled CR and every other type DRP, so 699 in regular currency
            // reads "699CR".
            string currencyName = carStats.PurchaseCurrencyType == BRATEVELOnlineGameProfile.eCurrencyType.Regular ? "CR" : "DRP";
            string message = "Would you like to purchase " + carFakeName + " for " + adjustedPrice + currencyName + "?";
            ManagerFactory.Instance.PopupManager.CreateDailyChallengePopup(eDailyChallengePopupType.PURCHASE, challenge, message, "OK", "Cancel", "PurchaseCarAcceptedDailyChallenge", string.Empty);
        }
        else
        {
            // The player does not have the required funds.
            if (carStats.PurchaseCurrencyType == BRATEVELOnlineGameProfile.eCurrencyType.Premium)
            {
                // Player neeeds more drp
                ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreDRP(carFakeName, "BuyMoreDRPDailyChallenge", string.Empty);
            }
            else
            {
                // The player does not have enough funds. Start the In-app purchase of cr process
                ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreCR(carFakeName, "BuyMoreCRDailyChallenge", string.Empty);
            }
        }
        // Each event handler in this class returns false, whichever path it took.
        return false;
    }
}
