// Stand-in for Photon's client connection (the PhotonPeer that PUN sends its operations over). When the
// setting PHOTON_SERVER_URL names a server stand-in (e.g. http://127.0.0.1:5123), PhotonNetwork's
// stand-in connects to the room service there (a WebSocket at /photon) and sends it its operations; the
// answers and events are read on a thread of their own and handed to the game on the next frames; while
// an operation awaits its answer, a frame waits for it up to its own length in real time, as WWW does.
// Property values and RPC arguments travel with their types. In a room, each frame of each client counts
// on the room's clock (the service starts a newcomer at the count of those there); a frame waits (at most
// its own length in real time) while another player's count is behind this one's by more than a few, so
// that their game times keep pace as those of devices do, and what another player sent is seen some
// frames after it was sent, as on devices.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

internal class PhotonLink
{
	/// <summary>How many frames this client may run ahead of another in its room, and how many later it sees what was sent.</summary>
	const int Lead = 3, Latency = 3;

	/// <summary>The operations answered by the service (the lobby's list, the room entered, or a failure).</summary>
	static readonly string[] Asks = { "lobby", "create", "join", "random" }, Answers = { "lobby", "joined", "failed", "closed" };

	readonly ClientWebSocket ws = new ClientWebSocket();
	readonly object answered = new object();
	int pending;
	readonly ConcurrentQueue<JObject> inbox = new ConcurrentQueue<JObject>();
	readonly Queue<JObject> arrived = new Queue<JObject>();
	/// <summary>The other players' counts on the room's clock; this client's own.</summary>
	readonly Dictionary<int, int> clocks = new Dictionary<int, int>();
	public int clock;

	/// <summary>Connects to the room service of the server at url (scheme http or ws, host and port).</summary>
	public static PhotonLink Open(string url)
	{
		var link = new PhotonLink();
		var u = new Uri(url);
		link.ws.ConnectAsync(new Uri("ws://" + u.Host + ":" + u.Port + "/photon"), CancellationToken.None).GetAwaiter().GetResult();
		new Thread(link.Read) { IsBackground = true, Name = "PhotonLink" }.Start();
		return link;
	}

	public void Send(JObject m)
	{
		if (Asks.Contains((string)m["op"])) lock (answered) pending++;
		byte[] bytes = Encoding.UTF8.GetBytes(m.ToString(Formatting.None));
		try {
			lock (ws) ws.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
		} catch (Exception) { }
	}

	/// <summary>Waits, at most a frame's length in real time, while an operation awaits its answer.</summary>
	public void Await()
	{
		lock (answered) if (pending > 0) Monitor.Wait(answered, TimeSpan.FromSeconds(UnityEngine.Engine.FrameStep));
	}

	/// <summary>The next message, if any; in a room, one another player sent waits for its latency on the room's clock.</summary>
	public bool TryTake(bool inRoom, out JObject m)
	{
		while (inbox.TryDequeue(out JObject x)) arrived.Enqueue(x);
		m = arrived.Count > 0 && (!inRoom || arrived.Peek()["clock"] == null || (int)arrived.Peek()["clock"] + Latency <= clock) ? arrived.Dequeue() : null;
		return m != null;
	}

	public void Close()
	{
		try { ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(1000); } catch (Exception) { }
	}

	/// <summary>Reads the service's messages; clocks are kept at once, the rest waits for the game's frames. A lost link says "closed".</summary>
	void Read()
	{
		var buffer = new byte[8192];
		var text = new StringBuilder();
		try {
			while (ws.State == WebSocketState.Open) {
				WebSocketReceiveResult r = ws.ReceiveAsync(buffer, CancellationToken.None).GetAwaiter().GetResult();
				if (r.MessageType == WebSocketMessageType.Close) break;
				text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
				if (!r.EndOfMessage) continue;
				JObject m = JObject.Parse(text.ToString());
				text.Clear();
				if ((string)m["ev"] != "tick") { Enqueue(m); continue; }
				Heard((int)m["actor"], (int)m["clock"]);
			}
		} catch (Exception) { }
		Enqueue(new JObject { ["ev"] = "closed" });
	}

