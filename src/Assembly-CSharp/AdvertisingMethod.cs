/// <summary>
/// Where free DRP were earned. TAPJOY is the same method as Tapjoy under its other name.
/// </summary>
public enum AdvertisingMethod
{
	Tapjoy,
	TAPJOY = Tapjoy,
	SponsorPay,
	FacebookLike,
	TwitterFollow,
	YoutubeSubscribe
}
