using UnityEngine;

/// <summary>
/// Upgrade database.
/// Holds the upgrade categories (cost, stat gains and number of levels of each upgrade type).
/// </summary>
public class UpgradeDatabase : MonoBehaviour
{
	public UpgradeCategory[] upgradeCategories;

	public UpgradeCategory GetUpgradeCategory(UpgradeType upgradeType)
	{
		foreach (UpgradeCategory category in upgradeCategories)
		{
			if (category.categoryPercentage.upgradeType == upgradeType)
			{
				return category;
			}
		}
		return null;
	}
}
