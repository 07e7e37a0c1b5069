/*
 * Owns the player's goals. InitializeGoals rebuilds a table of goal objects keyed by id from a
 * given completed-id list, marking goals active in registration order until the concurrent limit
 * is reached. Goals report back through GoalComplete or GoalCanceled, which lower the active
 * count, record the id, start the next eligible goal in the order of the ids array and queue
 * "PlayerGoalsUpdated". The goals table, the completedIds list and numActiveGoals are shared
 * state. numActiveGoals is adjusted by hand rather than recounted, so every path that activates or
 * ends a goal must change it.
 */
using System;
using System.Collections;
using Com.BRATEVEL.BRATEVELLib.Networking;

public class GoalController
{
    /// <summary>
    /// The order here decides which goal StartNextGoal picks first, and the array length, 35, is
    /// the target for AllGoalsCompleted. Not every id gets a goal object in InitializeGoals.
    /// </summary>
    private static string[] ids = new string[] {
        "Buy1Car",
        "WinFirstRace",
        "ReachLevel2",
        "PurchaseLevel1Upgrade",
        "BeatBestTime",
        "WinRaceSameRank",
        "Use1BoostInRace",
        "CreateOnlineProfile",
        "Win1OnlineRace",
        "ReachLevel5",
        "ConnectWithFacebook",
        "GetPerfectStart",
        "WinOnline2BarRace",
        "WinRaceIn16Seconds",
        "RaceAFriend",
        "Use2BoostInRace",
        "TuneGearRatios",
        "ReachLevel8",
        "WinRaceWithoutShifting4th",
        "BeatFriendsBestTime",
        "WinRaceIn14Seconds",
        "WinRace1RankAbove",
        "PurchaseIClassCar",
        "WinRaceWithoutBoostSameRank",
        "ReachLevel20",
        "WinRaceIn10Seconds",
        "FullyUpgradeACar",
        "WinRaceIn9Seconds",
        "PurchaseMClassCar",
        "WinRaceIn8Seconds",
        "ReachLevel35",
        "WinRaceIn7Seconds",
        "PurchaseRClassCar",
        "WinRaceWithoutBoost3RanksAbove",
        "WinRaceIn6Seconds",
    };

    public int NumActiveGoals
    {
        get
        {
            return this.numActiveGoals;
        }
    }
    
    /// <summary>
    /// Returns null, not an empty array, when no goal is active. Entries follow Hashtable
    /// enumeration order rather than the ids order, and the loop stops once numActiveGoals entries
    /// are filled. If fewer goals report IsActive than the counter says, the trailing slots stay
    /// null.
    /// </summary>
    public Goal[] ActiveGoals
    {
        get
        {
            if (this.numActiveGoals == 0)
            {
                return null;
            }
            
            Goal[] goals = new Goal[this.numActiveGoals];
            int i = 0;
            
            foreach (String key in this.goals.Keys)
            {
                Goal goal = this.goals[key] as Goal;
                
                if (goal.IsActive)
                {
                    goals[i] = goal;
                    i++;
                }
                
                if (i == this.numActiveGoals)
                {
                    break;
                }
            }
            
            return goals;
        }
    }
    
    private Hashtable goals = new Hashtable();
    /// <summary>
    /// Holds the ids of goals that are finished or canceled. It is seeded from the list passed to
    /// InitializeGoals and appended to without deduplication.
    /// </summary>
    private ArrayList completedIds = new ArrayList();
    private int numActiveGoals;

    public GoalController()
    {

    }

