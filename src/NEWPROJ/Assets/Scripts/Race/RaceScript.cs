using UnityEngine;
using System;
using Com.BRATEVEL.UnityLib.Community;

/// <summary>
/// Drives one race scene from countdown to finish. Each frame it advances the player and the
/// optional opponent, decides the result and raises race events. The phases run STARTING, STARTED,
/// OVER, POSTEND.
/// </summary>
public class RaceScript : MonoBehaviour
{
    protected GameObject playerSprite;     // The default player sprite 
    private RacerScript playerScript;      // The "RacerScript" reference attached to the player's ("playerSprite") prefab
    protected GameObject opponentSprite;   // The opponent's prefab
    protected RacerScript opponentScript;  // The "RacerScript" reference attached to the "opponentSprite" prefab
    protected RaceAIScript raceAIScript;   // Controls the actions of the opponent

    protected eRaceState state;            // Phase of the race scene (STARTING, STARTED, OVER)
    private eRaceResult result;            // Result of the race (WON_RACE, TIED_RACE, LOST_RACE)
    private eRaceType raceType;            // The Type of Race (TIME_TRIAL, STREET_RACE)

    private float countDownTime;
    protected float length; // Current length of the race

    private int updateCounter;
    private int gasPressedCounter;
    private int gasReleasedCounter;
    private int nosPressedCounter;
    private int nosReleasedCounter;
    private int gearShiftedTimeCounter;

    private float raceStartTime;        // time (in real-time (normalized by system time)) when race start
    private float lastSnapshotTime;     // the last time (in real-time) a snapshot was taken

    float TIME_TRIAL_SNAPSHOT_RATE;

    private float NUMBER_OF_FRAMES = GameParameters.TIME_TRIAL_RECORD_RATE_PHASE_1;

    //------------------------------------------------------------------------------------------------
    public RacerScript PlayerScript
    {
        get
        {
            return playerScript;
        }
     }

    public RacerScript OpponentScript
    {
        get
        {
            return opponentScript;
        }
    }

    public RaceAIScript RaceAIScript
    {
        get
        {
            return raceAIScript;
        }
    }

