/*
 * Keeps the drop state for one battle. ConstructWaveItems indexes the response's wave lists by
 * appearance ID, and LoadDropResource loads the box bundle plus each item's bundle. During the
 * battle, GetDropItem and CrateBox move items into getItems. That list is the state shared with
 * the result phase: PlayResult spawns the result box and waits while isResultPlay stays true.
 * Action then shows the collected items, and DestroyNowBox clears the flag, which ends the wait
 * and fires the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルのドロップ管理。出現敵ごとのドロップ、倒して手に入れた品、フィールドの宝箱とリザルトの宝箱演出
/// </summary>
public class BattleDropItemManager : SingletonMonoBehaviour<BattleDropItemManager>
{
	/// <summary> メニューのドロップ品アイコン名 ({0}:種類 i/m, {1}:レア 01～05) </summary>
	public const string BaseBoxImgName = "treasure_box_{0}_{1}";

	private const string BoxAssetName = "treasurebox";
	private const string ResultBoxAssetName = "treasurebox_result";

	/// <summary> リザルトで開けた品を表示する </summary>
	public BtlDropBoxResult resultView;

	/// <summary> リザルトの宝箱演出中 </summary>
	public bool isResultPlay;

	// 出現ID → ドロップ品
	private Dictionary<int, BtlDropItemData> dicDropItems = new Dictionary<int, BtlDropItemData>();
	// 手に入れた品
	private List<BtlDropItemData> getItems = new List<BtlDropItemData>();
	// リザルトの宝箱
	private GameObject nowBox;

	/// <summary>
	/// 各ウェーブのドロップ情報を出現IDで引けるようにする
	/// </summary>
	public void ConstructWaveItems(ResBattleDropItem _res)
	{
		// Both collections are reset on every construction, so items collected in an earlier
		// battle never carry into this one.
		dicDropItems.Clear();
		getItems.Clear();
		if (_res == null) return;
		// The ten wave fields are walked in order and a null wave is skipped. When an appearance
		// ID occurs more than once, only its first entry is kept.
		foreach (List<ResDropItem> wave in new List<ResDropItem>[] { _res.wave_1, _res.wave_2, _res.wave_3, _res.wave_4, _res.wave_5, _res.wave_6, _res.wave_7, _res.wave_8, _res.wave_9, _res.wave_10 })
		{
			if (wave == null) continue;
			foreach (ResDropItem item in wave)
			{
				if (!dicDropItems.ContainsKey(item.appearance_id)) dicDropItems.Add(item.appearance_id, new BtlDropItemData(item));
			}
		}
	}

	/// <summary>
	/// 宝箱と各ドロップ品の画像バンドルを読み込む
	/// </summary>
	public void LoadDropResource(Action _callback)
	{
		// The treasure box bundle is always requested first. Item bundle names are added once
		// each, and empty names are skipped.
		List<string> paths = new List<string> { AssetBundlePath.TreasureBox };
		foreach (BtlDropItemData item in dicDropItems.Values)
		{
			string path = item.GetBundleName();
			if (!string.IsNullOrEmpty(path) && !paths.Contains(path)) paths.Add(path);
		}
		AssetBundleManager.Instance.LoadAssetBundle(paths.ToArray(), (_isSuccess, _error) =>
		{
			// A failure is only logged and the callback still runs, so the battle goes on without
			// the drop images.
			if (!_isSuccess) Debug.Log("<color=red>ドロップ素材ロード失敗</color> " + _error);
			if (_callback != null) _callback();
		});
	}

	/// <summary>
	/// 出現IDのドロップ品 (無ければ null)
	/// </summary>
	public BtlDropItemData GetDropItem(int _appearanceId)
	{
		BtlDropItemData item;
		return dicDropItems.TryGetValue(_appearanceId, out item) ? item : null;
	}

	/// <summary>
	/// 手に入れた品に加えてメニューに表示する
	/// </summary>
	public void AddGetDropItem(BtlDropItemData _item)
	{
		// Duplicates are checked by reference, so the same item object shows in the menu only
		// once.
		if (_item == null || getItems.Contains(_item)) return;
		getItems.Add(_item);
		BattleUIManager.Instance.menuDialog.AddDropItemView(_item);
	}

	/// <summary>
	/// 倒した敵の足元に宝箱を出して品を手に入れる。宝箱が消えるとコールバック
	/// </summary>
	public void CrateBox(BtlDropItemData _item, Vector3 _pos, Action _callback)
	{
		AddGetDropItem(_item);
		GameObject origin = AssetBundleManager.Instance.GetAsset<GameObject>(AssetBundlePath.TreasureBox, BoxAssetName);
		// With the box prefab missing, the item still counts as collected and the callback fires
		// at once.
		if (origin == null)
		{
			if (_callback != null) _callback();
			return;
		}
		GameObject box = Instantiate(origin, _pos, Quaternion.identity) as GameObject;
		DropBoxEvent ev = box.GetComponent<DropBoxEvent>();
		// When the box begins to end, an effect is spawned at the same spot. The caller's callback
		// is handed to the box for when it finishes.
		ev.endStartCallback = () => BattleEffectManager.Instance.CreateEffect("eoth0003", _pos);
		ev.endCallback = _callback;
		box.SetActive(true);
		ev.OnOpen();
	}

	/// <summary>
	/// リザルトの宝箱演出。手に入れた品が無ければすぐ、あれば全て見せ終わるとコールバック
	/// </summary>
	public void PlayResult(Action _callback)
	{
		StartCoroutine(IE_PlayResult(_callback));
	}

	private IEnumerator IE_PlayResult(Action _callback)
	{
		// With nothing collected the prefab is never fetched, so origin stays null and the
		// callback runs in the same coroutine step.
		GameObject origin = (getItems.Count > 0) ? AssetBundleManager.Instance.GetAsset<GameObject>(AssetBundlePath.TreasureBox, ResultBoxAssetName) : null;
		if (origin != null)
		{
			isResultPlay = true;
			nowBox = Instantiate(origin, Vector3.zero, Quaternion.identity) as GameObject;
			nowBox.SetActive(true);
			nowBox.GetComponent<DropBoxResultEvent>().Set(GetMaxRare());
			// Polls every frame until isResultPlay is reset, normally by DestroyNowBox.
			while (isResultPlay)
			{
				yield return null;
			}
		}
		if (_callback != null) _callback();
	}

	/// <summary>
	/// 宝箱が開いた: 手に入れた品を順に表示する
	/// </summary>
	public void Action()
	{
		// With no view or nothing collected, the box is torn down at once, which also ends the
		// wait in IE_PlayResult.
		if (resultView == null || getItems.Count <= 0)
		{
			DestroyNowBox();
			return;
		}
		resultView.gameObject.SetActive(true);
		resultView.Set(getItems);
	}

	/// <summary>
	/// 品を見せ終わった: 宝箱を消して演出を終える
	/// </summary>
	public void DestroyNowBox()
	{
		if (resultView != null) resultView.gameObject.SetActive(false);
		if (nowBox != null)
		{
			nowBox.GetComponent<DropBoxResultEvent>().EndResult();
			// The reference is dropped after EndResult, so a second call leaves the box alone and
			// only resets the view and flag.
			nowBox = null;
		}
		isResultPlay = false;
	}

	// 手に入れた品の最高レア (宝箱の見た目)
	private int GetMaxRare()
	{
		int rare = 0;
		foreach (BtlDropItemData item in getItems)
		{
			// Rarity comes from the first non-null of unit, accessory, then item data. For
			// example, rarities 3 and 7 give 7, which the clamp below lowers to 5.
			int r = (item.unitData != null) ? item.unitData.rare : (item.acceData != null) ? item.acceData.rare : (item.itemData != null) ? item.itemData.rarity : 0;
			rare = Mathf.Max(rare, r);
		}
		return Mathf.Clamp(rare, 0, 5);
	}
}
