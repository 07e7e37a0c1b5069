namespace Com.BRATEVEL.UnityLib.Community
{
	/// <summary>
	/// A game item kept on the community server for a player (in this game: a car). On the wire:
	/// oid (id), oname (fake car name), otype (class), orank (rank, a number as text), odata (the car's JSON).
	/// </summary>
	public class GameItem
	{
		public GameItem(string id, string name, string type, string rank, JSONObject data)
		{
			Id = id;
			Name = name;
			Type = type;
			Rank = rank;
			Data = data;
		}

		public GameItem(JSONObject item)
		{
			Id = JSONObject.GetString(item.GetField(BRATEVELCommunityServerConstants.ITEM_SERVER_ID));
			Name = JSONObject.GetString(item.GetField(BRATEVELCommunityServerConstants.ITEM_SERVER_NAME_FAKE));
			Type = JSONObject.GetString(item.GetField(BRATEVELCommunityServerConstants.ITEM_SERVER_TYPE));
			Rank = JSONObject.GetString(item.GetField(BRATEVELCommunityServerConstants.ITEM_SERVER_RANK));
			Data = item.GetField(BRATEVELCommunityServerConstants.ITEM_SERVER_INFO);
			// The car data may come back as the JSON text it was sent as.
			if (Data != null && Data.type == JSONObject.Type.STRING)
			{
				Data = new JSONObject(Data.str);
			}
			UserId = JSONObject.GetString(item.GetField(BRATEVELCommunityServerConstants.USERNAME_PARAM));
		}

		public string Id { get; private set; }

		public string Name { get; private set; }

		public string Type { get; set; }

		public string Rank { get; private set; }

		public JSONObject Data { get; private set; }

		// The owner's user name, when the item was fetched for a user.
		public string UserId { get; set; }

		public JSONObject Serialize()
		{
			JSONObject item = new JSONObject(JSONObject.Type.OBJECT);
			item.AddField(BRATEVELCommunityServerConstants.ITEM_SERVER_ID, Id);
			item.AddField(BRATEVELCommunityServerConstants.ITEM_SERVER_NAME_FAKE, Name);
			item.AddField(BRATEVELCommunityServerConstants.ITEM_SERVER_TYPE, Type);
			item.AddField(BRATEVELCommunityServerConstants.ITEM_SERVER_RANK, Rank);
			item.AddField(BRATEVELCommunityServerConstants.ITEM_SERVER_INFO, Data);
			return item;
		}
	}
}
