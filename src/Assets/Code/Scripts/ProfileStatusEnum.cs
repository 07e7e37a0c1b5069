// What PlayerManager is doing with the active profile.
public enum ProfileStatusEnum
{
	None,
	Loading,
	Creating,
	Recovering,
	RecreatingGuest
}
