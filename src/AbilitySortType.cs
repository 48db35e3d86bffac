/// <summary>
/// アビリティ一覧でのソート
/// </summary>
public enum AbilitySortType {
	/// <summary>
	/// 図鑑No
	/// </summary>
	No,
	/// <summary>
	/// スキル名
	/// </summary>
	SkillName,
	/// <summary>
	/// レアリティ
	/// </summary>
	Rare,
}
