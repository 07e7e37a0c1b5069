/// <summary>
/// Race result kinds; NONE is zero and thus the default value.
/// </summary>
public enum eRaceResult {

	NONE,
	WON_RACE,
	LOST_RACE,
	TIME_TRIAL,
	CHALLENGE
}
