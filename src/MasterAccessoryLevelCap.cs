/*
 * Accessory level caps before evolution; MasterDataManager returns level_cap of the first row
 * matching level_cap_type, else 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//アクセサリー　進化前レベル上限マスター
public class MasterAccessoryLevelCap : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int level_cap_type;
		public int level_cap;
	}
}
