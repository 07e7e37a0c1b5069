// Stand-in for the game's community server (the BRATEVEL community server, not part of this project):
// answers POST /{function} form requests as the RPC classes in src/ expect, with state kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace CommunityServer
{
	public partial class Server
	{
		// Error strings of BRATEVELCommunityServerConstants
		const string NONE = "none";
		const string MISSING = "parameters missing";
		const string BAD_JSON = "invalid JSON";

		class Account
		{
			public string User, FbId, LastSession;
			public JsonObject Info = new JsonObject();
			public JsonObject Stats;
			public Dictionary<string, JsonObject> Items = new Dictionary<string, JsonObject>();
			public List<string> Friends = new List<string>();
			public List<string> Requests = new List<string>();
		}

		readonly Dictionary<string, Func<NameValueCollection, JsonObject>> handlers = new Dictionary<string, Func<NameValueCollection, JsonObject>>();
		readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
		HttpListener listener;
		Thread thread;

		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

		public Server()
		{
			AddAccountHandlers();
			AddItemHandlers();
			AddFriendHandlers();
			AddLeaderboardHandlers();
			AddChallengeHandlers();
			AddDailyChallengeHandler();
		}

		/// <summary>Starts listening on 127.0.0.1:port (0 = a free port); see Url.</summary>
		public void Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add(Url);
			listener.Start();
			thread = new Thread(Loop) { IsBackground = true, Name = "CommunityServer" };
			thread.Start();
		}

		public void Stop()
		{
			listener.Close();
			thread.Join();
		}

		// One request at a time, so the state needs no locks.
		void Loop()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				Answer(context);
			}
		}

		void Answer(HttpListenerContext context)
		{
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			NameValueCollection form = HttpUtility.ParseQueryString(body);
			string function = context.Request.Url.AbsolutePath.Trim('/');
			Func<NameValueCollection, JsonObject> handler;
			JsonObject answer;
			if (!handlers.TryGetValue(function, out handler))
			{
				context.Response.StatusCode = 404;
				answer = Error("unknown function " + function);
			}
			else
			{
				try
				{
					answer = handler(form);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(function + ": " + e);
					context.Response.StatusCode = 500;
					answer = Error(e.Message);
				}
			}
			byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
			try
			{
				context.Response.ContentType = "application/json; charset=utf-8";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				// the client went away
			}
		}

		// Registers a function that needs the session id (bratevel_id) and the listed form fields.
		void Add(string function, Func<Account, NameValueCollection, JsonObject> handler, params string[] required)
		{
			handlers[function] = form =>
			{
				if (Missing(form, "bratevel_id") || Missing(form, required))
				{
					return Error(MISSING);
				}
				Account me;
				if (!sessions.TryGetValue(form["bratevel_id"], out me))
				{
					return Error("basic");
				}
				return handler(me, form);
			};
		}

		static bool Missing(NameValueCollection form, params string[] keys)
		{
			foreach (string key in keys)
			{
				if (form[key] == null)
				{
					return true;
				}
			}
			return false;
		}

		static JsonObject Error(string error)
		{
			return new JsonObject { ["error"] = error };
		}

		static JsonObject Ok()
		{
			return Error(NONE);
		}

		// The JSON object in text, or null if the text is not one.
		static JsonObject ParseObject(string text)
		{
			try
			{
				return JsonNode.Parse(text) as JsonObject;
			}
			catch (JsonException)
			{
				return null;
			}
		}

		// The users named in {"<listKey>":[{"user":name}, ...]}, or null if the text is not such JSON.
		static List<string> UserList(string text, string listKey)
		{
			JsonObject json = ParseObject(text);
			JsonArray list = json == null ? null : json[listKey] as JsonArray;
			if (list == null)
			{
				return null;
			}
			List<string> users = new List<string>();
			foreach (JsonNode entry in list)
			{
				users.Add(Str(entry == null ? null : entry["user"]));
			}
			return users;
		}

		// A JSON value as text: strings as they are, numbers in their JSON form.
		static string Str(JsonNode node)
		{
			if (node == null)
			{
				return null;
			}
			if (node is JsonValue && node.GetValueKind() == JsonValueKind.String)
			{
				return node.GetValue<string>();
			}
			return node.ToJsonString();
		}

		Account FindUser(string user)
		{
			Account account;
			return user != null && accounts.TryGetValue(user, out account) ? account : null;
		}

		Account FindFbId(string fbid)
		{
			foreach (Account account in accounts.Values)
			{
				if (account.FbId == fbid)
				{
					return account;
				}
			}
			return null;
		}
	}
}
