/*
 * Holds one grid row: either a remove row (isRemove) or a row wrapping an AbilityData with its
 * isEquip flag.
 */
using System;
using UnityEngine;

public class AbilityListData : FreeCellData
{
	public enum AbilityListType
	{
		None,
		AbilityList
	}

	public int _index;

	public AbilityData abilityData;

	public int selectIndex;

	public int price;

	public bool isEquip;

	public bool isRemove;

	public AbilityListData.AbilityListType listType;

	public int Index
	{
		get
		{
			return this._index;
		}
		set
		{
			this._index = value;
		}
	}
}
