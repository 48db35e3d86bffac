/*
 * ScriptableObject asset that lists item rows with item_type, item_id, rarity, name, hira_name and
 * a long description.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//回復アイテムマスター
public class MasterRecoveryItem : ScriptableObject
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
		public string long_desc;
	}
}
