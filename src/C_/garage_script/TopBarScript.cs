/*
 * OnEnable listens to "updateTopBarInfo" and "FuelPercentageChanged" and refreshes at once;
 * OnDisable stops listening, so a hidden bar ignores both. Each button handler passes its store
 * tab to the one registered delegate.
 */
using UnityEngine;

/// <summary>
/// The bar at the top of the garage: the player's CR, DRP, boosts and fuel, each with a button (TopBar*ButtonPressed) to its store page.
/// </summary>
public class TopBarScript : MonoBehaviour
{
	public delegate void TopBarDelegate(StoreScrollListTag storeTag);

	public tk2dTextMesh creditsLabel;
	public tk2dTextMesh premiumCreditsLabel;
	public tk2dTextMesh boostsLabel;
	public tk2dTextMesh fuelLabel;

	private TopBarDelegate topBarDelegate;

	public void RegisterTopBarDelegate(TopBarDelegate storeButtonDelegate)
	{
		// Only one delegate is kept; registering again replaces it.
		topBarDelegate = storeButtonDelegate;
	}

	private void OnEnable()
	{
		BRATEVELEventManager.Instance.AddListener(UpdateTopBarInfo, "updateTopBarInfo");
		BRATEVELEventManager.Instance.AddListener(UpdateTopBarInfo, "FuelPercentageChanged");
		// The refresh on enable covers changes made while the bar was disabled and not listening.
		UpdateTopBarInfo(null);
	}

	private void OnDisable()
	{
		BRATEVELEventManager.Instance.DetachListener(UpdateTopBarInfo, "updateTopBarInfo");
		BRATEVELEventManager.Instance.DetachListener(UpdateTopBarInfo, "FuelPercentageChanged");
	}

	private bool UpdateTopBarInfo(object sender)
	{
		DRWProfile profile = PlayerManager.ActiveProfile;
		// Without an active profile the labels keep their previous text.
		if (profile != null)
		{
			SetText(creditsLabel, profile.GameCredits.ToString());
			SetText(premiumCreditsLabel, profile.PremiumCredits.ToString());
			SetText(boostsLabel, profile.NitrousCount.ToString());
			SetText(fuelLabel, profile.FuelPercentageString);
		}
		// Returns false, so listeners after this one still get the event.
		return false;
	}

	private void SetText(tk2dTextMesh label, string text)
	{
		label.text = text;
		label.Commit();
	}

	private void TopBarCRButtonPressed()
	{
		OpenStorePage(StoreScrollListTag.CR);
	}

	private void TopBarDRPButtonPressed()
	{
		OpenStorePage(StoreScrollListTag.DRP);
	}

	private void TopBarBoostButtonPressed()
	{
		OpenStorePage(StoreScrollListTag.Boost);
	}

	private void TopBarFuelButtonPressed()
	{
		OpenStorePage(StoreScrollListTag.Fuel);
	}

	private void OpenStorePage(StoreScrollListTag storeTag)
	{
		// With no delegate registered, a button press does nothing.
		if (topBarDelegate != null)
		{
			topBarDelegate(storeTag);
		}
	}
}
