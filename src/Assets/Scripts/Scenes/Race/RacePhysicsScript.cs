using UnityEngine;

/// <summary>
/// Gear zones, acceleration and wheelie angles for one car. Init must run first, because every
/// array is null until then.
/// </summary>
public class RacePhysicsScript : MonoBehaviour {
	private const int MAX_GEAR = 6;
	
	public enum WheelieState
	{
		NOSTATE = 0, 
		RISING = 1, 
		FALLING = 2, 
		BALANCING = 3
	};
	
	private float MAX_TOPSPEED;
	private float MAX_HP;
	private float MAX_TQ;
	private float MIN_WT;
	private float MAX_WT;
	private float MAX_CL;
	private float STAT_MULTIPLIER;
	
	private float ROOT1_CONSTANT; 
	private float ROOT2_CONSTANT; 
	private float HEIGHT_CONSTANT;
	private float ACCEL_CONSTANT; 
	private float RACE_MIN_ACCEL;
	private float RACE_REDZONE_ACCEL;
	private float RACE_GASRELEASE_MIN_ACCEL;
	private float RACE_GASRELEASE_MAX_ACCEL;
	private float NOS_ACCEL_CONSTANT;
	
	public WheelieState wheelieState = WheelieState.NOSTATE;
	public BounceState bounceState;
	private float maxWheelieAngle;
	private float wheelieBalanceTime;
	private float timeGasUp;
	
	public enum BounceState
	{
		BOUNCE_RISING = 1, 
		BOUNCE_FALLING = 2
	};
	
	private float[] redzone;
	private float[] slowzone;
	private float[] ratio; //ratio will be used to determine RedZone and slowZone.
	private float[] stat_ratio;
	private CarStats carStats;
	
	private float accelCoefficient;
	private float carRatio;
	
