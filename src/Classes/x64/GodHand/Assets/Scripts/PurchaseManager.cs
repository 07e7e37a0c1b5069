/*
 * Checks and spends a player's currency. Regular prices are compared with GameCredits and every
 * other currency type with PremiumCredits.
 */
using UnityEngine;

using Com.BRATEVEL.BRATEVELLib.Networking;

public class PurchaseManager : MonoBehaviour {

	private GameObject popup;
	
	// Use this for initialization
	void Start () {
	}
	
	// returns false if not enough currency, true if it has enough
	public bool TryPurchase(int price, BRATEVELOnlineGameProfile.eCurrencyType curType)
	{
		return CanRemoveCredits(price, curType);
	}
	
	/// <summary>
	/// Deducts the price only after the balance check succeeds, and reports the result of that
	/// check.
	/// </summary>
	public bool TryAndDoPurchase(int price, BRATEVELOnlineGameProfile.eCurrencyType curType)
	{
		bool hasEnoughCurrency = CanRemoveCredits(price, curType);
		if (hasEnoughCurrency)
		    PlayerManager.ActiveProfile.RemoveCredits(price, curType);
		return hasEnoughCurrency;
	}
	
	public bool IsPurchasable(int price, BRATEVELOnlineGameProfile.eCurrencyType curType)
	{
		return CanRemoveCredits(price, curType);
	}
	
	/// <summary>
	/// A price equal to the balance passes: with a price of 100 and GameCredits of 100, the result
	/// is true.
	/// </summary>
	private bool CanRemoveCredits(int price, BRATEVELOnlineGameProfile.eCurrencyType currencyType)
	{
		if (currencyType.Equals(BRATEVELOnlineGameProfile.eCurrencyType.Regular))
		{
			if (price > PlayerManager.ActiveProfile.GameCredits)
			    return false;
		}
		else
		{
			if (price > PlayerManager.ActiveProfile.PremiumCredits)
			    return false;			
		}
		return true;
	}
}
