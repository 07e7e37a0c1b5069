/*
 * Places an opponent car on screen according to its distance gap to the player's racer,
 * repositioning it every frame until the race is over.
 */
using UnityEngine;

public class OpponentController : CarController
{
	GameObject playerSprite;
	RacerScript playerScript;
    bool isGhostRace = false;
	public bool IsGhostRace 
    {
		set { isGhostRace = value; }
	}
    
	public override void overrideStart ()
	{
		base.overrideStart ();
		
        playerSprite = GameObject.FindWithTag("playerSprite");
        playerScript = playerSprite.GetComponent<RacerScript>();
	}
		
    private void Update()
    {
		updateRacer();
        drawRacer();
    }
    
    protected override void updateRacer()
    {
		Vector3 newPos = transform.position;
		 if (curRaceState == eRaceState.OVER)
            return;
        // Normal races scale the gap by GameParameters.RACE_SUSPENSE, while ghost races show the
        // true gap. Being 2 m ahead at 10 pixels per metre puts the car 20 pixels right of
        // startPos, before that scaling.
        if(!isGhostRace)
		    newPos.x = (racerScript.RacerDistance - playerScript.RacerDistance)*pixelsPerMeter*GameParameters.RACE_SUSPENSE + startPos.x;
        else
            newPos.x = (racerScript.RacerDistance - playerScript.RacerDistance)*pixelsPerMeter + startPos.x;

        transform.position = newPos;
    }
}