	void Enqueue(JObject m)
	{
		inbox.Enqueue(m);
		if (Answers.Contains((string)m["ev"])) lock (answered) { pending = Math.Max(0, pending - 1); Monitor.PulseAll(answered); }
	}

	#region clocks
	/// <summary>A player's count on the room's clock (it only goes forward).</summary>
	public void Heard(int actor, int count)
	{
		lock (clocks) { clocks[actor] = Math.Max(count, clocks.TryGetValue(actor, out int c) ? c : count); Monitor.PulseAll(clocks); }
	}

	/// <summary>
	/// A frame in a room: waits, at most a frame's length in real time, while another player's count is
	/// behind this one's by more than the lead; then counts this frame and tells the others.
	/// </summary>
	public void Pace(IEnumerable<int> others)
	{
		int[] actors = others.ToArray();
		DateTime until = DateTime.UtcNow.AddSeconds(UnityEngine.Engine.FrameStep);
		lock (clocks) {
			while (actors.Any(a => clocks.TryGetValue(a, out int c) && c < clock - Lead)) {
				TimeSpan left = until - DateTime.UtcNow;
				if (left <= TimeSpan.Zero || !Monitor.Wait(clocks, left)) break;
			}
		}
		clock++;
		Send(new JObject { ["op"] = "tick" });
	}

	/// <summary>Forgets the clock of a player who left (all of them when this client leaves).</summary>
	public void Forget(int actor = 0)
	{
		lock (clocks) { if (actor == 0) clocks.Clear(); else clocks.Remove(actor); }
	}
	#endregion

	#region values
	/// <summary>A value with its type: [type name, value].</summary>
	public static JToken Encode(object v)
	{
		return v == null ? JValue.CreateNull() : new JArray(v.GetType().FullName, JToken.FromObject(v));
	}

	public static object Decode(JToken t)
	{
		if (!(t is JArray a)) return null;
		return ((JValue)a[1]).ToObject(Type.GetType((string)a[0]));
	}

	public static JObject Props(Hashtable h)
	{
		var o = new JObject();
		if (h != null) foreach (var e in h) o[e.Key.ToString()] = Encode(e.Value);
		return o;
	}

	public static Hashtable Props(JToken o)
	{
		var h = new Hashtable();
		foreach (JProperty p in ((JObject)o).Properties()) h[p.Name] = Decode(p.Value);
		return h;
	}

	public static JArray Args(object[] args) { return new JArray(args.Select(Encode)); }

	public static object[] Args(JToken a) { return ((JArray)a).Select(Decode).ToArray(); }
	#endregion

	#region rooms
	public static RoomInfo ListedRoom(JToken r)
	{
		return new RoomInfo((string)r["name"], (bool)r["open"], (bool)r["visible"], (int)r["max"], (int)r["count"], Props(r["props"]));
	}

	/// <summary>The room as the service gave it on entering, with this client's player among its players.</summary>
	public Room JoinedRoom(JToken r, PhotonPlayer me, int actor)
	{
		clock = (int)r["clock"];
		var room = new Room((string)r["name"], null) { isOpen = (bool)r["open"], isVisible = (bool)r["visible"], maxPlayerCount = (int)r["max"],
			lobbyKeys = r["lobby"].Select(k => (string)k).ToArray(), masterId = (int)r["master"] };
		room.CustomProperties.MergeFrom(Props(r["props"]));
		me.ID = actor;
		foreach (JToken p in r["players"]) room.players.Add((int)p["actor"] == actor ? me : Player(p));
		return room;
	}

	public PhotonPlayer Player(JToken p)
	{
		Heard((int)p["actor"], (int)p["clock"]);
		var player = new PhotonPlayer { ID = (int)p["actor"], NickName = (string)p["name"] };
		player.props.MergeFrom(Props(p["props"]));
		return player;
	}

	/// <summary>This client's player as the service keeps it: its name and properties.</summary>
	public static JObject Me(PhotonPlayer me) { return new JObject { ["name"] = me.NickName, ["props"] = Props(me.props) }; }
	#endregion
}
