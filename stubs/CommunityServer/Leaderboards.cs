// Stand-in for the game's community server (the BRATEVEL community server): leaderboards (RPCLeaderboards).
// The game's two global boards exist from the start; another board is made on the first score posted to its id;
// the id is also its name. Boards whose id contains "time"
// (any case) rank ascending in "sec", the others descending in "mph". Each user keeps their best value
// (the client's value x 1000).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text.Json.Nodes;

namespace CommunityServer
{
	public partial class Server
	{
		const int TOP = 100, AROUND = 5;

		class Board
		{
			public string Id;
			public bool Ascending;
			public Dictionary<string, Entry> Entries = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
		}

		class Entry
		{
			public string User, Name;
			public long Value;
		}

		readonly Dictionary<string, Board> boards = new Dictionary<string, Board>();
		// Ticks of the last change, a multiple of 1024 so that the client's JSON (doubles) carries it exactly.
		long leaderboardsChanged = DateTime.UtcNow.Ticks & ~1023L;

		void AddLeaderboardHandlers()
		{
			// the game's boards (LeaderBoardData) exist before anyone posts to them
			GetBoard("Global Time");
			GetBoard("Global Speed");
			Add("get_all_leaderboards_by_timestamp", GetAllLeaderboards, "client_ts");
			Add("set_all_leaderboards", SetAllLeaderboards, "leaderboards");
			Add("get_users_by_leaderboard", GetUsersByLeaderboard, "id");
			Add("get_estimated_leaderboards_by_ids", GetEstimatedLeaderboards, "leaderboards");
			Add("get_leaderboard_timestamp", (me, form) => { JsonObject r = Ok(); r["ts"] = Ticks(form["ts"]) < leaderboardsChanged ? "1" : "0"; return r; }, "ts");
			Add("get_leaderboard_records_for_users", GetRecordsForUsers, "ulist", "llist");
		}

		void LeaderboardsChanged()
		{
			leaderboardsChanged = Math.Max(leaderboardsChanged + 1024, DateTime.UtcNow.Ticks) & ~1023L;
		}

		static long Ticks(string text)
		{
			long ticks;
			return long.TryParse(text, out ticks) ? ticks : 0;
		}

		Board GetBoard(string id)
		{
			Board board;
			if (!boards.TryGetValue(id, out board))
			{
				board = new Board { Id = id, Ascending = id.IndexOf("time", StringComparison.OrdinalIgnoreCase) >= 0 };
				boards[id] = board;
			}
			return board;
		}

