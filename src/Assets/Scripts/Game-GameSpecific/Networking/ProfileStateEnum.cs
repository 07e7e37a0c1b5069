// Where the player stands when the game starts (BRATEVELNetworkManager).
public enum ProfileStateEnum
{
	NewPlayer,
	FirstTimeOnline,
	ReturningPlayer,
	OfflineNewPlayer,
	OfflineReturningPlayer
}
