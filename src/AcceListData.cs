/*
 * Holds one accessory's entry in a list: its AccessoryData, sort data, selection order, sale
 * price, original list position, the list mode it was made for, and flags for removal, update and
 * disabled state.
 */
using System;
using UnityEngine;

/// <summary>
/// 魔具リスト情報扱いクラス
/// </summary>
public class AcceListData : FreeCellData
{
	public enum AcceListType
	{
		None,

		// 魔具リスト
		AcceList,
		// 魔具装着する
		AcceEquip,
		// 売る魔具
		AcceSale,

		// 強化の選択魔具
		AcceStrengthSelect,

		// 経験値の吸収魔具
		AcceExpSelect,

		// 進化用の魔具
		AcceEvoSelect,
	}

	public int _index = -1;

	public int Index {
		get {
			return this._index; }
		set {
			this._index = value;
		}
	}
	
	public AccessoryData acceData = null;
	
	//　選択順
	public int selectIndex = -1;
	
	// 売る価格
	public int price = 0;
	
	// 元からのリストのインデックス
	public int listIndex = -1;
	
	// リスト種別
	public AcceListData.AcceListType listType = AcceListType.None;
	
	//　消去対象かどうか
	public bool isRemove = false;
	
	//　更新上もする対象かどうか
	public bool isUpdate = false;
	
	//　使えないかどうか
	public bool isDisable = false;
	
	public ListSortData sortData = new ListSortData();
}
