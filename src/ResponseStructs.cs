using UnityEngine;
using System;

#region MediaData
/// <summary>
/// ユニット進化
/// </summary>
public class ResEvolutionUnit
{
	/// <summary>
	/// Response to a unit evolution request; EffectEnd passes it to EvolutionUnit to update the
	/// owned units.
	/// </summary>
	public int			status;
	/// <summary>
	/// The evolved unit; its unit_id is used to load the after image.
	/// </summary>
	public ResAfterUnit	unit;
	public string		honor;
}
#endregion

#region OtherData
[Serializable]
public class ResAfterUnit
{
	/// <summary>
	/// ユニットを持つユーザーのユーザーID
	/// </summary>
	public long user_id;

	/// <summary>
	/// user_unitsテーブルのID値
	/// </summary>
	public int id;

	/// <summary>
	/// 種別ID
	/// </summary>
	public int unit_id;

	/// <summary>
	/// 個体ID
	/// </summary>
	public int unique_id;

	/// <summary>
	/// レベル
	/// </summary>
	public ushort level;

	/// <summary>
	/// 経験値
	/// </summary>
	public uint experience;

	/// <summary>
	/// 現在のトラスト
	/// </summary>
	public float current_trust_cost;

	/// <summary>
	/// ロック状態
	/// </summary>
	public int lock_flag;

	/// <summary>
	/// 生成時間
	/// </summary>
	public long create_time;

	/// <summary>
	/// 更新日時
	/// </summary>
	public long update_time;
}
#endregion
