/// <summary>
/// アビリティタイプ
/// </summary>
public enum AbilityType {
	/// <summary>
	/// なし
	/// </summary>
	None = 0,
	/// <summary>
	/// スキル
	/// </summary>
	Skill,
	/// <summary>
	/// スキル(パッシブ)
	/// </summary>
	Passive,
	/// <summary>
	/// ステータスアップ
	/// </summary>
	Status,
}
