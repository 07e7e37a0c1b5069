using Com.BRATEVEL.UnityLib.Util;

namespace Com.BRATEVEL.UnityLib.Community
{
	/// <summary>
	/// What every RPC needs to reach the community server: the web service, the game, the player's session
	/// (the bratevel_id that authenticate_fb returns) and whether check_version found this client up to date.
	/// Immutable: a new session or version status means a new CommunityAccess.
	/// </summary>
	public class CommunityAccess
	{
		// For the calls made before any session or version check (online_check, check_version, is_last_session).
		public CommunityAccess(BRATEVELWebService webService, string gameId)
			: this(webService, gameId, null, VersionStatus.Unknown)
		{
		}

		public CommunityAccess(BRATEVELWebService webService, string gameId, string sessionId, VersionStatus versionStatus)
		{
			WebService = webService;
			GameId = gameId;
			SessionId = sessionId;
			VersionStatus = versionStatus;
		}

		public BRATEVELWebService WebService { get; private set; }

		public string GameId { get; private set; }

		public string SessionId { get; private set; }

		public VersionStatus VersionStatus { get; private set; }
	}
}
