using UnityEngine;

// Script responsible for the animation and chronology of the opening menu: Frame 01
public class RaceSinglePlayerScript : RaceScript
{
    //------------------------------------------------------------------------------------------------

    // Method is called the first time this object is created. Called BEFORE Start()
    // Intialize vaiables in this method
    private void Awake()
    {        
        opponentSprite = GameObject.FindWithTag("opponentSprite");
        opponentScript = opponentSprite.GetComponent<RacerScript>();
        raceAIScript = opponentSprite.GetComponent<RaceAINoPlayer>();
    }

    // Method is called after Awake(), and is used to initializations after this object is inserted in the scene
    private void Start()
    {
        // Called here because the base Awake, which normally calls it, does not run for this
        // class.
        initRace();
    }

    private void Update()
    {
        updateRace();
    }

    // This method is responsible for the animation and chronology of the opening menu: Frame 01
    protected override void updateRace()
    {
        // Check if the game is over
        if (State == eRaceState.OVER)
        {
            opponentScript.updateRaceFinish();

            // Only move to the Select Car if the player has won the race
            if (Result == eRaceResult.WON_RACE)
            {
                BRATEVELEventManager.Instance.TriggerEvent("endRaceEvent", this);
            }

            // Move to the next state and don't call this code again
            State = eRaceState.POSTEND;
            return;
        }
        // Game has started
        else if (State != eRaceState.OVER && State != eRaceState.POSTEND)
        {
            // If the opponent's distance is greater than the length of the race, the game is over
            if (opponentScript.RacerDistance > length)
            {
                State = eRaceState.OVER;
                Result = eRaceResult.WON_RACE;
            }
        }

        opponentScript.update();
        raceAIScript.update();
    }
}
