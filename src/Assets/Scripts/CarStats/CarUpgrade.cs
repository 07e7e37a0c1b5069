/*
 * Describes one upgrade's stat amounts and base price. It also gives the count of UpgradeType
 * members, which sizes the per-car upgrade-level arrays.
 */
using UnityEngine;
using System;
using Com.BRATEVEL.BRATEVELLib.Networking;

[System.Serializable]
public class CarUpgrade{
    public UpgradeType upgradeType;
    public int curUpgradeLevel;
    public float hp;
    public float tq;
    public float wt;
    public int cost;
    private int costDRP;
    
    public CarUpgrade( float newHp, float newTq, float newWt, int newCost ){
        hp = newHp;
        tq = newTq;
        wt = newWt;
        cost = newCost;
    }
    
    public static int GetUpgradeCount(){
        return System.Enum.GetValues(typeof(UpgradeType)).Length;
    }
    
    public int Cost{
        get{
            // The price grows with level as cost * (1 + curUpgradeLevel^UPGRADE_COEFF), truncated
            // to int.
            return (int)(cost + cost * Mathf.Pow(curUpgradeLevel, GameParameters.UPGRADE_COEFF));
        }
    }
}
