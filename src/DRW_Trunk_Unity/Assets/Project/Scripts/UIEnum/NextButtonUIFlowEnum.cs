/*
 * Lists the flow steps a next button can lead to, grouped by tutorial, starter pack, challenge,
 * career, online AI and garage. Values are implicit and sequential, so inserting a member shifts
 * the number of every later member.
 */
namespace Com.BRATEVEL.UIFlow
{
	public enum NextButtonUIFlowEnum
	{
		/// <summary>
		/// Listed first, so it is zero and is the value an unset field of this type holds by
		/// default.
		/// </summary>
		Unknown,
		
		Tutorial_Complete,
		
		StarterPack_Intro,
		Garage_Intro_FirstTime,
		Garage_Intro,
		RaceWall_Intro_Notification,
		RaceWall_Intro,
		
		PreviewIncomingChallenge_Intro,
		Race_AcceptChallenge_Intro,
		Race_Won_Challenge_Intro,
		Race_Lost_Challenge_Intro,
		RaceWall_ChallengeWon_Intro_Notification,
		RaceWall_ChallengeWon_Intro,
		RaceWall_ChallengeWon_Intro_Collect_Notification,
		
		RaceWall_SendChallenge_Intro_Notification,
		RaceWall_SendChallenge_Intro,
		PreviewOutgoingChallenge_Intro,
		Race_SendChallenge_Intro,
		Race_Complete_SendChallenge_Intro,
		RaceWall_ChallengeSent_Notification,
		RaceWall_ChallengeSent,
		RaceWall_ChallengeSentWon,
		RaceWall_ChallengeSentWon_Collect,
		
		StarterPack_BuyIn,
		
		RaceWall_AcceptSecondChallenge_Intro,
		Race_AcceptSecondChallenge_Intro,
		Race_Won_AcceptSecondChallenge_Intro,
		Race_Lost_AcceptSecondChallenge_Intro,
		RaceWall_SecondChallengeWon_Intro,
		RaceWall_SecondChallengeWon_Collect_Intro,
		RaceWall_SecondChallengeLost_Intro,
		
		FBConnect,
		RaceWall,
		RaceWall_Online,
		RaceWall_Offline,
		
		Career,
		Race_Career,
		Race_Won_Career,
		Race_Lost_Career,
		
		Challenge,
		Race_Challenge,
		Race_Results_Challenge,
		
		OnlineAI,
		Race_OnlineAI,
		Race_OnlineAI_Results,
		
		Garage
	}
}
