using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ダンジョン配置: the dungeon buttons of one age of the world map, by mainland. A button is made
/// from dungeonOrigin for each dungeon reached.
/// </summary>
public class WorldDungeon : MonoBehaviour
{
	/// <summary>
	/// ダンジョンボタンのプレハブ
	/// </summary>
	public GameObject dungeonOrigin;
	/// <summary>
	/// ダンジョンの間隔 (dungeon n of a mainland sits at x = (n - 1) * spacing)
	/// </summary>
	public float spacing = 300f;

	Dictionary<int, Dictionary<int, DungeonButton>> dungeons = new Dictionary<int, Dictionary<int, DungeonButton>>();

	/// <summary>
	/// 大陸のダンジョンを表示 (the ones of _mainlandId in _list)
	/// </summary>
	public void SetLandDungeon(int _mainlandId, List<ProgressDungeons> _list, Action<MasterDungeon.Param, MasterMapIcon.Param> _callback)
	{
		gameObject.SetActive(true);
		HideDungeon();
		MasterDataManager mdm = SingletonMonoBehaviour<MasterDataManager>.Instance;
		foreach (ProgressDungeons p in _list) {
			if (p.mainlandId != _mainlandId) { continue; }
			DungeonButton btn = GetDungeon(_mainlandId, p.dungeonId);
			MasterMapIcon.Param icon = mdm.master_map_icon.param.Find(m => m.age_id == p.ageId) ?? new MasterMapIcon.Param { age_id = p.ageId };
			btn.Set(mdm.GetDungeon(p.eventId, p.worldId, p.dungeonId), icon, _callback);
			btn.gameObject.SetActive(true);
		}
	}

	public Vector3 GetDungeonPos(int _mainlandId, int _dungeonId)
	{
		return GetDungeon(_mainlandId, _dungeonId).transform.localPosition;
	}

	/// <summary>
	/// 大陸の位置 (its first dungeon)
	/// </summary>
	public Vector3 GetDungenPosToMainland(int _mainlandId)
	{
		Dictionary<int, DungeonButton> land;
		if (dungeons.TryGetValue(_mainlandId, out land)) {
			foreach (DungeonButton btn in land.Values) { return btn.transform.localPosition; }
		}
		return Vector3.zero;
	}

	/// <summary>
	/// 全ダンジョンを隠す
	/// </summary>
	public void HideDungeon()
	{
		foreach (Dictionary<int, DungeonButton> land in dungeons.Values) {
			foreach (DungeonButton btn in land.Values) { btn.gameObject.SetActive(false); }
		}
	}

	/// <summary>
	/// ダンジョンを隠す (until its ShowDungeon)
	/// </summary>
	public void HideDungeon(int _mainlandId, int _dungeonId)
	{
		GetDungeon(_mainlandId, _dungeonId).gameObject.SetActive(false);
	}

	public void DungeonCheckAnim(int _mainlandId, int _dungeonId)
	{
		GetDungeon(_mainlandId, _dungeonId).CheckAnim();
	}

	public DungeonButton GetDungeon(int _mainlandId, int _dungeonId)
	{
		Dictionary<int, DungeonButton> land;
		if (!dungeons.TryGetValue(_mainlandId, out land)) {
			land = new Dictionary<int, DungeonButton>();
			dungeons.Add(_mainlandId, land);
		}
		DungeonButton btn;
		if (!land.TryGetValue(_dungeonId, out btn) || btn == null) {
			GameObject go = Instantiate(dungeonOrigin, Vector3.zero, Quaternion.identity) as GameObject;
			go.name = "Dungeon" + _mainlandId + "-" + _dungeonId;
			go.transform.SetParent(transform, false);
			go.transform.localPosition = new Vector3((_dungeonId - 1) * spacing, (_mainlandId - 1) * spacing, 0f);
			go.SetActive(false);
			btn = go.GetComponent<DungeonButton>();
			if (btn == null) { btn = go.AddComponent<DungeonButton>(); }
			land[_dungeonId] = btn;
		}
		return btn;
	}
}
