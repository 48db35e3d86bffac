/*
 * ScriptableObject asset of serializable reward rows keyed by arena and class, each giving item
 * type, id and count plus present_type and present_id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アリーナクラス報酬マスター
public class MasterArenaClassReward : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int arena_id;
		public int class_id;
		public int item_type;
		public int item_id;
		public int item_count;
		public string present_type;
		public int present_id;
	}
}
