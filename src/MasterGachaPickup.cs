/*
 * Links gacha group ids to pickup banner ids through a serialized list of rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ガチャピックアップマスター
public class MasterGachaPickup : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int gacha_group_id;
		public int pickup_banner_id;
	}
}
