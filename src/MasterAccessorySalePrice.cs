/*
 * ScriptableObject asset whose serializable rows map a rarity to an int base_price.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アクセサリー　売却額　レアリティ別マスター
public class MasterAccessorySalePrice : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int rarity;
		public int base_price;
	}
}
