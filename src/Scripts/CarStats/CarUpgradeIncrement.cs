/*
 * Carries the hp, tq, wt and acceleration amounts that CarStats.ApplyUpgrade adds to a car's
 * current stats.
 */
using UnityEngine;

public class UpgradeIncrement
{
    public float hpIncrement;
    public float tqIncrement;
    public float wtIncrement;
    public float acIncrement;

    public UpgradeIncrement(float hp, float tq, float wt, float ac)
    {
        hpIncrement = hp;
        tqIncrement = tq;
        wtIncrement = wt;
        acIncrement = ac;
    }
}
