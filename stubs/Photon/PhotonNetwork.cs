// Stand-in for Photon PUN's PhotonNetwork. Online, it is a client of the room service that the setting
// PHOTON_SERVER_URL names (PhotonLink.cs), shared by every player process pointed at it; with no setting,
// one in-process "cloud" holds the rooms created in this process. Connecting, creating and joining take
// effect on a later frame, and then the callbacks (OnJoinedLobby, OnCreatedRoom, OnJoinedRoom,
// OnPhotonJoinRoomFailed, OnPhotonPlayerConnected, OnPhotonPlayerDisconnected, OnMasterClientSwitched,
// OnLeftRoom, OnDisconnectedFromPhoton, ...) are sent, as PUN sends them, to every active MonoBehaviour
// that defines them. Offline mode keeps a local room that no one else sees. Engine.Reset starts afresh.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Keeps all state in one Session tied to the current LaterDriver, so a new driver (as after
/// Engine.Reset) silently starts a fresh session. Each operation first checks CanEnter, then either
/// sends a JSON operation over the link or schedules its answer with Later; Later drops an answer
/// if a Disconnect raised the epoch in between. While linked, Poll reschedules itself every frame,
/// passes the service's messages to Receive, retries held RPCs and paces the room clock. Callbacks
/// are found by name through reflection, and each lookup is cached per type, including when nothing
/// is found.
/// </summary>
public static class PhotonNetwork
{
	class Session
	{
		public LaterDriver driver;
		public readonly List<Room> cloud = new List<Room>();
		public readonly PhotonPlayer player = new PhotonPlayer();
		public bool offline, connected, connecting, inLobby;
		public Room room;
		public int epoch;
		/// <summary>The link to the room service (null: the in-process cloud), its lobby list and the RPCs waiting for their view.</summary>
		public PhotonLink link;
		public RoomInfo[] listed = new RoomInfo[0];
		public readonly List<JObject> held = new List<JObject>();
	}
	static Session session;
	static readonly Dictionary<(Type, string), MethodInfo> callbacks = new Dictionary<(Type, string), MethodInfo>();

	static Session S
	{
		get {
			LaterDriver d = LaterDriver.Current;
			if (session == null || session.driver != d) session = new Session { driver = d };
			return session;
		}
	}

	public static ServerSettings PhotonServerSettings = new ServerSettings();
	public static float BackgroundTimeout = 60f;
	public static bool autoCleanUpPlayerObjects = true;

