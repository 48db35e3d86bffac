using UnityEngine;

/// <summary>
/// Upgrade response parsed from JSON; field names must match the server keys.
/// </summary>
public class ResUpgradeUnit {

	/// <summary>
	/// Checked bitwise against NetworkErrorCheck.StatusCode flags by the caller, not only compared
	/// to 200.
	/// </summary>
	public int status;					// ステータス (200で成功、401でセッションエラー404でマスタ存在エラー)
	public Log log;						// ログ
	public string honor;				// honor文

	[System.Serializable]
	public class Log{
		public int unique_unit_id;			// 強化された魔者のユニークID
		public int unit_id;					// 魔者ID
		public ushort from_level;			// 強化前の魔者のレベル
		public ushort to_level;				// 強化後の魔者のレベル
		public uint from_experience;		// 強化前の魔者の経験値
		public uint to_experience;			// 強化後の魔者の経験値
		public uint remain_required_by_next_unit_level;		// 魔者の次のレベルに必要な経験値
		public uint achievement_rate_by_next_unit_level;	// 魔者の次のレベルまでの達成度
		public float from_trust_per;		// (未使用)強化前とのマージン (割合表記)
		public float to_trust_per;			// (未使用)強化後とのマージン (割合表記)
		public int is_give_trust;			// 1:マージンが上昇した 0:上昇しなかった
		public float bonus_scale;
		/// <summary>
		/// Read only when is_give_trust is 1; it is added to the ability box and shown in a modal.
		/// </summary>
		public Trust trust;					// モーダルで見せる情報
	}

	[System.Serializable]
	public class Trust{
		public int unique_id;			// 中身が開いたマージンのユニークID
		public int ability_type;		// 中身が開いたマージンで獲得できる能力の種類
		public int ability_id;			// 中身が開いたマージンで獲得できる能力のID
	}
}
