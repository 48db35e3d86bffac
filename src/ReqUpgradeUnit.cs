/*
 * Request body for upgrading one unit: the user, the target unit, the consumed materials, plus
 * price and experience values.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReqUpgradeUnit {
	public int need_price;
	public int give_exp;

	public uint user_id	;				// ユーザーID
	public int target_unit_id;			// 強化対象の魔者ユニークID

	// 素材一覧
	public List<MaterialItem> material_items;
	[System.Serializable]
	public class MaterialItem{
		public byte item_type;			// アイテムの種類
		public int unique_item_id;		// アイテムのユニークID
	}
}
