/*
 * Fills a detail window for one item. Set picks the master table by itemType, then sets the sprite
 * from the item atlas along with the name and short-description labels. The sprite name is a type
 * prefix followed by the item id; for example, a type 5 item with id 12 uses "exp_u12". A type not
 * matched by any case leaves the window unchanged.
 */
using UnityEngine;

public class ItemDetailWindow : MonoBehaviour {

	private const string ItemName = "item_";
	private const string UnitEvoMaterialName = "evo_u";
	private const string AcceEvoMaterialName = "evo_a";
	private const string UnitExpMaterialName = "exp_u";
	private const string AcceExpMaterialName = "exp_a";
	private const string UpgradTrustUnitMaterialName = "trust_u";
	private const string UpgradTrustAcceMaterialName = "trust_a";

	public UISprite imgItem;
	public UILabel lblName;
	public UILabel lblDescription;
	public UILabel	lblDetail;

	void Start ()
	{
	}
	
	void Update () {
	}

	public void Set(ItemData _data)
	{
		switch(_data.itemType)
		{
			// ユニット進化素材, アクセサリー進化素材
			case 3:
			// Types 3 and 4 share one lookup keyed by type and id. Type 3 takes the unit prefix
			// and type 4 the accessory one, so id 7 gives "evo_u7" or "evo_a7".
			case 4:
			{
				MasterEvolutionMaterial.Param m = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvoMaterial ((int)_data.itemType, _data.itemId);
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgItem.spriteName = ((int)_data.itemType == 3 ? UnitEvoMaterialName : AcceEvoMaterialName) + _data.itemId;
				lblName.text = m.name;
				lblDescription.text = m.short_desc;
			}
				break;
			// アイテム
			case 6:
			{
				MasterBattleItem.Param m = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItem(_data.itemId);
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgItem.spriteName = ItemName + _data.itemId;
				lblName.text = m.name;
				lblDescription.text = m.short_desc;
			}
				break;
			// ユニット経験値アイテム
			case 5:
			{
				MasterExperienceMaterial.Param m = SingletonMonoBehaviour<MasterDataManager>.Instance.GetExpMaterial (_data.itemId);
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgItem.spriteName = UnitExpMaterialName + _data.itemId;
				lblName.text = m.name;
				lblDescription.text = m.short_desc;
			}
				break;
			// アクセ経験値アイテム
			case 17:
			{
				MasterAccessoryExperienceMaterial.Param m = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceExpMaterial (_data.itemId);
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgItem.spriteName = AcceExpMaterialName + _data.itemId;
				lblName.text = m.name;
				lblDescription.text = m.short_desc;
			}
				break;
			// ユニット絆強化進化素材
			case 18:
			{
				MasterUpgradedTrustItemForUnit.Param m = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUpgradedTrustItemForUnit (_data.itemId);
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgItem.spriteName = UpgradTrustUnitMaterialName + _data.itemId;
				lblName.text = m.name;
				lblDescription.text = m.short_desc;
			}
				break;
		}
	}

	public void OnCloseButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ng");
		DestroyWindow();
	}

	/// <summary>
	/// Destroys the whole window object, not just this component, so callers must not touch the
	/// window afterwards.
	/// </summary>
	public void DestroyWindow()
	{
		Destroy(gameObject);
	}
}
