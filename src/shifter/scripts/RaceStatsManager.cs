/*
 * Keeps the current race's setup and result for other scripts to read, plus a name-keyed bag of
 * parameters. Awake creates a default tutorial race of infinite length and a lost, zeroed result,
 * so the properties have objects to read before any race ends. Start subscribes to the race won
 * and race lost events. A win records the player's time and scaled speed, and a loss records a
 * zeroed lost result. Each Create call replaces the stored object with a new one, so references
 * handed out earlier keep the old values.
 */
using UnityEngine;
using System.Collections;

public class RaceStatsManager : MonoBehaviour {

    private RaceInfo raceInfo;
	private RaceResult raceResult;	
	
    /// <summary>
    /// Hashtable indexer assignment adds or overwrites an entry, and reading a name that was never
    /// added returns null rather than failing.
    /// </summary>
    private Hashtable passedParameters = new Hashtable();
	
	public static bool TutorialFromOptions = false; 
	
	public static int playerCredits;
	
    public bool IsRaceWon
    { 
        get { return raceResult.IsRaceWon; } 

    }

    public eRaceType RaceType
    { 
        get { return raceInfo.RaceType; }
    }
	
	public float RacerSpeed
	{
		get 
        {
            if (raceResult != null)
            {
                return raceResult.RacerSpeed;
            }
            else
            {
                Debug.LogWarning("RACER SPEED INVALID");
                return Mathf.Infinity;
            }
		}
	}

    public float RacerTime
    {
        get
        {
            if (raceResult != null)
            {
                return raceResult.RacerTime;
            }
            else
            {
                Debug.LogWarning("RACER TIME INVALID");
                return Mathf.Infinity;
            }
        }
    }
    public RaceInfo CreateNewRace(eRaceType type, float length)
    {
        if (raceInfo != null)
        {
            raceInfo = null;
        }
        raceInfo = new RaceInfo(type, length);
        return raceInfo;
    }
	
    public RaceResult CreateRaceResult(bool isWon, float time, float speed)
	{
		if (raceResult != null)
		{
			raceResult = null;
        }
        raceResult = new RaceResult(isWon, time, speed);
		return raceResult;
	}
	
    public void AddParameter(string name, object parameter)
    {
        passedParameters[name] = parameter;
    }

    public object GetParameter(string name)
    {
        return passedParameters[name];
    }

    /// <summary>
    /// Sets the value to null but leaves the key in the table, so GetParameter then returns null,
    /// just as for a key never added.
    /// </summary>
    public void ClearParameter(string name)
    {
        passedParameters[name] = null;
    }

    // Initialization
    void Awake()
    {
        CreateNewRace(eRaceType.TUTORIAL, GameParameters.RACE_INFINITY);
        CreateRaceResult(false, 0, 0);
    }

    void Start ()
    { 
        BRATEVELEventManager.Instance.AddListener(raceWon, "raceWonEvent");
        BRATEVELEventManager.Instance.AddListener(raceLost, "raceLostEvent");
    }

    void OnDestroy()
    {
        BRATEVELEventManager.Instance.DetachListener(raceWon,"raceWonEvent");
        BRATEVELEventManager.Instance.DetachListener(raceLost,"raceLostEvent");
    }

    bool raceWon(object sender)
    {
        RaceScript script = (RaceScript)sender;
        // Speed is stored already scaled: the player's raw velocity times SPEED_MULTIPLIER.
        CreateRaceResult(true, script.PlayerScript.RacerT, script.PlayerScript.RacerVelocity * GameParameters.SPEED_MULTIPLIER);
        return false;
    }

    bool raceLost(object sender)
    {
        CreateRaceResult(false, 0, 0);
        return false; 
    }
}
