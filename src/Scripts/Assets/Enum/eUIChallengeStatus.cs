/// <summary>
/// Challenge statuses for display; READY is zero and thus the default.
/// </summary>
public enum eUIChallengeStatus {
	READY,
	SENT,
	RECEIVED,
	WIN,
	LOSE,
	DECLINED,
	INVALID
}
