using System;

namespace Com.BRATEVEL.UnityLib.Community
{
	/// <summary>
	/// A challenge (ghost race) between two players as get_challenges lists it: cid, user (the opponent),
	/// status (eServerChallengeStatus as text), modified (time), notified ("0" until nudged), cdata (race data).
	/// </summary>
	public class Challenge
	{
		public Challenge()
		{
		}

		public Challenge(JSONObject challenge)
		{
			Id = JSONObject.GetString(challenge.GetField(BRATEVELCommunityServerConstants.CHALLENGE_ID));
			OpponentUserId = JSONObject.GetString(challenge.GetField(BRATEVELCommunityServerConstants.USERNAME_PARAM));
			Status = JSONObject.GetString(challenge.GetField(BRATEVELCommunityServerConstants.CHALLENGE_STATUS));
			Notified = JSONObject.GetString(challenge.GetField(BRATEVELCommunityServerConstants.CHALLENGE_NOTIFIED), "0");
			DateTime modified;
			if (DateTime.TryParse(JSONObject.GetString(challenge.GetField(BRATEVELCommunityServerConstants.CHALLENGE_MODIFIED_TIME)), out modified))
			{
				DateModified = modified;
			}
			Data = challenge.GetField(BRATEVELCommunityServerConstants.CHALLENGE_DATA);
			// The race data may come back as the JSON text it was sent as.
			if (Data != null && Data.type == JSONObject.Type.STRING)
			{
				Data = new JSONObject(Data.str);
			}
		}

		public string Id { get; set; }

		public string OpponentUserId { get; set; }

		public string Status { get; set; }

		public DateTime DateModified { get; set; }

		public string Notified { get; private set; }

		public JSONObject Data { get; private set; }
	}
}
