/// <summary>
/// Server-side challenge statuses; PENDING is zero and thus the default.
/// </summary>
public enum eServerChallengeStatus {
	PENDING,
	ACCEPTED,
	CHALLENGER_WON,
	CHALLENGEE_WON,
	INVALID
}
