// A race result to post to the global leaderboards (BRATEVELSocialGamingManager.PostToLeaderboard),
// and the ids of those leaderboards on the community server.
public class LeaderBoardData
{
	public static readonly string GLOBAL_LEADERBOARD_TIME_ID = "Global Time";
	public static readonly string GLOBAL_LEADERBOARD_SPEED_ID = "Global Speed";

	public ResultEnum result;
	public float time;
	public float speed;
}
