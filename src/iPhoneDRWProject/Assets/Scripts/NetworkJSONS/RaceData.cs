/// <summary>
/// What the current race gave the player and how hard it was.
/// </summary>
public class RaceData
{
	public int credits;
	public int xp;
	public RaceDifficultyEnum diff;
}
