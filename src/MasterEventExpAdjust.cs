/*
 * Stores rate rows with integer start and end values, in the same shape as MasterEventSzAdjust.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//イベント　経験値補正マスター
public class MasterEventExpAdjust : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int rate;
		public int started_at;
		public int ended_at;
	}
}
