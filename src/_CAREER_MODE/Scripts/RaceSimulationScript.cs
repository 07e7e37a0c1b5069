/*
 * Speeds up a single-player race by advancing it 999 times per physics step.
 */
using UnityEngine;

public class RaceSimulationScript : RaceSinglePlayerScript {

    protected override void initRace() 
    {
        base.initRace();
    }
    
    void FixedUpdate()
    {
        for( int i = 0; i < 999; i++ ) 
        {
            updateRace();
        }
    }

}
