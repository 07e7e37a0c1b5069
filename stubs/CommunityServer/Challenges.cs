// Stand-in for the game's community server (the BRATEVEL community server): challenges, the ghost races between
// players (RPCChallenges). A challenge goes PENDING -> ACCEPTED -> CHALLENGER_WON or CHALLENGEE_WON (set by the
// challengee) and then each side closes it; a reject makes it INVALID, a cancel removes it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text.Json.Nodes;

namespace CommunityServer
{
	public partial class Server
	{
		// eServerChallengeStatus
		const int PENDING = 0, ACCEPTED = 1, CHALLENGER_WON = 2, CHALLENGEE_WON = 3, INVALID = 4;

		class Challenge
		{
			public string Id, Challenger, Challengee, Data;
			public int Status;
			public bool Notified;
			public DateTime Modified;
			public List<string> ClosedBy = new List<string>();
		}

		readonly List<Challenge> challenges = new List<Challenge>();
		int lastChallengeId;

		void AddChallengeHandlers()
		{
			Add("get_challenges", GetChallenges);
			Add("add_challenge", AddChallenge, "user", "cdata");
			Add("accept_challenge", (me, form) => Change(me, form, c => c.Challengee != me.User || c.Status != PENDING ? "not acceptable" : Set(c, ACCEPTED)), "cid");
			Add("reject_challenge", (me, form) => Change(me, form, c => c.Challengee != me.User || c.Status > ACCEPTED ? "not rejectable" : Set(c, INVALID)), "cid");
			Add("cancel_challenge", (me, form) => Change(me, form, c => CancelChallenge(c, me)), "cid");
			Add("complete_challenge", (me, form) => Change(me, form, c => CompleteChallenge(c, me, form["status"])), "cid", "status");
			Add("close_challenge", (me, form) => Change(me, form, c => Finished(c) ? Close(c, me) : "not completed"), "cid");
			Add("nudge", (me, form) => Change(me, form, c => Nudge(c, me)), "cid");
			Add("get_number_of_challenges", (me, form) => { JsonObject r = Ok(); r["num"] = Visible(me).Count; return r; });
		}

		static string Time(DateTime time)
		{
			return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		static bool Finished(Challenge c)
		{
			return c.Status == CHALLENGER_WON || c.Status == CHALLENGEE_WON;
		}

		static string Set(Challenge c, int status)
		{
			c.Status = status;
			c.Modified = DateTime.UtcNow;
			return NONE;
		}

		// The challenges the player still sees: not rejected and not closed by them.
		List<Challenge> Visible(Account me)
		{
			List<Challenge> list = new List<Challenge>();
			foreach (Challenge c in challenges)
			{
				if ((c.Challenger == me.User || c.Challengee == me.User) && c.Status != INVALID && !c.ClosedBy.Contains(me.User))
				{
					list.Add(c);
				}
			}
			return list;
		}

		// Applies change to the player's challenge `cid`; change gives the error string ("none" when done).
		JsonObject Change(Account me, NameValueCollection form, Func<Challenge, string> change)
		{
			Challenge challenge = challenges.Find(c => c.Id == form["cid"] && (c.Challenger == me.User || c.Challengee == me.User));
			return Error(challenge == null ? "not exist" : change(challenge));
		}

		JsonObject ChallengeJson(Challenge c, Account me)
		{
			return new JsonObject
			{
				["cid"] = c.Id,
				["cher"] = c.Challenger,
				["chee"] = c.Challengee,
				["user"] = c.Challenger == me.User ? c.Challengee : c.Challenger,
				["status"] = c.Status.ToString(),
				["modified"] = Time(c.Modified),
				["notified"] = c.Notified ? "1" : "0",
				["cdata"] = ParseObject(c.Data)
			};
		}

		// chees_list: the challenges the player sent; chers_list: those sent to the player; ts: the server time.
		JsonObject GetChallenges(Account me, NameValueCollection form)
		{
			JsonArray sent = new JsonArray(), received = new JsonArray();
			foreach (Challenge c in Visible(me))
			{
				(c.Challenger == me.User ? sent : received).Add(ChallengeJson(c, me));
			}
			JsonObject r = Ok();
			r["chees_list"] = sent;
			r["chers_list"] = received;
			r["ts"] = Time(DateTime.UtcNow);
			return r;
		}

		JsonObject AddChallenge(Account me, NameValueCollection form)
		{
			Account opponent = FindUser(form["user"]);
			if (opponent == null)
			{
				return Error("the challengee does not exist");
			}
			if (ParseObject(form["cdata"]) == null)
			{
				return Error(BAD_JSON);
			}
			Challenge challenge = new Challenge
			{
				Id = (++lastChallengeId).ToString(),
				Challenger = me.User,
				Challengee = opponent.User,
				Data = form["cdata"],
				Status = PENDING,
				Modified = DateTime.UtcNow
			};
			challenges.Add(challenge);
			JsonObject r = Ok();
			r["cid"] = challenge.Id;
			return r;
		}

		string CancelChallenge(Challenge c, Account me)
		{
			if (c.Challenger == me.User && c.Status == ACCEPTED)
			{
				return "already accepted";
			}
			if (c.Challenger != me.User || c.Status != PENDING)
			{
				return "not cancelable";
			}
			challenges.Remove(c);
			return NONE;
		}

		static string CompleteChallenge(Challenge c, Account me, string status)
		{
			if (c.Challengee != me.User)
			{
				return "not accessable";
			}
			if (c.Status != ACCEPTED || (status != CHALLENGER_WON.ToString() && status != CHALLENGEE_WON.ToString()))
			{
				return "wrong status";
			}
			return Set(c, int.Parse(status));
		}

		static string Close(Challenge c, Account me)
		{
			c.ClosedBy.Add(me.User);
			return NONE;
		}

		static string Nudge(Challenge c, Account me)
		{
			if (c.Challenger != me.User)
			{
				return "only the challenger can nudge";
			}
			if (c.Status != PENDING)
			{
				return "nothing to nudge";
			}
			c.Notified = true;
			return NONE;
		}

		// Challenges won and lost by the user.
		void ChallengeRecord(string user, out int won, out int lost)
		{
			won = lost = 0;
			foreach (Challenge c in challenges)
			{
				if (Finished(c) && (string.Equals(c.Challenger, user, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Challengee, user, StringComparison.OrdinalIgnoreCase)))
				{
					if ((c.Status == CHALLENGER_WON) == string.Equals(c.Challenger, user, StringComparison.OrdinalIgnoreCase))
					{
						won++;
					}
					else
					{
						lost++;
					}
				}
			}
		}
	}
}
