// Stand-in for the game's server (BelviNia): the HTTP side. Serves on 127.0.0.1, answers every endpoint the game's
// *Services classes call from the state kept in memory (BelviniaState). Conventions of the game's ServiceManager:
// the session comes in the header "X-Session-Id", the HTTP method may come in "X-HTTP-Method-Override" (WWW only
// GETs and POSTs), arguments come as a JSON body or in the query string; answers are {"response": ...}, errors an
// HTTP error status with {"error": {"code": N, "message": "..."}}.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace BelviniaServer
{
	public partial class BelviniaServerHost
	{
		private HttpListener listener;
		private readonly List<Route> routes = new List<Route>();
		private readonly object gate = new object();

		public int Port { get; private set; }

		// The server's clock (UTC).
		private DateTime Now
		{
			get { return DateTime.UtcNow; }
		}

		// Starts serving on http://127.0.0.1:port/ (port 0: a free port).
		public static BelviniaServerHost Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}

			BelviniaServerHost host = new BelviniaServerHost();
			host.Port = port;
			host.AddRoutes();
			host.listener = new HttpListener();
			host.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			host.listener.Start();
			Task.Run(host.Loop);
			return host;
		}

		public void Stop()
		{
			listener.Stop();
			listener.Close();
		}

		private async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Serve(context));
			}
		}

		private void Serve(HttpListenerContext context)
		{
			Reply reply;
			try
			{
				reply = Answer(context.Request);
			}
			catch (Exception e)
			{
				reply = Fail(500, e.Message);
			}

			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
				context.Response.StatusCode = reply.Status;
				context.Response.ContentType = reply.ContentType;
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}

		private Reply Answer(HttpListenerRequest http)
		{
			Request request = new Request();
			request.Method = (http.Headers["X-HTTP-Method-Override"] ?? http.HttpMethod).ToUpperInvariant();
			request.Path = http.Url.AbsolutePath;
			request.Query = HttpUtility.ParseQueryString(http.Url.Query);

			string text;
			using (StreamReader reader = new StreamReader(http.InputStream, Encoding.UTF8))
			{
				text = reader.ReadToEnd();
			}
			if (text.Trim().Length > 0)
			{
				try
				{
					request.Body = JsonNode.Parse(text);
				}
				catch (JsonException)
				{
					return Fail(400, "the request body is not JSON");
				}
			}

			Route route = null;
			foreach (Route candidate in routes)
			{
				if (candidate.Method == request.Method)
				{
					Match match = candidate.Pattern.Match(request.Path);
					if (match.Success)
					{
						route = candidate;
						request.Match = match;
						break;
					}
				}
			}
			if (route == null)
			{
				return Fail(404, "no service " + request.Method + " " + request.Path);
			}

			lock (gate)
			{
				string sessionId = http.Headers["X-Session-Id"];
				SessionItem session;
				if (sessionId != null && state.Sessions.TryGetValue(sessionId, out session))
				{
					if (session.Expires > Now)
					{
						request.Session = session;
						request.Account = state.Accounts[session.AccountId];
					}
					else
					{
						state.Sessions.Remove(sessionId);
					}
				}
				if (route.NeedsSession && request.Account == null)
				{
					return Fail(401, "session missing, unknown or expired");
				}
				return route.Handler(request);
			}
		}

		private void On(string method, string pattern, bool needsSession, Func<Request, Reply> handler)
		{
			Route route = new Route();
			route.Method = method;
			route.Pattern = new Regex("^" + pattern + "/?$");
			route.NeedsSession = needsSession;
			route.Handler = handler;
			routes.Add(route);
		}

		// Answers

		private static Reply Ok(JsonNode response)
		{
			JsonObject answer = new JsonObject();
			answer["response"] = response;
			return Raw(answer.ToJsonString());
		}

		private static Reply Raw(string body)
		{
			Reply reply = new Reply();
			reply.Status = 200;
			reply.Body = body;
			return reply;
		}

		private static Reply Fail(int status, string message)
		{
			JsonObject error = new JsonObject();
			error["code"] = status;
			error["message"] = message;
			JsonObject answer = new JsonObject();
			answer["error"] = error;

			Reply reply = new Reply();
			reply.Status = status;
			reply.Body = answer.ToJsonString();
			return reply;
		}

		private static string Time(DateTime time)
		{
			return time.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
		}

		private static string NewId()
		{
			return Guid.NewGuid().ToString("N");
		}

		private class Route
		{
			public string Method;
			public Regex Pattern;
			public bool NeedsSession;
			public Func<Request, Reply> Handler;
		}

		private class Reply
		{
			public int Status;
			public string Body;
			public string ContentType = "application/json";
		}

		private class Request
		{
			public string Method;
			public string Path;
			public NameValueCollection Query;
			public JsonNode Body;
			public Match Match;
			public SessionItem Session;
			public Account Account;

			// A plain value sent in the JSON body, else in the query string; null when absent.
			public string Arg(string name)
			{
				JsonObject body = Body as JsonObject;
				JsonNode value;
				if (body != null && body.TryGetPropertyValue(name, out value) && value != null)
				{
					if (value.GetValueKind() == JsonValueKind.String)
					{
						return value.GetValue<string>();
					}
					if (value is JsonValue)
					{
						return value.ToJsonString();
					}
				}
				return Query[name];
			}

			public int IntArg(string name, int fallback)
			{
				int value;
				string text = Arg(name);
				return text != null && int.TryParse(text, out value) ? value : fallback;
			}

			public bool BoolArg(string name, bool fallback)
			{
				string text = Arg(name);
				if (text == null)
				{
					return fallback;
				}
				return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
			}

			// A JSON array sent in the body (key null: the body itself); empty when absent.
			public JsonArray List(string name)
			{
				JsonNode node = name == null ? Body : (Body as JsonObject)?[name];
				return node as JsonArray ?? new JsonArray();
			}

			public JsonNode Node(string name)
			{
				return (Body as JsonObject)?[name];
			}

			public string Part(int group)
			{
				return Match.Groups[group].Value;
			}
		}

		// A plain value read from a JSON object (strings and numbers alike); null when absent.
		private static string Field(JsonNode item, string name)
		{
			JsonNode value = (item as JsonObject)?[name];
			if (value == null)
			{
				return null;
			}
			return value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
		}

		private static List<string> Ids(string text)
		{
			List<string> ids = new List<string>();
			if (text != null)
			{
				foreach (string id in text.Trim('[', ']').Split(','))
				{
					if (id.Trim().Length > 0)
					{
						ids.Add(id.Trim());
					}
				}
			}
			return ids;
		}

		// offset/limit paging of a list
		private static List<T> Page<T>(List<T> items, Request request)
		{
			int offset = Math.Max(0, request.IntArg("offset", 0));
			int limit = request.IntArg("limit", 0);
			List<T> page = new List<T>();
			for (int i = offset; i < items.Count && (limit <= 0 || page.Count < limit); i++)
			{
				page.Add(items[i]);
			}
			return page;
		}
	}
}
