/*
 * Turns game moments into Swrve analytics calls on the scene's SwrveComponent. One-off actions go
 * through LogEvent as a named event with a comma-joined detail string. Running totals and yes/no
 * flags go through UserUpdate as a one-field user property. Awake loads the cached item
 * configuration and waits for either of two events to start Swrve; GetItemParams and
 * ItemsConfigurationUpdated pass that configuration on to other code. The race events share
 * raceSetup, so CreateRaceData has to run before a race for Race.Complete, Race.Rewards and
 * Race.Again to describe that race.
 */
using System;
using UnityEngine;

/// <summary>
/// Analytics manager.
/// Reports the game's events and the player's totals to Swrve, and hands out the item
/// configuration (IAPs, cars, game parameters) that Swrve sends.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
	/// <summary>
	/// Set in the inspector; every LogEvent and UserUpdate goes through it, so it must be assigned
	/// before the first event is reported.
	/// </summary>
	[SerializeField]
	private SwrveComponent swrveComponent;

	/// <summary>
	/// Text describing the last race set up, empty until the first CreateRaceData; it stays
	/// unchanged until the next CreateRaceData replaces it.
	/// </summary>
	private string raceSetup = string.Empty;

	private void Awake()
	{
		// The cached configuration is loaded here, while Swrve itself is only initialized later by
		// StartSwrve.
		SwrveWrapper.LoadCachedConfig();
		// Initialize runs each time either event fires, and it reads the active profile's SWRVID,
		// so a profile must be active by then.
		BRATEVELEventManager.Instance.AddListener(StartSwrve, "PlayerAuthenticated");
		BRATEVELEventManager.Instance.AddListener(StartSwrve, "LoadingIsDone");
	}

	private bool StartSwrve(object sender)
	{
		SwrveWrapper.Initialize(0, "SWRVE_API_KEY", PlayerManager.ActiveProfile.SWRVID, "SWRVE_PERSONAL_KEY");
		return false;
	}

	/// <summary>
	/// Add and remove go straight to SwrveWrapper's static event, so SwrveWrapper holds the
	/// handlers and subscribers must remove themselves to be released.
	/// </summary>
	public static event SwrveWrapper.ItemUpdatedDelegate ItemsConfigurationUpdated
	{
		add { SwrveWrapper.ItemsConfigurationUpdated += value; }
		remove { SwrveWrapper.ItemsConfigurationUpdated -= value; }
	}

	public SwrveComponent SwrveComponent
	{
		get
		{
			return swrveComponent;
		}
	}

	public static JSONObject GetItemParams(string itemId)
	{
		return SwrveWrapper.GetItemParams(itemId);
	}

	#region Events

	public void AddNamedEvent(string eventName)
	{
		LogEvent(eventName);
	}

	public void ScreenVisitEvent(string screenName)
	{
		LogEvent("Screen." + screenName);
	}

	public void BRATEVELButton(string screenName)
	{
		LogEvent("BRATEVEL_Button." + screenName);
	}

	public void SessionStart()
	{
		LogEvent("Session.Start");
	}

	public void SessionEnd()
	{
		LogEvent("Session.End");
	}

	public void NewAccount()
	{
		LogEvent("Account.New");
	}

	public void Online()
	{
		LogEvent("Account.Online");
	}

	public void IsOnline()
	{
		UserUpdate("Is_Online", true);
	}

	public void ConnectBRATEVELProfile(bool connected)
	{
		LogEvent("Account.Connect_Profile", connected);
	}

	public void FacebookRequest()
	{
		LogEvent("Facebook.Request");
	}

	public void FacebookLoginButton()
	{
		LogEvent("Facebook.Login");
	}

	public void CancelFacebookLogin()
	{
		LogEvent("Facebook.Login_Cancel");
	}

	public void Tutorial(eTutorialState state)
	{
		// ToString gives the enum member's name, so the event is "Tutorial." followed by that
		// name.
		Tutorial(state.ToString());
	}

	public void Tutorial(string step)
	{
		LogEvent("Tutorial." + step);
	}

	public void Tune()
	{
		LogEvent("Tune");
	}

	public void Paint(string[] parts)
	{
		LogEvent("Paint", string.Join(",", parts));
	}

	public void Upgrade(UpgradeType upgradeType, int level, int cost, bool purchased, bool isCRCost)
	{
		// Example: level 3, cost 500, purchased, CR cost gives "Upgrade.<type>" with ": 3, 500CR,
		// Purchased"; with isCRCost false the middle part becomes 500DRP.
		LogEvent("Upgrade." + upgradeType, level, cost + (isCRCost ? "CR" : "DRP"), purchased ? "Purchased" : "Not_Enough_Currency");
	}

	public void OutOfFuel()
	{
		LogEvent("Fuel.Empty");
	}

	public void GoalsCompleted(int count)
	{
		UserUpdate("Goals_Completed", count);
	}

	#endregion

	#region Races

	public void CreateRaceData(eRaceType raceType, RaceDifficultyEnum difficulty, float playerRValue, float opponentRValue)
	{
		// Example: difficulty eMedium, player R 1.5 and opponent R 2 give "<raceType>, eMedium, R
		// 1.5 vs 2".
		raceSetup = raceType + ", " + difficulty + ", R " + playerRValue + " vs " + opponentRValue;
	}

	public void CreateRaceData(eRaceType raceType, RaceDifficultyEnum difficulty, float sliderValue, float playerRValue, float opponentRValue)
	{
		CreateRaceData(raceType, difficulty, playerRValue, opponentRValue);
		// The slider variant builds the same text and appends to it, e.g. ", slider 0.3".
		raceSetup += ", slider " + sliderValue;
	}

	public void RaceComplete(RaceScript race)
	{
		// The detail is race.Result followed by the raceSetup text from the latest CreateRaceData.
		LogEvent("Race.Complete", race.Result, raceSetup);
	}

	public void EndRace(int credits, int xp)
	{
		LogEvent("Race.Rewards", credits + "CR", xp + "XP", raceSetup);
	}

	public void ResetRaceData()
	{
		LogEvent("Race.Again", raceSetup);
	}

	public void CareerModeRaceStarted()
	{
		LogEvent("Career_Mode.Race_Started");
	}

	public void CareerModeLogRaceInfo(int opponentIndex, float raceTime, bool won, int tries)
	{
		LogEvent("Career_Mode.Race", opponentIndex, raceTime, won ? "Won" : "Lost", tries);
	}

	public void DailyChallengeAccessedFrom(GameObject screen)
	{
		LogEvent("Daily_Challenge.Accessed", screen.name);
	}

	public void DailyChallengeRaceStarted()
	{
		LogEvent("Daily_Challenge.Race_Started");
	}

	public void DailyChallengeResult(bool won)
	{
		LogEvent("Daily_Challenge.Result", won ? "Won" : "Lost");
	}

	public void DailyChallengeCashIn(int discount, string carName, int dayCompleted)
	{
		LogEvent("Daily_Challenge.Cash_In", carName, discount, dayCompleted);
	}

	public void SentChallenge()
	{
		LogEvent("Challenge.Sent");
	}

	public void RejectChallenge()
	{
		LogEvent("Challenge.Rejected");
	}

	public void CompleteChallenge(bool won)
	{
		LogEvent("Challenge.Completed", won ? "Won" : "Lost");
	}

	public void TotalRaces()
	{
		DRWProfile profile = PlayerManager.ActiveProfile;
		// Sums all four win and loss counters, e.g. 3 + 2 online and 4 + 1 offline gives
		// Total_Races 10.
		UserUpdate("Total_Races", profile.OnlineWins + profile.OnlineLosses + profile.OfflineWins + profile.OfflineLosses);
	}

	public void TotalOnlineRaces()
	{
		UserUpdate("Total_Online_Races", PlayerManager.ActiveProfile.OnlineWins + PlayerManager.ActiveProfile.OnlineLosses);
	}

	public void TotalOfflineRaces()
	{
		UserUpdate("Total_Offline_Races", PlayerManager.ActiveProfile.OfflineWins + PlayerManager.ActiveProfile.OfflineLosses);
	}

	#endregion

	#region Currency and store

	public void CurrencyGiven(string currency, int amount)
	{
		LogEvent("Currency.Given", currency, amount);
	}

	public void CREarnedRace(int total)
	{
		UserUpdate("CR_Earned_Race", total);
	}

	public void CREarned()
	{
		// CR_Earned is race credits plus achievement credits, read from the active profile rather
		// than passed in.
		UserUpdate("CR_Earned", PlayerManager.ActiveProfile.CrEarnedRace + PlayerManager.ActiveProfile.CrEarnedAchievements);
	}

	public void CRCurrentAmount()
	{
		UserUpdate("CR_Current_Amount", PlayerManager.ActiveProfile.GameCredits);
	}

	public void DRPCurrentAmount()
	{
		UserUpdate("DRP_Current_Amount", PlayerManager.ActiveProfile.PremiumCredits);
	}

	public void TotalCRSpent(int total)
	{
		UserUpdate("Total_CR_Spent", total);
	}

	public void TotalDRPSpent(int total)
	{
		UserUpdate("Total_DRP_Spent", total);
	}

	public void CRPurchased(int total)
	{
		UserUpdate("Total_CR_Purchased", total);
	}

	public void TotalSessions(int total)
	{
		UserUpdate("Total_Sessions", total);
	}

	public void TotalIngameMinutes(int minutes)
	{
		UserUpdate("Total_Ingame_Minutes", minutes);
	}

	public void PlayerPaint(bool painted)
	{
		UserUpdate("Has_Painted_Car", painted);
	}

	public void PlayerTuned(bool tuned)
	{
		UserUpdate("Has_Tuned_Car", tuned);
	}

	public void NewPurchase(string itemType, string itemId, int drpPrice)
	{
		LogEvent("Store.Purchase_Attempt." + itemType, itemId, drpPrice + "DRP");
	}

	public void NewPurchase(int fuelPercentage, int drpPrice, int fuelItemIndex)
	{
		// Example: fuel item 2 costing 10 DRP for 50% gives ": 2, 10DRP, fuel 50%".
		LogEvent("Store.Purchase_Attempt.Fuel", fuelItemIndex, drpPrice + "DRP", "fuel " + fuelPercentage + "%");
	}

	public void PurchaseItem(NitrousIAP boost)
	{
		// Each IAP overload logs a quantity of 1 in lower-case currency, e.g. "1 x 20drp".
		PurchaseItem(boost.nId, "drp", boost.drp, 1);
	}

	public void PurchaseItem(CRIAP cr)
	{
		PurchaseItem(cr.crId, "drp", cr.drp, 1);
	}

	public void PurchaseItem(string item, string currency, int perItemCost, int quantity)
	{
		LogEvent("Purchase.Item", item, quantity + " x " + perItemCost + currency);
	}

	public void PurchaseSuccess()
	{
		LogEvent("Store.Purchase_Success");
	}

	public void StorePurchase()
	{
		LogEvent("Store.Purchase");
	}

	public void NewIAP(string iapId, int drp, float price, string currency)
	{
		LogEvent("IAP.Started", iapId, drp + "DRP", price + " " + currency);
	}

	public void DRPIAP(int drp)
	{
		LogEvent("IAP.Purchased", drp + "DRP");
	}

	public void CompleteDRPIAP(bool success)
	{
		LogEvent("IAP.Completed", success);
	}

	public void StarterPackDisplayed(string iapId)
	{
		LogEvent("Starter_Pack.Displayed", iapId);
	}

	public void StarterPackSelected(string iapId)
	{
		LogEvent("Starter_Pack.Selected", iapId);
	}

	public void StarterPackPurchase(string iapId, bool success)
	{
		LogEvent("Starter_Pack.Purchase", iapId, success);
	}

	public void FreeDRPDealSelected(string deal)
	{
		LogEvent("Free_DRP.Deal_Selected", deal);
	}

	public void FreeDRPOfferNotificationDisplayed()
	{
		LogEvent("Free_DRP.Offer_Displayed");
	}

	public void FreeDRPOfferNotificationPressed(float displayProbability)
	{
		LogEvent("Free_DRP.Offer_Pressed", displayProbability);
	}

	#endregion

	private void LogEvent(string eventName, params object[] values)
	{
		// Values are joined behind a colon, e.g. ("Won", 4) gives ": Won, 4"; with no values the
		// detail is an empty string.
		SwrveComponent.Swrve_NamedEvent(eventName, values.Length > 0 ? ": " + string.Join(", ", values) : string.Empty);
	}

	private void UserUpdate(string property, object value)
	{
		JSONObject update = new JSONObject(JSONObject.Type.OBJECT);
		// The value is stored as text through ToString, so true becomes "True" and 5 becomes "5";
		// a null value throws here.
		update.AddField(property, value.ToString());
		SwrveComponent.Swrve_AddUserUpdateEvent(update.ToString());
	}
}