	public void Init () {
		redzone = new float[MAX_GEAR];
		slowzone = new float[MAX_GEAR];
		ratio = new float[MAX_GEAR];
		stat_ratio = new float[MAX_GEAR];
		//Load all the constants from the GameParameters class.
		MAX_HP = GameParameters.MAX_HP;
		MAX_TQ = GameParameters.MAX_TQ;
		MAX_CL = GameParameters.MAX_CL;
		MIN_WT = GameParameters.MIN_WT;
		MAX_WT = GameParameters.MAX_WT;
		STAT_MULTIPLIER = GameParameters.STAT_MULTIPLIER;

		RACE_GASRELEASE_MIN_ACCEL = GameParameters.RACE_GASRELEASE_MIN_ACCEL;
		RACE_GASRELEASE_MAX_ACCEL = GameParameters.RACE_GASRELEASE_MAX_ACCEL;
		RACE_MIN_ACCEL = GameParameters.RACE_MIN_ACCEL;
		RACE_REDZONE_ACCEL = GameParameters.RACE_REDZONE_ACCEL;
		ROOT1_CONSTANT = GameParameters.RACE_ROOT1_CONSTANT;
		ROOT2_CONSTANT = GameParameters.RACE_ROOT2_CONSTANT;
		HEIGHT_CONSTANT = GameParameters.RACE_HEIGHT_CONSTANT;
		MAX_TOPSPEED = GameParameters.MAX_TOPSPEED;
		ACCEL_CONSTANT = GameParameters.ACCEL_CONSTANT;
		NOS_ACCEL_CONSTANT = GameParameters.NOS_ACCEL_CONSTANT;
		
		carStats = GetComponentInChildren<CarData>().CarStats;
		//temporarily set CL indepent for testing purpose
		carStats.cl = 1.0f;
		// Clamped to [0.5, 2]. For example, hp 300 and tq 100 give 3, which becomes 2.
		float powerRatio = carStats.hp/carStats.tq;
		powerRatio = (powerRatio > 2.0f) ? 2.0f : powerRatio;
		powerRatio = (powerRatio < 0.5f) ? 0.5f : powerRatio;
		float optimalRPM = GameParameters.RACE_OPTIMAL_RPM;
		
		//calculate redzone and slowzone for each gear.
		for(int i = 1; i <= MAX_GEAR; i++)
		{
			ratio [i - 1] = getGearRatio(i, 0, powerRatio);
		}
		// Blend weights for each gear: first gear uses only the torque ratio, sixth gear only the
		// hp ratio.
		stat_ratio[0] = 0.0f;
		stat_ratio[1] = 0.2f;
		stat_ratio[2] = 0.4f;
		stat_ratio[3] = 0.6f;
		stat_ratio[4] = 0.8f;
		stat_ratio[5] = 1.0f;
		for(int i = 0; i < MAX_GEAR; i++)
		{
			float hpRatio = carStats.hp / GameParameters.MAX_HP * STAT_MULTIPLIER;
			float tqRatio = carStats.tq / GameParameters.MAX_TQ * STAT_MULTIPLIER;
			// For example, hpRatio 0.8, tqRatio 0.6 and weight 0.4 give 0.32 + 0.36 = 0.68.
			float ratioBorn = hpRatio * stat_ratio[i] + tqRatio * (1.0f - stat_ratio[i]);
			redzone[i] = ratioBorn * ratio[i] * MAX_TOPSPEED;
			// First gear starts from 0. Every other gear starts at the previous gear's redzone
			// times (optimalRPM - 0.1 - 0.2 * cl), which is optimalRPM - 0.3 with cl 1.
			if(i-1 < 0)
			{
				slowzone[i] = 0.0f;
			}
			else
			{
				slowzone[i] = redzone[i - 1] * (optimalRPM - 0.1f - 0.2f * carStats.cl);
			}
		}
		
		wheelieState = WheelieState.NOSTATE;
		bounceState = 0;
		
		//Calculate maximum wheelie angle and balance time.
		maxWheelieAngle = -GameParameters.MAX_WHEELIE_ANGLE 
						* Mathf.Pow(carStats.tq / GameParameters.MAX_TQ * 1/STAT_MULTIPLIER, GameParameters.WHEELIE_TQ_FACTOR)
						* Mathf.Pow(GameParameters.MIN_WT / carStats.wt, GameParameters.WHEELIE_WT_FACTOR);
		// maxWheelieAngle is negative, so the negation makes the balance time positive.
		wheelieBalanceTime = -maxWheelieAngle * GameParameters.WHEELIE_BALANCE_FACTOR;
		
		//Assigned the acceleration coefficient.
		accelCoefficient = carStats.accelCoefficient;
	}
	
	//Get the gear ratio given the gear & tuning number.
	public float getGearRatio(int gear, int tuning, float powerRatio)
	{
		// With powerRatio clamped to [0.5, 2], powerFactor spans 0.875 to 1.25.
		float powerFactor = 0.75f+0.25f * powerRatio;//range
		//powerfactor: all the way to the left is 0.75, and all the way to the right is 1.
		//powerRatio: A bounded number; between 0.5f and 2f.
		return carStats.carTuning.gearRatios[gear-1] * powerFactor;
	}
	
	/// <summary>
	/// Returns 0 when max &lt;= min, which avoids dividing by zero. For example, x 5, min 0 and max
	/// 10 give 0.5.
	/// </summary>
	private float reverseLinearInterpolate(float x, float min, float max)
	{
		if(max - min > 0.0f)
		{
			return (x - min) / (max - min);
		}
		else
		{
			return 0.0f;
		}
		
	}
	
	private float quadraticInterpolate(float x, float r1, float r2, float a)
	{
		return a * (x-r1) * (x-r2);
	}
	
	private float linearInterpolate(float x, float min, float max)
	{
		return min + (max - min) * x;
	}
	
