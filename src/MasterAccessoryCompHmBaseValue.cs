/*
 * ScriptableObject asset whose serializable rows pair an accessory_id with an int base_value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アクセサリー　HMベース値マスター
public class MasterAccessoryCompHmBaseValue : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int accessory_id;
		public int base_value;
	}
}
