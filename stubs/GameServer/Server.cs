// Stand-in for the game's server (the real one can't be had): a small HTTP server on 127.0.0.1 that
// answers the API paths the client posts, the target/host request and the asset-bundle files, each
// for the player whose token it carries, from the players' state kept in memory (each seeded from
// data/, all saved to one state file when one is given), and hosts the room service that stands in
// for Photon's cloud (Rooms.cs) at /photon.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, Func<JObject, JObject>> api = new Dictionary<string, Func<JObject, JObject>>();
		readonly object gate = new object();
		readonly Rooms rooms = new Rooms();
		public string Url { get; private set; }
		public string DataDir { get; private set; }

		/// <summary>Starts on the given loopback port (0: a free one); dataDir holds master/ and player.json.</summary>
		public static Server Start(int port, string dataDir, string stateFile = null)
		{
			var s = new Server { DataDir = dataDir };
			s.LoadState(stateFile);
			s.RegisterApi();
			if (port == 0) port = FreePort();
			s.Url = "http://127.0.0.1:" + port;
			s.listener.Prefixes.Add(s.Url + "/");
			s.listener.Start();
			new Thread(s.Loop) { IsBackground = true, Name = "GameServer" }.Start();
			return s;
		}

		public void Stop() { listener.Close(); }

		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>Finds the data folder: the repository's data/ above the running program.</summary>
		public static string FindDataDir()
		{
			for (string d = AppContext.BaseDirectory; d != null; d = Path.GetDirectoryName(d))
				if (File.Exists(Path.Combine(d, "data", "player.json"))) return Path.Combine(d, "data");
			throw new DirectoryNotFoundException("data/player.json not found above " + AppContext.BaseDirectory);
		}

		void Loop()
		{
			while (listener.IsListening) {
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			if (ctx.Request.IsWebSocketRequest && ctx.Request.Url.AbsolutePath == "/photon") { rooms.Accept(ctx); return; }
			int code = 200;
			byte[] body;
			try {
				string path = ctx.Request.Url.AbsolutePath;
				string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
				string token = ctx.Request.Headers["X-Fenvebex-Authorization"] ?? "";
				lock (gate) body = Answer(path, text, token, out code);
			} catch (Exception e) {
				Console.Error.WriteLine("GameServer: " + e);
				code = 500;
				body = Json(Error(100, e.Message));
			}
			try {
				ctx.Response.StatusCode = code;
				ctx.Response.ContentType = "application/json";
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			} catch (Exception) { }
		}

		/// <summary>The paths that sign a device in: they find their player from the request, not from a token.</summary>
		static readonly string[] SignIn = { "authenticate/create", "authenticate/update", "authenticate/change/execute" };

		byte[] Answer(string path, string text, string token, out int code)
		{
			code = 200;
			if (path.EndsWith("/api/target/host"))
				return Json(new JObject { ["api"] = Url + "/api/v1/", ["asset"] = Url, ["pid"] = "" });
			int i = path.IndexOf("/AssetBundle/", StringComparison.Ordinal);
			if (i >= 0) return Asset(path.Substring(i + "/AssetBundle/".Length), out code);
			i = path.IndexOf("/api/v1/", StringComparison.Ordinal);
			string route = i >= 0 ? path.Substring(i + "/api/v1/".Length).Trim('/') : path.Trim('/');
			if (!api.TryGetValue(route, out Func<JObject, JObject> handler)) {
				code = 404;
				return Json(Error(100, "unknown path " + route));
			}
			JObject req = string.IsNullOrWhiteSpace(text) || !text.TrimStart().StartsWith("{") ? new JObject() : JObject.Parse(text);
			// The player whose token the request carries; a token that is no player's (the account has
			// moved to another device) gets 1001, on which the client clears its data.
			state = token == "" ? null : Players.OfType<JObject>().FirstOrDefault(p => S(p, "token") == token);
			if (state == null && !SignIn.Contains(route)) {
				code = 400;
				return Json(Error(1001, "this account is not on this device"));
			}
			if (state != null) state["played_at"] = Now();
			// A call that fails or answers an error leaves every player as it was.
			var before = (JObject)all.DeepClone();
			JObject res;
			try { res = handler(req); } catch (Exception) { all = before; throw; }
			if (res["error"] != null) { code = 400; all = before; }
			else { res["status"] ??= 0; SaveState(); }
			return Json(res);
		}

		static byte[] Json(JToken t) { return Encoding.UTF8.GetBytes(t.ToString(Newtonsoft.Json.Formatting.None)); }

		/// <summary>An error body as NetworkManager reads it: a status and error {code, message}.</summary>
		static JObject Error(int code, string message)
		{
			return new JObject { ["status"] = 1, ["error"] = new JObject { ["code"] = code, ["message"] = message } };
		}
	}
}
