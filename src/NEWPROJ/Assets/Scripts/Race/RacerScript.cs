using UnityEngine;
using System.Collections;

// This script will control the dynamic variables of the players during the race. Each playerSprite/opponentSprite prefab
// will have an instance of this script attached to it: the difference between playerSprite and opponentSprite is the "tag"
// attached to the script.

public class RacerScript : MonoBehaviour
{
    public enum RaceStartType { BurnOut, Okay, Good, Perfect };
    
    private RacePhysicsScript racePhysicsScript;
    
    // Time related variables
    private float totalTime;

    // Gear related variables
    private int gear;
    private int maxGear;

    private bool isGasPressed;
    private bool streetRace;

    private float y;

    // NOS Related Variables
    public float nos;
    public int nos_slope;
    private bool isNosEnabled = true;
    private bool isNosPressed;
    private bool isNosUsed;
    public float nosDelay;
    private float nosCounter;

    // Player related variables
    private bool isBurnout;
    private bool isWheelie;

    private RaceStartType raceStartBonus;

    // Distance, velocity and other variables related to the advancement of the car in the scene
    private float racerDistance;
    private float prevD;
    private float racerVelocity;
    private float racerAcceleration;
    private float racerT;
    private float wheelieAngle;

    // Bounce Angle of the car on the dragstrip
    private float bounceAngle;

    // Timer to control the duration of Wheelie and Burnout phases 
    private float bt;

    // Speedometer Variables
    private float rpm;
    private float bonusAccel;
    private float bonusAccelTime;

    private float realStartTime;

    // Private variables for tracking
    private float NOS_MAX_AMOUNT;
    private float NOS_SLOPE;
    
    ArrayList gasPressed;
    ArrayList gasReleased;
    ArrayList gearShiftedTo;
    ArrayList gearShiftedTime;

    //------------------------------------------------------------------------------------------------

    public float TotalTime
    {
        get
        {
            return totalTime;
        }
    }

    public int Gear
    {
        get
        {
            return gear;
        }
    }

    public bool IsGasPressed
    {
        get
        {
            return isGasPressed;
        }
        set
        {
            isGasPressed = value;
        }
    }

    public bool StreetRace
    {
        get
        {
            return streetRace;
        }
        set
        {
            streetRace = value;
        }
    }

    public float Y
    {
        get
        {
            return y;
        }
        set
        {
            y = value;
        }
    }

    public float NOS
    {
        get
        {
            return nos;
        }
        set
        {
            nos = value;
        }
    }

    public bool IsNosPressed
    {
        get
        {
            return isNosPressed;
        }
    }

    public bool IsNosUsed
    {
        get
        {
            return isNosUsed;
        }
        set
        {
            isNosUsed = value;
        }
    }

    public float NosDelay
    {
        get
        {
            return nosDelay;
        }
    }

    public RaceStartType RaceStartBonus
    {
        get
        {
            return raceStartBonus;
        }
    }

    public float RacerDistance
    {
        get
        {
            return racerDistance;
        }
        set
        {
            racerDistance = value;
        }
    }

    public float RacerVelocity
    {
        get
        {
            return racerVelocity;
        }

        set
        {
            racerVelocity = value;
        }
    }

    // Timer counting since the car started moving to the XXXm
    public float RacerT
    {
        get
        {
            return racerT;
        }
    }

    public float WheelieAngle
    {
        get
        {
            return wheelieAngle;
        }
    }

    public float BounceAngle
    {
        get
        {
            return bounceAngle;
        }
    }

    public float RPM
    {
        get
        {
            return rpm;
        }
        set
        {
            rpm = value;
        }
    }

    public float BonusAccel
    {
        get
        {
            return bonusAccel;
        }
        set
        {
            bonusAccel = value;
        }
    }

    public float BonusAccelTime
    {
        get
        {
            return bonusAccelTime;
        }
        set
        {
            bonusAccelTime = value;
        }
    }

    public bool IsNosEnabled
    {
        get
        {
            return isNosEnabled;
        }
        set
        {
            isNosEnabled = value;
        }
    }

    public float RealStartTime
    {
        get
        {
            return realStartTime;
        }
        set
        {
            realStartTime = value;
        }
    }

