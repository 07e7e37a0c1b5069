/*
 * Holds a race's type and length, set once in the constructor and exposed read-only.
 */
using UnityEngine;

public class RaceInfo 
{
    private eRaceType raceType;
    private float raceLength;

    public RaceInfo(eRaceType type, float length)
    {
        raceType = type;
        raceLength = length;
    }

    public eRaceType RaceType
    { get { return raceType; } }

    public float RaceLength
    { get { return raceLength; } }
}
