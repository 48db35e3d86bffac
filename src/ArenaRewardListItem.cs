using System;
using UnityEngine;

/// <summary>
/// 報酬アイテム: one reward (type, id, count) with its icon, name and count; a tap hands the
/// reward to the callback (null: no tap).
/// </summary>
public class ArenaRewardListItem : MonoBehaviour
{
	public UISprite imgItem;
	public UILabel lblName;
	public UILabel lblCount;

	RewardItemData data;
	Action<RewardItemData> callback;

	public void Set(int _itemType, int _itemId, int _count, Action<RewardItemData> _callback)
	{
		data = new RewardItemData();
		data.Set(_itemType, _itemId, _count);
		callback = _callback;
		imgItem.spriteName = data.file_name;
		lblName.text = data.name;
		lblCount.text = "x" + _count;
	}

	public void OnButton()
	{
		if (callback != null && data != null) { callback(data); }
	}
}
