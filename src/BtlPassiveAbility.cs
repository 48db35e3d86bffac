/*
 * Holds one battle unit's passive abilities and fires them at battle events. SetPassiveAbility
 * looks up each id in master data, keeps it in a dictionary by id and files it into one list per
 * trigger. Each event method (HP or SP change, attack, damage, enemy down, turn end, wave start
 * and wave end) then walks only its own list. SetAlwaysPartyPassive works apart from those lists
 * and applies always-on, party-wide status changes straight to the other living units on the same
 * side. Effects leave this class as direct changes to units, as values written into a
 * BtlActionValueData or BtlActionResult for the caller, or as recovery applied to statusData. The
 * setters and most triggers read status and statusData, so assign both first.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using BattleTypes;
using PassiveTypes;

/// <summary>
/// パッシブ制御
/// </summary>
public class BtlPassiveAbility  {

	/// <summary>
	/// 状態データ
	/// </summary>
	public BtlUnitStatus status = null;

	/// <summary>
	/// ステータスデータ
	/// </summary>
	public BtlUnitStatusData statusData = null;

	/// <summary>
	/// パッシブ辞書
	/// </summary>
	public Dictionary<int, BtlPassiveAbilityData> abilities = null;

	/// <summary>
	/// ターン開始時パッシブのリスト
	/// </summary>
	private List<BtlPassiveAbilityData> startAbilities = new List<BtlPassiveAbilityData> ();

	/// <summary>
	/// ターン終了時パッシブのリスト
	/// </summary>
	private List<BtlPassiveAbilityData> endAbilities = new List<BtlPassiveAbilityData>();

	/// <summary>
	/// Wave開始時パッシブのリスト
	/// </summary>
	private List<BtlPassiveAbilityData> waveStartAbilities = new List<BtlPassiveAbilityData>();

	/// <summary>
	/// Wave終了時パッシブのリスト
	/// </summary>
	private List<BtlPassiveAbilityData> waveEndAbilities = new List<BtlPassiveAbilityData>();

	/// <summary>
	/// HP変動時パッシブのリスト
	/// </summary>
	private List<BtlPassiveAbilityData> hpChangeAbilities = new List<BtlPassiveAbilityData>();

	/// <summary>
	/// SP変動時パッシブのリスト
	/// </summary>
	private List<BtlPassiveAbilityData> spChangeAbilities = new List<BtlPassiveAbilityData>();

	/// <summary>
	/// 攻撃時パッシブのリスト
	/// </summary>
	private List<BtlPassiveAbilityData> attackAbilities = new List<BtlPassiveAbilityData>();

	/// <summary>
	/// ダメージ時パッシブのリスト
	/// </summary>
	private List<BtlPassiveAbilityData> damageAbilities = new List<BtlPassiveAbilityData>();

	/// <summary>
	/// 敵撃破時パッシブのリスト
	/// </summary>
	private List<BtlPassiveAbilityData> enemyDownAbilities = new List<BtlPassiveAbilityData>();


    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

	/// <summary>
	/// 常に発動パッシブ発動   
	/// </summary>
	/// <param name="_ids">Ids.</param>
	public void SetAlwaysPartyPassive(List<int> _ids)
	{
		// A null list leaves every unit unchanged; further down, an id of 0 marks an empty slot
		// and is skipped.
		if (_ids == null)
		{
			return;
		}
		Debug.Log( "SetAlwaysPartyPassive : " + _ids.Count + " ------------------------------------------------------");
		foreach (int id in _ids)
		{
			if (id == 0)
			{
				continue;
			}
			// Each ability is built fresh from master data and bound to this unit's statusData; it
			// is not stored in abilities, so the trigger methods never see it.
			MasterPassiveAbility.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(id);
			BtlPassiveAbilityData data = new BtlPassiveAbilityData (this.statusData, param);
			Debug.Log( "data.name " + data.name);
			Debug.Log( "data.invokeType " + data.invokeType);
			Debug.Log( "data.coverage " + data.coverage);
			// Only Always abilities with coverage 1 do anything here; any other combination is
			// built and dropped, and SetPassiveAbility handles the trigger types.
			if(data.invokeType == InvokeType.Always)
			{
				if(data.coverage == 1)
				{
					Debug.Log( "常に発動タイプで効果範囲が全体" );
					// The side is taken from the caster: a player gets the living player list and
					// an enemy gets the living enemy list.
					List<BtlUnitControl> unitCtrls = BattleUnitManager.Instance.GetActiveNoDeadPlayers();
					if (!this.status.ctrl.isPlayer)
					{
						unitCtrls = BattleUnitManager.Instance.GetActiveNoDeadEnemys();
					}
					foreach (var item in unitCtrls)
					{
						// The caster is skipped by matching index, so only the other living allies
						// are changed here.
						if (item.index == this.status.ctrl.index)
						{
							continue;
						}
						Debug.Log( item.status.now.unitData.name + "反映" );
						// 対象にステータスを反映
						for (int i = 0; i < data.statusTypes.Count; i++)
						{
							// statusTypes, valueTypes and valueList are parallel lists read at the
							// same index, so each entry i becomes one ChangeBaseStatus call on the
							// target.
							item.status.now.ChangeBaseStatus(data.statusTypes[i], data.valueTypes[i], data.valueList[i]);
						}
					}
				}
			}
		}
		Debug.Log( "---------------------------------------------------------------------------------------------");
	}

	/// <summary>
	/// パッシブ（アビリティ）をセットする
	/// </summary>
	public void SetPassiveAbility(List<int> _ids) {
		// A null list returns before abilities is created, so abilities stays null if it was never
		// set.
		if (_ids == null)
		{
			return;
		}
		Debug.Log( "SetPassiveAbility : " + _ids.Count + " ------------------------------------------------------");
		// Only the dictionary is recreated on each call; the nine trigger lists keep whatever
		// earlier calls added.
		this.abilities = new Dictionary<int, BtlPassiveAbilityData>();
		foreach (int id in _ids)
		{
			if (id == 0)
			{
				continue;
			}
			MasterPassiveAbility.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(id);
			BtlPassiveAbilityData data = new BtlPassiveAbilityData (this.statusData, param);
			// A duplicate id keeps its first entry in the dictionary, but every occurrence is
			// still filed into its trigger list below.
			if(!this.abilities.ContainsKey(id))
			{
				this.abilities.Add(id, data);
			}
			Debug.Log( "data.name " + data.name);
			// Each ability goes into at most one list, chosen by invokeType; Always and any other
			// type match no case and live only in the dictionary.
			switch (data.invokeType)
			{
				case InvokeType.TurnStart:
				Debug.Log( "ターン開始時Passive追加" );
				this.startAbilities.Add(data);
					break;
				case InvokeType.TurnEnd:
				Debug.Log( "ターン終了時Passive追加" );
				this.endAbilities.Add(data);
					break;
				case InvokeType.WaveStart:
				Debug.Log( "Wave開始時Passive追加" );
				this.waveStartAbilities.Add(data);
					break;
				case InvokeType.WaveEnd:
				Debug.Log( "Wave終了時Passive追加" );
				this.waveEndAbilities.Add(data);
					break;
				case InvokeType.HpChange:
				Debug.Log( "HP変動時Passive追加" );
				this.hpChangeAbilities.Add(data);
					break;
				case InvokeType.SpChange:
				Debug.Log( "SP変動時Passive追加" );
				this.spChangeAbilities.Add(data);
					break;
				case InvokeType.Attack:
				Debug.Log( "攻撃時Passive追加" );
				this.attackAbilities.Add(data);
					break;
				case InvokeType.Damage:
				Debug.Log( "ダメージ時Passive追加" );
				this.damageAbilities.Add(data);
					break;
				case InvokeType.EnemyDown:
				Debug.Log( "敵撃破時Passive追加" );
				this.enemyDownAbilities.Add(data);
					break;
			}
		}
		Debug.Log( "---------------------------------------------------------------------------------------------");
	}

	/// <summary>
	/// HP変動時パッシブ
	/// </summary>
	public void HpChangePassive()
	{
		// Only Status-type abilities react to HP changes; StatusPassive rechecks each one's
		// condition against the unit's current HP or SP ratio.
		foreach (var item in this.hpChangeAbilities)
		{
			if(item.type != AbilityTypes.Status)
			{
				continue;
			}
			this.StatusPassive(item);
		}
	}

	/// <summary>
	/// SP変動時パッシブ
	/// </summary>
	public void SpChangePassive()
	{
		Debug.Log( "<color=cyan>SP変動時のパッシブ</color>" + this.status.ctrl.unitData.name);
		Debug.Log( "パッシブ数 : " + this.spChangeAbilities.Count);
		// The flow is the same as in HpChangePassive, but it runs over the SP-change list.
		foreach (var item in this.spChangeAbilities)
		{
			if(item.type != AbilityTypes.Status)
			{
				continue;
			}
			this.StatusPassive(item);
		}
	}

	/// <summary>
	/// 攻撃時パッシブ
	/// </summary>
	public void AttackPassive(BtlUnitControl _target)
	{
		// Each entry's type decides which of the two effects it applies against the target; other
		// attack types such as Death and Absorption are left to their own methods.
		foreach (var item in this.attackAbilities)
		{
			if(item.type == AbilityTypes.Abnormality)
			{
				this.Abnormal(item, _target);
			}
			if(item.type == AbilityTypes.DeBuff)
			{
				this.DeBuff(item, _target);
			}
		}
	}

	/// <summary>
	/// 攻撃時の即死パッシブ　（攻撃実行時）
	/// </summary>
	public bool AttackPassiveDeath(float _tDeathResist)
	{
		Debug.Log( "<color=red>攻撃時の即死パッシブ</color>" + this.attackAbilities.Count);
		bool isDeath = false;
		// Death abilities are tried in list order, and the loop stops at the first one that passes
		// both rolls, so at most one kill is reported.
		foreach (var item in this.attackAbilities)
		{
			Debug.Log( "data.type " + item.type);
			if(item.type != AbilityTypes.Death)
			{
				continue;
			}
			// 発動率を参照して、死亡成功の場合は以下に進む
			isDeath = Random.Range(0, 100) < (int)item.otherRate;
			if(isDeath)
			{
				// 耐性を参照。成功したら、即死発動。対象が耐性持っていたら即死無効
				isDeath = Random.Range(0f,100f) > _tDeathResist;
				Debug.Log( "耐性判定 " + isDeath);
			}
			else
			{
				// A failed rate roll moves on to the next ability with isDeath still false.
				continue;
			}
			if(isDeath)
			{
				break;
			}
		}
		if(isDeath)
		{
			Debug.Log( "<color=red>即死発動!!</color>");
		}
		// With no Death abilities the loop does nothing and false is returned.
		return isDeath;
	}

	/// <summary>
	/// 敵撃破時に常に発動パッシブを反映させる
	/// </summary>
	/// <param name="_data">Data.</param>
	public void EnemyDownPassive(BtlActionValueData _data)
	{
		// The totals start at 0 and are written to _data only when they end above 0. A field
		// still at -1 is set to 0 before adding, so the sentinel is not summed into it.
		int healHp = 0;
		int healSp = 0;
		Debug.Log( "<color=lime>敵撃破時のパッシブ</color>");
		foreach (var item in this.enemyDownAbilities)
		{
			// Entries use statusType 1 for HP and 2 for SP, and valueType 1 for a flat amount and
			// 2 for a percentage of the unit's maximum; any other code is ignored.
			for (int i = 0; i < item.statusTypes.Count; i++)
			{
				Debug.Log( "data.statusTypes : " + item.statusTypes[i]);
				if(item.valueTypes[i] == 1)
				{
					if(item.statusTypes[i] == 1)
					{
						healHp += item.valueList[i];
					}
					else if(item.statusTypes[i] == 2)
					{
						healSp += item.valueList[i];
					}
				}
				else if(item.valueTypes[i] == 2)
				{
					int max = 0;
					if(item.statusTypes[i] == 1)
					{
						max = this.statusData.maxHp;
						// Percent amounts are rounded up per entry: maxHp 1234 at 5 percent gives
						// 61.7, which becomes 62.
						healHp += Mathf.CeilToInt(max * (item.valueList[i] / 100f));
					}
					else if(item.statusTypes[i] == 2)
					{
						max = this.statusData.maxSp;
						healSp += Mathf.CeilToInt(max * (item.valueList[i] / 100f));
					}
				}	
			}
		}
		Debug.Log( "Hp吸収値 : " + healHp);
		Debug.Log( "Sp吸収値 : " + healSp);
		if(healHp > 0)
		{
			if(_data.absorptionHpValue == -1)
			{
				_data.absorptionHpValue = 0;
			}
			_data.absorptionHpValue += healHp;
		}
		if(healSp > 0)
		{
			if(_data.absorptionSpValue == -1)
			{
				_data.absorptionSpValue = 0;
			}
			_data.absorptionSpValue += healSp;
		}
	}

	/// <summary>
	/// ターン開始時パッシブ
	/// </summary>
	public void TurnStartPassive()
	{

	}

	/// <summary>
	/// ターン終了時回復パッシブ
	/// </summary>
	/// <param name="_result">Result.</param>
	public void TurnEndHealPassive(BtlActionResult _result)
	{
		// Only Recovery abilities in the turn-end list count, and each healing amount is handed to
		// the result as its own entry rather than being summed.
		foreach (var item in this.endAbilities)
		{
			if(item.type != AbilityTypes.Recovery)
			{
				continue;
			}
			for (int i = 0; i < item.statusTypes.Count; i++)
			{
				Debug.Log( "data.statusTypes : " + item.statusTypes[i]);
				Debug.Log( "data.valueTypes : " + item.valueTypes[i]);
				if(item.valueTypes[i] == 1)
				{
					if(item.statusTypes[i] == 1)
					{
						_result.AddTurnEndHeal(TurnEndEffectType.HpHeal, item.valueList[i]);
					}
					else if(item.statusTypes[i] == 2)
					{
						_result.AddTurnEndHeal(TurnEndEffectType.SpHeal, item.valueList[i]);
					}
				}
				else if(item.valueTypes[i] == 2)
				{
					int max = 0;
					if(item.statusTypes[i] == 1)
					{
						max = this.statusData.maxHp;
						int healValue = Mathf.CeilToInt(max * (item.valueList[i] / 100f));
						_result.AddTurnEndHeal(TurnEndEffectType.HpHeal, healValue);
					}
					else if(item.statusTypes[i] == 2)
					{
						max = this.statusData.maxSp;
						// The percentage is taken of the unit's maximum and rounded up per entry:
						// maxSp 90 at 15 gives 13.5, which heals 14.
						int healValue = Mathf.CeilToInt(max * (item.valueList[i] / 100f));
						_result.AddTurnEndHeal(TurnEndEffectType.SpHeal, healValue);
					}
				}
				else if(item.valueTypes[i] == 3)
				{
					Debug.Log( "data.valueList[0] " + item.valueList[0]);
					Debug.Log( "data.valueList[1] " + item.valueList[1]);
					// valueType 3 rolls a percentage between valueList[0] and valueList[1], read
					// from the first two values whatever entry i is; the int Random.Range excludes
					// its upper bound, hence the +1. With 10 and 20, rnd is 10 to 20, and maxHp
					// 500 at rnd 13 heals 65.
					int rnd = Random.Range(item.valueList[0], item.valueList[1] + 1);
					Debug.Log( "per " + rnd);
					int max = 0;
					if(item.statusTypes[i] == 1)
					{
						max = this.statusData.maxHp;
						int healValue = Mathf.CeilToInt(max * (rnd / 100f));
						_result.AddTurnEndHeal(TurnEndEffectType.HpHeal, healValue);
					}
					else if(item.statusTypes[i] == 2)
					{
						max = this.statusData.maxSp;
						int healValue = Mathf.CeilToInt(max * (rnd / 100f));
						_result.AddTurnEndHeal(TurnEndEffectType.SpHeal, healValue);
					}
				}
			}
		}
	}

	/// <summary>
	/// Wave開始時にバフパッシブを反映させる
	/// </summary>
	public void WaveStartBuff()
	{
		Debug.Log( "<color=lime>---------- WaveStartBuff() " + this.status.ctrl.unitData.name + " Wave開始バフパッシブ ----------</color>");
		// Only Buff abilities in the wave-start list are applied; each of their status effect ids
		// is looked up and added in turn.
		foreach (var item in this.waveStartAbilities)
		{
			if(item.type != AbilityTypes.Buff)
			{
				continue;
			}
			foreach (var id in item.statusEffectIds)
			{
				Debug.Log( "id " + id);
				BtlStatusEffect effect = BtlStatusEffect.GetStatusEffect(id);
				Debug.Log( item.name + " data.otherType " + item.otherType);
				// otherType 0 marks the effect as overlapping, and any other value marks it as not
				// overlapping.
				if (effect != null) effect.isOverlap = (item.otherType == 0);
				if (effect == null)
				{
					Debug.Log( " effect is null ");
				}
				if(item.coverage == 1)
				{
					// Coverage 1 spreads the buff to every living unit on the caster's side,
					// including the caster itself, unlike SetAlwaysPartyPassive.
					List<BtlUnitControl> unitCtrls = BattleUnitManager.Instance.GetActiveNoDeadPlayers();
					if (!this.status.ctrl.isPlayer)
					{
						unitCtrls = BattleUnitManager.Instance.GetActiveNoDeadEnemys();
					}
					foreach (var ctrl in unitCtrls)
					{
						Debug.Log( "<color=lime>---------- " + ctrl.unitData.name + " Wave開始バフパッシブ ----------</color>");
						// The effect is fetched again for each unit and given the same overlap
						// flag, and a null result is skipped for that unit.
						effect = BtlStatusEffect.GetStatusEffect(id);
						if (effect != null) effect.isOverlap = (item.otherType == 0);
						if (effect != null)
						{
							ctrl.status.now.AddStatusEffect(effect, true);
						}						
					}
				}
				else
				{
					// Any other coverage adds the effect to this unit only.
					this.status.now.AddStatusEffect(effect, true);
				}
			}
		}
		Debug.Log( "<color=lime>-----------------------------------------------------------------------------------------</color>");
	}

	/// <summary>
	/// Wave終了時の回復パッシブ
	/// </summary>
	public void WaveEndHealPassive()
	{
		Debug.Log( "<color=lime>WaveEndHealPassive() Wave終了回復パッシブ</color>");
		// The entry rules match TurnEndHealPassive, but here the recovery is applied at once
		// through statusData.HpRecovery or SpRecovery instead of being recorded in a result.
		foreach (var item in this.waveEndAbilities)
		{
			if(item.type != AbilityTypes.Recovery)
			{
				continue;
			}
			for (int i = 0; i < item.statusTypes.Count; i++)
			{
				Debug.Log( "data.statusTypes : " + item.statusTypes[i]);
				if(item.valueTypes[i] == 1)
				{
					if(item.statusTypes[i] == 1)
					{
						statusData.HpRecovery(item.valueList[i]);
					}
					else if(item.statusTypes[i] == 2)
					{
						statusData.SpRecovery(item.valueList[i]);
					}
				}
				else if(item.valueTypes[i] == 2)
				{
					int max = 0;
					if(item.statusTypes[i] == 1)
					{
						max = this.statusData.maxHp;
						int healValue = Mathf.CeilToInt(max * (item.valueList[i] / 100f));
						statusData.HpRecovery(healValue);
					}
					else if(item.statusTypes[i] == 2)
					{
						max = this.statusData.maxSp;
						int healValue = Mathf.CeilToInt(max * (item.valueList[i] / 100f));
						statusData.SpRecovery(healValue);
					}
				}
				else if(item.valueTypes[i] == 3)
				{
					// As at turn end, the random percentage is drawn from valueList[0] to
					// valueList[1] inclusive.
					int rnd = Random.Range(item.valueList[0], item.valueList[1] + 1);
					int max = 0;
					if(item.statusTypes[i] == 1)
					{
						max = this.statusData.maxHp;
						int healValue = Mathf.CeilToInt(max * (rnd / 100f));
						statusData.HpRecovery(healValue);
					}
					else if(item.statusTypes[i] == 2)
					{
						max = this.statusData.maxSp;
						int healValue = Mathf.CeilToInt(max * (rnd / 100f));
						statusData.SpRecovery(healValue);
					}
				}
			}
		}
	}

	/// <summary>
	/// ステータス系パッシブ
	/// </summary>
	/// <param name="_data"></param>
	void StatusPassive(BtlPassiveAbilityData _data)
	{
		Debug.Log( "ステータスパッシブ " + _data.abilityId);
		// StatusPassive toggles a status ability. It adds the values when the condition holds and
		// isInvoke is false, and removes them when the condition fails and isInvoke is true, so it
		// can run after every HP or SP change.
		bool isStatus = CheckCondition(_data);
		if (isStatus)
		{
			if(!_data.isInvoke)
			{
				_data.AddStatusValue();
			}

		}
		else
		{
			if(_data.isInvoke)
			{
				_data.RemoveStatusValue();
			}
		}
	}

	/// <summary>
	/// ダメージ時パッシブによる回復
	/// </summary>
	/// <param name="_data"></param>
	public void DamageHealPassive(BtlActionValueData _data)
	{
		Debug.Log( "<color=lime>ダメージ時回復のパッシブ</color>");
		int healHp = 0;
		int healSp = 0;
		foreach (var item in this.damageAbilities)
		{
			if(item.type != AbilityTypes.Recovery)
			{
				continue;
			}
			// Each Recovery ability rolls once on otherRate before any of its entries count, and a
			// rate of 0 or less always passes.
			if(IsRate((int)item.otherRate))
			{
				for (int i = 0; i < item.statusTypes.Count; i++)
				{
					Debug.Log( "data.statusTypes : " + item.statusTypes[i]);
					if(item.valueTypes[i] == 1)
					{
						if(item.statusTypes[i] == 1)
						{
							healHp += item.valueList[i];
						}
						else if(item.statusTypes[i] == 2)
						{
							healSp += item.valueList[i];
						}
					}
					else if(item.valueTypes[i] == 2)
                    {
						int max = 0;
                        // Percent entries follow the same rule as enemy-down recovery: a share of
                        // the unit's maximum, rounded up per entry.
                        if (item.statusTypes[i] == 1)
                        {
							max = this.statusData.maxHp;
                            healHp += Mathf.CeilToInt(max * (item.valueList[i] / 100f));
                        }
                        else if (item.statusTypes[i] == 2)
                        {
							max = this.statusData.maxSp;
                            healSp += Mathf.CeilToInt(max * (item.valueList[i] / 100f));
                        }
					}	
				}
			}
		}
		Debug.Log( "Hp回復値 : " + healHp);
		Debug.Log( "Sp回復値 : " + healSp);
		// The totals are checked as in EnemyDownPassive, but the total is assigned here rather than
		// added.
		if(healHp > 0)
		{
			if(_data.healHpValue == -1)
			{
				_data.healHpValue = 0;
			}
			_data.healHpValue = healHp;
		}
		if(healSp > 0)
		{
			if(_data.healSpValue == -1)
			{
				_data.healSpValue = 0;
			}
			_data.healSpValue = healSp;
		}

	}

	/// <summary>
	/// 被ダメージUPのパッシブ
	/// </summary>
	public float MyDamageUp()
	{
		// The multiplier starts at 0, and each value v adds (v + 100) / 100. Values 20 and 30 give
		// 1.2 + 1.3 = 2.5, and with no MyDamageUp abilities the result is 0.
		float magni = 0f;
		Debug.Log( "<color=lime>被ダメージUPのパッシブ</color>" + this.damageAbilities.Count);
		foreach (var item in this.damageAbilities)
		{
			Debug.Log( "data.type : " + item.type );
			Debug.Log( "data.valueList : " + item.valueList.Count );
			if(item.type != AbilityTypes.MyDamageUp)
			{
				continue;
			}
			foreach (var value in item.valueList)
			{
				Debug.Log( "v : " + value);
				// 数値が上がる毎に加算
				magni += ((float)value + 100) / 100;
			}
		}
		Debug.Log( "magni : " + magni);
		return magni;
	}

	/// <summary>
	/// デバフ付与パッシブ
	/// </summary>
	/// <param name="_data">Data.</param>
	private void DeBuff(BtlPassiveAbilityData _data, BtlUnitControl _target)
	{
		Debug.Log( "<color=lime>デバフ付与パッシブ</color>");
		Debug.Log( "_data.type " + _data.type);
		Debug.Log( "_data.statusEffectIds " + _data.statusEffectIds.Count);
		// This repeats the type test made in AttackPassive, so the method does nothing for a
		// non-DeBuff ability.
		if(_data.type != AbilityTypes.DeBuff)
		{
			return;
		}
		List<AddStatusEffect> addEffects = new List<AddStatusEffect>();
		foreach (var id in _data.statusEffectIds)
		{
			BtlStatusEffect effect = BtlStatusEffect.GetStatusEffect(id);
			Debug.Log( "rate " + (int)_data.otherRate);
			// 付与抽選
			if(IsRate((int)_data.otherRate))
			{
				Debug.Log( "<color=lime>付与</color>");
				// Each id is rolled on its own, and a hit is applied to the target with no
				// resistance roll.
				_target.status.calc.CalcAddStatusEffectNoCheck(effect, true);
				// Applied ids are recorded with their turn count, so that they can be reported
				// together through the acting unit's actionData.
				AddStatusEffect status = new AddStatusEffect();
				status.id = id;
				status.turn = effect.turn;
				addEffects.Add(status);
			}
		}
		if (addEffects.Count > 0)
		{
			// The list is passed keyed by the target's group and index; when every roll misses,
			// nothing is recorded.
			statusData.unit.actionData.AddDicStatusEffects(_target.groupType, _target.index, addEffects);
		}
		else
		{
			Debug.Log( "ミス");
		}
	}
	/// <summary>
	/// 状態異常付与パッシブ
	/// </summary>
	/// <param name="_data">Data.</param>
	void Abnormal(BtlPassiveAbilityData _data, BtlUnitControl _target)
	{
		Debug.Log( "<color=lime>状態異常付与パッシブ</color>");
		Debug.Log( "_data.type " + _data.type);
		Debug.Log( "_data.statusEffectIds " + _data.statusEffectIds.Count);
		if(_data.type != AbilityTypes.Abnormality)
		{
			return;
		}
		List<AddStatusEffect> addEffects = new List<AddStatusEffect>();
		foreach (var id in _data.statusEffectIds)
		{
			BtlStatusEffect effect = BtlStatusEffect.GetStatusEffect(id);
			Debug.Log( "rate " + (int)_data.otherRate);
			// 付与抽選
			if(IsRate((int)_data.otherRate))
			{
				// 成功後耐性抽選
				float resist = _target.status.calc.GetAbnormalResist(effect.kind);
				Debug.Log( "resist " + (int)resist);
				// A second roll against the target's resistance to this effect kind must also
				// pass, and a resistance of 100 or more always blocks the effect.
				if(IsRateResist((int)resist))
				{
					Debug.Log( "<color=lime>付与</color>");
					_target.status.calc.CalcAddStatusEffectNoCheck(effect, true);
					AddStatusEffect status = new AddStatusEffect();
					status.id = id;
					status.turn = effect.turn;
					addEffects.Add(status);
				}
				else
				{
					Debug.Log( "<color=red>付与できなかった</color>");
				}
			}
		}
		if (addEffects.Count > 0)
		{
			// As in DeBuff, only the successful ids are recorded, keyed by the target's group and
			// index.
			statusData.unit.actionData.AddDicStatusEffects(_target.groupType, _target.index, addEffects);
		}
		else
		{
			Debug.Log( "ミス");
		}
	}

	/// <summary>
	/// 攻撃時の吸収パッシブ
	/// </summary>
	public void AbsorptionPassive(int _damage, BtlActionValueData _data)
	{
		int healHp = 0;
		int healSp = 0;
		Debug.Log( "<color=lime>攻撃時吸収系パッシブ</color>");
		// Only Absorption abilities on the attack list count, and their amounts are totalled
		// across all entries before being added to _data.
		foreach (var item in this.attackAbilities)
		{
			if(item.type != AbilityTypes.Absorption)
			{
				continue;
			}
			for (int i = 0; i < item.statusTypes.Count; i++)
			{
				if(item.valueTypes[i] == 1)
				{
					if(item.statusTypes[i] == 1)
					{
						healHp += item.valueList[i];
					}
					else if(item.statusTypes[i] == 2)
					{
						healSp += item.valueList[i];
					}
				}
				else if(item.valueTypes[i] == 2)
				{
					if(item.statusTypes[i] == 1)
					{
						Debug.Log( Mathf.CeilToInt(_damage * (item.valueList[i] / 100f)));
						Debug.Log( _damage * (item.valueList[i] / 100f));
						// A percent entry takes a share of the damage dealt, rounded up: 333
						// damage at 10 percent is 33.3, which becomes 34 HP.
						healHp += Mathf.CeilToInt(_damage * (item.valueList[i] / 100f));
					}
					else if(item.statusTypes[i] == 2)
					{
						healSp += Mathf.CeilToInt(_damage * (item.valueList[i] / 100f));
					}
				}	
			}
		}
		Debug.Log( "Hp吸収値 : " + healHp);
		Debug.Log( "Sp吸収値 : " + healSp);
		if(healHp > 0)
		{
			if(_data.absorptionHpValue == -1)
			{
				_data.absorptionHpValue = 0;
			}
			_data.absorptionHpValue += healHp;
		}
		if(healSp > 0)
		{
			if(_data.absorptionSpValue == -1)
			{
				_data.absorptionSpValue = 0;
			}
			_data.absorptionSpValue += healSp;
		}
	}

	/// <summary>
	/// 発動成功かを返す
	/// </summary>
	/// <param name="_rate"></param>
	/// <returns></returns>
	bool IsRate(int _rate)
	{
		// A rate of 0 or less counts as a success with no roll.
		if(_rate <= 0)
		{
			return true;
		}
		int rnd = Random.Range(0, 100);
		// rnd is 0 to 99 and is compared with <=, so a rate of 50 passes on 51 of 100 values, and
		// any rate of 99 or more always passes.
		return rnd <= _rate;
	}
	/// <summary>
	/// 耐性成功かを確認する
	/// </summary>
	/// <param name="_rate"></param>
	/// <returns></returns>
	bool IsRateResist(int _rate)
	{
		Debug.Log( "Rate " + _rate);
		// A resistance of 100 or more always blocks.
		if(_rate >= 100)
		{
			return false;
		}
		int rnd = Random.Range(0, 100);
		Debug.Log( "rnd " + rnd);
		// Success means the roll reached the resistance: at 30, rolls 30 to 99 pass, which is 70
		// of 100 values, and a resistance of 0 or less always passes.
		return rnd >= _rate;
	}

	/// <summary>
	/// 条件チェックを行う
	/// </summary>
	/// <param name="_data"></param>
	/// <returns></returns>
	bool CheckCondition(BtlPassiveAbilityData _data)
	{
		// conditionType 0 means the ability has no condition, so it is always active.
		if(_data.conditionType == 0)
		{
			return true;
		}
		float per = 0;
		// Type 1 compares the HP ratio and type 2 compares the SP ratio; any other type leaves per
		// at 0.
		if(_data.conditionType == 1)
		{
			per = statusData.GetHpPer();
		}
		else if(_data.conditionType == 2)
		{
			per = statusData.GetSpPer();
		}
		Debug.Log( "per " + per);
		Debug.Log( "_data.conditionValue " + _data.conditionValue);
		bool isSuccess = true;
		// conditionPoint 1 needs at least conditionValue, 2 needs at most conditionValue, 3 needs
		// a ratio of 100 or more, and any other point passes. For example, type 1, point 2 and
		// value 30 with an HP ratio of 25 succeeds.
		if(_data.conditionPoint == 1)
		{
			Debug.Log( "ConditionPoint.More");
			isSuccess = (per >= _data.conditionValue);
		}
		else if(_data.conditionPoint == 2)
		{
			Debug.Log( "ConditionPoint.Less");
			isSuccess = (per <= _data.conditionValue);
		}
		else if(_data.conditionPoint == 3)
		{
			Debug.Log( "ConditionPoint.Max");
			isSuccess = (per >= 100f);
		}
		if(isSuccess)
		{
			Debug.Log( "CheckCondition : " + isSuccess);
		}
		return isSuccess;
	}
}
