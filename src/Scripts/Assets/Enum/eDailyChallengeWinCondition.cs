/// <summary>
/// Two daily challenge win conditions; BEAT_TIME is zero, the default.
/// </summary>
public enum eDailyChallengeWinCondition {
	
	BEAT_TIME,
	WIN_RACE
}
