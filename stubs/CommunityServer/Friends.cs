// Stand-in for the game's community server (the BRATEVEL community server): friends (RPCFriends).
// Adding a friend puts them in your list at once and sends them a request to add you back.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.Json.Nodes;

namespace CommunityServer
{
	public partial class Server
	{
		void AddFriendHandlers()
		{
			Add("add_friends", AddFriends, "ftype", "flist");
			Add("confirm_friend_request", ConfirmFriendRequest, "user", "response");
			Add("get_all_friends", (me, form) => FriendList(me.Friends));
			Add("get_all_friend_requests", (me, form) => me.Requests.Count == 0 ? Error("no_friend_requests") : FriendList(me.Requests));
		}

		// ftype (OnlineServiceType): 0 = Facebook ids, 3 = e-mail addresses, any other = user names.
		JsonObject AddFriends(Account me, NameValueCollection form)
		{
			int type;
			if (!int.TryParse(form["ftype"], out type))
			{
				return Error("invalid ftype");
			}
			List<string> ids = UserList(form["flist"], "flist");
			if (ids == null)
			{
				return Error(BAD_JSON);
			}
			int added = 0;
			foreach (string id in ids)
			{
				Account friend = type == 0 ? FindFbId(id) : type == 3 ? FindEmail(id) : FindUser(id);
				if (friend == null || friend == me || me.Friends.Contains(friend.User))
				{
					continue;
				}
				me.Friends.Add(friend.User);
				if (!friend.Friends.Contains(me.User) && !friend.Requests.Contains(me.User))
				{
					friend.Requests.Add(me.User);
				}
				added++;
			}
			if (added > 0)
			{
				LeaderboardsChanged();
			}
			JsonObject r = Ok();
			r["num_val"] = added;
			return r;
		}

		JsonObject ConfirmFriendRequest(Account me, NameValueCollection form)
		{
			Account friend = FindUser(form["user"]);
			if (friend == null)
			{
				return Error("no such user");
			}
			if (!me.Requests.Remove(friend.User))
			{
				return Error("no such relationship");
			}
			if (form["response"] == "1" && !me.Friends.Contains(friend.User))
			{
				me.Friends.Add(friend.User);
				LeaderboardsChanged();
			}
			return Ok();
		}

		static JsonObject FriendList(List<string> users)
		{
			JsonArray list = new JsonArray();
			foreach (string user in users)
			{
				list.Add(new JsonObject { ["user"] = user });
			}
			JsonObject r = Ok();
			r["flist"] = list;
			return r;
		}

		Account FindEmail(string email)
		{
			foreach (Account account in accounts.Values)
			{
				if (email != "" && (string)account.Info["email"] == email)
				{
					return account;
				}
			}
			return null;
		}
	}
}
