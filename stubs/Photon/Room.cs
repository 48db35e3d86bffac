// Stand-in for Photon PUN's rooms and players: RoomInfo, Room, RoomOptions, TypedLobby, PhotonPlayer,
// ServerSettings and ExitGames' Hashtable, holding what they are given (a room's changes go to the room
// service when PhotonNetwork is linked to one).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's property table: a missing key reads as null.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { return TryGetValue(key, out object v) ? v : null; }
			set { base[key] = value; }
		}

		/// <summary>Sets each entry of the update; a null value removes its key.</summary>
		internal void MergeFrom(Hashtable update)
		{
			if (update == null) return;
			foreach (var e in update) { if (e.Value == null) Remove(e.Key); else base[e.Key] = e.Value; }
		}
	}
}

/// <summary>A room as the lobby lists it: only the custom properties listed for the lobby.</summary>
public class RoomInfo
{
	protected string roomName;
	protected ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable();
	internal bool isOpen = true, isVisible = true;
	internal int maxPlayerCount, playerCountValue;

	internal RoomInfo() { }
	internal RoomInfo(string name, bool open, bool visible, int max, int count, ExitGames.Client.Photon.Hashtable listed)
	{
		roomName = name; isOpen = open; isVisible = visible; maxPlayerCount = max; playerCountValue = count; props = listed;
	}
	internal RoomInfo(Room room)
	{
		roomName = room.Name; isOpen = room.IsOpen; isVisible = room.IsVisible;
		maxPlayerCount = room.MaxPlayers; playerCountValue = room.PlayerCount;
		foreach (string key in room.lobbyKeys) if (room.props.ContainsKey(key)) props[key] = room.props[key];
	}

	public string Name { get { return roomName; } }
	public string name { get { return roomName; } }
	public virtual int PlayerCount { get { return playerCountValue; } }
	public int playerCount { get { return PlayerCount; } }
	public int MaxPlayers { get { return maxPlayerCount; } }
	public int maxPlayers { get { return maxPlayerCount; } }
	public bool IsOpen { get { return isOpen; } }
	public bool open { get { return isOpen; } }
	public bool IsVisible { get { return isVisible; } }
	public bool visible { get { return isVisible; } }
	public ExitGames.Client.Photon.Hashtable CustomProperties { get { return props; } }
	public ExitGames.Client.Photon.Hashtable customProperties { get { return props; } }
}

/// <summary>The room this client is in (PhotonNetwork.room), with all its properties and players.</summary>
public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal string[] lobbyKeys = new string[0];
	internal int masterId, nextActor = 1, emptyTtl;
	internal float emptySince;

	internal Room(string name, RoomOptions o)
	{
		roomName = name;
		if (o == null) return;
		isOpen = o.IsOpen; isVisible = o.IsVisible; maxPlayerCount = o.MaxPlayers; emptyTtl = o.EmptyRoomTtl;
		props.MergeFrom(o.CustomRoomProperties);
		lobbyKeys = o.CustomRoomPropertiesForLobby ?? new string[0];
	}

	public new bool IsOpen { get { return isOpen; } set { isOpen = value; PhotonNetwork.Tell("room", new Newtonsoft.Json.Linq.JObject { ["open"] = value }); } }
	public override int PlayerCount { get { return players.Count; } }
	internal bool Full { get { return maxPlayerCount > 0 && players.Count >= maxPlayerCount; } }

	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
	{
		props.MergeFrom(propertiesToSet);
		PhotonNetwork.Tell("room", new Newtonsoft.Json.Linq.JObject { ["props"] = PhotonLink.Props(propertiesToSet) });
		PhotonNetwork.SendLater("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}

	internal void Add(PhotonPlayer p)
	{
		p.ID = nextActor++;
		players.Add(p);
		if (players.Count == 1) masterId = p.ID;
	}

	internal void Remove(PhotonPlayer p)
	{
		players.Remove(p);
		if (players.Count == 0) emptySince = Time.time;
		else if (p.ID == masterId) masterId = players.Min(x => x.ID);
	}
}

public class RoomOptions
{
	public bool IsOpen = true, IsVisible = true;
	public byte MaxPlayers;
	public int PlayerTtl, EmptyRoomTtl;
	public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby = new string[0];

	public bool isOpen { get { return IsOpen; } set { IsOpen = value; } }
	public bool isVisible { get { return IsVisible; } set { IsVisible = value; } }
	public int maxPlayers { get { return MaxPlayers; } set { MaxPlayers = (byte)value; } }
	public ExitGames.Client.Photon.Hashtable customRoomProperties { get { return CustomRoomProperties; } set { CustomRoomProperties = value; } }
	public string[] customRoomPropertiesForLobby { get { return CustomRoomPropertiesForLobby; } set { CustomRoomPropertiesForLobby = value; } }
}

/// <summary>
/// TypedLobby holds no name or lobby type in this stub, unlike PUN, where it carries both to pick
/// the lobby.
/// </summary>
public class TypedLobby { }

public class PhotonPlayer
{
	internal readonly ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable();
	/// <summary>The actor number in the current room; -1 outside a room.</summary>
	public int ID { get; internal set; } = -1;
	/// <summary>
	/// Only the stub itself can set NickName, unlike PUN, where the local player's NickName has a
	/// public setter.
	/// </summary>
	public string NickName { get; internal set; } = "";
	public ExitGames.Client.Photon.Hashtable customProperties { get { return props; } }
	public bool isMasterClient
	{
		get { Room r = PhotonNetwork.room; return r != null && r.players.Contains(this) && r.masterId == ID; }
	}
}

public class ServerSettings
{
	public string AppID = "";
}
