/*
 * Upgrade category data; numUpgradeLevels splits each stat range per level.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeCategory
{
    public string categoryName;
    public CategoryPercentage categoryPercentage;
    public int numUpgradeLevels;
}
