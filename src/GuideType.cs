/// <summary>
/// 小百科タイプ
/// </summary>
public enum GuideType {
	
	/// <summary>
	/// ユニット
	/// </summary>
	Unit = 1,	// GUIDE_UNIT
	/// <summary>
	/// モンスター
	/// </summary>
	Monster,  	// GUIDE_MONSTER
	/// <summary>
	/// アクセサリー
	/// </summary>
	Accessory,	// GUIDE_ACCESSORY
	/// <summary>
	/// アイテム
	/// </summary>
	Item,		// GUIDE_ITEM
	/// <summary>
	/// スキル
	/// </summary>
	Skill,  	// GUIDE_SKILL
}
