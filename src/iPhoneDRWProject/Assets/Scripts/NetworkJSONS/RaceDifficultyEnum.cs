/// <summary>
/// Difficulty of a race; the values are the difficulty bars (0 = one bar) and are cast from ints.
/// </summary>
public enum RaceDifficultyEnum
{
	eEasy,
	eMedium,
	eHard
}
