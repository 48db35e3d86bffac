/*
 * Turns a reward's type, id and count into display fields by looking them up in master data. Set
 * stores the raw values, picks a category, then fills the name, descriptions, rarity and image
 * file and bundle in a branch chosen by type. Any type not matched by a case goes through
 * ItemData. A branch writes only some fields, and the others keep their earlier values, which
 * start as empty strings or 0.
 */
using UnityEngine;

/// <summary>
/// 報酬の表示データ: Set(item_type, item_id, count) looks the reward up in the master data.
/// item_type: 1 unit, 2 accessory, 3-9/15-18 items, 10/11 active/passive skill, 12 gold (id 1),
/// zeny (id 2) or stamina (id 4), 13 continue piece, 14 recipe.
/// </summary>
public class RewardItemData
{
	/// <summary>
	/// Only Unit is given a number; the others follow on, so Acce is 2, Item 3, Other 4 and Recipe
	/// 5.
	/// </summary>
	public enum ItemCategoryType { Unit = 1, Acce, Item, Other, Recipe }

	public ItemCategoryType category_type;
	public int item_type;
	public int item_id;
	public int item_count;
	public int id;
	public string name = string.Empty;
	public string short_desc = string.Empty;
	public string long_desc = string.Empty;
	public int rare;
	public int elements;
	public string file_name = string.Empty;
	public string bundle_name = string.Empty;

	public void Set(int _type, int _id, int _count)
	{
		MasterDataManager mdm = SingletonMonoBehaviour<MasterDataManager>.Instance;
		item_type = _type;
		item_id = _id;
		item_count = _count;
		id = _id;

		switch (_type) {
		case 1: {
			category_type = ItemCategoryType.Unit;
			MasterUnit.Param p = mdm.GetUnit(_id);
			// When the unit is not found, its text fields stay as they were, but the image file
			// and bundle are still set from the id.
			if (p != null) {
				name = p.name; short_desc = p.short_desc; long_desc = p.long_desc; rare = p.rarity; elements = p.elements;
			}
			file_name = "image_full";
			bundle_name = AssetBundlePath.GetUnitPath(_id);
		}
			break;
		case 2: {
			category_type = ItemCategoryType.Acce;
			MasterAccessory.Param p = mdm.GetAccessory(_id);
			if (p != null) {
				name = p.name; short_desc = p.short_desc; long_desc = p.long_desc; rare = p.rarity;
			}
			file_name = AssetBundlePath.GetAcceImgFileName(_id);
			bundle_name = AssetBundlePath.GetAcceImgPath(_id);
		}
			break;
		// Skills and passive abilities use the Item category and only a file name, with no bundle.
		// The icon id is padded to two digits, so 7 becomes "07". For skills, rare holds the skill
		// level.
		case 10: {
			category_type = ItemCategoryType.Item;
			MasterSkill.Param p = mdm.GetSkill(_id);
			if (p != null) {
				name = p.name; short_desc = p.short_desc; rare = p.skill_level; file_name = p.icon_id.ToString("D2");
			}
		}
			break;
		case 11: {
			category_type = ItemCategoryType.Item;
			MasterPassiveAbility.Param p = mdm.GetPassiveAbility(_id);
			if (p != null) {
				name = p.name; short_desc = p.short_desc; long_desc = p.long_desc; rare = p.rarity; file_name = p.icon_id.ToString("D2");
			}
		}
			break;
		case 12:
			category_type = ItemCategoryType.Other;
			// Id 4 is stamina and id 2 is zeny; any other id falls to gold.
			if (_id == 4) {
				name = "スタミナ回復"; file_name = "icon_stamina_up";
			} else if (_id == 2) {
				name = "スカイゼニー"; file_name = "zeny";
			} else {
				name = "スカイゴールド"; file_name = "gold";
			}
			break;
		case 13:
			category_type = ItemCategoryType.Other;
			name = "コンティニューの欠片";
			// The file name follows the id, so id 3 gives "continue_3".
			file_name = "continue_" + _id;
			break;
		case 14: {
			category_type = ItemCategoryType.Recipe;
			MasterPreparationRecipe.Param p = mdm.GetPreparationRecipe(_id);
			if (p != null) {
				// The recipe's name gets "のレシピ" added, and its icon comes from what the recipe
				// makes.
				name = p.name + "のレシピ"; short_desc = p.description; rare = p.rarity;
				file_name = GetRecipeFileName(p.item_type, p.item_id);
			}
		}
			break;
		default: {
			category_type = ItemCategoryType.Item;
			ItemData item = ItemData.GetItemData(_type, _id);
			// Null text from ItemData becomes empty. long_desc starts as the short text and is
			// replaced only for battle items that are found.
			name = item.name ?? string.Empty;
			short_desc = item.desc ?? string.Empty;
			long_desc = short_desc;
			rare = item.rarity;
			if (_type == (int)ItemType.バトルアイテム) {
				MasterBattleItem.Param p = mdm.GetItem(_id);
				if (p != null) long_desc = p.long_desc;
			}
			file_name = AssetBundlePath.GetItemFileName(_type, _id);
			bundle_name = AssetBundlePath.GetItemImgPath(_type, _id);
		}
			break;
		}
	}

	/// <summary>
	/// Icon of what a recipe makes: accessory image, skill icon or item sprite.
	/// </summary>
	static string GetRecipeFileName(int _type, int _id)
	{
		MasterDataManager mdm = SingletonMonoBehaviour<MasterDataManager>.Instance;
		// Follows the same types as Set: 2 is an accessory, 10 a skill and 11 a passive ability,
		// and anything else uses the item file name. A skill or passive ability that is not found
		// gives an empty name.
		if (_type == 2) return AssetBundlePath.GetAcceImgFileName(_id);
		if (_type == 10) {
			MasterSkill.Param p = mdm.GetSkill(_id);
			return p != null ? p.icon_id.ToString("D2") : string.Empty;
		}
		if (_type == 11) {
			MasterPassiveAbility.Param p = mdm.GetPassiveAbility(_id);
			return p != null ? p.icon_id.ToString("D2") : string.Empty;
		}
		return AssetBundlePath.GetItemFileName(_type, _id);
	}
}