	#region state
	public static bool offlineMode
	{
		get { return S.offline; }
		set {
			Session s = S;
			if (value == s.offline) return;
			if (value && (s.connected || s.connecting)) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
			s.offline = value;
			s.room = null;
			s.player.ID = -1;
		}
	}
	public static bool connected { get { return S.offline || S.connected; } }
	public static bool insideLobby { get { return S.inLobby; } }
	public static bool inRoom { get { return S.room != null; } }
	public static Room room { get { return S.room; } }
	public static PhotonPlayer player { get { return S.player; } }
	public static PhotonPlayer[] playerList { get { Session s = S; return s.room != null ? s.room.players.ToArray() : new[] { s.player }; } }
	public static bool isMasterClient { get { Session s = S; return s.offline || s.room != null && s.room.masterId == s.player.ID; } }
	public static string playerName
	{
		get { return S.player.NickName; }
		set { S.player.NickName = value ?? ""; Tell("player", new JObject { ["name"] = S.player.NickName }); }
	}

	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		S.player.props.MergeFrom(customProperties);
		Tell("player", new JObject { ["props"] = PhotonLink.Props(customProperties) });
	}

	/// <summary>The rooms of the cloud, as the lobby lists them (empty outside the lobby).</summary>
	public static RoomInfo[] GetRoomList()
	{
		Session s = S;
		if (!s.inLobby) return new RoomInfo[0];
		// Online this returns the last list the service sent; in-process it is built fresh from
		// the cloud at each call, so new or closed rooms show at once rather than after a lobby
		// update as in PUN.
		if (s.link != null) return s.listed;
		Prune(s);
		return s.cloud.Where(r => r.IsVisible).Select(r => new RoomInfo(r)).ToArray();
	}
	#endregion

	#region operations
	public static bool ConnectUsingSettings(string gameVersion)
	{
		Session s = S;
		if (s.connected || s.connecting) { Debug.LogWarning("ConnectUsingSettings() failed: already connected."); return false; }
		s.offline = false;
		s.room = null;
		s.connecting = true;
		string url = Environment.GetEnvironmentVariable("PHOTON_SERVER_URL");
		if (string.IsNullOrEmpty(url)) {
			// PUN sends OnConnectedToPhoton before joining the lobby; this stub, here and on the
			// service's lobby answer, sends only OnJoinedLobby.
			Later(s, () => { s.connecting = false; s.connected = true; s.inLobby = true; Send("OnJoinedLobby"); });
			return true;
		}
		try {
			s.link = PhotonLink.Open(url);
		} catch (Exception e) {
			Debug.LogError("Photon: no room service at " + url + ": " + e.Message);
			s.connecting = false;
			SendLater("OnFailedToConnectToPhoton");
			return false;
		}
		s.link.Send(new JObject { ["op"] = "lobby" });
		Poll(s);
		return true;
	}

	public static void Disconnect()
	{
		Session s = S;
		bool was = s.offline || s.connected || s.connecting;
		s.epoch++;
		if (s.room != null) { LeaveNow(s); SendLater("OnLeftRoom"); }
		s.link?.Close();
		s.link = null;
		s.offline = s.connected = s.connecting = s.inLobby = false;
		if (was) SendLater("OnDisconnectedFromPhoton");
	}

	public static bool CreateRoom(string roomName) { return CreateRoom(roomName, null, null); }
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		Session s = S;
		if (!CanEnter(s, "CreateRoom")) return false;
		if (Linked(s)) {
			RoomOptions o = roomOptions ?? new RoomOptions();
			s.link.Send(new JObject { ["op"] = "create", ["name"] = roomName ?? Guid.NewGuid().ToString(), ["open"] = o.IsOpen, ["visible"] = o.IsVisible,
				["max"] = o.MaxPlayers, ["ttl"] = o.EmptyRoomTtl, ["props"] = PhotonLink.Props(o.CustomRoomProperties),
				["lobby"] = new JArray(o.CustomRoomPropertiesForLobby ?? new string[0]), ["player"] = PhotonLink.Me(s.player) });
			return true;
		}
		Later(s, () => {
			string name = roomName ?? Guid.NewGuid().ToString();
			if (!s.offline) {
				Prune(s);
				if (s.cloud.Any(r => r.Name == name)) { Failed("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist."); return; }
			}
			var created = new Room(name, roomOptions);
			if (!s.offline) s.cloud.Add(created);
			Enter(s, created);
			Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		Session s = S;
		if (!CanEnter(s, "JoinRoom")) return false;
		if (Linked(s)) { s.link.Send(new JObject { ["op"] = "join", ["name"] = roomName, ["player"] = PhotonLink.Me(s.player) }); return true; }
		Later(s, () => {
			if (s.offline) { Enter(s, new Room(roomName, null)); Send("OnJoinedRoom"); return; }
			Prune(s);
			Room r = s.cloud.FirstOrDefault(x => x.Name == roomName);
			if (r == null) Failed("OnPhotonJoinRoomFailed", 32758, "Game does not exist");
			else if (!r.IsOpen) Failed("OnPhotonJoinRoomFailed", 32764, "Game closed");
			else if (r.Full) Failed("OnPhotonJoinRoomFailed", 32765, "Game full");
			else { Enter(s, r); Send("OnJoinedRoom"); }
		});
		return true;
	}

	/// <summary>Joins an open, visible, not full room whose properties hold every expected value.</summary>
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		Session s = S;
		if (!CanEnter(s, "JoinRandomRoom")) return false;
		if (Linked(s)) {
			s.link.Send(new JObject { ["op"] = "random", ["props"] = PhotonLink.Props(expectedCustomRoomProperties), ["max"] = expectedMaxPlayers, ["player"] = PhotonLink.Me(s.player) });
			return true;
		}
		Later(s, () => {
			if (s.offline) { Enter(s, new Room(null, null)); Send("OnJoinedRoom"); return; }
			Prune(s);
			Room r = s.cloud.FirstOrDefault(x => x.IsOpen && x.IsVisible && !x.Full
				&& (expectedMaxPlayers == 0 || x.MaxPlayers == expectedMaxPlayers)
				&& (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(e => Equals(x.CustomProperties[e.Key], e.Value))));
			if (r == null) Failed("OnPhotonRandomJoinFailed", 32760, "No match found");
			else { Enter(s, r); Send("OnJoinedRoom"); }
		});
		return true;
	}

	/// <summary>Leaves the room now; OnLeftRoom follows, and online the lobby is joined again.</summary>
	public static bool LeaveRoom()
	{
		Session s = S;
		if (s.room == null) { Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room."); return false; }
		LeaveNow(s);
		SendLater("OnLeftRoom");
		if (Linked(s)) s.link.Send(new JObject { ["op"] = "lobby" });
		else if (!s.offline) Later(s, () => { if (s.connected && s.room == null) { s.inLobby = true; Send("OnJoinedLobby"); } });
		return true;
	}
	#endregion

	#region cloud
	static bool CanEnter(Session s, string op)
	{
		if (s.room != null) { Debug.LogError(op + " failed: the client is already in a room."); return false; }
		if (!s.offline && !s.connected) { Debug.LogError(op + " failed: the client is not connected."); return false; }
		return true;
	}

	static void Enter(Session s, Room r)
	{
		r.Add(s.player);
		s.room = r;
		s.inLobby = false;
	}

	static void LeaveNow(Session s)
	{
		if (s.link != null) { s.link.Send(new JObject { ["op"] = "leave" }); s.link.Forget(); s.held.Clear(); }
		s.room.Remove(s.player);
		s.room = null;
		s.player.ID = -1;
		Prune(s);
	}

	/// <summary>An empty room stays for its EmptyRoomTtl (milliseconds), then is gone.</summary>
	static void Prune(Session s)
	{
		// The TTL is counted in scaled game time (Time.time), unlike Photon, where the server
		// counts it in real time; a paused or slowed game keeps empty rooms longer.
		s.cloud.RemoveAll(r => r.PlayerCount == 0 && Time.time - r.emptySince >= r.emptyTtl / 1000f);
	}

	/// <summary>Runs an operation's answer on a later frame, unless a Disconnect came in between.</summary>
	static void Later(Session s, Action answer)
	{
		int epoch = s.epoch;
		LaterDriver.Run(() => { if (session == s && s.epoch == epoch) answer(); });
	}
	#endregion

	#region room service
	static bool Linked(Session s) { return s.link != null && !s.offline; }

	/// <summary>Tells the room service of a change to this client's player ("player") or room ("room").</summary>
	internal static void Tell(string op, JObject change)
	{
		Session s = S;
		if (!Linked(s) || op == "room" && s.room == null) return;
		change["op"] = op;
		s.link.Send(change);
	}

	/// <summary>Sends an RPC to the other clients its target names (this one has run it already if it is among them).</summary>
	internal static void SendRpc(string view, string method, PhotonTargets target, object[] args)
	{
		Session s = S;
		if (!Linked(s) || s.room == null || target == PhotonTargets.MasterClient && isMasterClient) return;
		s.link.Send(new JObject { ["op"] = "rpc", ["view"] = view, ["method"] = method, ["target"] = target.ToString(), ["args"] = PhotonLink.Args(args) });
	}

	/// <summary>Each frame while linked: the service's messages, the RPCs still waiting for their view, the clocks.</summary>
	static void Poll(Session s)
	{
		Later(s, () => {
			s.link.Await();
			while (s.link != null && s.link.TryTake(s.room != null, out JObject m)) Receive(s, m);
			if (s.link == null) return;
			s.held.RemoveAll(m => PhotonView.Receive((string)m["view"], (string)m["method"], PhotonLink.Args(m["args"])));
			if (s.room != null) s.link.Pace(s.room.players.Where(p => p != s.player).Select(p => p.ID));
			Poll(s);
		});
	}

	static void Receive(Session s, JObject m)
	{
		Room r = s.room;
		PhotonPlayer p = r?.players.FirstOrDefault(x => x.ID == (int?)m["actor"]);
		switch ((string)m["ev"]) {
		case "lobby":
			s.connecting = false;
			s.connected = s.inLobby = true;
			s.listed = m["rooms"].Select(PhotonLink.ListedRoom).ToArray();
			Send("OnJoinedLobby");
			break;
		// The stored list changes here without any callback; PUN reports such list updates through
		// OnReceivedRoomListUpdate.
		case "rooms":
			s.listed = m["rooms"].Select(PhotonLink.ListedRoom).ToArray();
			break;
		case "joined":
			s.room = s.link.JoinedRoom(m["room"], s.player, (int)m["actor"]);
			s.inLobby = false;
			if ((bool)m["created"]) Send("OnCreatedRoom");
			Send("OnJoinedRoom");
			break;
		case "failed":
			Failed((string)m["callback"], (short)m["code"], (string)m["message"]);
			break;
		case "entered":
			if (r == null) break;
			p = s.link.Player(m["player"]);
			r.players.Add(p);
			Send("OnPhotonPlayerConnected", p);
			break;
		case "left":
			if (p == null) break;
			s.link.Forget(p.ID);
			int was = r.masterId;
			r.masterId = (int)m["master"];
			if (was != r.masterId) Send("OnMasterClientSwitched", r.players.First(x => x.ID == r.masterId));
			r.players.Remove(p);
			Send("OnPhotonPlayerDisconnected", p);
			break;
		case "room":
			if (r == null) break;
			r.isOpen = (bool)m["open"];
			if (m["props"] is JObject props) {
				Hashtable changed = PhotonLink.Props(props);
				r.CustomProperties.MergeFrom(changed);
				Send("OnPhotonCustomRoomPropertiesChanged", changed);
			}
			break;
		case "player":
			if (p == null) break;
			p.NickName = (string)m["name"];
			if (m["props"] is JObject changes) {
				Hashtable changed = PhotonLink.Props(changes);
				p.props.MergeFrom(changed);
				Send("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { p, changed } });
			}
			break;
		case "rpc":
			if (r != null && !PhotonView.Receive((string)m["view"], (string)m["method"], PhotonLink.Args(m["args"]))) s.held.Add(m);
			break;
		case "closed":
			Debug.LogError("Photon: the room service closed the connection.");
			Disconnect();
			break;
		}
	}
	#endregion

	#region callbacks
	static void Failed(string callback, short code, string message) { Send(callback, new object[] { new object[] { code, message } }); }

	internal static void SendLater(string method, params object[] args) { LaterDriver.Run(() => Send(method, args)); }

	/// <summary>Calls the method on every active MonoBehaviour that defines it, as PUN's callbacks reach them.</summary>
	internal static void Send(string method, params object[] args)
	{
		foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) {
			if (mb == null || !mb.isActiveAndEnabled) continue;
			MethodInfo m = FindCallback(mb.GetType(), method);
			int n = m == null ? -1 : m.GetParameters().Length;
			if (n < 0 || n > 0 && n != args.Length) continue;
			try {
				object r = m.Invoke(mb, n == 0 ? null : args);
				if (r is IEnumerator e) mb.StartCoroutine(e);
			} catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}

	static MethodInfo FindCallback(Type type, string name)
	{
		if (callbacks.TryGetValue((type, name), out MethodInfo m)) return m;
		for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
		return callbacks[(type, name)] = m;
	}
	#endregion
}
