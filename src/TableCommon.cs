/// <summary>
/// テーブル共通の定数 (compared directly with int fields)
/// </summary>
public static class TableCommon
{
	/// <summary>
	/// レシピの生成物の種類 (MasterPreparationRecipe item_type)
	/// </summary>
	public static class ItemType {
		public const int ACCESSORY = (int)ItemData.BaseType.ACCESSORY;
		public const int ABILITY_RETHINK = (int)ItemData.BaseType.SKILL_ACTIVE;
		public const int ABILITY_SEALED = (int)ItemData.BaseType.SKILL_PASSIVE;
	}

	/// <summary>
	/// レシピ素材の種類 (material_item_type: 0 preparation material, else battle item)
	/// </summary>
	public static class PreparationItemType {
		public const int PREPARATION_ITEM = 0;
	}
}