    public void Init()
    {
        // Physics Script
        racePhysicsScript = gameObject.GetComponent<RacePhysicsScript>();        

        gear = 1;
        maxGear = GameParameters.NUM_GEARS;
        racerDistance = 0;
        racerVelocity = 0;
        racerT = 0;
        wheelieAngle = 0;
        bounceAngle = 0;
        streetRace = true;
        gasPressed = new ArrayList();
        gasReleased = new ArrayList();
        gearShiftedTo = new ArrayList();
        gearShiftedTime = new ArrayList();
        totalTime = 0;
        isWheelie = false;
        isBurnout = false;
        isNosPressed = false;
        isNosUsed = false;

        NOS_MAX_AMOUNT = nos;
        NOS_SLOPE = nos_slope;

        // Notify others that the opponentSprite prefab has been instantiated
        if (gameObject.tag.Equals("opponentSprite"))
        {
            BRATEVELEventManager.Instance.TriggerEvent("opponentCreated", gameObject.transform);
        }
    }

    private void Update()
    {
    }

    // Update method is responsible for updating the key variables such as: distance, velocity, time, etc
    public void update()
    {
        // Update RPM value
        rpm = racePhysicsScript.getRPM(racerVelocity, gear);

        // Acceleration is calculated on a per-second basis, so multipling it by Time.deltaTime will
        // take a lot of this acceleration out of the equation
        racerAcceleration = (racePhysicsScript.getAccel(gear, racerVelocity, isGasPressed, isNosPressed) * Time.deltaTime);

        // Bonus status of the player. Before hitting a Wheelie or Burnout, we apply a small negative acceleration
        // So the player doesn't start the drag-strip racing with the black colors of the car totally visible.
        // To avoid this, we apply a positive bonus acceleration that diminshes with time
        if (bonusAccelTime > 0)
        {
            racerAcceleration *= bonusAccel;
            bonusAccelTime -= Time.deltaTime;
        }

        // After 0.77 of rpm = 100% red, apply a damping to the speed of the car
        if (rpm > 0.77f)
        {
            float rpmRedDamping = (rpm - 0.77f) / (1f - 0.77f);
            rpmRedDamping = 0.7f - (rpmRedDamping * 0.69f);
            racerAcceleration *= rpmRedDamping;
        }

        // Update angle for wheelies and black colors
        wheelieAngle = racePhysicsScript.getWheelieAngle(wheelieAngle, isGasPressed);

        // Update angle for bounces and lights color
        bounceAngle = racePhysicsScript.getBounceAngle(bounceAngle);

        // Updates velocity and distance
        racerVelocity += racerAcceleration;

        // Velocity should have a floor of zero
        if (racerVelocity < 0)
        {
            racerVelocity = 0;
        }

        prevD = racerDistance;

        // Velocity should be measured in pixels/s, not pixels/s/f, so multiply it by deltaTime
        racerDistance += (racerVelocity * Time.deltaTime * 80);

        // Distance should have a floor of zero
        if (racerDistance < 0)
        {
            racerDistance = 0;
        }

        // Update timers
        racerT += Time.deltaTime;

        // Update NOS timer
        if(isNosPressed)
        {
            nos -= (nos_slope) * Time.deltaTime;

            if(nos <= 0)
            {
                isNosPressed = false;
                isNosUsed = true;
                BRATEVELEventManager.Instance.TriggerEvent("nosReleased", gameObject);
            }
        }

        if(isNosUsed)
        {
            nosCounter += Time.deltaTime;

            if(nosCounter >= nosDelay)
            {
                nosCounter = 0;
                isNosUsed = false;
                nos = GameParameters.NOS_MAX_AMOUNT;
                BRATEVELEventManager.Instance.TriggerEvent("nosRefilled");
            }
        }
    }

    // Check if the player is hitting a Burnout
    public bool IsBurnout()
    {
        return isBurnout && (racerT < GameParameters.BURNOUT_TIME) && (racerT > 0);
    }

    // Check if the player is hitting a wheelie
    public bool IsWheelie()
    {
        return isWheelie && (racerT < GameParameters.WHEELIE_TIME) && (racerT > 0);
    }

    public bool pressNos()
    {
        if(nos > 0 && gear > 1 && !IsBurnout() && !IsWheelie() && !isNosPressed && !isNosUsed && isNosEnabled)
        {
            isNosPressed = true;
            return true;
        }

        return false;
    }

    public void releaseNos()
    {
        isNosPressed = false;
    }

