/*
 * ScriptableObject asset of serializable reward rows keyed by arena_id and rank, each giving item
 * type, id and count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アリーナランク報酬マスター
public class MasterArenaRankReward : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int arena_id;
		public int rank;
		public int item_type;
		public int item_id;
		public int item_count;
	}
}
