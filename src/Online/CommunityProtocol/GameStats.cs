/*
 * Wraps a single JSON object. The parsing constructor keeps the given object itself rather than
 * copying it, and the getters read its fields by the server constant names.
 */
namespace Com.BRATEVEL.UnityLib.Community
{
	/// <summary>
	/// A player's game stats as get_game_stats / set_game_stats carry them (game_info):
	/// {xp, gcredit, premium_credit, swrve_id, ptoken, aptoken, gdata}. Only the fields given are sent,
	/// so a push-token update does not overwrite the rest on the server.
	/// </summary>
	public class GameStats
	{
		private JSONObject stats;

		public GameStats()
		{
			stats = new JSONObject(JSONObject.Type.OBJECT);
		}

		public GameStats(JSONObject gameStats)
		{
			stats = gameStats;
		}

		/// <summary>
		/// This full form fills every field and chains to the empty constructor for the object it
		/// fills.
		/// </summary>
		public GameStats(string swrveId, string pushToken, string androidPushToken, int xp, int gameCredits, int premiumCredits, JSONObject gameData)
			: this()
		{
			stats.AddField(BRATEVELCommunityServerConstants.SWRVE_ID_PARAM, swrveId);
			stats.AddField(BRATEVELCommunityServerConstants.PUSH_TOKEN, pushToken);
			stats.AddField(BRATEVELCommunityServerConstants.ANDROID_PUSH_TOKEN, androidPushToken);
			stats.AddField(BRATEVELCommunityServerConstants.GAME_XP_PARAM, xp);
			stats.AddField(BRATEVELCommunityServerConstants.GAME_CREDITS_PARAM, gameCredits);
			stats.AddField(BRATEVELCommunityServerConstants.PREMIUM_CREDIT_PARAM, premiumCredits);
			stats.AddField(BRATEVELCommunityServerConstants.GAME_SPECIFIC_DATA, gameData);
		}

		public int XP
		{
			// The number is cast to int, which drops any fraction toward zero, so 12.9 reads as
			// 12.
			get { return (int)JSONObject.GetNumber(stats.GetField(BRATEVELCommunityServerConstants.GAME_XP_PARAM)); }
		}

		public int GameCredits
		{
			get { return (int)JSONObject.GetNumber(stats.GetField(BRATEVELCommunityServerConstants.GAME_CREDITS_PARAM)); }
		}

		public int PremiumCredit
		{
			get { return (int)JSONObject.GetNumber(stats.GetField(BRATEVELCommunityServerConstants.PREMIUM_CREDIT_PARAM)); }
		}

		public string SwrveId
		{
			get { return JSONObject.GetString(stats.GetField(BRATEVELCommunityServerConstants.SWRVE_ID_PARAM)); }
		}

		public JSONObject GameData
		{
			get { return stats.GetField(BRATEVELCommunityServerConstants.GAME_SPECIFIC_DATA); }
		}

		public string PushToken
		{
			// The push-token setters write only their own field and leave the other stats as
			// loaded.
			set { stats.SetField(BRATEVELCommunityServerConstants.PUSH_TOKEN, new JSONObject(JSONObject.Type.STRING) { str = value }); }
		}

		public string AndroidPushToken
		{
			set { stats.SetField(BRATEVELCommunityServerConstants.ANDROID_PUSH_TOKEN, new JSONObject(JSONObject.Type.STRING) { str = value }); }
		}

		public JSONObject Serialize()
		{
			// Returns the wrapped object itself, so setter changes made before or after the call
			// show in it, and a caller's changes to it change these stats.
			return stats;
		}
	}
}
