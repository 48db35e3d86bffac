/*
 * ScriptableObject asset that lists item rows with item_type, item_id, rarity, name, hira_name and
 * a short description.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ルーン素材マスター
public class MasterRuneMaterial : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int item_type;
		public int item_id;
		public int rarity;
		public string name;
		public string hira_name;
		public string short_desc;
	}
}
