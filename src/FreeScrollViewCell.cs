using System;
using UnityEngine;

/// <summary>
/// 自由スクロールのセル: base of the list cells. FreeScrollGrid binds each cell to one row of
/// data with UpdateData and hands it the grid's tap and long-tap callbacks.
/// </summary>
public class FreeScrollViewCell : MonoBehaviour
{
	/// <summary>
	/// タップ時 (called by the cell with its row's data)
	/// </summary>
	public Action<FreeCellData> m_callback;
	/// <summary>
	/// 長押し時
	/// </summary>
	public Action<FreeCellData> m_callback_long_tap;

	/// <summary>
	/// 表示するデータを設定 (a cell shows one row; the grid calls this after every change)
	/// </summary>
	public virtual void UpdateData(FreeCellData CellData)
	{
	}
}
