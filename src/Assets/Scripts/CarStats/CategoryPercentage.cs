/*
 * Per-category upgrade data: hp, tq, wt and ac are percentages (50 means half) that CarStats
 * divides by 100, and cost is the base price used by GetCost.
 */
using UnityEngine;

[System.Serializable]
public class CategoryPercentage{
    public UpgradeType upgradeType;
    public int curUpgradeLevel;
    public float hp;
    public float tq;
    public float wt;
    public float ac;
    public int cost;
    private int costDRP;

    public CategoryPercentage(){
    }
    
    /* The cost upgrade grows with the upgrade level.
     * Once it crosses GameParameters.UPGRADE_DRP_LEVEL it will become DRP .
     */
    public int GetCost(int curUpgradeLevel){
        int result = (int)(cost + cost * Mathf.Pow(curUpgradeLevel, GameParameters.UPGRADE_COEFF));
        if ( IsDRPCost(curUpgradeLevel) ){
            // At or past the UPGRADE_DRP_LEVEL threshold, the price is scaled to a tenth times
            // DRP_UPGRADE_COEFF and truncated; for example, 500 becomes 50 * DRP_UPGRADE_COEFF.
            return (int)(result * 0.1f * GameParameters.DRP_UPGRADE_COEFF);
        } else {
            return result;
        }
    }
    public bool IsDRPCost(int curUpgradeLevel){
        return (curUpgradeLevel >= GameParameters.UPGRADE_DRP_LEVEL);
    }
}
