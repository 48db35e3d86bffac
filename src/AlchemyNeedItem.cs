/*
 * Shows one material slot for a recipe: icon, required amount and held amount. Set binds a recipe
 * material row and looks up the held item in itemBox by material type. Hide blanks the slot, and
 * DecreaseItemCnt lowers the held count after crafting.
 */
using UnityEngine;

public class AlchemyNeedItem : MonoBehaviour 
{
	public UISprite imgItem;
	public UILabel lblNeedCnt;
	public UILabel lblPossessionCnt;
	public bool isSet;
	public ItemData hasItem;

	private MasterPreparationRecipeItem.Param data;

	void Start () 
	{

	}

	void Update () 
	{

	}

	public void Set (MasterPreparationRecipeItem.Param _data)
	{
		this.data = _data;
		this.isSet = true;
		this.imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
		// Preparation materials use the "pre_" sprite and the preparation lookup; all other types
		// are treated as battle items.
		if(this.data.material_item_type == TableCommon.PreparationItemType.PREPARATION_ITEM)
		{
			this.imgItem.spriteName = "pre_" + this.data.material_item_id;
            this.hasItem = SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.GetPreparationItem(this.data.material_item_id);
		}
		else
		{
			this.imgItem.spriteName = "item_" + this.data.material_item_id;
            this.hasItem = SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.GetBattleItemData(this.data.material_item_id);
		}
        if (this.hasItem != null)
        {
            this.lblPossessionCnt.text = this.hasItem.count.ToString();
        }
        else
        {
            // An item the player does not hold shows "0" and leaves hasItem null.
            this.lblPossessionCnt.text = "0";
        }
        // The required amount is per single craft, shown as for example "x3".
        this.lblNeedCnt.text = "x" + this.data.count;
	}

	/// <summary>
	/// Clears every label and drops hasItem, and isSet becomes false so callers can tell the slot
	/// is empty.
	/// </summary>
	public void Hide ()
	{
		this.isSet = false;
		this.imgItem.spriteName = string.Empty;
		this.lblPossessionCnt.text = string.Empty;
		this.lblNeedCnt.text = string.Empty;
        this.hasItem = null;
	}

    /// <summary>
    /// Subtracts the per-craft amount times the number of crafts, for example count 3 with _cnt 2
    /// removes 6. It needs a prior Set that found the item, because hasItem is dereferenced.
    /// </summary>
    public void DecreaseItemCnt(int _cnt)
    {
        this.hasItem.count -= this.data.count * _cnt;
        this.lblPossessionCnt.text = this.hasItem.count.ToString();
    }
}
