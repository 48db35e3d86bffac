/*
 * Builds the battle background and tints it. CreateField picks a field master row by the quest's
 * four keys, and SetField loads that bundle and instantiates the field under this object. Change
 * blends every renderer material from the current color to a target. nowColor is kept even while
 * no field exists, so a field that finishes loading later shows the last color set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルの背景フィールド。クエストに合うフィールドをマスタから探してバンドルから生成し、色の変化(暗転など)を受け持つ
/// </summary>
public class BattleFieldManager : SingletonMonoBehaviour<BattleFieldManager>
{
	private const string ArenaFieldPath = "Field/arena";
	private const string ArenaFieldName = "arena";
	private const float ChangeTime = 0.3f;

	private GameObject field;
	private Color nowColor = Color.white;
	private Coroutine changeCoroutine;

	/// <summary>
	/// クエストのフィールドを生成する (ウェーブ指定の無い行、または1ウェーブ目の行)
	/// </summary>
	public void CreateField(int _eventId, int _worldId, int _dungeonId, int _questId)
	{
		List<MasterField.Param> list = MasterDataManager.Instance.master_field.param.FindAll(p =>
			p.event_id == _eventId && p.world_id == _worldId && p.dungeon_id == _dungeonId && p.quest_id == _questId);
		// A row with wave_id of 1 or lower is preferred; otherwise the first matching row is used.
		MasterField.Param param = list.Find(p => p.wave_id <= 1);
		if (param == null && list.Count > 0) param = list[0];
		if (param == null)
		{
			Debug.Log("<color=red>フィールドなし</color> " + _eventId + "-" + _worldId + "-" + _dungeonId + "-" + _questId);
			return;
		}
		SetField(param.path, param.name);
	}

	/// <summary>
	/// アリーナのフィールドを生成する
	/// </summary>
	public void CreateArenaField()
	{
		SetField(ArenaFieldPath, ArenaFieldName);
	}

	/// <summary>
	/// フィールドの色を変える。変わり終わるとコールバック
	/// </summary>
	public void Change(Color _color, Action _callback = null)
	{
		// A new change stops the running one, whose callback then never fires. The new blend
		// starts from whatever color was last applied.
		if (changeCoroutine != null) StopCoroutine(changeCoroutine);
		changeCoroutine = StartCoroutine(IE_Change(_color, _callback));
	}

	private IEnumerator IE_Change(Color _color, Action _callback)
	{
		Color from = nowColor;
		float time = 0f;
		while (time < ChangeTime)
		{
			time += Time.deltaTime;
			// For example, at 0.15 s of 0.3 s the color is halfway. The last frame can overshoot
			// 0.3, so the exact target is applied after the loop.
			ApplyColor(Color.Lerp(from, _color, time / ChangeTime));
			yield return null;
		}
		ApplyColor(_color);
		changeCoroutine = null;
		if (_callback != null) _callback();
	}

	private void ApplyColor(Color _color)
	{
		nowColor = _color;
		if (field == null) return;
		foreach (Renderer r in field.GetComponentsInChildren<Renderer>())
		{
			// Renderer.materials hands back per-renderer material instances, so the tint does not
			// change shared materials.
			foreach (Material m in r.materials)
			{
				m.color = _color;
			}
		}
	}

	// フィールドのバンドルを読んで生成する
	private void SetField(string _path, string _name)
	{
		// The old field is destroyed before loading starts, so a failed load leaves no field at
		// all.
		if (field != null) Destroy(field);
		AssetBundleManager.Instance.LoadAssetBundle(new string[] { _path }, (_isSuccess, _error) =>
		{
			GameObject origin = _isSuccess ? AssetBundleManager.Instance.GetAsset<GameObject>(_path, _name) : null;
			if (origin == null)
			{
				Debug.Log("<color=red>フィールドの読み込み失敗</color> " + _path + " " + _error);
				return;
			}
			field = Instantiate(origin, Vector3.zero, Quaternion.identity) as GameObject;
			field.transform.SetParent(transform, false);
			// The fresh instance takes on the current tint, including one set while it was
			// loading.
			ApplyColor(nowColor);
		});
	}
}
