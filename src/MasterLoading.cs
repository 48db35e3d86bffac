/*
 * Stores loading tip rows, each with a unit id, a title and a description string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ローディングTipsマスター
public class MasterLoading : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int unit_id;
		public string title;
		public string desc;
	}
}
