/*
 * Handles the medium shift style: the swipe from press to release moves the gear one step along an
 * H-pattern gate, reports the new gear to the player's racer, then eases the knob toward that
 * gear's slot each frame. It works on fields inherited from ShifterLayer (current gear, swipe
 * start, gear slot coordinates, knob transform), filled in by overrideStart before Start lays out
 * the gate.
 */
using UnityEngine;

public class MediumShifter : ShifterLayer {

	private bool gearShifted = false;
	private Vector3 snapToPos;

	/// <summary>
	/// Used as a lerp factor per second: at 20 and 60 frames per second the knob covers a third of
	/// the remaining distance each frame.
	/// </summary>
	public float easyShifterSnapBackTime = 20;
	
	private void Awake() {
		overrideAwake();
	}
	
	#region implemented abstract members of ShifterLayer
	protected override void initShifter ()
	{
		shifter =  GameObject.FindWithTag("shifterMediumKnob");
	}
	
	private void Start()
	{
		overrideStart ();
		
		snapToPos = shifterTransform.position;
		
		
		
		//init gear vars
		firstGearX = secondGearX = shifterTransform.position.x;
		// Columns are 45 units apart, starting at the knob's starting x, so gears 1-2, 3-4 and 5-6
		// share an x.
		thirdGearX = fourthGearX = firstGearX + 45;	
		fifthGearX = sixthGearX = thirdGearX + 45;
		
		// Odd gears sit on the knob's starting row and even gears 70 below it; gear 4 is at start
		// x + 45, start y - 70.
		firstGearY = thirdGearY = fifthGearY = shifterTransform.position.y;
		secondGearY = fourthGearY = sixthGearY = firstGearY -70;
	}
	
	private void Update()
	{
		if(gearShifted)
		{
			shifterTransform.position = Vector3.Lerp(shifterTransform.position, snapToPos, easyShifterSnapBackTime * Time.deltaTime);
		}
	}
	
	
	#endregion
	
	protected override void gearShiftTouch (Vector3 touchPos, ShifterLayer.PressType press)
	{		
		// Clearing this on every touch stops the snap-back so the knob isn't pulled away while
		// being dragged.
		gearShifted = false ;
		
		touchPos = Camera.main.ScreenToWorldPoint(touchPos);
		
		// The start point is recorded only on PRESS, so the release measures the whole swipe.
		if(press == ShifterLayer.PressType.PRESS)		
		{
			//only on press down do we set the start pos
			startPos = touchPos;
		}
		
		if(press == ShifterLayer.PressType.RELEASE)
		{
				
			Vector3 relativePos = Vector3.zero;
			relativePos.x = touchPos.x - startPos.x;
			relativePos.y = touchPos.y - startPos.y;
			
			// Odd gears move on a downward swipe and even gears on an upward one; from 2 and 4 a
			// rightward swipe goes up a gear, otherwise down. Swipes with no vertical part or the
			// wrong direction leave the gear as it was.
			if(curGear == 1)
			{
				if(relativePos.y < 0){
					curGear = 2;
				}			
			}else if(curGear == 2)
			{
				if(relativePos.y > 0){
					if(relativePos.x > 0){ curGear = 3;}
					else {curGear = 1;}
				}
			}else if(curGear == 3)
			{
				if(relativePos.y < 0){
					// From 3 or 5 a downward swipe goes back a gear when it moves further left
					// than down: (-50, -20) from 3 gives 2, while (10, -60) gives 4.
					if(relativePos.x < relativePos.y){
						curGear = 2;
					}
					else{
						curGear = 4;
					}
				}
			}else if(curGear == 4)
			{
				if(relativePos.y > 0){
					if(relativePos.x > 0){ curGear = 5;}
					else {curGear = 3;}
				}
			}else if(curGear == 5)
			{
				if(relativePos.y < 0){
					if(relativePos.x < relativePos.y){
						curGear = 4;
					}
					else{
						curGear = 6;
					}
				}
			}else if(curGear == 6)
			{
				if(relativePos.y > 0){ curGear = 5;}
			}
					
			// This runs on every release, so an unchanged gear is sent again and the knob eases
			// back to its current slot.
			raceScript.PlayerScript.setGear(curGear);
			
			//set old stuff to try and snap back
			switch (curGear) {
			case 1:
				snapToPos.x = firstGearX;
				snapToPos.y = firstGearY;
				break;
			case 2:
				snapToPos.x = secondGearX;
				snapToPos.y = secondGearY;
				break;
			case 3:
				snapToPos.x = thirdGearX;
				snapToPos.y = thirdGearY;
				break;
			case 4:
				snapToPos.x = fourthGearX;
				snapToPos.y = fourthGearY;
				break;
			case 5:
				snapToPos.x = fifthGearX;
				snapToPos.y = fifthGearY;
				break;
			case 6:
				snapToPos.x = sixthGearX;
				snapToPos.y = sixthGearY;
				break;
			}
				
			gearShifted = true; 
			
		}
	}
}
