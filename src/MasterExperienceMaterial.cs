/*
 * Stores experience material rows; beside the item type, item id and rarity, each holds an integer
 * value and three text fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//経験値素材マスター
public class MasterExperienceMaterial : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int item_type;
		public int item_id;
		public int rarity;
		public int value;
		public string name;
		public string hira_name;
		public string short_desc;
	}
}
