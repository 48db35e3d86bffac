/*
 * Wraps one battle reward record and, based on its item_type, builds one of a unit, accessory or
 * item detail object; GetBundleName then uses that object to pick the image asset path for the
 * reward display.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// バトル報酬情報を格納するクラス
/// 
/// バトル終了後　バトルDL 報酬表示
/// </summary>
public class BtlDropItemData
{
    /// <summary> ドロップ情報の保存データ </summary>
    public ResDropItem data;

    /// <summary> 汎用ユニットデータ </summary>
    public UnitData    unitData = null;
    /// <summary> 汎用アイテムデータ </summary>
    public ItemData    itemData = null;
    /// <summary> 汎用アクセサリーデータ </summary>
    public AccessoryData acceData = null;

	public BtlDropItemData (ResDropItem _res)
	{
        data = _res;

		// Type 1 builds a unit, type 2 builds an accessory with fixed arguments, and every other
		// type is looked up as an item using both item_type and item_id.
		switch(data.item_type)
		{
            // ユニット
		    case 1:
			    unitData = new UnitData();
                unitData.ConstructSimpleData(data.item_id);
                break;
            // アクセサリー
            case 2:
                acceData = new AccessoryData();
				acceData.CreateAcceData(data.item_id, 1, new List<int>(), 0, 0f);
                break;
		    // アイテム
		    default:
                itemData = ItemData.GetItemData(data.item_type, data.item_id);
                break;
		}
	}

	/// <summary>
	/// アイテムごとのテクスチャバンドル名を返却
	/// </summary>
	/// <returns>The bundle name.</returns>
	public string GetBundleName()
	{
		string assetPath = string.Empty;

		if (itemData != null) {
            // Change tickets use ticket_icon_id for their image instead of their item id.
            int correctId = (itemData.itemType == ItemData.ItemType.CHANGE_TICKET) ? itemData.ticket_icon_id : itemData.itemId;
			assetPath = AssetBundlePath.GetItemImgPath (itemData.itemType, correctId);
		}
		if (acceData != null) {
			assetPath = AssetBundlePath.GetAcceImgPath (acceData.accessoryId);
		}
		// The checks run item, then accessory, then unit, so if more than one object is set the
		// unit path wins; with none set, the result is an empty string.
		if (unitData != null) {
            assetPath = AssetBundlePath.GetUnitPath (unitData.unitId);
		}

		return assetPath;
	}
}
