using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 大陸選択: the world map's mainland buttons of the age on screen. A button is made from
/// mainlandOrigin for each mainland reached; a tap hands its MasterMainland row to the callback.
/// </summary>
public class SelectWorlds : MonoBehaviour
{
	/// <summary>
	/// 大陸ボタンのプレハブ
	/// </summary>
	public GameObject mainlandOrigin;
	/// <summary>
	/// 大陸ボタンの間隔 (mainland n sits at x = (n - 1) * spacing)
	/// </summary>
	public float spacing = 400f;

	Dictionary<int, GameObject> mainlands = new Dictionary<int, GameObject>();
	/// <summary>
	/// 出現演出を待つ大陸 (hidden until ShowNewMainland)
	/// </summary>
	int newMainlandId;

	public void SetWorld(List<ProgressWorlds> _worlds, Action<MasterMainland.Param> _callback)
	{
		foreach (GameObject go in mainlands.Values) { go.SetActive(false); }
		foreach (ProgressWorlds world in _worlds) {
			int mainlandId = world.mainlandId;
			GameObject go = GetMainland(mainlandId);
			UIButton btn = go.GetComponent<UIButton>();
			if (btn == null) { btn = go.AddComponent<UIButton>(); }
			EventDelegate.Set(btn.onClick, () => {
				MasterMainland.Param data = SingletonMonoBehaviour<MasterDataManager>.Instance.master_mainland.param.Find(p => p.mainland_id == mainlandId);
				if (_callback != null) { _callback(data ?? new MasterMainland.Param { mainland_id = mainlandId }); }
			});
			go.SetActive(mainlandId != newMainlandId);
		}
	}

	public Vector3 GetWorldPos(int _mainlandId)
	{
		return GetMainland(_mainlandId).transform.localPosition;
	}

	/// <summary>
	/// 新しい大陸を出現演出まで隠す
	/// </summary>
	public void SetShowNewMainland(int _mainlandId)
	{
		newMainlandId = _mainlandId;
		GetMainland(_mainlandId).SetActive(false);
	}

	/// <summary>
	/// 新しい大陸の出現演出 (it grows in, then _callback)
	/// </summary>
	public void ShowNewMainland(int _mainlandId, Action _callback)
	{
		newMainlandId = 0;
		GameObject go = GetMainland(_mainlandId);
		go.SetActive(true);
		go.transform.localScale = Vector3.zero;
		TweenScale ts = TweenScale.Begin(go, 0.5f, Vector3.one);
		EventDelegate.Set(ts.onFinished, () => {
			if (_callback != null) { _callback(); }
		});
	}

	GameObject GetMainland(int _mainlandId)
	{
		GameObject go;
		if (!mainlands.TryGetValue(_mainlandId, out go) || go == null) {
			go = Instantiate(mainlandOrigin, Vector3.zero, Quaternion.identity) as GameObject;
			go.name = "Mainland" + _mainlandId;
			go.transform.SetParent(transform, false);
			go.transform.localPosition = new Vector3((_mainlandId - 1) * spacing, 0f, 0f);
			mainlands[_mainlandId] = go;
		}
		return go;
	}
}
