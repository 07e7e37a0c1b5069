/*
 * Runs the start-light countdown. Update adds scaled frame time, and as the total passes 20, 40,
 * 60, 80 and 100 percent of startTime, it turns on the first red, second red, first yellow and
 * second yellow lights, then the green one. Each step fires only from the state just before it, so
 * the lights go on in that fixed order and each only once. After each change the registered
 * delegate receives the new state, and CurrentState lets other scripts poll it.
 */
using UnityEngine;

public class StartLightScript : MonoBehaviour {

    public tk2dSprite greenLightOn;
    public tk2dSprite greenLightOff;
    public tk2dSprite redLight1On;
    public tk2dSprite redLight1Off;
    public tk2dSprite redLight2On;
    public tk2dSprite redLight2Off;
    public tk2dSprite yellowLight1On;
    public tk2dSprite yellowLight1Off;
    public tk2dSprite yellowLight2On;
    public tk2dSprite yellowLight2Off;
    protected StartLightDelegate startLightDelegate;
    
    /// <summary>
    /// With 4 seconds, the steps fall at 0.8, 1.6, 2.4 and 3.2 seconds, and green comes once the
    /// time passes 4 seconds.
    /// </summary>
    private float startTime = 4;
    private float time = 0;
    private LightsState currentState;

    public LightsState CurrentState
    {
        get
        {
            return currentState;
        }
    }

    /// <summary>
    /// Holds a single delegate, so registering again replaces the previous one rather than adding
    /// to it.
    /// </summary>
    public void RegisterStartLightDelegate(StartLightDelegate del)
    {
        startLightDelegate = del;
    }

	// Use this for initialization
	void Awake () 
	{
        //turn  off all visuals
        greenLightOn.gameObject.active = false;
        // Only the On sprites are hidden here; the Off sprites are left as they are.
        redLight1On.gameObject.active = false;
        redLight2On.gameObject.active = false;
        yellowLight1On.gameObject.active = false;
        yellowLight2On.gameObject.active = false;
	}

    void Start()
    {
        currentState = LightsState.LIGHTS_OFF;
    }
	
	// Update is called once per frame
	void Update () {
        // Time.deltaTime is scaled, so the countdown stands still while Time.timeScale is 0.
        time += Time.deltaTime;
        // Bands are checked from the latest down, so only the branch for the current time range
        // runs in a given frame.
        if (time > startTime)
        {
            if (currentState == LightsState.SECOND_YELLOW_ON)
            {
                greenLightOn.gameObject.active = true;
                currentState = LightsState.GREEN_ON;
                PlaySound();
            }
        }
        else if (time > startTime * 0.8f)
        {
            if(currentState == LightsState.FIRST_YELLOW_ON)
            {
                yellowLight2On.gameObject.active = true;
                currentState = LightsState.SECOND_YELLOW_ON;
                PlaySound();
            }
        }
        else if (time > startTime * 0.6f)
        {
            if(currentState == LightsState.SECOND_RED_ON)
            {
                yellowLight1On.gameObject.active = true;
                currentState = LightsState.FIRST_YELLOW_ON;
                PlaySound();
            }
        }
        else if (time > startTime * 0.4f)
        {
            if (currentState == LightsState.FIRST_RED_ON)
            {
                // turn on Second Red
                redLight2On.gameObject.active = true;
                currentState = LightsState.SECOND_RED_ON;
                PlaySound();
            }
        }
        else if (time > startTime * 0.2f)
        {
            if (currentState == LightsState.LIGHTS_OFF)
            {
                //turn on First Red
                redLight1On.gameObject.active = true;
                currentState = LightsState.FIRST_RED_ON;
                PlaySound();
            }
        }
	}

    private void PlaySound()
    {
        if (startLightDelegate != null)
        {
            startLightDelegate.Invoke(currentState);
        }
    }

    public delegate void StartLightDelegate(LightsState state);
}
