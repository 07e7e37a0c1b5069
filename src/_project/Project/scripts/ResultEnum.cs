/// <summary>
/// Result of a race posted to the leaderboards.
/// </summary>
public enum ResultEnum
{
	eWin
}