    public void pressGas()
    {
        bt = 0;

        if (isGasPressed == false)
        {
            gasPressed.Add(totalTime);
            isGasPressed = true;
        }
    }

    public void releaseGas()
    {
        bt = 0;

        if (isWheelie == false)
        {
            gasReleased.Add(totalTime);
            isGasPressed = false;
        }
    }

    public void setGear(int newGear)
    {
        if (newGear <= maxGear && newGear > 0
            && newGear != gear)
        {
            bool downShift = (newGear < gear) ? true : false;

            gearShiftedTo.Add(newGear);
            gearShiftedTime.Add(totalTime);
            gear = newGear;

            if (gameObject.tag.Equals("playerSprite"))
            {
                BRATEVELEventManager.Instance.TriggerEvent("gearValueChanged", gear);

                string shiftType = "goodShift";

                if(downShift)
                {
                    BRATEVELEventManager.Instance.TriggerEvent("downShift");
                    shiftType = "downShift";
                }
                else
                {
                    if(IsGreenRPM())
                    {
                        if (rpm <= GameParameters.WHEELIE_PERFECT_RPM
                            && rpm > GameParameters.WHEELIE_MIN_RPM)
                        {
                            if (!downShift)
                            {
                                BRATEVELEventManager.Instance.TriggerEvent("goodShift");
                            }

                            shiftType = "goodShift";
                        }
                        else
                        {
                            if (!downShift)
                            {
                                BRATEVELEventManager.Instance.TriggerEvent("earlyShift");
                            }

                            shiftType = "earlyShift";
                        }
                    }

                    if(IsBlueRPM())
                    {
                        if (!downShift)
                        {
                            BRATEVELEventManager.Instance.TriggerEvent("perfectShift");
                        }

                        shiftType = "perfectShift";
                    }

                    if(IsRedRPM())
                    {
                        if (rpm <= GameParameters.WHEELIE_MAX_RPM + 0.1)
                        {
                            if (!downShift)
                            {
                                BRATEVELEventManager.Instance.TriggerEvent("lateShift");
                            }

                            shiftType = "lateShift";
                        }
                        else
                        {
                            if (!downShift)
                            {
                                BRATEVELEventManager.Instance.TriggerEvent("badShift");
                            }

                            shiftType = "badShift";
                        }
                    }
                }               

                if (ManagerFactory.Instance.RaceStatsManager.RaceType == eRaceType.TIME_TRIAL)
                {
                    ChallengeEventData eventData = new ChallengeEventData();
                    eventData.gear = gear;
                    eventData.shiftType = shiftType;
                    BRATEVELEventManager.Instance.TriggerEvent("timeTrialGearValue", eventData);
                }
            }

            if (gameObject.tag.Equals("opponentSprite"))
            {
                if (downShift)
                {
                    BRATEVELEventManager.Instance.TriggerEvent("downOpponentShift");
                }
                else
                {
                    if(IsGreenRPM())
                    {
                        if (rpm <= GameParameters.WHEELIE_PERFECT_RPM
                            && rpm > GameParameters.WHEELIE_MIN_RPM)
                        {
                            BRATEVELEventManager.Instance.TriggerEvent("goodOpponentShift");
                        }
                        else
                        {
                            BRATEVELEventManager.Instance.TriggerEvent("earlyOpponentShift");
                        }
                    }

                    if(IsBlueRPM())
                    {
                        BRATEVELEventManager.Instance.TriggerEvent("perfectOpponentShift");
                    }

                    if(IsRedRPM())
                    {
                        if (rpm <= GameParameters.WHEELIE_MAX_RPM + 0.1)
                        {
                            BRATEVELEventManager.Instance.TriggerEvent("lateOpponentShift");
                        }
                        else
                        {
                            BRATEVELEventManager.Instance.TriggerEvent("badOpponentShift");
                        }
                    }
                }
            }

            // Check for a bonus when the player upshifts within the "Perfect" region of the Wheelie or outside the "Perfect" region, 
            // but within the bonus regions for an upshift
            rpm = racePhysicsScript.getRPM(racerVelocity, newGear);

            if (rpm <= GameParameters.WHEELIE_PERFECT_RPM && rpm > GameParameters.WHEELIE_MIN_RPM)
            {
                // Don't apply any bonuses
            }
            else if (rpm <= GameParameters.WHEELIE_MAX_RPM && rpm > GameParameters.WHEELIE_PERFECT_RPM)
            {
                bonusAccel = GameParameters.PERFECT_SHIFT_ACCEL_BONUS;
                bonusAccelTime = GameParameters.PERFECT_SHIFT_ACCEL_BONUS_TIME;
            }
            else if (rpm > GameParameters.WHEELIE_MAX_RPM)
            {
                bonusAccel = GameParameters.BAD_SHIFT_ACCEL_BONUS;
                bonusAccelTime = GameParameters.BAD_SHIFT_ACCEL_BONUS_TIME;
            }
        }
    }

