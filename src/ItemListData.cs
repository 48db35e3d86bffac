/*
 * Holds one row of an item grid: the item, the list mode, and flags such as isRemove for the
 * remove row and isFormation for items already placed. Index exposes _index to the grid.
 */
using UnityEngine;

public class ItemListData : FreeCellData
{
	public int			_index;
	public ItemData		itemData;
	public int			selectIndex;
	public int		price;
	public bool		isFormation;
	public bool		isRemove;

	public bool		isShowStart;
	public ItemListItem	receiveItem;

	public enum ItemListType
	{
		None,
		ItemList,
		ItemSale,
		ItemMaterial,
		ItemMaterialSale,
		ItemFormation,
		ItemFormationMulti,
	}
	public ItemListType listType = ItemListType.None;

	public ItemListData()
	{
	}

	#region IFreeCell
	public int Index
	{
		get { return _index; }
		set { _index = value; }
	}
	#endregion IFreeCell
}
