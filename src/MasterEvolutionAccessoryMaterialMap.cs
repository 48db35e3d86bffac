/*
 * Lists material rows for accessory evolution, each giving one item type, item id and count for an
 * accessory id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アクセサリー進化素材マスター
public class MasterEvolutionAccessoryMaterialMap : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int accessory_id;
		public int item_type;
		public int item_id;
		public int item_count;
	}
}
