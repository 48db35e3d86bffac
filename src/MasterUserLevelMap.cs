/*
 * A serializable asset holding rows that map each level to an experience value and a life value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MasterUserLevelMap : ScriptableObject
{
	[Serializable]
	public class Param
    {
		public int id = 0;
		public int level = 0;
		public int experience = 0;
		public int life = 0;
    }

    public List<Param> param = new List<Param>();

}
