/// <summary>
/// Names of BRATEVELEventManager events.
/// </summary>
public static class BRATEVELEvents
{
	public const string OfflineRaceStarted = "OfflineRaceStarted";
}
