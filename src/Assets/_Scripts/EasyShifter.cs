/*
 * Drag-to-shift control. The player drags the knob vertically within 35 units of its start. On
 * release, a drag of more than 10 units up or down shifts one gear, clamped to 1..NUM_GEARS, and
 * the gear is sent to the player script. After a release, Update eases the knob back toward its
 * initial position until the next touch clears gearShifted.
 */
using UnityEngine;

public class EasyShifter : ShifterLayer {

	private const int 	shiftYOffset = 35;
	private float			MAX_Y;
	private float 			MIN_Y;
	private bool 			gearShifted;
	private float 			highRPMtime;
	public float			slideShifterSnapBackTime = 20.0f;

	public EasyShifter() {
	}
	
	void Awake() {
		overrideAwake();
	}
	
	protected override void initShifter () {
        shifter = GameObject.FindWithTag("shifterEasyKnob");
	}
	
	void Start() {
		overrideStart();
		// The bounds come from startPos as set by overrideStart; later presses move startPos but
		// not these limits.
		MAX_Y = startPos.y + shiftYOffset;
		MIN_Y = startPos.y - shiftYOffset;
	}
	
	void Update () {

        if(gearShifted) {
		    // At 60 frames per second the lerp factor is 20 * 1/60, about 0.33, so each frame
		    // closes about a third of the remaining distance.
		    shifterTransform.position = Vector3.Lerp(shifterTransform.position, shifterInitPos, slideShifterSnapBackTime*Time.deltaTime);
        }
	}

    internal void IncreaseGear()
    {
        curGear++;
        if(curGear > GameParameters.NUM_GEARS) {
            curGear = GameParameters.NUM_GEARS;
        }
    }

    internal void DecreaseGear()
    {
        curGear--;
        if(curGear < 1) {
            curGear = 1;
        }
    }

    protected override void gearShiftTouch(Vector3 touchPos, PressType press) {

        gearShifted = false;
		touchPos = mainCamera.GetComponent<Camera>().ScreenToWorldPoint(touchPos);
		if(press == PressType.PRESS)	{
			startPos = touchPos;
		}
		if(press == PressType.MOVE)	{
			float newY = touchPos.y;

			if(newY > MAX_Y)	{
				newY = MAX_Y;
			}
			if(newY < MIN_Y) {
				newY = MIN_Y;
			}
			
			var shifterPosition = shifterInitPos;
			shifterPosition.y = newY;
			shifterTransform.position = shifterPosition;
		}
		if(press == PressType.RELEASE ) {

 			Vector3 deltaPos = Vector3.zero;
			deltaPos.x = touchPos.x - startPos.x;
			deltaPos.y = touchPos.y - startPos.y;
		

			// E.g. pressing at y 100 and releasing at y 115 gives 15, one gear up. A drag within
			// ±10 leaves the gear unchanged but still resends it.
			if( deltaPos.y > 10 )	{
                IncreaseGear();
			}
			else if( deltaPos.y < -10)	{
                DecreaseGear();
			}			
			
            raceScript.PlayerScript.setGear(curGear);
			gearShifted = true;
		}		
	}
}