    public eRaceState State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
            BRATEVELEventManager.Instance.QueueEvent("raceStateChanged", state);
        }
    }

    public eRaceResult Result
    {
        get
        {
            return result;
        }
        set
        {
            result = value;
            BRATEVELEventManager.Instance.QueueEvent("raceResultChanged", result);
        }
    }

    public float Length
    {
        get
        {
            return length;
        }
        set
        {
            length = value;
        }
    }
    //------------------------------------------------------------------------------------------------

    // Method is called the first time this object is created. Called BEFORE Start()
    // Intialize vaiables in this method
    private void Awake()
    {
        playerSprite = GameObject.FindWithTag("playerSprite");
        opponentSprite = GameObject.FindWithTag("opponentSprite");

        // Set initial state and result, and force start count
        state = eRaceState.STARTING;
        result = eRaceResult.NONE;

        // This is the snapshot interval in seconds. For example, a record rate of 10 gives 0.1 s
        // between snapshots.
        TIME_TRIAL_SNAPSHOT_RATE = 1.0f / NUMBER_OF_FRAMES;

        // The race starts on the first frame where this passes zero. It is built from
        // Time.deltaTime, so it runs on scaled game time, about 4 seconds at normal time scale.
        countDownTime = -4f;

        initRace();

        raceType = ManagerFactory.Instance.RaceStatsManager.RaceType;

        if (playerSprite != null)
        {
            playerScript = playerSprite.GetComponent<RacerScript>();
        }

        if(opponentSprite != null)
        {        
            opponentScript = opponentSprite.GetComponent<RacerScript>();

            // In a challenge the ghost AI drives the opponent. Otherwise the ghost component is
            // disabled so it does not also run beside the regular AI.
            if(raceType == eRaceType.CHALLENGE)
            {
                raceAIScript = opponentSprite.GetComponent<GhostRaceAI>();
            }
            else
            {
                raceAIScript = opponentSprite.GetComponent<RaceAIScript>();
                
                GhostRaceAI ghostAIScript = opponentSprite.GetComponent<GhostRaceAI>();
                if(ghostAIScript != null)
                {
                    ghostAIScript.enabled = false;
                }
            }            
        }
    }

    /// <summary>
    /// Sets the race length. Subclasses override this for other distances.
    /// </summary>
    protected virtual void initRace()
    {
        length = GameParameters.RACE_400M;
    }

    private void Update()
    {
        updateRace();
    }

    // This function is used to schedule and chronology startup, controlling when the player's and the opponent's
    // cars will start the race and drive across the track.
    protected virtual void updateRace()
    {
        // Update count down time
        countDownTime += Time.deltaTime;

        // Snapshot timing uses real time, which ignores Time.timeScale. The countdown above uses
        // scaled time.
        if (State == eRaceState.STARTED && raceType == eRaceType.TIME_TRIAL)
        {
            float now = Time.realtimeSinceStartup;

            // only update the time trial snpshot rate after we enter the phase
            if (now - raceStartTime > GameParameters.TIME_TRIAL_PHASE_3_END_TIME)
            {
                NUMBER_OF_FRAMES = GameParameters.TIME_TRIAL_RECORD_RATE_PHASE_4;
                TIME_TRIAL_SNAPSHOT_RATE = 1.0f / (NUMBER_OF_FRAMES);
            }
            else if (now - raceStartTime > GameParameters.TIME_TRIAL_PHASE_2_END_TIME)
            {
                NUMBER_OF_FRAMES = GameParameters.TIME_TRIAL_RECORD_RATE_PHASE_3;
                TIME_TRIAL_SNAPSHOT_RATE = 1.0f / (NUMBER_OF_FRAMES);
            }
            else if (now - raceStartTime > GameParameters.TIME_TRIAL_PHASE_1_END_TIME)
            {
                NUMBER_OF_FRAMES = GameParameters.TIME_TRIAL_RECORD_RATE_PHASE_2;
                TIME_TRIAL_SNAPSHOT_RATE = 1.0f / (NUMBER_OF_FRAMES);
            }

            // At most one snapshot is sent per frame. If a frame is longer than the interval, the
            // missed snapshots are not made up.
            if (now - lastSnapshotTime >= TIME_TRIAL_SNAPSHOT_RATE)
            {
                BRATEVELEventManager.Instance.TriggerEvent("snapshotTaken");
                lastSnapshotTime = now;
            }
        }

        // Game hasn't started yet, staring phase
        if (state == eRaceState.STARTING)
        {
            // Game starts here
            if (countDownTime > 0)
            {
                // Assigning through the property queues raceStateChanged.
                State = eRaceState.STARTED;

                // Check for the start bonuses
                playerScript.checkStartBonus();
                BRATEVELEventManager.Instance.TriggerEvent("playerRaceStarted", playerScript.RPM);

                if (opponentScript != null)
                {
                    opponentScript.checkStartBonus();
                }

                // The elapsed times used for snapshot phases are measured from this moment. The
                // snapshot below records the start point.
                raceStartTime = Time.realtimeSinceStartup;
                lastSnapshotTime = raceStartTime;

                BRATEVELEventManager.Instance.TriggerEvent("snapshotTaken");
            }
            
            // Update variables without affecting the velocity, distance or general game mechanics
            playerScript.updateButNotStarted();
            
            if(opponentScript != null)
            {
                opponentScript.updateButNotStarted();
            }

            return;
        }
        else if (State == eRaceState.OVER)
        {
            playerScript.updateRaceFinish();

            if(opponentScript != null)
            {
                opponentScript.updateRaceFinish();
            }

            // Only a win or a loss fires an outcome event. Any other result fires neither.
            if(result == eRaceResult.WON_RACE)
            {
                BRATEVELEventManager.Instance.TriggerEvent("raceWonEvent", this);
            }
            else if(result == eRaceResult.LOST_RACE)
            {
                BRATEVELEventManager.Instance.TriggerEvent("raceLostEvent", this);
            }

            BRATEVELEventManager.Instance.TriggerEvent("endRaceAnimation");

            // if racetype == time trial - record final snapshot time
            if (raceType == eRaceType.TIME_TRIAL)
            {
                BRATEVELEventManager.Instance.TriggerEvent("snapshotTaken");
            }

            // Move to the next state and don't call this code again
            State = eRaceState.POSTEND;
            return;
        }
        // Game has started
        else if (State != eRaceState.OVER && State != eRaceState.POSTEND)
        {
            // If the player's car distance is greater than the Game Length of the race, then the game is over
            if ((playerScript.RacerDistance > length) 
                || (opponentScript != null && opponentScript.RacerDistance > length))
            {
                // The result below is written to the field, so only raceStateChanged is queued
                // here and raceResultChanged is not.
                State = eRaceState.OVER;

                if (opponentScript != null)
                {
                    if(raceType == eRaceType.CHALLENGE)
                    {
                        DRWChallenge currentChallenge = ((DRWChallenge)ManagerFactory.Instance.RaceStatsManager.GetParameter("currentChallenge"));
                        float challengeTime = currentChallenge.RaceEndTime;

                        Debug.Log("CHALLENGE TIME: " + challengeTime);
                        Debug.Log("PLAYER TIME:" + playerScript.RacerT);

                        eServerChallengeStatus statusValue;

                            
                        // player won the race!
                        if (playerScript.RacerDistance > length
                                && playerScript.RacerT <= challengeTime)
                        {
                            result = eRaceResult.WON_RACE;
                            statusValue = eServerChallengeStatus.CHALLENGEE_WON;
                        }
                        else
                        {
                            result = eRaceResult.LOST_RACE;
                            statusValue = eServerChallengeStatus.CHALLENGER_WON;
                        }

                        Debug.Log("RESULT: " + result + " STATUS: " + statusValue);

                        BRATEVELCommunitySuccessDelegate successCallback = delegate()
                        {
                            Debug.Log("Challenge complete Success! Yay!");
                        };

                        ChallengesFailDelegate failCallback = delegate(ChallengesError error, string message)
                        {
                            Debug.Log("Challenge complete fail :( :" + error + ": " + message);
                        };

                        Debug.Log((int)statusValue);

                        // send result to server
                        BRATEVELUnityHelper.Instance.NetworkManager.Community.CompleteChallenge(currentChallenge.ChallengeId, ((int)statusValue).ToString(), successCallback, failCallback);
                    }
                    else
                    {
                        // Stop the calculations and check which one is the winner: player, opponent or tied
                        if (playerScript.RacerDistance >= opponentScript.RacerDistance)
                        {
                            result = eRaceResult.WON_RACE;
                        }
                        else
                        {
                            result = eRaceResult.LOST_RACE;
                        }
                    }
                }
                else
                {
                    // With no opponent, finishing always counts as a win.
                    result = eRaceResult.WON_RACE;
                }
            }
        }

        playerScript.update();
        if (opponentScript != null)
        {
            opponentScript.update();
            
            // A disabled AI, such as the ghost AI outside challenges, is skipped.
            if (raceAIScript != null && raceAIScript.enabled)
            {
                raceAIScript.update();
            }
        }
    }
}