	//Given a velocity, return the RPM in range of (0, 1), 0 is the slowzone, 1 is the redzone.
	public float getRPM(float v, int gear)
	{
		// gear is 1-based. Values outside 1..6 throw IndexOutOfRangeException.
		float retVal = reverseLinearInterpolate(v, slowzone[gear-1], redzone[gear-1]);
		
		if(retVal < 0.0f)	
			retVal = 0.0f;
		if(retVal > 1.0f)	
			retVal = 1.0f;
		
		return retVal;
	}
	
	//Get the wheelie angle, given the old angle and the player state (on gas, or let off the gas?)
	//Return 0.0000 if not wheelie-ing at the current frame.
	public float getWheelieAngle(float oldAngle, bool isGasDown)
	{
		if(wheelieState == WheelieState.RISING)
		{
			// Angles are negative upward. With maxWheelieAngle -20, balancing starts once the
			// angle passes -20 - 4 / -20 = -19.8.
			if(oldAngle < maxWheelieAngle - 4.0f / maxWheelieAngle)
			{
				wheelieState = WheelieState.BALANCING;	//set to balancing as approaching the max angle.
			}
			// The step shrinks near the maximum. With max -20, angle 0 moves to -4 and angle -10
			// moves to -13.
			return oldAngle + quadraticInterpolate(oldAngle, -maxWheelieAngle, maxWheelieAngle, -0.2f/maxWheelieAngle);
		}
		else if(wheelieState == WheelieState.FALLING)
		{
			// The factor -2/max is positive for a negative max, so the angle rises toward 0 and is
			// clamped there.
			float retVal = oldAngle + quadraticInterpolate(oldAngle, maxWheelieAngle - 1.0f, maxWheelieAngle - 1.0f, -2.0f/maxWheelieAngle); 
			if(retVal >= 0.0f) 
			{
				// Only the first landing shrinks the maximum angle and balance time; later
				// landings keep them.
				if(bounceState != BounceState.BOUNCE_FALLING)
				{
					//If first transition from bounce state FALLING to RISING
					maxWheelieAngle = maxWheelieAngle * GameParameters.WHEELIE_BOUNCE_FALLOFF;
					wheelieBalanceTime = maxWheelieAngle * GameParameters.WHEELIE_BALANCE_FACTOR;
					bounceState = BounceState.BOUNCE_FALLING;
				}
				retVal = 0.0f;
			}
			return retVal;
		}
		else if(wheelieState == WheelieState.BALANCING)
		{
			//update wheelieBalanceTime.
			wheelieBalanceTime -= Time.deltaTime;
			// Releasing the gas ends balancing at once.
			if(wheelieBalanceTime <= 0.0f || isGasDown == false)
			{
				//become falling state.
				wheelieState = WheelieState.FALLING;
			}
		}
		return oldAngle;//remain idle if in NOSTATE and BALANCING
	}
	
	//Get the bounce angle given oldAngle of the car.
	//Return a number from 0.0f ~ -4.0f
	public float getBounceAngle(float oldAngle)
	{
		// -99 is the sentinel telling the caller that no bounce applies.
		if(maxWheelieAngle > GameParameters.MIN_WHEELIE_ANGLE)
		{
			//Wheelie angle is not large enough to bounce, just revert the value.
			return -99;
		}
		if(wheelieState == WheelieState.NOSTATE)
		{
			//If nothing about the wheelie, revert the value to so caller can recognize it!;
			return -99;
		}
		if(wheelieState == WheelieState.RISING)
		{
			// Between -4 and 4 the step is negative, so the angle sinks, clamped at -4.
			float retVal = oldAngle + quadraticInterpolate(oldAngle, -4.0f, 4.0f, 0.04f); 
			if(retVal < -4.0f)
			{
				//Restrict the lower bound to -4.0f.
				retVal = -4.0f;
			}
			return retVal;
		}
		else if(bounceState == BounceState.BOUNCE_FALLING)
		{
			float retVal = oldAngle + quadraticInterpolate(oldAngle, -4.0f, 4.0f, -1.0f);
			// Past 0.8 the bounce flips back to rising, and 0.5 is returned in place of the
			// computed angle.
			if(retVal > 0.8f)
			{
				//reverse the angle to RISING, cap it to 0.5 degree
				wheelieState = WheelieState.RISING;
				bounceState = BounceState.BOUNCE_RISING;
				return 0.5f;//bounce only to the point of 0.5.
			}
			return retVal;
		}
		return oldAngle;
	}
	
