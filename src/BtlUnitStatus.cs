/*
 * Keeps a battle unit's status in two copies: `now`, which the screen shows, and `calc`, on which
 * action results are worked out ahead of display. `Initialize` builds `now` from the parent
 * `BtlUnitControl` and copies it into `calc`, and `UpdateCalcStatus` re-copies it later. At turn
 * end, `CalcSustainability` adds poison, regeneration and passive heals to `ctrl.actionResult` and
 * applies them to `calc` at once. `InvokeSustainability` then reads that same result's
 * `dicEndDamage` and `dicEndHeal`, plays them onto `now` and sets `isNextTurnOk`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BattleTypes;

/// <summary>
/// バトルユニットのステータス。now が表示中の値、calc が行動結果計算用の値 (ターン開始時に now から写す)
/// </summary>
public class BtlUnitStatus : MonoBehaviour
{
	public BtlUnitStatusData now;
	public BtlUnitStatusData calc;

	/// <summary> 能力段階1・2の変化率(%) </summary>
	public float Stage1Magni = 30f;
	/// <summary>
	/// Defaults for the stage change rates, kept unless `Initialize` finds usable master constants.
	/// </summary>
	public float Stage2Magni = 50f;

	/// <summary> 付与中のステータス効果 (保存用文字列) </summary>
	public string inEffect = string.Empty;

	public string characterName;

	private BtlUnitControl _ctrl;

	/// <summary>
	/// このステータスを持つユニット
	/// </summary>
	public BtlUnitControl ctrl
	{
		get
		{
			// The parent lookup runs on first use and is cached; while no `BtlUnitControl` is
			// found it is retried on every access.
			if (_ctrl == null) _ctrl = GetComponentInParent<BtlUnitControl>();
			return _ctrl;
		}
	}

	/// <summary>
	/// ユニットデータから初期化
	/// </summary>
	public void Initialize()
	{
		MasterConstants mc = MasterDataManager.Instance.master_constants;
		// Only the first constants row is read, and only when its `one_stage_value` is positive;
		// `two_stage_value` is then taken as it is, even if zero.
		if (mc != null && mc.param.Count > 0 && mc.param[0].one_stage_value > 0)
		{
			Stage1Magni = mc.param[0].one_stage_value;
			Stage2Magni = mc.param[0].two_stage_value;
		}
		inEffect = string.Empty;
		now = new BtlUnitStatusData(ctrl);
		calc = new BtlUnitStatusData();
		// `calc` starts equal to `now`, so checks made before the first `UpdateCalcStatus` see the
		// same values.
		calc.Copy(now);
		// Stored here because `GetDesc` prefixes every description with it.
		characterName = ctrl.unitData.name;
	}

	/// <summary>
	/// 計算用ステータスを現在の値に合わせる
	/// </summary>
	public void UpdateCalcStatus()
	{
		calc.Copy(now);
	}

	/// <summary>
	/// 行動を選べない状態異常か (睡眠・混乱)
	/// </summary>
	public bool CheckNowAbnormal()
	{
		// Reads `now`, not `calc`, unlike the other checks in this class.
		return now.HasStatusEffect(BtlStatusEffect.Kind.Sleep) || now.HasStatusEffect(BtlStatusEffect.Kind.Fog);
	}

	/// <summary>
	/// 行動を止める状態異常を判定して行動結果に記録する。止まるなら true
	/// </summary>
	public bool CheckCalcAbnormal(BtlActionResult _result)
	{
		// A dead unit returns false and leaves every flag on `_result` as it was.
		if (calc.isDead)
		{
			return false;
		}
		// Only the first kind found is judged: a unit both asleep and paralysed sets just
		// `isSleepActionEnd`; sleep always stops, while paralysis and fog are rolled.
		if (calc.HasStatusEffect(BtlStatusEffect.Kind.Sleep))
		{
			_result.isSleepActionEnd = true;
		}
		else if (calc.HasStatusEffect(BtlStatusEffect.Kind.Paralysis))
		{
			_result.isParalysisActionEnd = calc.Probability(GetAbnormalRate(BtlStatusEffect.Kind.Paralysis));
		}
		else if (calc.HasStatusEffect(BtlStatusEffect.Kind.Fog))
		{
			_result.isFogActionEnd = calc.Probability(GetAbnormalRate(BtlStatusEffect.Kind.Fog));
		}
		// Flags already true on `_result` before the call also make this true.
		return _result.isSleepActionEnd || _result.isParalysisActionEnd || _result.isFogActionEnd;
	}

	// 状態異常で行動が止まる確率 (効果値、無ければ50%)
	private float GetAbnormalRate(BtlStatusEffect.Kind _kind)
	{
		BtlStatusEffect se = calc.GetBtlStatusEffect(_kind);
		// An effect value of 30 gives 30%; a missing effect or a value of 0 or less gives 50%.
		return (se != null && se.value > 0) ? se.value : 50f;
	}

	/// <summary>
	/// 計算上沈黙しているか
	/// </summary>
	public bool IsCalcSilence()
	{
		return calc.HasStatusEffect(BtlStatusEffect.Kind.Silence);
	}

	/// <summary>
	/// 判定なしで現在のステータスに効果を付ける
	/// </summary>
	public void AddNowStatusEffectNoCheck(List<BtlStatusEffect> _list)
	{
		now.AddStatusEffectsNoCheck(_list);
	}

	/// <summary>
	/// 効果の説明文 (バトル中の説明表示用)
	/// </summary>
	public string GetDesc(BtlStatusEffect _effect)
	{
		if (_effect == null || string.IsNullOrEmpty(_effect.detail))
		{
			return string.Empty;
		}
		// For a unit named A and detail B, this returns "A : B".
		return characterName + " : " + _effect.detail;
	}

	/// <summary>
	/// ターン終了時の持続効果 (毒・リジェネ・ターン終了回復パッシブ) を計算して行動結果に積む
	/// </summary>
	public void CalcSustainability()
	{
		BtlActionResult result = ctrl.actionResult;
		if (result == null || calc.isDead)
		{
			return;
		}
		foreach (BtlStatusEffect se in calc.statusEffects)
		{
			// The effect value is truncated to an int, so 2.9 is used as 2.
			int value = (int)se.value;
			switch (se.kind)
			{
				case BtlStatusEffect.Kind.Poison:
					// Ratio poison takes a rate of max HP, while other poison passes -1 as the
					// value type; any result of 0 or less becomes 1 damage. The damage is stored
					// under the `HpHeal` key of the damage side.
					int damage = calc.GetValue(se.valueType == BtlStatusEffect.vType.Ratio ? (int)SkillTypes.ValueType.Rate : -1, value, calc.maxHp);
					if (damage <= 0) damage = 1;
					result.AddTurnEndDamage(TurnEndEffectType.HpHeal, damage);
					break;
				case BtlStatusEffect.Kind.RecoveryHp:
					result.AddTurnEndHeal(TurnEndEffectType.HpHeal, value);
					break;
				case BtlStatusEffect.Kind.HealHp:
					result.AddTurnEndHeal(TurnEndEffectType.HpHeal, calc.GetValue((int)SkillTypes.ValueType.Rate, value, calc.maxHp));
					break;
				case BtlStatusEffect.Kind.RecoverySp:
					result.AddTurnEndHeal(TurnEndEffectType.SpHeal, value);
					break;
				case BtlStatusEffect.Kind.HealSp:
					result.AddTurnEndHeal(TurnEndEffectType.SpHeal, calc.GetValue((int)SkillTypes.ValueType.Rate, value, calc.maxSp));
					break;
			}
		}
		// Passive turn-end heals are added after the effects, before anything is applied to
		// `calc`.
		calc.passive.TurnEndHealPassive(result);

		// 計算用ステータスにも反映
		int key;
		key = (int)TurnEndEffectType.HpHeal;
		// Damage goes first, and the HP heal is skipped if that damage left `calc` dead; the SP
		// heal is not checked for death.
		if (result.dicEndDamage.ContainsKey(key)) calc.DamageHp(result.dicEndDamage[key]);
		if (!calc.isDead && result.dicEndHeal.ContainsKey(key)) calc.HpRecovery(result.dicEndHeal[key]);
		key = (int)TurnEndEffectType.SpHeal;
		if (result.dicEndHeal.ContainsKey(key)) calc.SpRecovery(result.dicEndHeal[key]);
	}

	/// <summary>
	/// ターン終了時の持続効果があるか
	/// </summary>
	public bool CheckInvokeSustain()
	{
		BtlActionResult result = ctrl.actionResult;
		return result != null && (result.dicEndHeal.Count > 0 || result.dicEndDamage.Count > 0);
	}

	/// <summary>
	/// ターン終了時の持続効果を表示して現在のステータスへ反映する。終わると isNextTurnOk
	/// </summary>
	public IEnumerator InvokeSustainability()
	{
		BtlUnitControl unit = ctrl;
		BtlActionResult result = unit.actionResult;
		// A unit already dead on `now` shows nothing, but still gets `isNextTurnOk`.
		if (result != null && !now.isDead)
		{
			int hp = (int)TurnEndEffectType.HpHeal;
			int sp = (int)TurnEndEffectType.SpHeal;
			if (result.dicEndDamage.ContainsKey(hp))
			{
				int damage = result.dicEndDamage[hp];
				unit.damageLblCtrl.ShowPopDamage(damage, false, false, false, false);
				now.DamageHp(damage);
				unit.anim.Damage();
				// Only damage waits half a second here, letting the hit animation play before the
				// heals.
				yield return new WaitForSeconds(0.5f);
			}
			if (!now.isDead && result.dicEndHeal.ContainsKey(hp))
			{
				unit.damageLblCtrl.ShowPopRecovery(result.dicEndHeal[hp], 1);
				now.HpRecovery(result.dicEndHeal[hp]);
				unit.statusWindowEffectName = "eui19";
			}
			if (!now.isDead && result.dicEndHeal.ContainsKey(sp))
			{
				unit.damageLblCtrl.ShowPopRecovery(result.dicEndHeal[sp], 2);
				now.SpRecovery(result.dicEndHeal[sp]);
				// When both heals apply, the SP effect name replaces the HP one.
				unit.statusWindowEffectName = "eui20";
			}
			if (unit.isPlayer)
			{
				BattleUIManager.Instance.playerStatus.ActionEffect(unit);
				BattleUIManager.Instance.UpdatePlayerStatus(unit);
			}
			// Death is checked once, after all changes to `now`.
			unit.CheckDeath();
			// The result's dictionaries are not cleared here, so this waits again whenever any
			// entry was shown.
			if (CheckInvokeSustain()) yield return new WaitForSeconds(0.5f);
		}
		unit.isNextTurnOk = true;
	}
}
