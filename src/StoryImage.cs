/*
 * Character pictures of a scenario, one row per charName and pattern. The message bubble uses
 * fileName as the speaker icon's sprite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//シナリオ　キャラ画像
public class StoryImage : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public string charName;
		public string pattern;
		public string bundleName;
		public string fileName;
		public float y;
		public float r;
		public float g;
		public float b;
	}
}
