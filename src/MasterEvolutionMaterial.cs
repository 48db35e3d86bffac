/*
 * Stores evolution material rows, each holding a rarity and three text fields for an item type and
 * id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//進化素材マスター
public class MasterEvolutionMaterial : ScriptableObject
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
