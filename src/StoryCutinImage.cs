/*
 * Cut-in image table of a scenario: rows tie a name to a bundle and file.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//シナリオ　カットイン画像
public class StoryCutinImage : ScriptableObject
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
