/*
 * Fills in the post-race daily challenge purchase popup when it starts. It reads the current
 * challenge's car name and discount from the daily challenge controller, looks up the car's stats
 * and computes the discounted price. It then passes these to SetLabels, which shows only the
 * button for the car's purchase currency and writes the price, car name and discount percent.
 */
using UnityEngine;
using Com.BRATEVEL.BRATEVELLib.Networking;

/// <summary>
/// used to handle post race daily challenge popup UI 
/// </summary>
public class DailyChallengePostRacePopup : MonoBehaviour 
{
    public tk2dTextMesh carNameText;
    public tk2dTextMesh percentageOff;
    public tk2dTextMesh DRPPriceText;
    public tk2dTextMesh CRPPriceText;
    public GameObject drpButton;
    public GameObject crButton;

    private void Start ()
    {
        // get the amount of money the player should be able to purchase the car for
        DailyChallengeController dailyChallengeController = ManagerFactory.Instance.DailyChallengeController;
        int carDiscount = dailyChallengeController.DailyChallengeDiscount;

        // With no current challenge only this component is removed, not its GameObject, and the
        // labels keep the text they already had.
        if (dailyChallengeController.CurrentChallenge == null)
        {
            // cant find the challenge
            Destroy(this);
            return;
        }

        string carFakeName = dailyChallengeController.CurrentChallenge.CarName;
        CarStats carStats = ManagerFactory.Instance.CarDatabase.GetCarDataModelByFakeName(carFakeName).CarStats;
        // The cast truncates toward zero: a 25 discount on a cost of 1000 gives 0.75 * 1000 = 750,
        // and 30 on 999 gives 699.3, stored as 699.
        int adjustedPrice = (int)(((100 - carDiscount) / 100.0f) * carStats.CalculateCostIfCarHigherLevelThanPlayer());

        SetLabels(carFakeName, carDiscount, adjustedPrice, carStats.PurchaseCurrencyType);
	}

    public void SetLabels (string carName, int discount, int price, BRATEVELOnlineGameProfile.eCurrencyType currencyType)
    {
        // Premium currency shows the DRP button and writes the price there; every other currency
        // type shows the CR button instead.
        if (currencyType == BRATEVELOnlineGameProfile.eCurrencyType.Premium)
        {
            crButton.SetActiveRecursively(false);
            drpButton.SetActiveRecursively(true);
            DRPPriceText.text = price.ToString();
            DRPPriceText.Commit();
        }
        else
        {
            drpButton.SetActiveRecursively(false);
            crButton.SetActiveRecursively(true);
            CRPPriceText.text = price.ToString();
            CRPPriceText.Commit();
        }

        carNameText.text = carName;
        carNameText.Commit();
        percentageOff.text = discount.ToString() + "%";
        percentageOff.Commit();
    }
}
