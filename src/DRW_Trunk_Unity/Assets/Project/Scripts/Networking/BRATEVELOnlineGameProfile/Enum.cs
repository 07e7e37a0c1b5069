/*
 * Declares three enums nested in an abstract partial profile class: account type, currency type
 * and sorting order.
 */
namespace Com.BRATEVEL.BRATEVELLib.Networking
{
	public abstract partial class BRATEVELOnlineGameProfile {
	public enum AccountTypeEnum {
		eGuest, 
		eReal
	}
	
	public enum eCurrencyType {
		Regular = 0,
		Premium = 1
	}
	
	public enum SortingOrderEnum {
		eAscending = 0,
		eDescending = 1
	}
	}
}
