/*
 * Turns touches on the lower-right screen area into gear changes for the player's car. Awake reads
 * the six gear anchor positions from inspector transforms. Start caches the shifter object's
 * transform, computes the touch boundary, sets first gear and finds RaceScript on the main camera,
 * so the shifter field must be assigned before Start runs. The finger move, tap and release
 * callbacks are subscribed while the component is enabled; they filter touches by screen region
 * and call gearShiftTouch. gearShiftTouch picks the gear nearest the shifter's current position
 * and passes it to the player's racer. Awake and Start only call the virtual overrideAwake and
 * overrideStart, which subclasses may override.
 */
using UnityEngine;

public class ShifterLayer : MonoBehaviour {

    // Layout Positions
    
	protected const int shifterBar = 90;
	
    protected const int shifterTopBorder = 120;
	
    protected const int shifterBottomBorder = 40;

    protected const int firstGearTop = 120;

    protected const int firstGearBottom = 90;
	
    protected const int secondGearTop = 90;
	
    protected const int secondGearBottom = 40;

    protected const int thirdGearTop = 120;
	
    protected const int fourthGearTop = 90;
	
    protected const int fourthGearBottom = 40;
    
    protected const int fifthGearTop = 120;
    
    protected const int sixthGearTop = 90;
	
    protected const int sixthGearBottom = 40;

    public Transform shifterFirstGearPosTransform;
    public Transform shifterSecondGearPosTransform;
    public Transform shifterThirdGearPosTransform;
    public Transform shifterFourthGearPosTransform;
    public Transform shifterFifthGearPosTransform;
    public Transform shifterSixthGearPosTransform;
    protected float firstGearX;
    protected float firstGearY;
    protected float secondGearX;
    protected float secondGearY;
    protected float thirdGearX;
    protected float thirdGearY;
    protected float fourthGearX;
    protected float fourthGearY;
    protected float fifthGearX;
    protected float fifthGearY;
    protected float sixthGearX;
    protected float sixthGearY;

    /// <summary>
    /// X coordinate past which a touch counts as on the shifter; it stays 0 until overrideStart
    /// sets it.
    /// </summary>
    private float SHIFTER_TOUCHX_BOUNDARY;

    private int newX;
    private int newY;
    /// <summary>
    /// Index of the finger that currently owns the shifter, or the sentinel -999 when no finger
    /// does.
    /// </summary>
    private int gearTouchIndex = -999;
    protected int curGear;
    private int startX;
    private int difference;
	private float gear_speed;
	private float init_accel;
    private float accel;
    private bool shiftUp;

    private int versusGasStatusNew;
    private int versusNosStatusNew;
    private int versusGasStatusOld;
    private int versusNosStatusOld;
    private int versusCurGearOld;

    protected GameObject mainCamera;
    protected RaceScript raceScript;
	protected GameObject shifter;
    protected Transform shifterTransform;
    protected Vector3 startPos;
    protected Vector3 shifterInitPos;


	public enum TouchType
	{
		GASPEDAL,
		GEARSHIFTER,
		NOSBUTTON,
		NOTOUCH
	}
	
    public enum PressType
    {
        PRESS,
        RELEASE,
        MOVE,
        TAP
    }
	
	protected virtual void overrideAwake() 
	{
		mainCamera = GameObject.FindWithTag ("MainCamera");
		initShifter ();
	}
	void Awake()
	{
        overrideAwake();
	}

    protected virtual void initShifter()
    {
        firstGearX = shifterFirstGearPosTransform.position.x;
        firstGearY = shifterFirstGearPosTransform.position.y;
        secondGearX = shifterSecondGearPosTransform.position.x;
        secondGearY = shifterSecondGearPosTransform.position.y;
        thirdGearX = shifterThirdGearPosTransform.position.x;
        thirdGearY = shifterThirdGearPosTransform.position.y;
        fourthGearX = shifterFourthGearPosTransform.position.x;
        fourthGearY = shifterFourthGearPosTransform.position.y;
        fifthGearX = shifterFifthGearPosTransform.position.x;
        fifthGearY = shifterFifthGearPosTransform.position.y;
        sixthGearX = shifterSixthGearPosTransform.position.x;
        sixthGearY = shifterSixthGearPosTransform.position.y;
    }
    protected virtual void overrideStart()
    {
		shifterTransform = shifter.transform;
        startPos = shifterInitPos = shifterTransform.position;
		// The boundary leaves the rightmost 1/4.5 of the screen: at 1024 pixels wide, 1024 - 227.6
		// = 796.4, so only touches with x above 796.4 qualify.
		SHIFTER_TOUCHX_BOUNDARY = Screen.width - (Screen.width/4.5f);
        curGear = 1;
		gear_speed = 25;
		raceScript = mainCamera.GetComponent<RaceScript>();
    }
    void Start()
    {
        overrideStart();
    }
	
	//methods that calls racerscript with new info

    private void PressGas()
    {

        raceScript.PlayerScript.pressGas();
    }

    private void ReleaseGas()
    {
        raceScript.PlayerScript.releaseGas();
    }

