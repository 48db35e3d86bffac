/*
 * Displays one reward on the result screen. From a type, id and count it builds a RewardItemData,
 * picks the image and atlas by the reward's category, writes the count and sets the rarity stars,
 * and then activates itself. The type, id and count are also kept in fields so that OnClick opens
 * the library popup for the same reward.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// リザルトシーン   報酬アイテム
/// </summary>
public class BtlResultRewardItem : MonoBehaviour {
	public UISprite 		imgItem;
	public UITexture		texUnit;
	public UISprite			imgType;
	public UILabel			lblCount;
	public UIGrid starGrid;
	public List<GameObject> stars;
	public UIAtlas atlasSkill;
	public UIAtlas atlasOther;

	// 内部変数
	int itemType;
	int itemId;
	int itemCount;

	/// <summary>
	/// アイテム設定
	/// </summary>
	/// <param name="item_type">Item type.</param>
	/// <param name="item_id">Item identifier.</param>
	/// <param name="item_count">Item count.</param>
	public void Set(int item_type, int item_id, int item_count) {
		//ツールチップに渡すため、アイテムデータクラスを作成
		RewardItemData itemData = new RewardItemData();

		Debug.Log("item_type : " + item_type);
		Debug.Log("item_id : " + item_id);
		// These values are stored for OnClick, so a click before Set would pass defaults to the
		// popup.
		itemType = item_type;
		itemId = item_id;
		itemCount = item_count;
		itemData.Set(item_type, item_id, item_count);

		Debug.Log("itemData.category_type : " + itemData.category_type);
		Debug.Log("itemData.id : " + itemData.id);

		// Units get a full texture from an asset bundle plus an element sprite; the other
		// categories set only imgItem's atlas and its sprite from file_name.
		if (itemData.category_type == RewardItemData.ItemCategoryType.Unit) {
			texUnit.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(AssetBundlePath.GetUnitPath(itemId), "image_full");
			imgType.spriteName = "element_" + itemData.elements.ToString();
		}
		if (itemData.category_type == RewardItemData.ItemCategoryType.Acce) {
			imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
			imgItem.spriteName = itemData.file_name;
		}
		if (itemData.category_type == RewardItemData.ItemCategoryType.Item) {
			// Item types 10 and 11 take their sprite from atlasSkill, and all other items use the
			// shared item atlas.
			if (itemType == 10 || itemType == 11) {
				imgItem.atlas = atlasSkill;
			} else {
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
			}
			imgItem.spriteName = itemData.file_name;
		}
		if (itemData.category_type == RewardItemData.ItemCategoryType.Other) {
			imgItem.atlas = atlasOther;
			imgItem.spriteName = itemData.file_name;
		}

		lblCount.text = "x" + item_count.ToString();

		if (itemData.category_type == RewardItemData.ItemCategoryType.Unit) {
			//マスターから一体取ることですべてのグループユニットのレアリティを参照できる
			MasterUnit.Param defUnit = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(itemId);
			// The star count for units comes from the unit's group: the rarity of the entry at
			// index 2 of that list is used, so the list needs at least three entries.
			List<MasterUnit.Param> unitList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(defUnit.group_id);
			//最大レアリティ
			int max_rarity = unitList[2].rarity;

			//rare数が進化可能なキャラに対して満たしているいないかで分岐
			for(int i = 0; i < max_rarity; i++){
				// For example, rare 2 with a maximum of 4 gives full stars at 0–1 and outlined
				// stars at 2–3, and the rest are hidden.
				stars[i].SetActive(true);
				if (i < itemData.rare) {
					//満たしているキャラ
					stars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star";
				} else {
					//満たしていないキャラ
					stars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
				}
			}

			//進化段階を満たしていないキャラの制御
			for(int i = max_rarity; i < stars.Count; i++){
				stars[i].SetActive(false);
			}
			starGrid.repositionNow = true;
		} else {
			//rare数が進化可能なキャラに対して満たしているいないかで分岐
			for(int i = 0; i < itemData.rare; i++){
				// Non-unit rewards show only itemData.rare stars and no outlined ones.
				stars[i].SetActive(true);
			}

			//進化段階を満たしていないキャラの制御
			for(int i = itemData.rare; i < stars.Count; i++){
				stars[i].SetActive(false);
			}
			starGrid.repositionNow = true;
		}

		this.gameObject.SetActive(true);
	}

	public void OnClick() {
		SingletonMonoBehaviour<DialogManager>.Instance.OpenLibraryPopup(itemType, itemId, null, itemCount);
	}
}
