/*
 * Stores bonus item rows holding just a row id and a gacha id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ガチャおまけアイテムマスター
public class MasterGachaBonusItems : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int gacha_id;
	}
}
