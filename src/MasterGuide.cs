/*
 * Stores guide rows that place an item, given by type and id, at an index within a guide type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//図鑑マスター
public class MasterGuide : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int guide_type;
		public int index_id;
		public int item_type;
		public int item_id;
	}
}
