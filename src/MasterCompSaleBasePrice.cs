/*
 * ScriptableObject asset of serializable rows mapping an item_type to an int base_price.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//合成ベース値マスター　宝石・アイテム売却　アイテムタイプ別マスター
public class MasterCompSaleBasePrice : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int item_type;
		public int base_price;
	}
}
