/*
 * Grid cell data holding one PresentData, its name, an isGet flag and an index.
 */
using UnityEngine;

public class PresentListData : FreeCellData
{
	public int _index;
	public PresentData presentData;
	public string presentName;
	public bool isGet;

	// Index ゲッター・セッター定義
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
}