    /// <summary>
    /// Returns the 1-based gear whose anchor lies nearest the point (x, y), using each anchor's x
    /// from its transform and its y from the layout constants, with distances truncated to int. The
    /// current gear's distance is cut to 70 percent so small movements don't flip gears: with gear
    /// 2 at 100 (which becomes 70) and gear 3 at 80, gear 2 stays. Only distances below 320 can
    /// win; if none does, arrayPos stays -1 and 0 is returned.
    /// </summary>
    private int ChangeGear(float x, float y){
        // This local copy shadows the field, so the field itself is not changed in this method.
        int curGear = this.curGear;
		
        // Indices 0 to 5 are filled below, so NUM_GEARS must be at least 6; any extra slots keep
        // distance 0, which the search below would pick.
        int[] distance = new int[GameParameters.NUM_GEARS];
		
        distance[0] = (int)Mathf.Sqrt(Mathf.Pow(x - firstGearX, 2) + Mathf.Pow((y - firstGearTop), 2));
        distance[1] = (int)Mathf.Sqrt(Mathf.Pow(x - secondGearX, 2) + Mathf.Pow((y - secondGearBottom), 2));
        distance[2] = (int)Mathf.Sqrt(Mathf.Pow(x - thirdGearX, 2) + Mathf.Pow((y - thirdGearTop), 2));
        distance[3] = (int)Mathf.Sqrt(Mathf.Pow(x - fourthGearX, 2) + Mathf.Pow((y - fourthGearBottom), 2));
        distance[4] = (int)Mathf.Sqrt(Mathf.Pow(x - fifthGearX, 2) + Mathf.Pow((y - fifthGearTop), 2));
        distance[5] = (int)Mathf.Sqrt(Mathf.Pow(x - sixthGearX, 2) + Mathf.Pow((y - sixthGearBottom), 2));



        // The range check stops a curGear of 0 (no gear found) or one beyond the array from
        // indexing out of bounds.
        if (curGear >= 1 && curGear <= distance.Length)
        {
            distance[curGear - 1] = (int)(distance[curGear - 1] * 0.7f);
        }

        // 320 is an upper cutoff: a distance must be strictly below it to be chosen, and because
        // the comparison is strict, ties keep the lower gear.
        int min = 320;
        int arrayPos = -1;
        for(int i = 0; i < GameParameters.NUM_GEARS; i++){
            if(distance[i] < min){
                arrayPos = i;
                min = distance[i];
            }
        }

        return (arrayPos + 1);
    }

    //If touch input is within boundary, return true
    protected bool isTouchingShifter(Vector3 pos)
    {
        // Screen y grows upward in Unity, so a y below half the height means the lower half of the
        // screen.
        return (pos.x > SHIFTER_TOUCHX_BOUNDARY && pos.y < Screen.height/2);
    }

	private Vector3 normalize(Vector3 d)
	{
        Vector3 r = d;
        float mag = Mathf.Sqrt(d.x * d.x + d.y * d.y);
        r.x = d.x / mag * gear_speed;
        r.y = d.y / mag * gear_speed;
        return r;
	}


    private TouchType getTouchType(Vector3 touchPos)
    {
       if (isTouchingShifter(touchPos)) 
       {
            return TouchType.GEARSHIFTER;
       }
       return TouchType.NOTOUCH;
    }

    /// <summary>
    /// Ignores touchPos and press: the gear comes from where the shifter object sits now, so
    /// whatever moves the shifter must do so before this call. When shifter is null, the method
    /// only logs.
    /// </summary>
    protected virtual void gearShiftTouch(Vector3 touchPos, PressType press) 
    {
        if (shifter != null)
        {
            int newGear = ChangeGear(shifter.transform.position.x, shifter.transform.position.y);
            curGear = newGear;
            raceScript.PlayerScript.setGear(curGear);
            
        }
        else
        {
            Debug.Log("Lost Gear Shifter!!");
        }
    }
   
	        //Touch filtering assignment using FingerGestures finger emulator
    void OnEnable()
    {
        // Paired with OnDisable so the static FingerGestures events don't keep calling a disabled
        // or destroyed layer.
        FingerGestures.OnFingerUp += FingerGestures_OnFingerUp;
        FingerGestures.OnFingerMove += FingerGestures_OnFingerMove;
        FingerGestures.OnFingerTap += FingerGestures_OnFingerTap;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerUp -= FingerGestures_OnFingerUp;
        FingerGestures.OnFingerMove -= FingerGestures_OnFingerMove;
        FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap;

    }

    void FingerGestures_OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
        TouchType type = getTouchType(fingerPos);
        if (type == TouchType.GEARSHIFTER)
        {
            gearTouchIndex = fingerIndex;
            gearShiftTouch(fingerPos, PressType.PRESS);
			BRATEVELEventManager.Instance.TriggerEvent("shifterMoved");
        }
    }

    void FingerGestures_OnFingerMove(int fingerIndex, Vector2 fingerPos)
    {
        TouchType type = getTouchType(fingerPos);
	
        if (type == TouchType.GEARSHIFTER)
        {
            // Every move inside the region claims the shifter for that finger, replacing any
            // earlier owner.
            gearTouchIndex = fingerIndex;
			BRATEVELEventManager.Instance.TriggerEvent("shifterMoved");
            	gearShiftTouch(fingerPos, PressType.MOVE);
        }
    }

    void FingerGestures_OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
        // Only the finger that last pressed or moved on the shifter triggers the release, and the
        // sentinel is then restored.
        if(gearTouchIndex == fingerIndex)
        {
            gearTouchIndex = -999;
            gearShiftTouch(fingerPos, PressType.RELEASE);
        }
    }

    void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos, int tapCount)
    {
        TouchType type = getTouchType(fingerPos);
        if (type == TouchType.GEARSHIFTER)
        {
            gearShiftTouch(fingerPos, PressType.TAP);
            BRATEVELEventManager.Instance.TriggerEvent("shifterMoved");
        }
    }
}
