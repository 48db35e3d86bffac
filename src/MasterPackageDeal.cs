/*
 * ScriptableObject asset that lists store package rows; Purchaser copies package_type and
 * package_id from a matched row into each receipt it saves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//パッケージ商品マスター
public class MasterPackageDeal : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int package_id;
		public string product_id;
		public string shop_type;
		public string package_type;
		public string package_name;
		public string short_desc;
		public string adjust_key;
		/// <summary>
		/// Price is a double, unlike the integer fields around it.
		/// </summary>
		public double price;
		public int sort_priority;
		public int is_buy_limit;
		public int buy_limit_count;
	}
}
