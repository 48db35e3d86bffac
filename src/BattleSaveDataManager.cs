/*
 * Persists an interrupted battle to PlayerPrefs under 80 numbered keys. BattleDataInit writes the
 * fixed start data, BattleDataSave overwrites the per-turn state at each turn setup, and
 * BattleDataRestartInit reads the start data back. BattleSaveDataClear deletes every key. Key 0
 * doubles as the marker that a save exists, so per-turn saves happen only after BattleDataInit has
 * written it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 中断したバトルの保存と再開。battleData は PlayerPrefs のキーの並びで、番号ごとに次の値を持つ:
/// 0:ユーザーID 1:バトル種別 2:クエスト(event,world,dungeon,quest) 3:パーティのユニークID 4:出現敵(JSON) 5:ドロップ(JSON)
/// 6:ウェーブ 7:ターン数 8:アクション数 9:ドロップゴールド 10:ドロップ経験値 11:戦闘不能回数 12:コンティニュー回数
/// 14～17:味方のHP,SP,状態効果ID,残りターン 49～55:敵のHP,SP,状態効果ID,残りターン,AIローテーション(3つ)
/// 56:今のウェーブの敵の生存 57:敵の枠ごとの敵番号 73:マルチ 74:アリーナ 75:バトルアイテムの個数
/// </summary>
public class BattleSaveDataManager : SingletonMonoBehaviour<BattleSaveDataManager>
{
	private const int KeyMax = 80;
	/// <summary>
	/// 42 + 31 = 73, 42 + 32 = 74 and 42 + 33 = 75, matching the key layout.
	/// </summary>
	private const int MultiKey = 42 + 31;
	private const int ArenaKey = 42 + 32;
	private const int ItemKey = 42 + 33;

	/// <summary> 保存に使う PlayerPrefs のキー </summary>
	public static List<string> battleData = CreateKeys();

	private static List<string> CreateKeys()
	{
		List<string> keys = new List<string>();
		for (int i = 0; i < KeyMax; i++)
		{
			// Indices are zero-padded to two digits, for example 7 becomes "BattleSaveData07" and
			// 73 becomes "BattleSaveData73".
			keys.Add("BattleSaveData" + i.ToString("00"));
		}
		return keys;
	}

	private static void Set(int _index, string _value)
	{
		PlayerPrefs.SetString(battleData[_index], _value);
	}

	private static string Get(int _index)
	{
		return PlayerPrefs.GetString(battleData[_index], string.Empty);
	}

	/// <summary>
	/// 保存データを消す
	/// </summary>
	public void BattleSaveDataClear()
	{
		foreach (string key in battleData)
		{
			// Deleting key 0 is what makes IsBattleSaveData return false afterwards.
			PlayerPrefs.DeleteKey(key);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// バトル開始時の情報を保存する
	/// </summary>
	public void BattleDataInit()
	{
		GameDataManager gdm = GameDataManager.Instance;
		MasterQuest.Param quest = gdm.selectQuest;
		Set(0, gdm.UserId.ToString());
		Set(1, ((int)gdm.battleMode).ToString());
		Set(2, quest.event_id + "," + quest.world_id + "," + quest.dungeon_id + "," + quest.quest_id);
		List<string> ids = new List<string>();
		foreach (UnitData unit in gdm.battleUnits)
		{
			// Only the local user's units are stored, so a restart rebuilds the party from this
			// user's units alone.
			if (unit.userId == gdm.UserId) ids.Add(unit.uniqueId.ToString());
		}
		Set(3, string.Join(",", ids.ToArray()));
		Set(4, BattleUnitManager.Instance.waveEnemysData != null ? JsonUtility.ToJson(BattleUnitManager.Instance.waveEnemysData) : string.Empty);
		Set(5, BattleSceneManager.Instance.dropItemData != null ? JsonUtility.ToJson(BattleSceneManager.Instance.dropItemData) : string.Empty);
		// These flags are written only when true and never reset here, so they go back to reading
		// empty only after BattleSaveDataClear.
		if (gdm.battleMode == GameDataManager.BattleMode.Multi) Set(MultiKey, "true");
		if (gdm.battleMode == GameDataManager.BattleMode.Arena) Set(ArenaKey, "true");
		// The event ID goes to a key outside battleData, so BattleSaveDataClear leaves it in
		// place.
		PlayerPrefs.SetString("BattleEventId", quest.event_id.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// ターン開始時の状態を保存する (バトルログも書き出す)。開始時の保存が無いバトル (チュートリアル) は保存しない
	/// </summary>
	public void BattleDataSave()
	{
		if (!IsBattleSaveData()) return;
		BattleSceneManager bsm = BattleSceneManager.Instance;
		BattleUnitManager bum = BattleUnitManager.Instance;
		Set(6, bsm.wave.ToString());
		Set(7, bsm.turnCnt.ToString());
		Set(8, bsm.actionCnt.ToString());
		Set(9, bsm.dropGold.ToString());
		Set(10, bsm.dropExp.ToString());
		Set(11, bsm.playerDownCnt.ToString());
		Set(12, bsm.continueCnt.ToString());
		// Each call writes four keys from its start index: 14–17 for players and 49–52 for
		// enemies.
		SaveUnits(14, bum.playerUnits);
		SaveUnits(49, bum.enemyUnits);

		List<string> rot = new List<string>(), rot2 = new List<string>(), rot3 = new List<string>(), slots = new List<string>();
		foreach (BtlUnitControl e in bum.enemyUnits)
		{
			// Dead or inactive enemies store 0 in every rotation and slot list, which keeps each
			// list as long as enemyUnits.
			bool isAlive = e.isActive && !e.status.now.isDead;
			rot.Add(isAlive ? e.ai.rotIndex.ToString() : "0");
			rot2.Add(isAlive ? e.ai.rot2Step.ToString() : "0");
			rot3.Add(isAlive ? e.ai.rot3Step.ToString() : "0");
			slots.Add(isAlive && e.enemyData != null ? e.enemyData.index.ToString() : "0");
		}
		Set(53, string.Join(",", rot.ToArray()));
		Set(54, string.Join(",", rot2.ToArray()));
		Set(55, string.Join(",", rot3.ToArray()));
		List<string> cond = new List<string>();
		if (bum.nowWaveEnemy != null)
		{
			foreach (BtlEnemyData enemy in bum.nowWaveEnemy)
			{
				// 1 means alive and 0 means dead, in nowWaveEnemy order.
				cond.Add(enemy.isDead ? "0" : "1");
			}
		}
		Set(56, string.Join(",", cond.ToArray()));
		Set(57, string.Join(",", slots.ToArray()));

		List<string> items = new List<string>();
		foreach (ItemData item in GameDataManager.Instance.itemFormation.battleFormation)
		{
			items.Add(item.count.ToString());
		}
		Set(ItemKey, string.Join(",", items.ToArray()));
		PlayerPrefs.Save();
		// The battle log is written after the prefs are flushed.
		bsm.SaveBattleLogToCsv();
	}

	// HP,SP,状態効果ID,残りターンを枠ごとに保存 (効果は枠ごとに@、枠内は,)
	private void SaveUnits(int _start, List<BtlUnitControl> _units)
	{
		// Each unit adds exactly one entry to every list, so positions line up across the four
		// keys. For example, a unit with effects 3 and 5 (turns 2 and 1) followed by an inactive
		// unit gives hp "120,0", ids "3,5@" and turns "2,1@".
		List<string> hp = new List<string>(), sp = new List<string>(), ids = new List<string>(), turns = new List<string>();
		foreach (BtlUnitControl unit in _units)
		{
			List<string> id = new List<string>(), turn = new List<string>();
			if (unit.isActive && unit.status.now != null)
			{
				hp.Add(unit.status.now.hp.ToString());
				sp.Add(unit.status.now.sp.ToString());
				foreach (BtlStatusEffect se in unit.status.now.statusEffects)
				{
					id.Add(se.id.ToString());
					turn.Add(se.turn.ToString());
				}
			}
			else
			{
				hp.Add("0");
				sp.Add("0");
			}
			ids.Add(string.Join(",", id.ToArray()));
			turns.Add(string.Join(",", turn.ToArray()));
		}
		Set(_start, string.Join(",", hp.ToArray()));
		Set(_start + 1, string.Join(",", sp.ToArray()));
		Set(_start + 2, string.Join("@", ids.ToArray()));
		Set(_start + 3, string.Join("@", turns.ToArray()));
	}

	/// <summary>
	/// 保存データから再開に要る情報を戻す (クエスト、バトル種別、パーティ、出現敵、ドロップ)
	/// </summary>
	public void BattleDataRestartInit(List<string> _data)
	{
		GameDataManager gdm = GameDataManager.Instance;
		// Indices follow the layout written by BattleDataInit; int.Parse throws if a stored value
		// is not a number.
		gdm.battleMode = (GameDataManager.BattleMode)int.Parse(_data[1]);
		string[] q = _data[2].Split(',');
		gdm.selectQuest = MasterDataManager.Instance.GetQuest(int.Parse(q[0]), int.Parse(q[1]), int.Parse(q[2]), int.Parse(q[3]));
		gdm.battleUnits = new List<UnitData>();
		foreach (string id in _data[3].Split(','))
		{
			int uniqueId;
			// Empty or non-numeric IDs, as an empty key 3 yields, are skipped, and IDs with no
			// matching unit are dropped.
			if (!int.TryParse(id, out uniqueId)) continue;
			UnitData unit = gdm.userUnit.GetUnitData(uniqueId);
			if (unit != null) gdm.battleUnits.Add(unit);
		}
		BattleUnitManager.Instance.waveEnemysData = JsonUtility.FromJson<ResWaveEnemys>(_data[4]);
		BattleSceneManager bsm = BattleSceneManager.Instance;
		// An empty drop entry becomes an empty response rather than null.
		bsm.dropItemData = string.IsNullOrEmpty(_data[5]) ? new ResBattleDropItem() : JsonUtility.FromJson<ResBattleDropItem>(_data[5]);
		// TryParse leaves 0 in a counter whose stored value is empty or not a number.
		int.TryParse(_data[11], out bsm.playerDownCnt);
		int.TryParse(_data[12], out bsm.continueCnt);
		bsm.GetBattleLogToCsv();
	}

	/// <summary>
	/// 保存データがあるか
	/// </summary>
	public bool IsBattleSaveData()
	{
		return !string.IsNullOrEmpty(Get(0));
	}

	/// <summary>
	/// このユーザーの保存データがあるか
	/// </summary>
	public bool IsBattleSaveData(uint _userId)
	{
		// Compares against the stored string; a uint never formats as empty, so a missing save
		// never matches.
		return Get(0) == _userId.ToString();
	}

	/// <summary>
	/// アリーナが中断されたか
	/// </summary>
	public bool IsBattleDataToArena()
	{
		return Get(ArenaKey) == "true";
	}

	/// <summary>
	/// マルチが中断されたか
	/// </summary>
	public bool IsBattleDataToMulti()
	{
		return Get(MultiKey) == "true";
	}
}
