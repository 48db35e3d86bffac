/*
 * ScriptableObject asset whose serializable rows pair an accessory_id with an int price.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アクセサリー　売却額　HMによるマスター
public class MasterAccessorySaleByHm : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int accessory_id;
		public int price;
	}
}
