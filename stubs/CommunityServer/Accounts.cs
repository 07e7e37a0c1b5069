// Stand-in for the game's community server (the BRATEVEL community server): version check, Facebook-id accounts,
// sessions, profiles and game stats (RPCAuthentication, RPCProfile).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.Json.Nodes;

namespace CommunityServer
{
	public partial class Server
	{
		const string GAME_ID = "1";
		const string GAME_VERSION = "1.3.0"; // GameParameters.VERSION_NUMBER
		const string INVALID_FBID = "Invalid facebook ID"; // no one signed in to Facebook
		static readonly string[] PROFILE_FIELDS = { "username", "email", "age", "gender", "language", "location" };

		void AddAccountHandlers()
		{
			handlers["online_check"] = form => Ok();
			handlers["check_version"] = CheckVersion;
			handlers["authenticate_fb"] = AuthenticateFb;
			handlers["create_profile_fb"] = CreateProfileFb;
			handlers["is_last_session"] = IsLastSession;
			Add("get_profile", (me, form) => { JsonObject r = Ok(); r["account_info"] = ProfileJson(me); return r; });
			Add("set_profile", SetProfile, "account_info");
			Add("get_game_stats", GetGameStats);
			Add("set_game_stats", SetGameStats, "game_info");
			Add("get_game_profile_from_users", GetGameProfiles, "ulist");
			Add("get_user_profile_from_users", GetUserProfiles, "ulist");
		}

		JsonObject CheckVersion(NameValueCollection form)
		{
			if (Missing(form, "game_id", "platform", "version"))
			{
				return Error(MISSING);
			}
			if (form["game_id"] != GAME_ID)
			{
				return Error("ne");
			}
			bool upToDate = form["version"] == GAME_VERSION;
			string url = form["platform"] == "ios"
				? "http://itunes.apple.com/us/app/drag-racer-world/idYOUR_APP_ID?ls=1&mt=8"
				: "https://play.google.com/store/apps/details?id=YOUR_APP_ID";
			JsonObject r = Ok();
			r["utd"] = upToDate ? 1 : 0;
			r["message"] = new JsonObject
			{
				["message"] = upToDate ? "" : "Version " + GAME_VERSION + " of Drag Racer World is out. Download it now?",
				["url"] = upToDate ? "" : url
			};
			return r;
		}

		JsonObject AuthenticateFb(NameValueCollection form)
		{
			if (Missing(form, "fbid", "at"))
			{
				return Error(MISSING);
			}
			if (form["fbid"] == "")
			{
				return Error(INVALID_FBID);
			}
			Account account = FindFbId(form["fbid"]);
			if (account == null)
			{
				return Error("No such account");
			}
			string session = Guid.NewGuid().ToString("N");
			sessions[session] = account;
			account.LastSession = session;
			JsonObject r = Ok();
			r["bratevel_id"] = session;
			return r;
		}

		JsonObject CreateProfileFb(NameValueCollection form)
		{
			if (Missing(form, "fbid", "at", "user") || form["user"] == "")
			{
				return Error(MISSING);
			}
			if (form["fbid"] == "")
			{
				return Error(INVALID_FBID);
			}
			if (FindFbId(form["fbid"]) != null)
			{
				return Error("This facebook ID already exists");
			}
			if (FindUser(form["user"]) != null)
			{
				return Error("user name already exists");
			}
			Account account = new Account { User = form["user"], FbId = form["fbid"] };
			foreach (string field in PROFILE_FIELDS)
			{
				account.Info[field] = "";
			}
			account.Info["newsletter"] = 0;
			accounts[account.User] = account;
			return Ok();
		}

		// The device whose session authenticated last for the account holds it.
		JsonObject IsLastSession(NameValueCollection form)
		{
			if (Missing(form, "bratevel_id"))
			{
				return Error(MISSING);
			}
			Account account;
			if (!sessions.TryGetValue(form["bratevel_id"], out account))
			{
				return Error("basic");
			}
			return account.LastSession == form["bratevel_id"] ? Ok() : Error("wrong");
		}

		static JsonObject ProfileJson(Account account)
		{
			JsonObject profile = (JsonObject)account.Info.DeepClone();
			profile["fbid"] = account.FbId;
			profile["user"] = account.User;
			return profile;
		}

		JsonObject SetProfile(Account me, NameValueCollection form)
		{
			JsonObject info = ParseObject(form["account_info"]);
			if (info == null)
			{
				return Error(BAD_JSON);
			}
			foreach (string field in PROFILE_FIELDS)
			{
				if (info[field] != null)
				{
					me.Info[field] = Str(info[field]);
				}
			}
			if (info["newsletter"] != null)
			{
				me.Info["newsletter"] = Str(info["newsletter"]) == "1" ? 1 : 0;
			}
			return Ok();
		}

		JsonObject GetGameStats(Account me, NameValueCollection form)
		{
			if (me.Stats == null)
			{
				return Error("no stats yet");
			}
			JsonObject r = Ok();
			r["game_info"] = me.Stats.DeepClone();
			return r;
		}

		// Fields sent replace the kept ones; the rest stay (a push-token update sends only its token).
		JsonObject SetGameStats(Account me, NameValueCollection form)
		{
			JsonObject stats = ParseObject(form["game_info"]);
			if (stats == null)
			{
				return Error(BAD_JSON);
			}
			if (me.Stats == null)
			{
				me.Stats = new JsonObject();
			}
			foreach (KeyValuePair<string, JsonNode> field in stats)
			{
				me.Stats[field.Key] = field.Value == null ? null : field.Value.DeepClone();
			}
			return Ok();
		}

		// One entry per user asked for, in order: the game data (gdata) of their stats and their challenge record.
		JsonObject GetGameProfiles(Account me, NameValueCollection form)
		{
			return InfoList(form, (user, account) =>
			{
				JsonNode gameData = account == null || account.Stats == null ? null : account.Stats["gdata"];
				int won, lost;
				ChallengeRecord(user, out won, out lost);
				return new JsonObject
				{
					["user"] = user,
					["gdata"] = gameData == null ? new JsonObject() : gameData.DeepClone(),
					["chwin"] = won,
					["chlose"] = lost
				};
			});
		}

		JsonObject GetUserProfiles(Account me, NameValueCollection form)
		{
			return InfoList(form, (user, account) => account == null ? new JsonObject { ["user"] = user } : ProfileJson(account));
		}

		// An `infolist` with one entry per user of the request's `ulist`, in order.
		JsonObject InfoList(NameValueCollection form, Func<string, Account, JsonObject> entry)
		{
			List<string> users = UserList(form["ulist"], "ulist");
			if (users == null)
			{
				return Error(BAD_JSON);
			}
			JsonArray list = new JsonArray();
			foreach (string user in users)
			{
				list.Add(entry(user, FindUser(user)));
			}
			JsonObject r = Ok();
			r["infolist"] = list;
			return r;
		}
	}
}
