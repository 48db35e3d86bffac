/*
 * Per-row data for a unit list cell: the unit shown, its position and price, row flags, sort
 * settings, and an enum of list modes.
 */
using System;

public class UnitListData : FreeCellData
{
	public enum UnitListType
	{
		None,
		UnitList,
		UnitStrengthSelect,
		UnitExpMaterialSelect,
		UnitSell,
		UnitFormationList,
		UnitEvolutionSelect,
	}

	public int _index;
	public int Index {
		get { return _index; }
		set { _index = value; }
	}

	public UnitData unitData;
	public int selectIndex;
	public int price;
	public int unitListIndex;
	public bool isRemove;
	public bool isDisable;
	public bool isUpdate;
	public ListSortData sortData;
	public UnitListData.UnitListType listType;
}
