/*
 * Wraps a Photon room for the room list by copying its custom properties as strings, in the order
 * given by MultiTopController.propertiesStr.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoomInfoData : FreeCellData {

	public int _index;

	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
			_index = value;
		}
	}
	
	public RoomInfo roomInfo;
	public List<string> properties;

	public RoomInfoData(RoomInfo data) {
		roomInfo = data;
		ExitGames.Client.Photon.Hashtable room_data = data.customProperties;

		properties = new List<string>();
		
		// The list keeps propertiesStr order, which MultiQuestButton relies on when it reads
		// entries by index.
		foreach(string propertie in MultiTopController.propertiesStr)
		{
			Debug.Log("propertie = " + propertie + ", param = " + room_data[propertie].ToString());
			properties.Add(room_data[propertie].ToString());
		}
	}
}
