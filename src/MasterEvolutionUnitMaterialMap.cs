/*
 * Lists unit evolution materials, each row giving an item type, item id and count for one unit id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ユニット進化素材マスター
public class MasterEvolutionUnitMaterialMap : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int unit_id;
		public int item_type;
		public int item_id;
		public int item_count;
	}
}
