using UnityEngine;

/// <summary>
/// The stats panel of a car: power, torque and weight as numbers and bars, name, class and letter rank.
/// </summary>
public class StatsBarScript : MonoBehaviour
{
	public tk2dTextMesh hpLabel;
	public tk2dTextMesh tqLabel;
	public tk2dTextMesh wtLabel;
	public SegmentedProgressBar hpBar;
	public SegmentedProgressBar tqBar;
	public SegmentedProgressBar wtBar;
	public tk2dTextMesh carNameLabel;
	public tk2dTextMesh carClass;
	public tk2dTextMesh carLetterRank;

	/// <summary>
	/// Shows the car's current (upgraded) stats under the given name.
	/// </summary>
	public void UpdateStatsBarSerialized(CarData carData, string carName)
	{
		CarStats stats = carData.CarStats;
		SetText(hpLabel, ((int)stats.hp).ToString());
		SetText(tqLabel, ((int)stats.tq).ToString());
		SetText(wtLabel, ((int)stats.wt).ToString());
		hpBar.Value = stats.hp / stats.maxHp;
		tqBar.Value = stats.tq / stats.maxTq;
		wtBar.Value = stats.minWt / stats.wt;
		SetText(carNameLabel, carName);
		SetText(carClass, stats.carClass);
		SetText(carLetterRank, stats.LetterRank(false));
	}

	private void SetText(tk2dTextMesh label, string text)
	{
		label.text = text;
		label.Commit();
	}
}
