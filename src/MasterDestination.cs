/*
 * ScriptableObject asset of serializable rows mapping a destination_id to a destination_name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//行先マスタ
public class MasterDestination : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int destination_id;
		public string destination_name;
	}
}
