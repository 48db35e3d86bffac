/*
 * ScriptableObject asset that stores rows of three integer fields in a serialized list Unity saves
 * with the asset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ログインボーナスマスター
public class MasterLoginBonus : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int box_id;
		public int category_type;
	}
}
