/*
 * Tracks a goal that completes once the player has raced a friend and then reached the post-race
 * scene. Setup subscribes two event handlers: the "RacingFriends" event sets a flag, and the
 * "InPostRaceScene" event checks that flag through VerifyComplete and calls Finish when it is set.
 * Cleanup detaches the same two handlers by the same event names, so the names in the two methods
 * must stay matched.
 */
using Com.BRATEVEL.BRATEVELLib.Networking;

public class RaceAFriend : Goal
{
    /// <summary>
    /// Set by the RacingFriends handler and never cleared in this class, so once it is true every
    /// later post-race event finishes the goal.
    /// </summary>
    private bool isRacingFriend;

    public RaceAFriend(DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, int exp, int drp) 
        : base(gameProfile, goalId, active, completed, credits, exp, drp)
    {
        Init();   
    }

    public override string Description
    {
        get { return "Race a Friend"; }
    }
    
    public override string Reward
    {
        // With credits 0, exp 1250 and drp 5, the parts give "" + "" + "" + "1250XP" + " and " +
        // "5DRP", which reads "1250XP and 5DRP".
        get { return (this.Credits > 0 ? this.Credits + "CR" : string.Empty) +
                     (this.Exp > 0 && this.Credits > 0 && this.Drp > 0 ? " and " : string.Empty) +
                     ((this.Exp > 0 && this.Credits > 0) ? " and " : string.Empty) +
                     (this.Exp > 0 ? this.Exp + "XP" : string.Empty) +
                     (this.Drp > 0 && (this.Credits > 0 || this.Exp > 0) ? " and " : string.Empty) +
                     (this.Drp > 0 ? this.Drp + "DRP" : string.Empty); }
    }
    
    public override void Setup() 
    {
        BRATEVELEventManager.Instance.AddListener(RacingFriends, "RacingFriends");
        BRATEVELEventManager.Instance.AddListener(RaceComplete, "InPostRaceScene");       
    }

    public override bool VerifyComplete()
    {
        return this.isRacingFriend;
    }
    
    public override void Cleanup() 
    {       
        BRATEVELEventManager.Instance.DetachListener(RacingFriends, "RacingFriends");
        BRATEVELEventManager.Instance.DetachListener(RaceComplete, "InPostRaceScene");
    }
    
    private bool RaceComplete(object sender)
    {
        if (VerifyComplete())
        {
            Finish();
        }
        return false;
    }    
    
    private bool RacingFriends(object sender)
    {
        this.isRacingFriend = true;
        return false;
    }
}
