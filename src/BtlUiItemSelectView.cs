/*
 * Binds the battle formation's items to selection slots and passes a chosen item on to a stored
 * callback. Init must run before any selection; Disp refreshes and deselects every slot, then
 * shows the view.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class BtlUiItemSelectView : MonoBehaviour {

	public List<BtlUiItemSelectItem> items ;


	private System.Action<BtlItemStatus> callback;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init(System.Action<BtlItemStatus> _callback)
	{
		int index = 0;
		foreach (ItemData itemData in SingletonMonoBehaviour<GameDataManager>.Instance.itemFormation.battleFormation)
		{
			// Slot i gets formation entry i, with OnSelectedItem as its handler, so items must
			// hold at least as many slots as the formation has entries.
			items[index].Set(index, itemData, OnSelectedItem);
			++index;
		}
		callback = _callback;

	}

	// 表示
	public void Disp()
	{
		foreach (BtlUiItemSelectItem entry in items)
		{
			entry.UpdateView();
			entry.SetSelect(false);
		}
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnSelectedItem(BtlItemStatus itemStatus)
	{
		foreach (BtlUiItemSelectItem entry in items)
		{
			entry.SetSelect(false);
		}

		if (callback != null)
		{
			callback(itemStatus);
		}
	}
}