    public void InitializeGoals(DRWProfile gameProfile, ArrayList completedGoals)
    {
        this.ClearGoals();
        this.completedIds.Clear();
        // completedIds must be filled before any goal is built, because each constructor call
        // below asks IsGoalCompleted and StartNewGoalIfPossible. A null list would make AddRange
        // throw.
        this.completedIds.AddRange(completedGoals);
     
        // Each line takes one active slot when its goal is not completed and the limit allows. If
        // the limit were 3 and nothing were completed, Buy1Car, WinFirstRace and ReachLevel2 would
        // start active and the rest inactive. For RaceAFriend the three numbers after the
        // completed flag are its credits, exp and drp.
        goals.Add(ids[0], new BuyNCarsGoal(gameProfile, ids[0], this.StartNewGoalIfPossible(ids[0]), this.IsGoalCompleted(ids[0]), 50, 50, 0, 1));
        goals.Add(ids[1], new WinFirstRaceGoal(gameProfile, ids[1], this.StartNewGoalIfPossible(ids[1]), this.IsGoalCompleted(ids[1]), 50, 50, 0, false));
        goals.Add(ids[2], new ReachLevelNGoal(gameProfile, ids[2], this.StartNewGoalIfPossible(ids[2]), this.IsGoalCompleted(ids[2]), 50, 50, 0, 2));
        goals.Add(ids[3], new PurchaseLevelNUpgradeGoal(gameProfile, ids[3], this.StartNewGoalIfPossible(ids[3]), this.IsGoalCompleted(ids[3]), 60, 80, 0, 1));
        goals.Add(ids[4], new BeatBestTime(gameProfile, ids[4], this.StartNewGoalIfPossible(ids[4]), this.IsGoalCompleted(ids[4]), 120, 150, 0));
        goals.Add(ids[6], new UseNBoostsInARaceGoal(gameProfile, ids[6], this.StartNewGoalIfPossible(ids[6]), this.IsGoalCompleted(ids[6]), 140, 180, 0, 1));
        goals.Add(ids[7], new CreateOnlineProfile(gameProfile, ids[7], this.StartNewGoalIfPossible(ids[7]), this.IsGoalCompleted(ids[7]), 0, 1000, 3));
        goals.Add(ids[8], new WinFirstRaceGoal(gameProfile, ids[8], this.StartNewGoalIfPossible(ids[8]), this.IsGoalCompleted(ids[8]), 500, 600, 0, true));
        goals.Add(ids[9], new ReachLevelNGoal(gameProfile, ids[9], this.StartNewGoalIfPossible(ids[9]), this.IsGoalCompleted(ids[9]), 90, 110, 0, 5));
        goals.Add(ids[11], new GetPerfectStart(gameProfile, ids[11], this.StartNewGoalIfPossible(ids[11]), this.IsGoalCompleted(ids[11]), 370, 450, 0));
        goals.Add(ids[13], new FinishRaceInNSecondsGoal(gameProfile, ids[13], this.StartNewGoalIfPossible(ids[13]), this.IsGoalCompleted(ids[13]), 630, 750, 0, 16));
        goals.Add(ids[14], new RaceAFriend(gameProfile, ids[14], this.StartNewGoalIfPossible(ids[14]), this.IsGoalCompleted(ids[14]), 0, 1250, 5));
        goals.Add(ids[15], new UseNBoostsInARaceGoal(gameProfile, ids[15], this.StartNewGoalIfPossible(ids[15]), this.IsGoalCompleted(ids[15]), 700, 800, 0, 2));
        goals.Add(ids[16], new TuneGearRatios(gameProfile, ids[16], this.StartNewGoalIfPossible(ids[16]), this.IsGoalCompleted(ids[16]), 500, 600, 0));
        goals.Add(ids[17], new ReachLevelNGoal(gameProfile, ids[17], this.StartNewGoalIfPossible(ids[17]), this.IsGoalCompleted(ids[17]), 500, 600, 0, 8));
        goals.Add(ids[18], new WinRaceWithoutShiftingNthGear(gameProfile, ids[18], this.StartNewGoalIfPossible(ids[18]), this.IsGoalCompleted(ids[18]), 800, 900, 0, 4));
        goals.Add(ids[19], new BeatFriendsBestTime(gameProfile, ids[19], this.StartNewGoalIfPossible(ids[19]), this.IsGoalCompleted(ids[19]), 1000, 1200, 0));
        goals.Add(ids[20], new FinishRaceInNSecondsGoal(gameProfile, ids[20], this.StartNewGoalIfPossible(ids[20]), this.IsGoalCompleted(ids[20]), 1300, 1600, 0, 14));
        goals.Add(ids[22], new BuyCarOfClassNGoal(gameProfile, ids[22], this.StartNewGoalIfPossible(ids[22]), this.IsGoalCompleted(ids[22]), 1700, 2000, 0, "I"));
        goals.Add(ids[24], new ReachLevelNGoal(gameProfile, ids[24], this.StartNewGoalIfPossible(ids[24]), this.IsGoalCompleted(ids[24]), 2400, 2900, 0, 20));
        goals.Add(ids[25], new FinishRaceInNSecondsGoal(gameProfile, ids[25], this.StartNewGoalIfPossible(ids[25]), this.IsGoalCompleted(ids[25]), 2500, 3000, 0, 10));
        goals.Add(ids[26], new FullyUpgradeCar(gameProfile, ids[26], this.StartNewGoalIfPossible(ids[26]), this.IsGoalCompleted(ids[26]), 6000, 7300, 0));
        goals.Add(ids[27], new FinishRaceInNSecondsGoal(gameProfile, ids[27], this.StartNewGoalIfPossible(ids[27]), this.IsGoalCompleted(ids[27]), 4200, 5100, 0, 9));
        goals.Add(ids[28], new BuyCarOfClassNGoal(gameProfile, ids[28], this.StartNewGoalIfPossible(ids[28]), this.IsGoalCompleted(ids[28]), 4200, 5100, 0, "M"));
        goals.Add(ids[29], new FinishRaceInNSecondsGoal(gameProfile, ids[29], this.StartNewGoalIfPossible(ids[29]), this.IsGoalCompleted(ids[29]), 4200, 5100, 0, 8));
        goals.Add(ids[30], new ReachLevelNGoal(gameProfile, ids[30], this.StartNewGoalIfPossible(ids[30]), this.IsGoalCompleted(ids[30]), 4600, 5700, 0, 35));
        goals.Add(ids[31], new FinishRaceInNSecondsGoal(gameProfile, ids[31], this.StartNewGoalIfPossible(ids[31]), this.IsGoalCompleted(ids[31]), 5000, 6200, 0, 7));
        goals.Add(ids[32], new BuyCarOfClassNGoal(gameProfile, ids[32], this.StartNewGoalIfPossible(ids[32]), this.IsGoalCompleted(ids[32]), 4500, 5500, 0, "R"));
        goals.Add(ids[34], new FinishRaceInNSecondsGoal(gameProfile, ids[34], this.StartNewGoalIfPossible(ids[34]), this.IsGoalCompleted(ids[34]), 10900, 13500, 0, 6));

        BRATEVELEventManager.Instance.QueueEvent("PlayerGoalsUpdated");
    }

