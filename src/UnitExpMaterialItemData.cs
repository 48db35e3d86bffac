/*
 * Cell data for a scrolling item list: an item, its indexes, a selection number and a disabled
 * flag.
 */
using UnityEngine;
using System;

public class UnitExpMaterialItemData : FreeCellData
{
	public int    _index;

	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
			_index = value;
		}
	}

	public ItemData itemData;
    public int itemIndex;
    public int selectIndex;
    public bool isDisable;
}
