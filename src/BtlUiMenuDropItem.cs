/*
 * Shows one dropped item as a box icon with a count. The icon name is built from a type letter and
 * a two-digit rarity.
 */
using UnityEngine;

public class BtlUiMenuDropItem : MonoBehaviour
{
	public UISprite imgItem;
	public UILabel lblItemCount;

	BtlDropItemData dropItemData;
	/// <summary>
	/// ドロップアイテムを表示させるスクリプト
	/// </summary>

	void Start ()
	{

	}

	void Update ()
	{

	}

	public void Set(BtlDropItemData _data)
	{
		dropItemData = _data;

		string type = "i";
		int rarity = 1;
		string rare_result = "01";

		// Checks run in order and the last non-null source wins, so unit data overrides accessory
		// data, which overrides item data.
		if (dropItemData.itemData != null)
		{
			type = "i";
			rarity = dropItemData.itemData.rarity;
		}
		if (dropItemData.acceData != null)
		{
			type = "m";
			rarity = dropItemData.acceData.rare;
		}
		if (dropItemData.unitData != null)
		{
			type = "m";
			rarity = dropItemData.unitData.rare;
		}

		// Rarity is capped at 5 and padded to two digits, so rarity 3 becomes "03" and rarity 7
		// becomes "05".
		if (rarity > 5)
		{
			rarity = 5;
		}
		rare_result = rarity.ToString().PadLeft(2, '0');
		string imgName = string.Format(BattleDropItemManager.BaseBoxImgName, type, rare_result);
		imgItem.spriteName = imgName;
		lblItemCount.text = "x" + dropItemData.data.item_count;
	}
}
