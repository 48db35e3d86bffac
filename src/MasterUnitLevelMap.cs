using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One row per unit and level with the experience tied to that level.
/// </summary>
public class MasterUnitLevelMap : ScriptableObject
{
	[Serializable]
	public class Param
    {
		public int id = 0;
		public int unit_id = 0;
		public int level = 0;
		public double experience = 0;
    }

    public List<Param> param = new List<Param>();

    /// <summary>Unitのレベル情報取得</summary>
    public Param GetData(int _unitId, ushort _lv)
    {
		return param.FirstOrDefault(_param => _param.unit_id == _unitId && _param.level == _lv);
    }

	/// <summary>獲得経験値の取得</summary>
	public int GetExp(int _unitId, ushort _lv)
	{
		// Throws when no row matches, unlike GetData, which returns null.
		return (int)param.FirstOrDefault(_param => _param.unit_id == _unitId && _param.level == _lv).experience;
	}

	/// <summary>渡された経験値からレベル導出</summary>
	public int GetLevel(int _unitId, uint _exp)
	{
		int level = 0;
		foreach (var param in this.param)
		{
			if (param.unit_id == _unitId)
			{
				// Rows must be in ascending level order for each unit; the first row whose
				// experience exceeds _exp stops the scan. With rows of 0, 100, 250 and _exp 150,
				// the result is the level of the 100 row. The result is 0 when no row is at or
				// below _exp.
				if (param.experience <= _exp)
				{
					level = param.level;
				}
				else
				{
					break;
				}
			}
		}
		return level;
	}
}
