/*
 * Keeps the opponent close to the player: more than 10 units ahead it releases gas, more than 10
 * behind it presses gas, and within that band it leaves the pedal unchanged. For example, with the
 * player at 100, an opponent at 111 releases and one at 89 presses.
 */
using UnityEngine;

public class TutorialAIScript : MonoBehaviour {

    private RacerScript playerScript;
    private RacerScript opponentScript;

	// Use this for initialization
	void Start () {
        playerScript = GameObject.FindWithTag("playerSprite").GetComponent<RacerScript>();
        opponentScript = GameObject.FindWithTag("opponentSprite").GetComponent<RacerScript>();
	}
	
	// Update is called once per frame
	void Update () {
        if (opponentScript.RacerDistance > playerScript.RacerDistance + 10f)
        {
            opponentScript.releaseGas();
        }

        if (opponentScript.RacerDistance < playerScript.RacerDistance - 10f)
        {
            opponentScript.pressGas();
        }
        
	}
}
