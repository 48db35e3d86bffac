using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 自由スクロールのグリッド: keeps the list's rows (FreeCellData), makes one cell from the cell
/// prefab for each row, lays the cells out in m_Column columns and binds each to its row.
/// Cells are named "prefab(Clone): index", or "prefab(Clone): columnxrow" in a grid of several
/// columns.
/// </summary>
public class FreeScrollGrid : MonoBehaviour
{
	/// <summary>
	/// セルのプレハブ (a FreeScrollViewCell)
	/// </summary>
	public GameObject listItem;
	/// <summary>
	/// スクロールビュー
	/// </summary>
	public UIScrollView m_ReuseScrollView;
	public int m_Column = 1;
	public float m_CellWidth = 100f;
	public float m_CellHeight = 100f;

	List<FreeCellData> dataList = new List<FreeCellData>();
	List<FreeScrollViewCell> cells = new List<FreeScrollViewCell>();
	Action<FreeCellData> itemCallback;
	Action<FreeCellData> itemCallbackLongTap;

	/// <summary>
	/// 行数
	/// </summary>
	public int MaxCellData { get { return dataList.Count; } }

	/// <summary>
	/// 初期化: the rows become _list (none when null)
	/// </summary>
	public void InitData(List<FreeCellData> _list = null)
	{
		dataList = (_list != null) ? new List<FreeCellData>(_list) : new List<FreeCellData>();
		ReIndex();
	}

	public void SetupItemCallback(Action<FreeCellData> _callback)
	{
		itemCallback = _callback;
		foreach (FreeScrollViewCell cell in cells) { cell.m_callback = _callback; }
	}

	public void SetupItemCallbackLongTap(Action<FreeCellData> _callback)
	{
		itemCallbackLongTap = _callback;
		foreach (FreeScrollViewCell cell in cells) { cell.m_callback_long_tap = _callback; }
	}

	/// <summary>
	/// 行を追加 (_isUpdate: redraw the cells now)
	/// </summary>
	public void AddItem(FreeCellData _data, bool _isUpdate = false)
	{
		_data.Index = dataList.Count;
		dataList.Add(_data);
		if (_isUpdate) { UpdateAllCellData(); }
	}

	/// <summary>
	/// 行を削除
	/// </summary>
	public void RemoveItem(FreeCellData _data, bool _isUpdate = false)
	{
		if (dataList.Remove(_data)) { ReIndex(); }
		if (_isUpdate) { UpdateAllCellData(); }
	}

	/// <summary>
	/// 全行を削除
	/// </summary>
	public void ClearItem(bool _isUpdate = false)
	{
		dataList.Clear();
		if (_isUpdate) { UpdateAllCellData(); }
	}

	/// <summary>
	/// 行のデータ (null out of range)
	/// </summary>
	public FreeCellData GetCellData(int _index)
	{
		return (_index >= 0 && _index < dataList.Count) ? dataList[_index] : null;
	}

	/// <summary>
	/// 全セルを更新: one cell per row, each bound to its row again.
	/// </summary>
	public void UpdateAllCellData()
	{
		while (cells.Count > dataList.Count) {
			FreeScrollViewCell last = cells[cells.Count - 1];
			cells.RemoveAt(cells.Count - 1);
			if (last != null) { Destroy(last.gameObject); }
		}
		while (cells.Count < dataList.Count) {
			cells.Add(CreateCell());
		}
		int column = Mathf.Max(1, m_Column);
		for (int i = 0; i < cells.Count; i++) {
			FreeScrollViewCell cell = cells[i];
			int row = i / column, col = i % column;
			cell.gameObject.name = listItem.name + "(Clone): " + (column > 1 ? col + "x" + row : i.ToString());
			cell.transform.localPosition = new Vector3(col * m_CellWidth, -row * m_CellHeight, 0f);
			cell.m_callback = itemCallback;
			cell.m_callback_long_tap = itemCallbackLongTap;
			cell.gameObject.SetActive(true);
			cell.UpdateData(dataList[i]);
		}
	}

	FreeScrollViewCell CreateCell()
	{
		GameObject obj = Instantiate(listItem, Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.SetParent(transform, false);
		obj.transform.localScale = Vector3.one;
		FreeScrollViewCell cell = obj.GetComponent<FreeScrollViewCell>();
		return cell != null ? cell : obj.AddComponent<FreeScrollViewCell>();
	}

	void ReIndex()
	{
		for (int i = 0; i < dataList.Count; i++) { dataList[i].Index = i; }
	}
}
