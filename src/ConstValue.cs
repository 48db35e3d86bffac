/// <summary>
/// 定数
/// </summary>
public static class ConstValue
{
	/// <summary>
	/// アイテム編成の種類 (matched in order to ListFilter.BattleItem + i, as ItemBox's 6, 5, 17, 18)
	/// </summary>
	public enum ItemType {
		BattleItem = ItemData.ItemType.バトルアイテム,
		Equipment = ItemData.ItemType.経験値素材,
		EquipUpMaterial = ItemData.ItemType.アクセサリ経験値素材,
		SkillUpMaterial = ItemData.ItemType.育成アイテムforユニット,
		EquipSell,
		CoinItem,
	}

	/// <summary>
	/// 技の種類 (SkillInfo.type)
	/// </summary>
	public enum SkillType {
		SKILL = (int)AbilityType.Skill,
	}
}
