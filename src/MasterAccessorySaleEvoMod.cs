/*
 * ScriptableObject asset whose serializable rows hold only an id and a float evo_mod.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アクセサリー　売却額　進化係数マスター
public class MasterAccessorySaleEvoMod : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public float evo_mod;
	}
}
