/*
 * Fills one material slot on the strengthening screens: the empty state, the material picture, the
 * element icon and the rarity stars. SetInfo handles unit strengthening materials and SetInfoAcce
 * handles accessory ones. Both read rarity from master data and show one star per rarity point.
 * Unit and accessory pictures come from asset bundles that must already be loaded, as
 * StrengtheningSceneState does before it calls SetInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class StrengtheningMaterialItem : MonoBehaviour {

	public GameObject materialGroup;
	public GameObject emptyGroup;
	public GameObject elementGroup;

	public UISprite imgBase;
	public UISprite imgBaseLight;
	public UISprite imgType;
	public UISprite imgMaterial;
	public UITexture texMaterial;
	public UIGrid gridRare;
	public List<GameObject> rareStars;

	private string[] baseImages = { "item_select_base_0", "item_select_base_1", "item_select_base_2" };
	private string[] lightImages = { "item_select_light_0", "item_select_light_1", "item_select_light_2" };


	void Start () {
	
	}
	
	void Update () {
	
	}

	/// <summary>
	/// Returns the slot to the empty look; SetInfo and SetInfoAcce switch the two groups the other
	/// way.
	/// </summary>
	public void ResetInfo()
	{
		materialGroup.SetActive(false);
		emptyGroup.SetActive(true);
	}

	public void SetInfo(UpgradeMaterial _material)
	{
		materialGroup.SetActive(true);
		emptyGroup.SetActive(false);

		int rarity = 0;
		// Item type 1 is a unit used as material; any other type is an item from the experience or
		// trust master.
		if (_material.item_type == 1) {
			// 魔者なら
			MasterUnit.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(_material.item_id);
			List<MasterUnit.Param> unitList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(param.group_id);
			// The length of the star row is the rarity of the third unit in the same group, not of
			// this unit.
			int maxRarity = unitList[2].rarity;
			rarity = param.rarity;

			string assetBundleName = AssetBundlePath.GetUnitPath(_material.item_id);
			texMaterial.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(assetBundleName, "image_full");
			texMaterial.gameObject.SetActive(true);

			imgType.spriteName = "element_" + param.elements;

			// Example: rarity 3 with maxRarity 5 fills stars 0 to 2, shows stars 3 and 4 as empty
			// backs, and hides any further stars.
			for (int i = 0; i < maxRarity; i++) {
				var star = rareStars[i];
				star.SetActive(true);
				if (i < rarity) {
					star.GetComponent<UISprite>().spriteName = "chr_rarity_star";
				}
				else {
					star.GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
				}
			}
			for (int i = maxRarity; i < rareStars.Count; i++) {
				var star = rareStars[i];
				star.SetActive(false);
			}
			// Asks the grid to lay out the stars again, since their active states just changed.
			gridRare.repositionNow = true;
		}
		else {
			// Type 18 reads rarity from a separate master; every other non-unit type uses the
			// experience material master.
			if (_material.item_type == 18) {
				// 未覚醒魔者とのマージン素材は別のマスターを使う
				MasterUpgradedTrustItemForUnit.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUpgradedTrustItemForUnit(_material.item_id);
				rarity = param.rarity;
			}
			else {
				MasterExperienceMaterial.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetExpMaterial(_material.item_id);
				rarity = param.rarity;
			}

			texMaterial.gameObject.SetActive(false);
			imgMaterial.gameObject.SetActive(true);
			imgMaterial.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
			// The sprite name is the type prefix from GameDataManager followed by the item id,
			// looked up in the shared item atlas.
			imgMaterial.spriteName = GameDataManager.GetItemSpriteType(_material.item_type) + _material.item_id;
			imgBase.spriteName = baseImages[0];
			imgBaseLight.spriteName = lightImages[0];
			imgType.gameObject.SetActive(false);


			// Items show only filled stars: rarity 2 shows stars 0 and 1 and hides the rest.
			for (int i=0; i < rarity; i++) {
				var star = rareStars[i];
				star.SetActive(true);
			}
			for (int i = rarity; i < rareStars.Count; i++) {
				var star = rareStars[i];
				star.SetActive(false);
			}
			gridRare.repositionNow = true;
		}
	}

	public void SetInfoAcce(UpgradeMaterial _material)
	{
		materialGroup.SetActive(true);
		emptyGroup.SetActive(false);
		elementGroup.SetActive(false);
		// The element row is hidden for accessories, and the star grid is moved to the local
		// origin.
		gridRare.transform.localPosition = Vector3.zero;

		int rarity = 0;
		// Type 2 is an accessory used as material; other types are accessory experience materials
		// whose sprite is "exp_a" plus the id.
		if (_material.item_type == 2) {
			// 魔器なら
			MasterAccessory.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(_material.item_id);
			rarity = param.rarity;
			string assetBundleName = "Images/Accessory/mg_" + _material.item_id.ToString("D3");
			string assetName = "mg_" + param.accessory_id.ToString("D3");
			texMaterial.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(assetBundleName, assetName);
			texMaterial.gameObject.SetActive(true);
		}
		else {
			MasterAccessoryExperienceMaterial.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceExpMaterial(_material.item_id);
			rarity = param.rarity;

			texMaterial.gameObject.SetActive(false);
			imgMaterial.gameObject.SetActive(true);
			imgMaterial.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
			imgMaterial.spriteName = "exp_a" + _material.item_id;
			imgBase.spriteName = baseImages[0];
			imgBaseLight.spriteName = lightImages[0];
		}

		for (int i=0; i < rarity; i++) {
			var star = rareStars[i];
			star.SetActive(true);
		}
		for (int i = rarity; i < rareStars.Count; i++) {
			var star = rareStars[i];
			star.SetActive(false);
		}
		gridRare.repositionNow = true;
	}
}
