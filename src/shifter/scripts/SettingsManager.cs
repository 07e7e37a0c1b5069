using UnityEngine;

public class SettingsManager : MonoBehaviour
{

    /// <summary>
    /// Twelve levels, indexed 0 to 11; CalculateComputerDelay maps a 0 to 1 value onto them.
    /// </summary>
    private float[] computerDelayValues = new float[]{
        GameParameters.L0_COMPUTER_DELAY,
        GameParameters.L1_COMPUTER_DELAY,
        GameParameters.L2_COMPUTER_DELAY,
        GameParameters.L3_COMPUTER_DELAY,
        GameParameters.L4_COMPUTER_DELAY,
        GameParameters.L5_COMPUTER_DELAY,
        GameParameters.L6_COMPUTER_DELAY,
        GameParameters.L7_COMPUTER_DELAY,
        GameParameters.L8_COMPUTER_DELAY,
        GameParameters.L9_COMPUTER_DELAY,
        GameParameters.L10_COMPUTER_DELAY,
        GameParameters.L11_COMPUTER_DELAY,
        };

    private float computerDelay;
	
	private float raceLength;
	
	public enum ShifterType
    {
        Easy = 0,
        Medium = 1,
    }
	/// <summary>
	/// Static, so every instance and scene shares one shifter type.
	/// </summary>
	public static ShifterType shifterType;

	// Properties Mgmt.
    public float ComputerDelay { get { return computerDelay; } }
	public float RaceLength 
	{ 
		get { return raceLength; }
		set { raceLength = value; }
	}
	
	//This function will give you the computer delay based off a scale optout of 0 to 1
	//So like 0.5 for instance will give you the value in the middle of the array
	//this is so that you don't have be aware of how long the range of values are in any given
	//array and you can get values off a normalized approach

	public float CalculateComputerDelay(float zeroToOneValue)
	{
		//Value between 1 and number of values needed
		float returnIf1 = zeroToOneValue * computerDelayValues.Length;
		//rounds 1 to 2 then subtracts 1 to turn back into array index
		int arrayIndex = Mathf.FloorToInt(returnIf1+0.5f)-1;
		//makes sure that zeroToOneValue of 1 doesn't give us an array index past the end
		if(arrayIndex >= computerDelayValues.Length)
		{
			// Only inputs of about 1.042 or more (12 * x + 0.5 >= 13) reach past the end.
			arrayIndex = computerDelayValues.Length - 1;
		}
		else if(arrayIndex < 0)
		{
			// Inputs below about 0.042, including 0 and any negative value, clamp to the first
			// level.
			arrayIndex = 0;
		}

		// Cached so ComputerDelay returns the last computed value. Example: 0.5 gives 6,
		// floor(6.5) is 6, minus 1 is index 5.
		computerDelay = computerDelayValues[arrayIndex];
		return computerDelay;
	}
	
    void Awake()
    {
        // Kept alive across scene loads so the chosen settings persist.
        DontDestroyOnLoad(gameObject);
    }
	// Use this for initialization
	void Start ()
    {
    }
}
