/*
 * Stores the outcome of one race: whether it was won, the racer's time and the racer's speed. The
 * constructor sets all three, and the properties can change them afterwards.
 */
using UnityEngine;

public class RaceResult
{
	private bool isRaceWon;
    private float racerTime;
    private float racerSpeed;	
	
	public RaceResult(bool isWon, float time, float speed)
	{
		isRaceWon = isWon;
        racerTime = time;
        racerSpeed = speed;
	}
	
	public bool IsRaceWon
	{ 
        get { return isRaceWon; } 
        set { isRaceWon = value; }
	}

    public float RacerTime
    {
        get { return racerTime;  }
        set { racerTime = value; }
    }
    
    public float RacerSpeed
    {
        get { return racerSpeed; }
        set { racerSpeed = value; }
    }
}
