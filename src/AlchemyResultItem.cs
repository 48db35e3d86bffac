/*
 * Fills one material row of the alchemy dialog. It shows the icon, name and rarity from master
 * data, the owned count from the item box and the needed count;
 * AlchemyResultWindow.UpDateNeedItems calls Set on each row it creates.
 */
using UnityEngine;

public class AlchemyResultItem : MonoBehaviour {
	public UIWidget listItem;
	public UISprite imgItem;
	public UILabel lblItemRank ;
	public UILabel lblItemName ;
	public UILabel lblNeedNum ;
	public UILabel lblHaveNum;

	private ItemData hasItem;

	void Start () {
	
	}
	
	void Update () {
	
	}

	public void Set(MasterPreparationRecipeItem.Param _data){

		imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas; 
		// Type 0 reads the preparation-material table and "pre_" sprites; any other type reads
		// battle items and "item_" sprites.
		if(_data.material_item_type == 0)
		{
			imgItem.spriteName = "pre_" + _data.material_item_id;

			MasterPreparationMaterial.Param materialParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetCompoundingMaterial(_data.material_item_id);

			lblItemName.text = materialParam.name;
			lblItemRank.text = materialParam.rarity.ToString();

			hasItem = SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.GetPreparationItem(_data.material_item_id);
		}
		else{
			imgItem.spriteName = "item_" + _data.material_item_id;

			MasterBattleItem.Param itemParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItem(_data.material_item_id);

			lblItemName.text = itemParam.name;
			lblItemRank.text = itemParam.rarity.ToString();

			hasItem = SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.GetBattleItemData(_data.material_item_id);
		}

		if(hasItem != null)
		{
			lblHaveNum.text = hasItem.count.ToString();
		}
		else{
			lblHaveNum.text = "0";
		}

		lblNeedNum.text = "×" + _data.count;
		// Dims the row when nothing is owned or too few are owned, e.g. need 3 and have 2; alpha
		// is never set back to 1, so each row relies on being freshly created.
		if(hasItem == null || _data.count > hasItem.count)
		{
			listItem.alpha = 0.5f;
		}

	}

}
