using UnityEngine;

using Com.BRATEVEL.UnityLib.Event;
using Com.BRATEVEL.UnityLib.Community;

/// <summary>
/// Used to a allow a player to complete a goal in which they needed to 
/// beat the best time of a friend of the same class.
/// </summary>
public class BeatFriendsBestTime : Goal
{
	private bool isRaceComplete = false;
	private bool hasRaceStarted = false;
	
	public BeatFriendsBestTime ( DRWProfile gameProfile, string goalId, bool active, bool completed, int credits, 
	                                    int exp, int drp) : base ( gameProfile, goalId, active, completed, credits, exp, drp )
	{
		Init();
	}

	public override string Description
	{
		get
		{
			return "Beat a friend's best time in the same class.";
		}
	}
	
	public override string Reward
	{
		get
		{
			return (Credits > 0 ? Credits + "CR" : string.Empty) + ((Exp > 0 && Credits > 0 && Drp > 0) ? " and " : string.Empty) + ((Exp > 0 && Credits > 0) ? " and " : string.Empty) + (Exp > 0 ? Exp + "XP" : string.Empty) + ((Drp > 0 && (Credits > 0 || Exp > 0)) ? " and " : string.Empty) + (Drp > 0 ? Drp + "DRP" : string.Empty);
		}
	}

	public override void Setup ()
	{
		//to listen for goal completion
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( FinishRace ), "InPostRaceScene");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
		BRATEVELEventManager.Instance.AddListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
	}

	public override bool VerifyComplete ()
	{
		// A friend must exist. With an empty friends list, no leaderboard is scanned and the
		// result is false.
		RaceStatsManager recStatMan = ManagerFactory.Instance.RaceStatsManager;
		//race has been completed, we are not in a tutorial, we won the race, the race has started, 
		//and we have friends.
		if ( isRaceComplete && recStatMan.RaceType != eRaceType.TUTORIAL && recStatMan.IsRaceWon && 
			hasRaceStarted && PlayerManager.ActiveProfile.FriendsList.Count > 0 )
		{
			bool friendBeaten = false;
			foreach ( Leaderboard leaderboard in PlayerManager.ActiveProfile.LeaderboardList )
			{
				// The board name comes from the active car's class. A class named S gives "S Class
				// Time".
				string carClass = ManagerFactory.Instance.CarDatabase.getCarClassByRealName ( 
					GameProfile.GetActiveCar().NameReal );
				string carClassStuff = carClass + " Class Time";
				//if the leaderboard is based on car class.
				if ( leaderboard.LeaderboardName.Equals (carClassStuff ) )
				{
					// Only the friends ranking of the matching board is examined.
					foreach ( LeaderboardTableEntry entry in leaderboard.LeaderboardTablesByRanking[Leaderboard.RankingEnum.Friends].Table )
					{
						// Our own entry is skipped, so our own time never counts as a beaten
						// friend.
						if ( entry.UserName.Equals ( PlayerManager.ActiveProfile.UserName ) )
						{
							//do nothing, skip over rest of this iteration and continue
							//on with for. (this is ourselves)
						} else {
							// Entry values are parsed as whole numbers, and a non-numeric value
							// throws. Dividing by 1000 brings them to RacerTime's scale, so 11250
							// becomes 11.25.
							long otherPlayerBestTime = long.Parse ( entry.Value );
							//if we beat the players time that we checked, then this
							//condition of the goal is met.
							if ( recStatMan.RacerTime < ( otherPlayerBestTime / 1000f) )
							{
								// One beaten friend is enough. The loop continues, but the flag
								// never goes back to false.
								friendBeaten = true;
							}
						}
					}
				} else {
					//not leaderboard we are interested in.
				}
			}
			//see if all goal conditions have been met/see if race
			//can be verified as completed.
			return isRaceComplete && recStatMan.IsRaceWon && recStatMan.RaceType != eRaceType.TUTORIAL && friendBeaten;
		} else {
			return false;	
		}
	}

	public override void Cleanup ()
	{
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( FinishRace ), "InPostRaceScene");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OnlineRaceStarted");
		BRATEVELEventManager.Instance.DetachListener ( new NotificationDelegate ( RaceStarted ), "OfflineRaceStarted");
	}

	private bool FinishRace ( object sender )
	{
		isRaceComplete = true;
		if ( VerifyComplete() )
		{
			Finish();
		}
		return false;
	}
	
	private bool RaceStarted ( object sender )
	{
		hasRaceStarted = true;
		return false;
	}
}