	//Given the current worldSpeed of the car, return acceleration.
	public float getAccel(int gear, float v, bool isGasDown, bool isNosDown)
	{
		//if player is not on gas, it's a different calculation. 
		//Linear interpolate the acceleration.

		float retVal;
		if(isGasDown == false)
		{
			//first add up the timeGasUp, but max it at 8.0f;
			timeGasUp += Time.deltaTime;
			if(timeGasUp > 8.0f) timeGasUp = 8.0f;
			// Grows with release time and is not clamped, so values above 1 go past
			// RACE_GASRELEASE_MAX_ACCEL. For example, cl 1, MAX_CL 2 and 0.5 s give 0.25.
			float halfCL = ((1.0f - carStats.cl / MAX_CL) * timeGasUp)/1.0f;
			retVal = linearInterpolate(halfCL, RACE_GASRELEASE_MIN_ACCEL, RACE_GASRELEASE_MAX_ACCEL);
		}
		else
		{
			// Pressing the gas restarts the release timer.
			timeGasUp = 0.0f;
			if(v > redzone[gear-1])
			{
				/* In the redzone, decreased acceleration.*/
				retVal = RACE_REDZONE_ACCEL;
			}
			else
			{
				float root1 = ROOT1_CONSTANT + -ROOT1_CONSTANT * 2.0f * (1.0f - (carStats.wt - MIN_WT) / MAX_WT);
				float root2 = 1.0f + carStats.tq/MAX_TQ * ROOT2_CONSTANT * STAT_MULTIPLIER;
				float hpRatio = carStats.hp / MAX_HP * STAT_MULTIPLIER;
				float tqRatio = carStats.tq / MAX_TQ * STAT_MULTIPLIER;
				float ratioBorn = hpRatio * stat_ratio[gear-1] + tqRatio * (1.0f - stat_ratio[gear-1]);
				float a = -1.0f/HEIGHT_CONSTANT * ratioBorn * (1.0f/ratio[gear-1]);
				
				if(isNosDown)
				{
					a = a * NOS_ACCEL_CONSTANT;
				}
	
	     		float bp = carStats.carTuning.boostPressure;
				// A boost pressure of 0..1 maps to -0.1..0.1. For example, 0.75 gives 0.05.
				float bpAdjust = 0.2f * bp - 0.1f;
	
				float rpmAdjust = getRPM(v, gear) + bpAdjust; //-0.1~0.1 adjustment.
	
				retVal = quadraticInterpolate(rpmAdjust, root1, root2, a) * ACCEL_CONSTANT;
	
				// At MIN_WT the divisor is 0.8, so low-end acceleration rises by 1.25x. Heavier
				// cars get a larger divisor.
				if(rpmAdjust< 0.6f)
				{
					//apply the weight penalty to the low end.
					retVal = retVal / (1.0f + (-0.2f + 0.4f * ((carStats.wt - MIN_WT)/MAX_WT)) );
				}
	
				// Tire compound trades first gear against sixth. Compound 0 gives 1.1x in first
				// and 0.9x in sixth.
				if(gear == 1)
				{
					retVal = retVal * (0.9f + 0.2f * (1.0f - carStats.carTuning.tireCompound));
				}
				if(gear == 6)
				{
					retVal = retVal * (0.9f + 0.2f * carStats.carTuning.tireCompound);
				}
	
				// The floor applies only on gas below the redzone.
				if(retVal < RACE_MIN_ACCEL ) retVal = RACE_MIN_ACCEL;
			}
		}
		// The car coefficient scales every branch, including gas release and redzone.
		return retVal * accelCoefficient;
	}
}
