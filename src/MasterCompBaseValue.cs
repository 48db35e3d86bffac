/*
 * ScriptableObject asset of serializable rows mapping a rarity to an int base_value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//合成ベース値マスター　宝石・アイテムマスター
public class MasterCompBaseValue : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int rarity;
		public int base_value;
	}
}
