/// <summary>
/// The post-race screen's part for one race type: PostRaceMenuScript enables the one of the race just run
/// (OverrideEnable); the "InvalidatePostRaceOverrideEnable" event turns it off again.
/// </summary>
public interface IPostRaceScript
{
	void OverrideEnable();
	bool OnInvalidatePostRaceOverrideEnabled(object obj);
}
