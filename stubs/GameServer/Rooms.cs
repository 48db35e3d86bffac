// Stand-in for Photon's cloud (its lobby and room servers, which these machines can't reach): the room
// service that the Photon stand-in of each player process joins over a WebSocket at /photon on the server
// stand-in's address. It lists the lobby's rooms, creates, joins and leaves them, keeps their properties
// and players (the first in is the master; when the master leaves, the earliest still there), and hands
// property changes, RPCs and the players' clocks on to the other players of a room. A room's clock counts
// each player's frames there (a newcomer starts at the count of those there); what a player sends is
// stamped with its count. Messages are JSON objects: an "op" from a client, an "ev" to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Rooms
	{
		class Client
		{
			public WebSocket ws;
			public Room room;
			public int actor, clock;
			public bool inLobby;
			public JObject player = new JObject { ["name"] = "", ["props"] = new JObject() };
		}

		class Room
		{
			public string name;
			public bool open = true, visible = true;
			public int max, ttl, master, next = 1;
			public DateTime emptySince;
			public JObject props = new JObject();
			public JArray lobby = new JArray();
			public readonly List<Client> players = new List<Client>();
		}

		readonly object gate = new object();
		readonly List<Room> rooms = new List<Room>();
		readonly List<Client> clients = new List<Client>();

		/// <summary>Takes a WebSocket request and serves its client on a thread of its own until it closes.</summary>
		public void Accept(HttpListenerContext ctx)
		{
			new Thread(() => Serve(ctx)) { IsBackground = true, Name = "Rooms" }.Start();
		}

		void Serve(HttpListenerContext ctx)
		{
			var c = new Client();
			try {
				c.ws = ctx.AcceptWebSocketAsync(null).GetAwaiter().GetResult().WebSocket;
				lock (gate) clients.Add(c);
				var buffer = new byte[8192];
				var text = new StringBuilder();
				while (c.ws.State == WebSocketState.Open) {
					WebSocketReceiveResult r = c.ws.ReceiveAsync(buffer, CancellationToken.None).GetAwaiter().GetResult();
					if (r.MessageType == WebSocketMessageType.Close) break;
					text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
					if (!r.EndOfMessage) continue;
					JObject m = JObject.Parse(text.ToString());
					text.Clear();
					lock (gate) Handle(c, m);
				}
			} catch (Exception) {
			} finally {
				lock (gate) {
					if (c.room != null) Leave(c);
					clients.Remove(c);
				}
				c.ws?.Dispose();
			}
		}

		void Handle(Client c, JObject m)
		{
			Room r = c.room;
			switch ((string)m["op"]) {
			case "lobby":
				c.inLobby = true;
				Send(c, new JObject { ["ev"] = "lobby", ["rooms"] = List() });
				break;
			case "create":
				Prune();
				if (rooms.Any(x => x.name == (string)m["name"])) { Failed(c, "OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist."); break; }
				r = new Room { name = (string)m["name"], open = (bool)m["open"], visible = (bool)m["visible"], max = (int)m["max"], ttl = (int)m["ttl"],
					props = (JObject)m["props"], lobby = (JArray)m["lobby"] };
				rooms.Add(r);
				Enter(c, r, m, true);
				break;
			case "join":
				Prune();
				r = rooms.FirstOrDefault(x => x.name == (string)m["name"]);
				if (r == null) Failed(c, "OnPhotonJoinRoomFailed", 32758, "Game does not exist");
				else if (!r.open) Failed(c, "OnPhotonJoinRoomFailed", 32764, "Game closed");
				else if (Full(r)) Failed(c, "OnPhotonJoinRoomFailed", 32765, "Game full");
				else Enter(c, r, m, false);
				break;
			case "random":
				Prune();
				int max = (int)m["max"];
				var expected = (JObject)m["props"];
				r = rooms.FirstOrDefault(x => x.open && x.visible && !Full(x) && (max == 0 || x.max == max)
					&& expected.Properties().All(e => JToken.DeepEquals(x.props[e.Name], e.Value)));
				if (r == null) Failed(c, "OnPhotonRandomJoinFailed", 32760, "No match found");
				else Enter(c, r, m, false);
				break;
			case "leave":
				if (r != null) Leave(c);
				break;
			case "player":
				c.player["name"] = m["name"] ?? c.player["name"];
				Merge((JObject)c.player["props"], (JObject)m["props"]);
				if (r != null) Others(c, new JObject { ["ev"] = "player", ["actor"] = c.actor, ["clock"] = c.clock, ["name"] = c.player["name"], ["props"] = m["props"] });
				break;
			case "room":
				if (r == null) break;
				Merge(r.props, (JObject)m["props"]);
				if (m["open"] != null) r.open = (bool)m["open"];
				Others(c, new JObject { ["ev"] = "room", ["clock"] = c.clock, ["props"] = m["props"], ["open"] = r.open });
				Lobby();
				break;
			case "rpc":
				if (r == null) break;
				var rpc = new JObject { ["ev"] = "rpc", ["actor"] = c.actor, ["clock"] = c.clock, ["view"] = m["view"], ["method"] = m["method"], ["args"] = m["args"] };
				if ((string)m["target"] == "MasterClient") { if (r.master != c.actor) Send(r.players.First(p => p.actor == r.master), rpc); }
				else Others(c, rpc);
				break;
			case "tick":
				if (r != null) Others(c, new JObject { ["ev"] = "tick", ["actor"] = c.actor, ["clock"] = ++c.clock });
				break;
			}
		}

		/// <summary>The client enters the room: it gets the room as it is, the others its player.</summary>
		void Enter(Client c, Room r, JObject m, bool created)
		{
			c.inLobby = false;
			c.room = r;
			c.actor = r.next++;
			c.clock = r.players.Count == 0 ? 0 : r.players.Max(p => p.clock);
			if (m["player"] is JObject p) { c.player["name"] = p["name"]; Merge((JObject)c.player["props"], (JObject)p["props"]); }
			if (r.players.Count == 0) r.master = c.actor;
			r.players.Add(c);
			var players = new JArray(r.players.Select(Player));
			Send(c, new JObject { ["ev"] = "joined", ["created"] = created, ["actor"] = c.actor, ["room"] = new JObject { ["clock"] = c.clock,
				["name"] = r.name, ["open"] = r.open, ["visible"] = r.visible, ["max"] = r.max, ["props"] = r.props, ["lobby"] = r.lobby,
				["master"] = r.master, ["players"] = players } });
			Others(c, new JObject { ["ev"] = "entered", ["clock"] = c.clock, ["player"] = Player(c) });
			Lobby();
		}

		void Leave(Client c)
		{
			Room r = c.room;
			c.room = null;
			r.players.Remove(c);
			if (r.players.Count == 0) r.emptySince = DateTime.UtcNow;
			else if (r.master == c.actor) r.master = r.players.Min(p => p.actor);
			foreach (Client p in r.players) Send(p, new JObject { ["ev"] = "left", ["actor"] = c.actor, ["clock"] = c.clock, ["master"] = r.master });
			Lobby();
		}

		static JObject Player(Client c) { return new JObject { ["actor"] = c.actor, ["clock"] = c.clock, ["name"] = c.player["name"], ["props"] = c.player["props"] }; }

		static bool Full(Room r) { return r.max > 0 && r.players.Count >= r.max; }

		/// <summary>An empty room stays for its EmptyRoomTtl (milliseconds), then is gone.</summary>
		void Prune()
		{
			rooms.RemoveAll(r => r.players.Count == 0 && (DateTime.UtcNow - r.emptySince).TotalMilliseconds >= r.ttl);
		}

		/// <summary>The lobby's list: each visible room with only the properties listed for the lobby.</summary>
		JArray List()
		{
			Prune();
			return new JArray(rooms.Where(r => r.visible).Select(r => new JObject {
				["name"] = r.name, ["open"] = r.open, ["visible"] = r.visible, ["max"] = r.max, ["count"] = r.players.Count,
				["props"] = new JObject(r.props.Properties().Where(p => r.lobby.Any(k => (string)k == p.Name))) }));
		}

		/// <summary>Sends the lobby's list again to every client in the lobby.</summary>
		void Lobby()
		{
			JArray list = List();
			foreach (Client c in clients.Where(x => x.inLobby)) Send(c, new JObject { ["ev"] = "rooms", ["rooms"] = list });
		}

		/// <summary>Sets each property of the update; a null value removes its key.</summary>
		static void Merge(JObject props, JObject update)
		{
			if (update == null) return;
			foreach (JProperty p in update.Properties()) { if (p.Value.Type == JTokenType.Null) props.Remove(p.Name); else props[p.Name] = p.Value; }
		}

		void Failed(Client c, string callback, int code, string message)
		{
			Send(c, new JObject { ["ev"] = "failed", ["callback"] = callback, ["code"] = code, ["message"] = message });
		}

		void Others(Client c, JObject m)
		{
			foreach (Client p in c.room.players) if (p != c) Send(p, m);
		}

		static void Send(Client c, JObject m)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(m.ToString(Formatting.None));
			try {
				lock (c) c.ws.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
			} catch (Exception) { }
		}
	}
}
