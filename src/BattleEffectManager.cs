/*
 * Indexes effect master rows by name and builds BtlEffectObject instances from those names.
 * LoadSkillEffects must run first, because CreateEffect and CreateSkillEffect only build names
 * found in dicEffects. Finishing that load also creates the units' guard effects and advances the
 * battle load progress by one step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルエフェクト管理。エフェクトマスタをエフェクト名で引けるように持ち、BtlEffectObject を生成する
/// </summary>
public class BattleEffectManager : SingletonMonoBehaviour<BattleEffectManager>
{
	/// <summary> エフェクト名 → エフェクトマスタ </summary>
	public Dictionary<string, MasterEffect.Param> dicEffects = new Dictionary<string, MasterEffect.Param>();

	/// <summary>
	/// エフェクト情報を構築してバンドルを読み込む。終わるとユニットの防御エフェクトを作り、ロード進捗を進める
	/// </summary>
	public void LoadSkillEffects(Action _callback = null)
	{
		dicEffects.Clear();
		List<string> paths = new List<string>();
		foreach (MasterEffect.Param p in MasterDataManager.Instance.master_effect.param)
		{
			// Rows with an empty name are dropped, and for duplicate names the first row wins.
			if (string.IsNullOrEmpty(p.effect_name) || dicEffects.ContainsKey(p.effect_name)) continue;
			dicEffects.Add(p.effect_name, p);
			// The bundle path is the row's file path joined straight to the name, with no
			// separator added.
			paths.Add(p.file_path + p.effect_name);
		}
		// The same end step runs after success, failure or an empty list, so each path advances
		// the load progress once.
		Action end = () =>
		{
			BattleUnitManager.Instance.CreateUnitsGuardEffect();
			if (_callback != null) _callback();
			BattleLoadManager.Instance.UpdateLoadProgress();
		};
		if (paths.Count <= 0)
		{
			end();
			return;
		}
		AssetBundleManager.Instance.LoadAssetBundle(paths.ToArray(), (_isSuccess, _error) =>
		{
			if (!_isSuccess) Debug.Log("<color=red>エフェクトロード失敗</color> " + _error);
			end();
		});
	}

	/// <summary>
	/// エフェクトを生成する (親があれば親からの位置)。マスタに無い名前なら終了コールバックだけ呼んで null
	/// </summary>
	public BtlEffectObject CreateEffect(string _name, Vector3 _pos, Transform _parent = null, Action _endCallback = null, bool _isRotate = false)
	{
		// Callers that wait on the end callback still continue when the name is unknown.
		if (string.IsNullOrEmpty(_name) || !dicEffects.ContainsKey(_name))
		{
			Debug.Log("<color=red>エフェクトなし</color> " + _name);
			if (_endCallback != null) _endCallback();
			return null;
		}
		GameObject go = new GameObject("BtlEffect_" + _name);
		go.transform.SetParent(_parent, false);
		// With a parent the position is local to it; without one it is a world position.
		if (_parent != null) go.transform.localPosition = _pos;
		else go.transform.position = _pos;
		BtlEffectObject beo = go.AddComponent<BtlEffectObject>();
		beo.endCallback = _endCallback;
		beo.Create(_name, 0, false, _isRotate);
		return beo;
	}

	/// <summary>
	/// カンマ区切りのエフェクト名をすべて同じ位置に生成する
	/// </summary>
	public void CreateNameSpritEffect(string _names, Vector3 _pos)
	{
		if (string.IsNullOrEmpty(_names)) return;
		foreach (string name in _names.Split(','))
		{
			// Empty pieces, such as from "a,,b" or a trailing comma, are skipped.
			if (name != string.Empty) CreateEffect(name, _pos);
		}
	}

	/// <summary>
	/// スキルエフェクトを生成する。親の指定が無ければ通常スキル演出の下 (子が無くなるとスキル終了)
	/// </summary>
	public BtlEffectObject CreateSkillEffect(BtlSkillEffectData _data, Transform _parent = null)
	{
		// With no parent given and a normal skill behaviour present, the effect goes under that
		// behaviour.
		if (_parent == null && BattleSkillManager.Instance.sb != null) _parent = BattleSkillManager.Instance.sb.transform;
		GameObject go = new GameObject("BtlSkillEffect_" + _data.prefabName);
		go.transform.SetParent(_parent, false);
		BtlEffectObject beo = go.AddComponent<BtlEffectObject>();
		// For an unknown name the game object is destroyed, but the component reference is still
		// returned rather than null.
		if (!dicEffects.ContainsKey(_data.prefabName))
		{
			Debug.Log("<color=red>エフェクトなし</color> " + _data.prefabName);
			Destroy(go);
			return beo;
		}
		beo.CreateSkill(_data);
		return beo;
	}
}
