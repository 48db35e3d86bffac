/*
 * Maps each unit id to an evolution unit id in a serialized list of rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ユニット進化先マスター
public class MasterEvolutionUnitMap : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int unit_id;
		public int evolution_unit_id;
	}
}
