/*
 * Holds the data behind one cell of a scrolling friend list: which list the cell belongs to, its
 * position, its friend data and its panel alpha values.
 */
using System;
using UnityEngine;
using GameDataEnum;

/// <summary>
/// フレンド用のリストデータ
/// </summary>
public class FriendListData : FreeCellData
{
	public enum FriendListType
	{
		Friend,
		Approval,
		Applying,
		Search
	}

	public int _index;
	public FriendData friendData;
	public bool isRecieve = false;
    public FriendListItem recieveItem;
	public float statusGroupAlpha = 0;
	public float timeGroupAlpha = 0;
	public FriendListType listType;

	/// <summary>
	/// Reads and writes the public _index field directly.
	/// </summary>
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
