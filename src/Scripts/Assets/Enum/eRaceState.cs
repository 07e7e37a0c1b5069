/// <summary>
/// Race phases in declared order, STARTING (zero) through POSTEND.
/// </summary>
public enum eRaceState {
	
	STARTING,
	STARTED,
	OVER,
	POSTEND
}