    // Update RPM variable date during the START phase of the race, but not what happens after the START
    public void updateButNotStarted()
    {
        totalTime += Time.deltaTime;
        bt += Time.deltaTime;

        // On a per second basis
        if (isGasPressed == true)
        {
            rpm += bt;
        }
        else
        {
            rpm -= bt;
        }

        if (rpm < 0)
        {
            rpm = 0;
        }

        if (rpm > 1.0)
        {
            rpm = 1.0f;
        }
    }

    // An individual using RPM can force the car to decelerate much faster than normal
    public void updateRaceFinish()
    {
        totalTime += Time.deltaTime;

        racerVelocity += racerAcceleration * Time.deltaTime;

        if (racerVelocity < 0)
        {
            racerVelocity = 0;
        }

        racerDistance += racerVelocity * Time.deltaTime;

        if (racerDistance < 0)
        {
            racerDistance = 0;
        }
    }

    // Function for the first boost (Wheelie or Burnout) and the starting bonuses
    public void checkStartBonus()
    {
        // Burnout Phase
        if (rpm > GameParameters.WHEELIE_MAX_RPM)
        {
            Debug.Log("BURNOUT");
            float burnoutDamping = ((rpm - GameParameters.WHEELIE_MAX_RPM) / (1.0f - GameParameters.WHEELIE_MAX_RPM)) + 0.5f;
            isBurnout = true;
            bonusAccel = GameParameters.BURNOUT_ACCEL_BONUS;
            bonusAccelTime = (GameParameters.BURNOUT_ACCEL_BONUS_TIME * burnoutDamping);
            raceStartBonus = RaceStartType.BurnOut;
        }

        // Wheelie Phase - Perfect
        else if (rpm <= GameParameters.WHEELIE_MAX_RPM && rpm > GameParameters.WHEELIE_PERFECT_RPM)
        {
            Debug.Log("WHEELIE");
            isWheelie = true;
        
            if(racePhysicsScript != null)
            {
                racePhysicsScript.wheelieState = RacePhysicsScript.WheelieState.RISING;
            }

            bonusAccel = GameParameters.WHEELIE_PERFECT_ACCEL_BONUS;
            bonusAccelTime = GameParameters.WHEELIE_PERFECT_ACCEL_BONUS_TIME;
            raceStartBonus = RaceStartType.Perfect;
        }
        // Wheelie Phase - Good
        else if (rpm <= GameParameters.WHEELIE_PERFECT_RPM && rpm > GameParameters.WHEELIE_MIN_RPM)
        {
            isWheelie = true;

            if(racePhysicsScript != null)
            {
                racePhysicsScript.wheelieState = RacePhysicsScript.WheelieState.RISING;
            }

            bonusAccel = GameParameters.WHEELIE_ACCEL_BONUS;
            bonusAccelTime = GameParameters.WHEELIE_ACCEL_BONUS_TIME;
            raceStartBonus = RaceStartType.Good;
        }
        // None
        else
        {
            raceStartBonus = RaceStartType.Okay;
        }
    }    

    public float deltaD()
    {
        return racerDistance - prevD;
    }

    public bool IsGreenRPM()
    {
        return (RPM < GameParameters.WHEELIE_PERFECT_RPM) ? true : false;
    }

    public bool IsBlueRPM()
    {
        return (RPM >= GameParameters.WHEELIE_PERFECT_RPM 
                && RPM < GameParameters.WHEELIE_MAX_RPM) ? true : false;
    }

    public bool IsRedRPM()
    {
        return (RPM >= GameParameters.WHEELIE_MAX_RPM) ? true : false;
    }

    public float GetNosDuration()
    {
        if(NOS_SLOPE == 0f)
        {
            return 0f;
        }

        return (NOS_MAX_AMOUNT / NOS_SLOPE);
    }

}
