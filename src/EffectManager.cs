/*
 * Loads effect prefabs from asset bundles and instantiates them under a parent. The textures and
 * models of each instance are swapped in from the bundles before it starts. Instances marked for
 * auto-destroy are watched every frame in `Update` and destroyed once finished.
 * `ConstructToBundleLoad` should run first, so that `CreateBishamonEffect` finds the prefabs; a
 * missing prefab still yields an empty effect object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バンドルからビシャモンエフェクトを生成する (バトル外の演出シーンとバトル結果で使う)
/// </summary>
public class EffectManager : SingletonMonoBehaviour<EffectManager>
{
	// 再生終了で消すエフェクト
	private List<BishamonEffect> autoDestroys = new List<BishamonEffect>();

	void Update()
	{
		// Walks backwards so that `RemoveAt` does not skip the entry after a removed one.
		for (int i = autoDestroys.Count - 1; i >= 0; i--)
		{
			BishamonEffect bf = autoDestroys[i];
			// Entries destroyed elsewhere read as null and are simply dropped.
			if (bf == null || bf.HasFinished())
			{
				autoDestroys.RemoveAt(i);
				if (bf != null) Destroy(bf.gameObject);
			}
		}
	}

	/// <summary>
	/// エフェクトのバンドルをまとめて読み込む
	/// </summary>
	public void ConstructToBundleLoad(List<string> _names, Action _callback)
	{
		List<string> paths = new List<string>();
		foreach (string name in _names)
		{
			paths.Add(AssetBundlePath.GetBtlEffPrefabPath(name));
		}
		AssetBundleManager.Instance.LoadAssetBundle(paths.ToArray(), (_isSuccess, _error) =>
		{
			// A load failure is only logged; the callback runs either way.
			if (!_isSuccess) Debug.Log("エフェクトロード失敗 : " + _error);
			if (_callback != null) _callback();
		});
	}

	/// <summary>
	/// エフェクトを親の下に生成して再生する。_isAutoDestroy なら再生終了で消す
	/// </summary>
	public GameObject CreateBishamonEffect(string _name, Vector3 _pos, Transform _parent, bool _isAutoDestroy = true)
	{
		GameObject origin = AssetBundleManager.Instance.GetEffectAsset<GameObject>(AssetBundlePath.GetBtlEffPrefabPath(_name), _name);
		GameObject go;
		if (origin != null)
		{
			go = Instantiate(origin, Vector3.zero, Quaternion.identity) as GameObject;
		}
		else
		{
			Debug.Log("<color=red>エフェクトなし</color> " + _name);
			// The fallback carries a `BishamonEffect`, so the texture swap and `StartEffect` below
			// still find one.
			go = new GameObject(_name);
			go.AddComponent<BishamonEffect>();
		}
		go.name = _name;
		// Passing false keeps the local transform values, and the given position is then set
		// relative to the parent.
		go.transform.SetParent(_parent, false);
		go.transform.localPosition = _pos;
		go.SetActive(true);
		BishamonEffect bf = go.GetComponent<BishamonEffect>();
		SetTextureAndModel(bf);
		bf.StartEffect();
		if (_isAutoDestroy) autoDestroys.Add(bf);
		return go;
	}

	/// <summary>
	/// エフェクトが参照するテクスチャとモデルをバンドルから差し替える
	/// </summary>
	public static void SetTextureAndModel(BishamonEffect _bf)
	{
		if (_bf.texture_names != null)
		{
			for (int i = 0; i < _bf.texture_names.Count; i++)
			{
				// Names are lowercased for the lookup, and slot i of `textures` is written for
				// name i, so `textures` needs at least as many slots as `texture_names`.
				string fileName = _bf.texture_names[i].ToLower();
				_bf.textures[i] = AssetBundleManager.Instance.GetEffectAsset<Texture2D>(AssetBundlePath.GetBtlEffTexPath(fileName), fileName);
			}
		}
		if (_bf.models != null)
		{
			for (int i = 0; i < _bf.models.Count; i++)
			{
				if (_bf.models[i] == null) continue;
				// Empty model slots are skipped; others are reloaded from the model bundle by
				// their current name plus ".bytes".
				string fileName = _bf.models[i].name + ".bytes";
				_bf.models[i] = AssetBundleManager.Instance.GetEffectAsset<TextAsset>(AssetBundlePath.BtlEffectM3R, fileName);
			}
		}
	}
}
