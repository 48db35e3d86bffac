/*
 * ScriptableObject asset of serializable material rows, each giving item_type, item_id, rarity, an
 * int value and base_price, plus display text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アクセサリー経験値素材マスター
public class MasterAccessoryExperienceMaterial : ScriptableObject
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
		public int base_price;
		public string name;
		public string hira_name;
		public string short_desc;
		public string long_desc;
	}
}