    /// <summary>
    /// Only active goals receive Cleanup. The table is then emptied and the counter reset to zero,
    /// so InitializeGoals counts activations from scratch.
    /// </summary>
    public void ClearGoals()
    {
        foreach (String key in goals.Keys)
        {
            Goal goal = (goals[key] as Goal);
            if (goal.IsActive)
            {
                goal.Cleanup();
            }
        }
        
        goals.Clear();
        this.numActiveGoals = 0;
    }

    public void GoalComplete(Goal goal)
    {
        // The slot is freed and the id recorded before StartNextGoal runs, so the finished goal is
        // not picked again and its slot can go to the next goal.
        this.numActiveGoals--;
        this.completedIds.Add(goal.Id);
        this.StartNextGoal();
        
        // Show notification pop up that goal was completed.
        String message = goal.Description + "\n\nYou earned " + goal.Reward + "!!";
        // For the RaceAFriend goal the message reads "Race a Friend", a blank line, then "You
        // earned 1250XP and 5DRP!!".
        ManagerFactory.Instance.PopupManager.CreateGenericPopup("Goal Completed!", message, "OK", null, null, null);

        BRATEVELEventManager.Instance.QueueEvent("PlayerGoalsUpdated");

        // Reports the size of completedIds, which also counts canceled goals and the ids loaded at
        // initialization.
        ManagerFactory.Instance.AnalyticsManager.GoalsCompleted(this.completedIds.Count);
    }

    public void GoalCanceled(Goal goal)
    {
        this.numActiveGoals--;
        // A canceled goal is recorded like a completed one, so it is never restarted and counts
        // toward AllGoalsCompleted, but no popup or analytics call follows.
        this.completedIds.Add(goal.Id);
        this.StartNextGoal();
        BRATEVELEventManager.Instance.QueueEvent("PlayerGoalsUpdated");
    }

    /// <summary>
    /// Builds a comma-separated list from each goal's own IsCompleted flag rather than from
    /// completedIds, in Hashtable order. Goals A and B give ",A,B", and removing the leading comma
    /// leaves "A,B"; with no completed goals the result is an empty string.
    /// </summary>
    public string GetCompletedIds()
    {
        String ids = String.Empty;

        foreach (String id in this.goals.Keys)
        {
            Goal goal = (Goal)this.goals[id];

            if (goal.IsCompleted)
            {
                ids = ids + "," + goal.Id;
            }
        }

        return ids.Length == 0 ? ids : ids.Remove(0, 1);
    }
    
    public bool IsGoalActive(string goalId)
    {
        // The Hashtable indexer yields null for an id with no goal object, so an unknown id
        // reports false.
        Goal goal = this.goals[goalId] as Goal;
        
        if (goal == null)
        {
            return false;
        }
        
        return goal.IsActive && !goal.IsCompleted;
    }

    private bool AllGoalsCompleted()
    {
        // Compares the number of recorded ids with all 35 ids.
        return this.completedIds.Count >= GoalController.ids.Length;
    }
    
    private bool CanStartNewGoal()
    {
        return this.numActiveGoals < GameParameters.CONCURRENT_GOALS && !this.AllGoalsCompleted();
    }

    /// <summary>
    /// Used only while InitializeGoals builds the table. The result becomes the goal's active flag,
    /// and a true result has already taken one slot.
    /// </summary>
    private bool StartNewGoalIfPossible(string goalId)
    {
        if (this.IsGoalCompleted(goalId))
        {
            return false;
        }
        
        if (this.CanStartNewGoal())
        {
            this.numActiveGoals++;
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Walks the ids in array order and starts the first goal that exists, is absent from
    /// completedIds, does not report completion and is not active. At most one goal starts per
    /// call, even if several slots are free.
    /// </summary>
    private bool StartNextGoal()
    {
        if (this.CanStartNewGoal())
        {
            for (int i = 0; i < GoalController.ids.Length; i++)
            {
                Goal goal = (Goal)this.goals[GoalController.ids[i]];
                if (goal != null && !IsGoalCompleted(GoalController.ids[i]) && !goal.IsCompleted && !goal.IsActive)
                {
                    goal.Start();
                    this.numActiveGoals++;
                    return true;
                }
            }
        }
        
        return false;
    }

    private bool IsGoalCompleted(string goalId)
    {
        return this.completedIds.Contains(goalId);
    }
}
