/*
 * ScriptableObject asset that holds a serialized list of rows, each an id with a word string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//NGワードマスター
public class MasterNgWord : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public string word;
	}
}
