/// <summary>
/// 各所持アイテムに渡す用のデータ.
/// </summary>
public class AlchemyListData : FreeCellData
{
	public int _index;
	public AlchemyItemData itemData;
	/// <summary>
	/// Index reads and writes the public _index field.
	/// </summary>
	public int Index { get { return this._index; } set { this._index = value; } }
	public bool isSelect = false;
	/// <summary>
	/// isUpdate makes AlchemyListItem.UpdateData redraw a cell even when the same data object is
	/// bound again.
	/// </summary>
	public bool isUpdate = false;
	public bool isShowInfo = false;
}
