/*
 * ScriptableObject asset whose serializable rows map a rarity to an int price.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アクセサリー　進化費用　レアリティ別マスター
public class MasterAccessoryEvolutionPrice : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int rarity;
		public int price;
	}
}
