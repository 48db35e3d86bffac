/*
 * A serializable asset holding rows that pair a sale type, a rarity and a from/to level range with
 * a float rate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MasterUnitSaleMap : ScriptableObject
{
	[Serializable]
	public class Param
    {
		public int id = 0;
		public int sale_type = 0;
		public int rarity = 0;
		public int from_level = 0;
		public int to_level = 0;
		public float rate = 0;
    }

    public List<Param> param = new List<Param>();
}
