/// <summary>
/// The store's scroll lists (tabs).
/// </summary>
public enum StoreScrollListTag
{
	CR,
	DRP,
	Boost,
	Fuel,
	EarnDRP
}
