/*
 * Background table of a scenario: each row ties a name to a bundle and file.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//シナリオ　背景
public class StoryBg : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public string name;
		public string bundleName;
		public string fileName;
	}
}
