/*
 * ScriptableObject asset of serializable rows keyed by event, world and age ids, each naming one
 * age land.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//エイジ　大陸毎のマスター
public class MasterAgeLand : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int event_id;
		public int world_id;
		public int age_id;
		public int age_land_id;
		public string age_land_name;
	}
}
