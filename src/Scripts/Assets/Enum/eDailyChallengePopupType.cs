/// <summary>
/// Lists daily challenge popup kinds, from START (zero) through PURCHASE.
/// </summary>
public enum eDailyChallengePopupType {
	
	START,
	WIN,
	LOSE,
	REMINDER,
	MISSED,
	PURCHASE
}
