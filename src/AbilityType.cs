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
	/// <summary>
	/// Active is Skill; Adviser reads passive data (Ability.Construct); 10/11 are the Ex skill and passive (folded to 1/2)
	/// </summary>
	Active = Skill, Adviser = 4, ActiveEx = 10, PassiveEx = 11,
}
