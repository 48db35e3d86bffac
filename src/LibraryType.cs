/// <summary>
/// ライブラリータイプ
/// </summary>
public enum LibraryType {
	/// <summary>
	/// ユニット
	/// </summary>
	Unit,
	/// <summary>
	/// アイテム
	/// </summary>
	Item,
	/// <summary>
	/// アクセ
	/// </summary>
	Acce,
	/// <summary>
	/// シナリオ
	/// </summary>
	Scenario,
	/// <summary>
	/// モンスター
	/// </summary>
	Monster,
	/// <summary>
	/// スキル
	/// </summary>
	Skill,
}
