// Stand-in for the game's community server (the BRATEVEL community server): game items, the players' cars (RPCGameItems).
using System.Collections.Specialized;
using System.Text.Json.Nodes;

namespace CommunityServer
{
	public partial class Server
	{
		void AddItemHandlers()
		{
			Add("set_game_item", SetGameItem, "oid", "odata");
			Add("get_game_item", (me, form) => ItemAnswer(me, form["oid"]), "oid");
			Add("get_game_item_by_user", (me, form) => FindUser(form["user"]) == null ? Error("user not exist") : ItemAnswer(FindUser(form["user"]), form["oid"]), "oid", "user");
			Add("get_all_game_items", (me, form) => { JsonObject r = ItemList(me); r["user"] = me.User; return r; });
			Add("get_user_all_game_items", (me, form) => FindUser(form["user"]) == null ? Error("user not exist") : ItemList(FindUser(form["user"])), "user");
			Add("delete_game_item", (me, form) => me.Items.Remove(form["oid"]) ? Ok() : Error("no such item"), "oid");
			Add("get_friends_items_by_type", GetFriendsItemsByType, "otype");
		}

		JsonObject SetGameItem(Account me, NameValueCollection form)
		{
			if (ParseObject(form["odata"]) == null)
			{
				return Error(BAD_JSON);
			}
			me.Items[form["oid"]] = new JsonObject
			{
				["oid"] = form["oid"],
				["oname"] = form["oname"] ?? "",
				["otype"] = form["otype"] ?? "",
				["orank"] = form["orank"] ?? "",
				["odata"] = form["odata"]
			};
			return Ok();
		}

		// An item as sent: oid, oname, otype, orank (strings), odata (the car JSON object), and its owner.
		static JsonObject ItemJson(Account owner, JsonObject item)
		{
			JsonObject json = (JsonObject)item.DeepClone();
			json["odata"] = ParseObject((string)item["odata"]);
			json["user"] = owner.User;
			return json;
		}

		JsonObject ItemAnswer(Account owner, string id)
		{
			JsonObject item;
			if (!owner.Items.TryGetValue(id, out item))
			{
				return Error("no such item");
			}
			JsonObject r = ItemJson(owner, item);
			r["error"] = NONE;
			return r;
		}

		JsonObject ItemList(Account owner)
		{
			JsonObject r = Ok();
			r["olist"] = ItemArray(owner, null);
			return r;
		}

		// The owner's items (of one type unless type is null).
		static JsonArray ItemArray(Account owner, string type)
		{
			JsonArray list = new JsonArray();
			foreach (JsonObject item in owner.Items.Values)
			{
				if (type == null || (string)item["otype"] == type)
				{
					list.Add(ItemJson(owner, item));
				}
			}
			return list;
		}

		JsonObject GetFriendsItemsByType(Account me, NameValueCollection form)
		{
			JsonArray list = new JsonArray();
			foreach (string friend in me.Friends)
			{
				foreach (JsonNode item in ItemArray(FindUser(friend), form["otype"]))
				{
					list.Add(item.DeepClone());
				}
			}
			JsonObject r = Ok();
			r["olist"] = list;
			return r;
		}
	}
}