		// The entries {id, oname, oval} of {"leaderboards":[...]}, or null if the text is not such JSON.
		static List<Entry> PostedEntries(string text, Account me, List<string> boardIds)
		{
			JsonObject json = ParseObject(text);
			JsonArray list = json == null ? null : json["leaderboards"] as JsonArray;
			if (list == null)
			{
				return null;
			}
			List<Entry> entries = new List<Entry>();
			foreach (JsonNode posted in list)
			{
				double value;
				if (posted == null || Str(posted["id"]) == null
					|| !double.TryParse(Str(posted["oval"]), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				{
					return null;
				}
				boardIds.Add(Str(posted["id"]));
				entries.Add(new Entry { User = me.User, Name = Str(posted["oname"]) ?? "", Value = (long)Math.Round(value) });
			}
			return entries;
		}

		JsonObject SetAllLeaderboards(Account me, NameValueCollection form)
		{
			List<string> ids = new List<string>();
			List<Entry> entries = PostedEntries(form["leaderboards"], me, ids);
			if (entries == null)
			{
				return Error(BAD_JSON);
			}
			for (int i = 0; i < entries.Count; i++)
			{
				Board board = GetBoard(ids[i]);
				Entry best;
				if (!board.Entries.TryGetValue(me.User, out best) || Better(board, entries[i].Value, best.Value))
				{
					board.Entries[me.User] = entries[i];
				}
			}
			LeaderboardsChanged();
			return Ok();
		}

		JsonObject GetAllLeaderboards(Account me, NameValueCollection form)
		{
			JsonObject r = Ok();
			if (Ticks(form["client_ts"]) >= leaderboardsChanged)
			{
				r["is_up_to_date"] = 1;
				return r;
			}
			JsonArray list = new JsonArray();
			foreach (Board board in boards.Values)
			{
				Entry mine;
				board.Entries.TryGetValue(me.User, out mine);
				list.Add(BoardJson(board, me, mine, true));
			}
			r["is_up_to_date"] = 0;
			r["leaderboards"] = list;
			r["server_ts"] = leaderboardsChanged;
			return r;
		}

		// The boards as they would be with the values sent: `me` carries the estimated rank, the tables leave me out.
		JsonObject GetEstimatedLeaderboards(Account me, NameValueCollection form)
		{
			List<string> ids = new List<string>();
			List<Entry> entries = PostedEntries(form["leaderboards"], me, ids);
			if (entries == null)
			{
				return Error(BAD_JSON);
			}
			JsonArray list = new JsonArray();
			for (int i = 0; i < entries.Count; i++)
			{
				list.Add(BoardJson(GetBoard(ids[i]), me, entries[i], false));
			}
			JsonObject r = Ok();
			r["leaderboards"] = list;
			return r;
		}

		JsonObject GetUsersByLeaderboard(Account me, NameValueCollection form)
		{
			Board board;
			if (!boards.TryGetValue(form["id"], out board))
			{
				return Error("invalid lb_id");
			}
			JsonArray users = new JsonArray();
			foreach (Entry entry in Sorted(board, null))
			{
				if (entry.User != me.User)
				{
					users.Add(entry.User);
				}
			}
			JsonObject r = Ok();
			r["ulist"] = users;
			return r;
		}

		// Per user asked for: their rank and value on each board asked for, in order ("0" when they have none).
		JsonObject GetRecordsForUsers(Account me, NameValueCollection form)
		{
			List<string> users = UserList(form["ulist"], "ulist");
			JsonObject llist = ParseObject(form["llist"]);
			JsonArray boardList = llist == null ? null : llist["llist"] as JsonArray;
			if (users == null || boardList == null)
			{
				return Error(BAD_JSON);
			}
			JsonArray infos = new JsonArray();
			foreach (string user in users)
			{
				JsonArray records = new JsonArray();
				foreach (JsonNode asked in boardList)
				{
					Board board;
					Entry entry = null;
					if (boards.TryGetValue(Str(asked == null ? null : asked["lb"]) ?? "", out board))
					{
						board.Entries.TryGetValue(user, out entry);
					}
					records.Add(new JsonObject
					{
						["rank"] = entry == null ? "0" : Rank(board, Sorted(board, null), entry.Value).ToString(),
						["value"] = entry == null ? "0" : entry.Value.ToString()
					});
				}
				infos.Add(new JsonObject { ["user"] = user, ["lbs"] = records });
			}
			JsonObject r = Ok();
			r["infolist"] = infos;
			return r;
		}

		static bool Better(Board board, long a, long b)
		{
			return board.Ascending ? a < b : a > b;
		}

		// The board's entries, best first, leaving out one user's unless leaveOut is null.
		static List<Entry> Sorted(Board board, string leaveOut)
		{
			List<Entry> list = new List<Entry>();
			foreach (Entry entry in board.Entries.Values)
			{
				if (entry.User != leaveOut)
				{
					list.Add(entry);
				}
			}
			list.Sort((a, b) => a.Value != b.Value ? (Better(board, a.Value, b.Value) ? -1 : 1) : string.CompareOrdinal(a.User, b.User));
			return list;
		}

		static int Rank(Board board, List<Entry> list, long value)
		{
			int rank = 1;
			foreach (Entry entry in list)
			{
				if (Better(board, entry.Value, value))
				{
					rank++;
				}
			}
			return rank;
		}

		static JsonObject EntryJson(Board board, Entry entry, int rank)
		{
			return new JsonObject
			{
				["id"] = board.Id,
				["boardName"] = board.Id,
				["user"] = entry.User,
				["oname"] = entry.Name,
				["rank"] = rank.ToString(),
				["oval"] = entry.Value.ToString()
			};
		}

		// The board for one player: top of the global table, the player and friends, the places around the player, `me`.
		JsonObject BoardJson(Board board, Account me, Entry mine, bool listMine)
		{
			List<Entry> list = Sorted(board, listMine ? null : me.User);
			int myRank = mine == null ? 0 : Rank(board, list, mine.Value);
			JsonArray ranking = new JsonArray(), friends = new JsonArray(), around = new JsonArray();
			for (int i = 0; i < list.Count; i++)
			{
				int rank = Rank(board, list, list[i].Value);
				if (i < TOP)
				{
					ranking.Add(EntryJson(board, list[i], rank));
				}
				if (list[i].User == me.User || me.Friends.Contains(list[i].User))
				{
					friends.Add(EntryJson(board, list[i], rank));
				}
				if (mine != null && Math.Abs(i - (myRank - 1)) <= AROUND)
				{
					around.Add(EntryJson(board, list[i], rank));
				}
			}
			JsonObject json = new JsonObject
			{
				["keyLB"] = board.Id,
				["boardName"] = board.Id,
				["unitName"] = board.Ascending ? "sec" : "mph",
				["isAgg"] = 0,
				["isASC"] = board.Ascending ? 1 : 0,
				["ranking"] = ranking,
				["friendsRanking"] = friends,
				["nbRanking"] = around
			};
			if (mine != null)
			{
				json["me"] = EntryJson(board, mine, myRank);
			}
			return json;
		}
	}
}
