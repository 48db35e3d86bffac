/*
 * Computes and plays one unit's action. The Result* methods and UseItem work on the calc copy of
 * the status: they roll hits, damage, healing and effects, apply them to calc, and record each
 * outcome in actionData under a "group_index" key. The coroutines later read those records back,
 * find each target by its key and pass every stored value to the target's Damage or ItemAction.
 * Results must therefore be computed before the action plays. Each played action ends in
 * ActionEnd, which runs actionEndCallback once and marks the unit done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BattleTypes;

/// <summary>
/// ユニットの行動。Result* は行動結果を計算用ステータス(calc)で求めて行動データに積み、
/// 残りは計算済みの結果を演出しながら現在のステータスへ反映する
/// </summary>
public class BtlUnitAction : MonoBehaviour
{
	/// <summary> 行動終了時に一度だけ呼ぶ </summary>
	public System.Action actionEndCallback;

	/// <summary>
	/// A percentage added to the attacker's critical stat: critical 10 gives a 15% chance on a
	/// normal attack.
	/// </summary>
	private const float CriticalRatio = 5f;		// 基本クリティカル率(%)
	private const float CriticalMagni = 2.5f;	// クリティカル倍率 (BtlUnitControl.criticalMagni)
	/// <summary>
	/// Applied when ResultGuard has set the target's calc isGuard.
	/// </summary>
	private const float GuardMagni = 0.5f;		// 防御時の被ダメージ倍率

	private BtlUnitControl _ctrl;
	private BtlUnitControl ctrl
	{
		get
		{
			// Looked up once in the parent objects and then cached.
			if (_ctrl == null) _ctrl = GetComponentInParent<BtlUnitControl>();
			return _ctrl;
		}
	}

	#region 演出
	/// <summary>
	/// 通常攻撃の演出を攻撃コールバックに設定する
	/// </summary>
	public void SetActionCallback()
	{
		// The attack plays only when the unit's attack callback fires.
		ctrl.SetAttackCallback(() => StartCoroutine(IE_Attack()));
	}

	/// <summary>
	/// 待機状態へ
	/// </summary>
	public void SetIdle()
	{
		// A unit without a model or animator is left as it is.
		if (ctrl.model == null || ctrl.anim == null || ctrl.anim.anim == null) return;
		ctrl.ResetAngle();
		ctrl.anim.Idle();
	}

	/// <summary>
	/// 行動終了
	/// </summary>
	public void ActionEnd()
	{
		if (actionEndCallback != null)
		{
			// The callback is cleared before it runs, so it fires once per assignment, and a
			// callback assigned inside cb is kept.
			System.Action cb = actionEndCallback;
			actionEndCallback = null;
			cb();
		}
		// Dead units keep their pose; isActionEnd is set last, after the callback.
		if (!ctrl.status.now.isDead) SetIdle();
		ctrl.isActionEnd = true;
	}

	/// <summary>
	/// 遠距離スキルの動作
	/// </summary>
	public void DistantSkill()
	{
		// The unit turns to face the target only when it is another unit with a model.
		if (ctrl.targetCtrl != null && ctrl.targetCtrl != ctrl && ctrl.targetCtrl.model != null) ctrl.LookAtTarget();
		ctrl.anim.SkillAttack();
	}

	/// <summary>
	/// 混乱による味方への攻撃
	/// </summary>
	public void FriendlyFire()
	{
		StartCoroutine(IE_Attack());
	}

	/// <summary>
	/// 防御
	/// </summary>
	public void Guard()
	{
		// Guard plays no animation here; it only waits 0.3 seconds and then ends.
		StartCoroutine(IE_Wait(0.3f));
	}

	/// <summary>
	/// アイテム使用
	/// </summary>
	public void Item()
	{
		StartCoroutine(IE_Item());
	}

	private IEnumerator IE_Wait(float _time)
	{
		yield return new WaitForSeconds(_time);
		ActionEnd();
	}

	// 通常攻撃: 攻撃動作 → ヒット → 終了
	private IEnumerator IE_Attack()
	{
		BtlUnitControl unit = ctrl;
		BtlActionData data = unit.actionData;
		unit.anim.DistantAttack();
		// Waits the unit's distant time, but at least 0.3 seconds, before the hit lands.
		yield return new WaitForSeconds(Mathf.Max(unit.distanttime, 0.3f));
		BtlUnitControl target = BattleUnitManager.Instance.GetBtlUnitControl(data.groupType, data.groupIndex);
		// Every value stored for the target is applied in order; a target that isn't found, or has
		// no record, takes nothing.
		if (target != null && data.dicValueData.ContainsKey(Key(target)))
		{
			foreach (BtlActionValueData v in data.dicValueData[Key(target)])
			{
				target.Damage(unit.actionResult, data, v);
			}
		}
		yield return new WaitForSeconds(0.5f);
		ActionEnd();
	}

	// アイテム: 使用動作 → 対象ごとに効果反映 → 終了
	private IEnumerator IE_Item()
	{
		BtlUnitControl unit = ctrl;
		BtlActionData data = unit.actionData;
		MasterBattleItem.Param item = MasterDataManager.Instance.GetItem(data.itemId);
		if (item == null)
		{
			ActionEnd();
			yield break;
		}
		BattleUIManager.Instance.ShowSkillName(item.name);
		unit.anim.Item();
		yield return new WaitForSeconds(0.5f);
		BattleCameraManager.Instance.SetMemberViewPosition(data.groupType);
		// Each key is parsed back into a group and an index, so "1_2" means player unit 2; the key
		// list is copied before the loop.
		foreach (string key in new List<string>(data.dicValueData.Keys))
		{
			string[] k = key.Split('_');
			BtlUnitControl target = BattleUnitManager.Instance.GetBtlUnitControl((GroupType)int.Parse(k[0]), int.Parse(k[1]));
			if (target == null) continue;
			if (!string.IsNullOrEmpty(item.effect_names))
			{
				// Each comma-separated effect name spawns at the target's feet, and empty entries
				// are skipped.
				foreach (string name in item.effect_names.Split(','))
				{
					if (name != string.Empty) BattleEffectManager.Instance.CreateEffect(name, target.GetFootPos());
				}
			}
			foreach (BtlActionValueData v in data.dicValueData[key])
			{
				target.ItemAction(item, unit.actionResult, data, v);
			}
		}
		yield return new WaitForSeconds(1f);
		BattleUIManager.Instance.CloseSkillName();
		ActionEnd();
	}
	#endregion

	#region 行動結果の計算
	/// <summary>
	/// 通常攻撃の結果
	/// </summary>
	public void ResultNormalAttack()
	{
		BtlUnitControl unit = ctrl;
		// With no valid target, no record is made at all.
		if (!unit.CheckTarget(unit.targetCtrl)) return;
		BtlUnitControl target = unit.targetCtrl;
		BtlUnitStatusData a = unit.status.calc;
		BtlUnitStatusData t = target.status.calc;
		// The index is written back because CheckTarget may have switched targetCtrl to another
		// unit.
		unit.actionData.groupIndex = target.index;

		// Half the defense is subtracted, but the result never drops below 10% of power: power 100
		// with defense 50 gives 75, and with defense 300 it gives 10.
		float power = Mathf.Max(a.power - t.defense * 0.5f, a.power * 0.1f);
		BtlActionValueData v = CalcDamage(unit, target, power, a.GetElement(), t.attackResist, false);
		if (!v.isMiss)
		{
			a.passive.AttackPassive(target);
			// On a hit, a passive may kill the target outright unless it is already dead, which
			// sets calc HP to 0.
			if (!t.isDead && a.passive.AttackPassiveDeath(t.deathResist))
			{
				v.isDeath = true;
				t.hp = 0;
				t.isDead = true;
			}
		}
		unit.actionData.SetActionData(Key(target), v);
	}

	/// <summary>
	/// 防御の結果 (このターンの計算では被ダメージが減る)
	/// </summary>
	public void ResultGuard()
	{
		ctrl.status.calc.isGuard = true;
	}

	/// <summary>
	/// スキルの結果
	/// </summary>
	public void ResultSkill()
	{
		BtlUnitControl unit = ctrl;
		BtlActionData data = unit.actionData;
		// The battle skill table is checked first, then the master data.
		MasterSkill.Param skill = BattleSkillManager.Instance.skills.ContainsKey(data.skillId)
			? BattleSkillManager.Instance.skills[data.skillId] : MasterDataManager.Instance.GetSkill(data.skillId);
		if (skill == null) return;
		BtlUnitStatusData a = unit.status.calc;
		// SP is spent in calc before targets are checked, so it is spent even when no target is
		// found.
		a.DamageSp(skill.need_sp);

		SkillTypes.Type type = (SkillTypes.Type)skill.type;
		bool isRevive = type == SkillTypes.Type.Resuscitation;
		List<BtlUnitControl> targets = GetTargets(unit, data, (SkillTypes.Bouns)skill.bounds == SkillTypes.Bouns.Mine, isRevive);
		if (targets.Count <= 0) return;

		// Scapegoat only marks its targets; CalcDamage later clears the mark and skips that hit's
		// HP loss.
		if (type == SkillTypes.Type.Scapegoat)
		{
			foreach (BtlUnitControl t in targets) t.status.calc.isScapegoat = true;
			return;
		}

		int hitCount = 1;
		// Only the first field counts, so "3,5" gives 3. A failed parse leaves 0, which is raised
		// to 1.
		if (!string.IsNullOrEmpty(skill.hit_count)) int.TryParse(skill.hit_count.Split(',')[0], out hitCount);
		if (hitCount < 1) hitCount = 1;

		switch (type)
		{
			case SkillTypes.Type.Attack:
			case SkillTypes.Type.Absorption:
			case SkillTypes.Type.AttackAbsorption:
				bool isRandom = skill.bounds == 6;
				// Random bounds (6) roll hitCount hits among living targets. Otherwise targets are
				// hit in turn: 2 hits on 3 targets gives 6 hits in the order 0, 1, 2, 0, 1, 2,
				// skipping any target already dead.
				int hits = isRandom ? hitCount : hitCount * targets.Count;
				for (int i = 0; i < hits; i++)
				{
					List<BtlUnitControl> alive = targets.FindAll(c => !c.status.calc.isDead);
					if (alive.Count <= 0) break;
					BtlUnitControl t = isRandom ? alive[Random.Range(0, alive.Count)] : targets[i % targets.Count];
					if (t.status.calc.isDead) continue;
					BtlActionValueData v = CalcDamage(unit, t, SkillDamage(skill, a, t.status.calc), skill.element_attribute, SkillResist(skill, t.status.calc), true);
					// Absorption types return the whole HP damage to the attacker, on top of any
					// absorption CalcDamage applied.
					if (type != SkillTypes.Type.Attack && v.valueHp > 0)
					{
						v.absorptionHpValue = v.valueHp;
						a.HpRecovery(v.valueHp);
					}
					data.SetActionData(Key(t), v);
					// Effects are rolled only on hits, with the target's resistance check.
					if (!v.isMiss) AddSkillEffects(skill.status_effect_ids, t, false);
				}
				break;

			default:
				foreach (BtlUnitControl t in targets)
				{
					BtlUnitStatusData ts = t.status.calc;
					BtlActionValueData v = new BtlActionValueData();
					if (isRevive)
					{
						// A revive skips living targets, and they get no record.
						if (!ts.isDead) continue;
						v.valueHp = ts.Resuscitation(skill.value_type, skill.value, 100f);
					}
					else if (type == SkillTypes.Type.Heal || type == SkillTypes.Type.HpAbnormalHeal)
					{
						v.valueHp = HealValue(skill.value_type, SkillPower(skill, a), ts.maxHp, skill.value_range);
						ts.HpRecovery(v.valueHp);
					}
					if (type == SkillTypes.Type.AbnormalHeal || type == SkillTypes.Type.HpAbnormalHeal || type == SkillTypes.Type.Cleer)
					{
						// Marked a miss when nothing was removed; Cleer removes every effect,
						// while the other two types remove only abnormal ones.
						v.isMiss = !RemoveEffects(data, t, type == SkillTypes.Type.Cleer);
					}
					data.SetActionData(Key(t), v);
					// Revive, buff and heal skills add their effects without the resistance check.
					AddSkillEffects(skill.status_effect_ids, t, isRevive || type == SkillTypes.Type.Buff || type == SkillTypes.Type.Heal);
				}
				break;
		}
	}

	/// <summary>
	/// アイテム使用の結果
	/// </summary>
	public void UseItem()
	{
		BtlUnitControl unit = ctrl;
		BtlActionData data = unit.actionData;
		MasterBattleItem.Param item = MasterDataManager.Instance.GetItem(data.itemId);
		if (item == null) return;
		SkillTypes.Type type = (SkillTypes.Type)item.effect_type;
		bool isRevive = type == SkillTypes.Type.Resuscitation;
		// Items never target only the user.
		foreach (BtlUnitControl t in GetTargets(unit, data, false, isRevive))
		{
			BtlUnitStatusData ts = t.status.calc;
			BtlActionValueData v = new BtlActionValueData();
			switch (type)
			{
				case SkillTypes.Type.Attack:
					// Item attacks use the raw value as power with no extra resistance; because
					// they count as skills, they never miss or crit.
					v = CalcDamage(unit, t, item.value, item.element_attribute, 0f, true);
					break;
				case SkillTypes.Type.Heal:
					v.valueHp = HealValue(item.value_type, item.value, ts.maxHp, 0);
					ts.HpRecovery(v.valueHp);
					break;
				case SkillTypes.Type.Resuscitation:
					if (!ts.isDead) continue;
					v.valueHp = ts.Resuscitation(item.value_type, item.value, 100f);
					break;
			}
			data.SetActionData(Key(t), v);
			// Every item type except DeBuff and Attack adds its effects without the resistance
			// check.
			if (!v.isMiss) AddSkillEffects(item.status_effect_ids, t, type != SkillTypes.Type.DeBuff && type != SkillTypes.Type.Attack);
		}
	}

	// 行動対象 (単体・全体)。単体の対象が倒れていれば選び直す
	private List<BtlUnitControl> GetTargets(BtlUnitControl _unit, BtlActionData _data, bool _isMine, bool _isRevive)
	{
		List<BtlUnitControl> list = new List<BtlUnitControl>();
		if (_isMine)
		{
			list.Add(_unit);
		}
		else if (_data.groupIndex < 0)
		{
			// A negative groupIndex means the whole group: every active unit whose calc dead state
			// matches _isRevive.
			List<BtlUnitControl> group = (_data.groupType == GroupType.Player) ? BattleUnitManager.Instance.playerUnits : BattleUnitManager.Instance.enemyUnits;
			foreach (BtlUnitControl c in group)
			{
				if (c.isActive && c.status.calc.isDead == _isRevive) list.Add(c);
			}
		}
		else
		{
			BtlUnitControl target = BattleUnitManager.Instance.GetBtlUnitControl(_data.groupType, _data.groupIndex);
			// A revive target is taken as given, alive or not; the caller skips living units.
			if (_isRevive)
			{
				if (target != null) list.Add(target);
			}
			else if (_unit.CheckTarget(target))
			{
				// CheckTarget may redirect to another unit, so targetCtrl is used and its index
				// written back.
				list.Add(_unit.targetCtrl);
				_data.groupIndex = _unit.targetCtrl.index;
			}
		}
		return list;
	}

	// スキルの威力 (物理は攻撃力、魔法は魔力に倍率をかける)
	private float SkillPower(MasterSkill.Param _skill, BtlUnitStatusData _a)
	{
		float stat = _skill.base_magic_type > 0 ? _a.intelligence : _a.power;
		float magni = _skill.spell_magnification > 0 ? _skill.spell_magnification : 1f;
		// value 50, power 100, multiplier 1.5 and plus 10 give 210; a positive max_value clamps
		// the result to min_value through max_value.
		float power = _skill.value + stat * magni + _skill.plus_value;
		if (_skill.max_value > 0) power = Mathf.Clamp(power, _skill.min_value, _skill.max_value);
		return power;
	}

	// スキルのダメージ元 (防御・魔力で軽減)
	private float SkillDamage(MasterSkill.Param _skill, BtlUnitStatusData _a, BtlUnitStatusData _t)
	{
		float power = SkillPower(_skill, _a);
		// Magic skills are reduced by a quarter of the target's intelligence and other skills by
		// half its defense, but the result never drops below 10% of power.
		float guard = _skill.base_magic_type > 0 ? _t.intelligence * 0.25f : _t.defense * 0.5f;
		// Integer Random.Range excludes its upper bound, so a range of 5 adds between -5 and 5.
		if (_skill.value_range > 0) power += Random.Range(-_skill.value_range, _skill.value_range + 1);
		return Mathf.Max(power - guard, power * 0.1f);
	}

	// スキル種別ごとの耐性(%)
	private float SkillResist(MasterSkill.Param _skill, BtlUnitStatusData _t)
	{
		// base_skill_type 2 uses bless resistance; otherwise the magic type picks spell or attack
		// resistance.
		if (_skill.base_skill_type == 2) return _t.blessResist;
		return _skill.base_magic_type > 0 ? _t.spellResist : _t.attackResist;
	}

	// 回復量 (割合なら最大値から)
	private int HealValue(int _valueType, float _power, int _max, int _range)
	{
		// Power is floored, then GetValue on the user's calc status turns it into an HP amount.
		return ctrl.status.calc.GetValue(_valueType, Mathf.FloorToInt(_power), _max, _range);
	}

	/// <summary>
	/// ダメージを計算して計算用ステータスに反映する (命中・種族・サイズ・属性・耐性・クリティカル・防御・吸収)
	/// </summary>
	private BtlActionValueData CalcDamage(BtlUnitControl _attacker, BtlUnitControl _target, float _power, int _element, float _resist, bool _isSkill)
	{
		BtlUnitStatusData a = _attacker.status.calc;
		BtlUnitStatusData t = _target.status.calc;
		BtlActionValueData v = new BtlActionValueData();
		// Only normal attacks can miss: accuracy 95 against avoidance 10 hits when a 0 to 100 roll
		// falls below 85.
		if (!_isSkill && Random.Range(0f, 100f) >= a.accuracy - t.avoidance)
		{
			v.isMiss = true;
			return v;
		}
		float damage = _power * a.GetTribeMagni(t.tribe) * a.GetUnitSizeMagni(t.sizeType);
		// Positive net resistance lowers damage and sets isResist; negative net resistance raises
		// it and sets isWeak, so -20 multiplies damage by 1.2.
		float elementResist = t.GetResistCorrectionValue(_element) - a.GetResistCutValue(_element);
		v.isWeak = elementResist < 0f;
		v.isResist = elementResist > 0f;
		damage *= (100f - elementResist) / 100f;
		// For example, 100 after tribe and size becomes 120 when weak at -20, 108 with _resist 10
		// and 54 under guard; it then varies by ±5% and is floored, with a minimum of 1.
		damage *= (100f - _resist) / 100f;
		float up = t.passive.MyDamageUp();
		if (up > 0f) damage *= up;
		if (a.HasStatusEffect(BtlStatusEffect.Kind.DamageDouble)) damage *= 2f;
		if (!_isSkill && Random.Range(0f, 100f) < CriticalRatio + a.critical)
		{
			v.isCritical = true;
			damage *= CriticalMagni;
		}
		if (t.isGuard) damage *= GuardMagni;
		damage *= Random.Range(0.95f, 1.05f);
		int value = Mathf.Max(1, Mathf.FloorToInt(damage));
		v.valueHp = value;

		float abHp = _isSkill ? a.skillAbsorptionHp : a.attackAbsorptionHp;
		float abSp = _isSkill ? a.skillAbsorptionSp : a.attackAbsorptionSp;
		// Rounded up, so 54 damage with 10% HP absorption returns 6.
		if (abHp > 0f) v.absorptionHpValue = Mathf.CeilToInt(value * abHp / 100f);
		if (abSp > 0f) v.absorptionSpValue = Mathf.CeilToInt(value * abSp / 100f);
		a.passive.AbsorptionPassive(value, v);

		// A scapegoat target loses no HP on this hit, but the attacker still absorbs.
		if (t.isScapegoat)
		{
			t.isScapegoat = false;
		}
		else
		{
			// A kill triggers the attacker's enemy-down passive; a survivor's damage-heal passive
			// may restore its HP or SP.
			v.isDeath = t.DamageHp(value);
			if (v.isDeath)
			{
				a.passive.EnemyDownPassive(v);
			}
			else
			{
				t.passive.DamageHealPassive(v);
				if (v.healHpValue > 0) t.HpRecovery(v.healHpValue);
				if (v.healSpValue > 0) t.SpRecovery(v.healSpValue);
			}
		}
		if (v.absorptionHpValue > 0) a.HpRecovery(v.absorptionHpValue);
		if (v.absorptionSpValue > 0) a.SpRecovery(v.absorptionSpValue);
		return v;
	}

	// スキル・アイテムのステータス効果を付与判定して行動データと計算用ステータスへ
	private void AddSkillEffects(string _ids, BtlUnitControl _target, bool _isNoCheck)
	{
		if (string.IsNullOrEmpty(_ids)) return;
		BtlUnitStatusData ts = _target.status.calc;
		foreach (string s in _ids.Split(','))
		{
			int id;
			// Entries that don't parse, aren't positive or aren't in the master data are skipped.
			if (!int.TryParse(s, out id) || id <= 0) continue;
			if (MasterDataManager.Instance.GetStatusEffect(id) == null) continue;
			BtlStatusEffect se = BtlStatusEffect.GetStatusEffect(id);
			if (!_isNoCheck && !ts.CheckAddStatusEffect(se)) continue;
			ctrl.actionData.AddDicStatusEffects(_target.groupType, _target.index, se.id, se.turn);
			// A death effect sets calc HP to 0 and marks the unit dead; a resuscitation effect is
			// only recorded.
			if (se.kind == BtlStatusEffect.Kind.Deth)
			{
				ts.hp = 0;
				ts.isDead = true;
			}
			else if (se.kind != BtlStatusEffect.Kind.Resuscitation)
			{
				ts.CalcAddStatusEffectNoCheck(se);
			}
		}
	}

	// 状態異常(_isAll なら全効果)を解除して行動データに記録する。解除できたら true
	private bool RemoveEffects(BtlActionData _data, BtlUnitControl _target, bool _isAll)
	{
		BtlUnitStatusData ts = _target.status.calc;
		// The effects are collected first because removing by kind changes the list; each
		// collected effect's whole kind is removed.
		List<BtlStatusEffect> removes = ts.statusEffects.FindAll(se => _isAll || ts.IsAbnormal(se.kind));
		foreach (BtlStatusEffect se in removes)
		{
			_data.RemoveDicStatusEffects(_target.groupType, _target.index, se.id);
			ts.RemoveStatusEffectKindAll(se.kind);
		}
		return removes.Count > 0;
	}

	/// <summary>
	/// Builds a "group_index" string, so player unit 2 gives "1_2"; IE_Item splits it back into its
	/// two parts.
	/// </summary>
	private static string Key(BtlUnitControl _unit)
	{
		return (int)_unit.groupType + "_" + _unit.index;
	}
	#endregion
}
