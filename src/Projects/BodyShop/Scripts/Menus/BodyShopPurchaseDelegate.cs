/// <summary>
/// Asks for a body shop purchase of price in currency; returns whether it went through.
/// </summary>
public delegate bool BodyShopPurchaseDelegate(int price, Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile.eCurrencyType currency, string itemName);
