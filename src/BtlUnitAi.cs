/*
 * Chooses what a battle unit does on its turn. ConstructAi must run first. It loads the unit's AI
 * master data, builds an original and an optional migrated action list, installs skill-check
 * callbacks by AI level, and installs a list-building and drawing callback pair by order type.
 * Each GetAction call may then switch action sets on HP or SP conditions, rebuild the lottery
 * list, draw a candidate, pick a target weighted by hate, let the gunbit check override the
 * choice, and run Ai. Ai vets the candidate through the matching callback and redraws or forces a
 * fallback when it is refused. The rotation counters and the resistance memory persist on the
 * component between turns.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 敵のAI管理
/// </summary>
public class BtlUnitAi : MonoBehaviour
{
    #region variable
	/// <summary>
	/// Values 0–4 and 5–9 pair up. ConstructAi wires each Migration value to the same list builder
	/// and drawing method as its plain counterpart, so the order type alone never switches action
	/// sets; CheckMovedActionSet does that from the migration master row.
	/// </summary>
	public enum Type : int
	{
		Random = 0,    // 行動ランダム
		Probability,   // 確率（偏向型ランダム）
		Rotation,      // ローテーション
		Rotation2Step, // ２段階ローテーション
		Rotation3Step,  // ３段階ローテーション
		/// <summary>
		/// Pinned to 5 so that casting the master sequence_type keeps the migration variants at 5
		/// to 9.
		/// </summary>
		MigrationRandom = 5,   // 行動ランダム
		MigrationProbability,  // 確率（偏向型ランダム）
		MigrationRotation,     // ローテーション
		MigrationRotation2Step,// ２段階ローテーション
		MigrationRotation3Step,// ３段階ローテーション
	}

    /// <summary>武装ID</summary>
    public int unitId;
    /// <summary>行動パターンID</summary>
    public int aiType;
    /// <summary>元の行動パターンID（移行用）</summary>
    public int originStatusId;
    /// <summary>現在の行動パターンID（移行用）</summary>
    public int nowStatusId;
    /// <summary>AIレベル</summary>
    public int intLv;
    /// <summary>行動順</summary>
    public Type type;
    /// <summary>行動リスト</summary>
    public List<BtlAIAction> actionList;
    /// <summary>初期実行アクションリスト</summary>
    public List<BtlAIAction> originActionList;
    /// <summary>移行時実行アクションリスト</summary>
    public List<BtlAIAction> movedActionList;
    /// <summary>抽選リスト</summary>
    public List<BtlAIAction> lotteryList;

    /// <summary>スキルリストインデックス</summary>
    public int rotIndex;
    /// <summary>２段階ローテーションのステップ</summary>
    public int rot2Step;
    /// <summary>３段階ローテーションのステップ</summary>
    public int rot3Step;

    /// <summary>自分自身の参照</summary>
    public BtlUnitControl my;
    /// <summary>ターゲットユニットの参照</summary>
    public List<BtlUnitControl> unitList;
    /// <summary>抵抗記録メモリのリスト</summary>
    public Dictionary<string,BtlResistMemory> dicResistMemory = new Dictionary<string,BtlResistMemory>();

    /// <summary>何をアクションするか選ばれたもの</summary>
    private BtlAIAction invokeAction;

    /// <summary>アクションリスト生成コールバックメソッド</summary>
    public Action lotteryListCallback = null;
    /// <summary>抽選メソッドコールバック</summary>
    public Func<BtlAIAction> lotteryCallback = null;

    /// <summary>攻撃スキル時コールバックメソッド</summary>
    public Action<BtlAIAction> attackSkillCallback = null;
    /// <summary>回復スキル時コールバックメソッド</summary>
    public Action<BtlAIAction> healSkillCallback = null;
    /// <summary>状態異常回復スキル時コールバックメソッド</summary>
    public Action<BtlAIAction> healAbnormalSkillCallback = null;
    /// <summary>状態異常回復+HP回復スキル時コールバックメソッド</summary>
    public Action<BtlAIAction> healHpAbnormalSkillCallback = null;
    /// <summary>バフ系スキル時コールバックメソッド</summary>
    public Action<BtlAIAction> buffSkillCallback = null;
    /// <summary>デバフ系スキル時コールバックメソッド</summary>
    public Action<BtlAIAction> debuffSkillCallback = null;
    /// <summary>吸収系スキル時コールバックメソッド</summary>
    public Action<BtlAIAction> absorptionSkillCallback = null;
    /// <summary>身代わり系スキル時コールバックメソッド</summary>
    public Action<BtlAIAction> scapegortSkillCallback = null;
    /// <summary>アクション抽選前チェック系コールバックメソッド</summary>
    public Action nonSpCallback = null;
    /// <summary>アクション強制時コールバックメソッド</summary>
    public Action forcedCallback = null;

    /// <summary>AIマスタデータ参照</summary>
    private MasterAi.Param ai;
	/// <summary>移行AIパラメータ</summary>
	private MasterMovedEnemyAbilitySet.Param movedAbiSetList;
	/// <summary>移行型セット条件リスト</summary>
	private GunbitList movedList;
    /// <summary>ガンビット判定取得</summary>
    private BtlGunbit gunbit;

	/// <summary>ターゲット決定を終えたか</summary>
	private bool isAiEnd;

    /// <summary>スキル発動出来なかった時の再抽選の上限</summary>
    private int retryCnt;
    #endregion

    #region unity event
    // Use this for initialization
    void Start()
    {
        // Caches the active living enemy units when the component starts; the targeting methods
        // below query BattleUnitManager again on each call instead of reading this list.
        unitList = BattleUnitManager.Instance.GetActiveNoDeadEnemys();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    #endregion

    /// <summary>
    /// Compares a current percentage with a threshold, using an operator chosen by code: 0 is &lt;,
    /// 1 is &lt;=, 2 is &gt;, 3 is &gt;= and 4 is ==, and any other code yields false. Example:
    /// code 1 with now 30 and threshold 30 gives true, while code 0 with the same numbers gives
    /// false.
    /// </summary>
    bool IsCheckPer(int _cond, float _nowPer, float _per)
    {
        switch (_cond)
        {
            case 0: return _nowPer < _per;
            case 1: return _nowPer <= _per;
            case 2: return _nowPer > _per;
            case 3: return _nowPer >= _per;
            case 4: return _nowPer == _per;
        }
        return false;
    }

    /// <summary>
    /// Picks this turn's action set from the migration conditions parsed in ConstructAi, and does
    /// nothing when the unit has no migration row.
    /// </summary>
    void CheckMovedActionSet()
	{
		if (movedList == null) return;
		Debug.Log("<color=lime>CheckMovedActionSet 移行型チェック</color>");
		// Every condition is evaluated in order, and each handled one overwrites nowStatusId and
		// actionList. With several HP or SP conditions, the last one decides. Falling back to the
		// original set when a test fails lets a unit switch back and forth between turns as its HP
		// or SP crosses the threshold.
		foreach (Gunbit enemy in movedList.cond_list)
		{
			switch (enemy.kind_type)
			{
				// kind_type 0 tests the HP percentage and 1 tests the SP percentage. Only
				// check_type 0 is handled; other check types and kinds leave the current set as it
				// is.
				case 0: // HP
					switch (enemy.check_type)
					{
						case 0:
							// Example: check_cond 0 with check_per 50 uses the migrated set while
							// HP is under 50 percent and the original set once HP is 50 percent or
							// more.
							if (IsCheckPer(enemy.check_cond, my.status.now.GetHpPer(), (float)enemy.check_per))
							{
								Debug.Log("行動セット移行！！");
								nowStatusId = movedAbiSetList.moved_status_id;
								// actionList is pointed at the prebuilt list, not copied, so later
								// writes through actionList land in movedActionList;
								// SetLotteryList copies entries before anything is removed.
								actionList = movedActionList;
							}
							else
							{
								Debug.Log("行動セットをオリジナルへ");
								nowStatusId = originStatusId;
								actionList = originActionList;
							}
							break;
					}
					break;
				case 1: // SP
					switch (enemy.check_type)
					{
						case 0:
							if (IsCheckPer(enemy.check_cond, my.status.now.GetSpPer(), (float)enemy.check_per))
							{
								Debug.Log("行動セット移行！！");
								nowStatusId = movedAbiSetList.moved_status_id;
								actionList = movedActionList;
							}
							else
							{
								Debug.Log("行動セットをオリジナルへ");
								nowStatusId = originStatusId;
								actionList = originActionList;
							}
							break;
					}
					break;
			}
		}
	}

    /// <summary>
    /// AI構築
    /// </summary>
    public void ConstructAi(BtlUnitControl _my, int _statusId)
    {
		// Must be called before GetAction. _statusId becomes both the original and the current
		// status id, and the three rotation counters restart at 0 so a rebuilt AI starts its
		// rotation from the first action.
		Debug.Log("<color=lime>ConstructAi() AI構築 </color>");
        my = _my;
        unitId = my.unitData.unitId;
        aiType = my.unitData.aiType;
        originStatusId = _statusId;
        nowStatusId = originStatusId;
        rotIndex = 0;
        rot2Step = 0;
        rot3Step = 0;
        Debug.Log("unitId " + unitId);
        Debug.Log("aiType " + aiType);
        Debug.Log("statusId " + originStatusId);

        // When no AI master row is found, intLv and type keep their current values, and those then
        // choose the callbacks below.
        ai = MasterDataManager.Instance.GetAi(unitId, aiType);
        if (ai != null)
        {
            intLv = ai.ai_lv;
            type = (Type)ai.sequence_type;
        }
        // BtlGunbit receives this instance; GetAction consults it every turn, and a non-null
        // result replaces the drawn action.
        gunbit = new BtlGunbit(this);
		// The migration row's cond field is JSON for the condition list. Without a row, movedList
		// stays null, CheckMovedActionSet returns at once and movedActionList stays empty.
		movedAbiSetList = MasterDataManager.Instance.GetMovedEnemyAbilitySet(unitId, aiType);
		movedList = null;
		if (movedAbiSetList != null)
		{
			movedList = JsonUtility.FromJson<GunbitList>(movedAbiSetList.cond);
		}

        // Runs after the migration row is loaded, because ConstructActionList reads
        // movedAbiSetList to fill the migrated set.
        ConstructActionList();

        // The level decides which skill kinds are vetted. Level 0 vets only heals, ailment cures
        // and scapegoat skills, so Ai accepts its attack, debuff, buff and absorption skills as
        // drawn, subject only to the SP check. Levels 1 and 2 also build resistance memory, and
        // level 2 seeds it from the players' real resistances.
        switch (intLv)
        {
            case 0:
                healSkillCallback = HealAi;
                healAbnormalSkillCallback = AbnormalHealAi;
                healHpAbnormalSkillCallback = HpAbnormalHealAi;
                scapegortSkillCallback = ScapegortAi;
                nonSpCallback = NonSpLv0;
                break;
            case 1:
                InitResistMemory();
                attackSkillCallback = AttackAiLv1;
                healSkillCallback = HealAi;
                healAbnormalSkillCallback = AbnormalHealAi;
                healHpAbnormalSkillCallback = HpAbnormalHealAi;
                buffSkillCallback = BuffAi;
                debuffSkillCallback = DeBuffAiLv1;
                absorptionSkillCallback = AbsorptionAi;
                scapegortSkillCallback = ScapegortAi;
                nonSpCallback = NonSpLv1;
                break;
            case 2:
                InitResistMemory(true);
                attackSkillCallback = AttackAiLv2;
                healSkillCallback = HealAi;
                healAbnormalSkillCallback = AbnormalHealAi;
                healHpAbnormalSkillCallback = HpAbnormalHealAi;
                buffSkillCallback = BuffAi;
                debuffSkillCallback = DeBuffAiLv2;
                absorptionSkillCallback = AbsorptionAi;
                scapegortSkillCallback = ScapegortAi;
                nonSpCallback = NonSpLv2;
                break;
        }

        // The order type chooses a list builder and a drawing method. Random, Probability and
        // Rotation draw from a copy of the whole action list. The two-step and three-step
        // rotations draw uniformly from a slice chosen by rot2Step or rot3Step.
        switch (type)
        {
            case Type.Random:
            case Type.MigrationRandom:
                lotteryListCallback = SetLotteryList;
                lotteryCallback = LotteryRandom;
                break;
            case Type.Probability:
            case Type.MigrationProbability:
                lotteryListCallback = SetLotteryList;
                lotteryCallback = LotteryProbability;
                break;
            case Type.Rotation:
            case Type.MigrationRotation:
                lotteryListCallback = SetLotteryList;
                lotteryCallback = LotteryRotation;
                break;
            case Type.Rotation2Step:
            case Type.MigrationRotation2Step:
                lotteryListCallback = SetLottery2StepList;
                lotteryCallback = LotteryRotationStep;
                break;
            case Type.Rotation3Step:
            case Type.MigrationRotation3Step:
                lotteryListCallback = SetLottery3StepList;
                lotteryCallback = LotteryRotationStep;
                break;
        }
    }

    /// <summary>
    /// AIアクション処理
    /// </summary>
    public BtlAIAction GetAction()
    {
		// invokeAction and isAiEnd are cleared first. SetInvokeAction sets isAiEnd, and Ai returns
		// at once while it is set, so a flag left over from the last turn would skip this turn's
		// decision.
		Debug.Log("<color=lime>----------------------AI行動設定----------------------</color>");
        invokeAction = null;
        isAiEnd = false;

		// The order is fixed. The set switch must happen before the lottery list is built from
		// actionList, and the target must be chosen before the candidate and the gunbit check read
		// my.targetCtrl.
		CheckMovedActionSet();

		lotteryListCallback();

		// The candidate is drawn before targeting; the line after SetHateTarget attaches the
		// chosen target to it.
		BtlAIAction action = lotteryCallback();

		// SetHateTarget writes my.targetCtrl, which the candidate, the callbacks and every
		// normal-attack fallback use as the default target.
		SetHateTarget();

        action.target = my.targetCtrl;

        // ガンビット判定
        BtlAIAction compAction = gunbit.CheckGunbit();
        // A gunbit result becomes the final action and sets isAiEnd, so the Ai call below returns
        // immediately and the drawn candidate is dropped.
        if (compAction != null) SetInvokeAction(compAction);

        // retryCnt counts the redraws Ai makes within this turn after candidates are refused.
        retryCnt = 0;
        
        Debug.Log("rotIndex " + rotIndex);
        Debug.Log("rot2Step " + rot2Step);
        Debug.Log("rot3Step " + rot3Step);
        Debug.Log("retryCnt " + retryCnt);
        // On the refusal path Ai ends in ForcedInvoke, which falls back to a normal attack when
        // nothing else is committed.
        Ai(action);
        // The counters advance once per turn, whatever was chosen. Example with six actions:
        // rotIndex runs 0 to 5 and wraps to 0, rot2Step alternates 0 and 1, and rot3Step cycles 0,
        // 1, 2. These values pick the slice that the step builders offer on the next turn.
        rotIndex++;
        if (rotIndex >= actionList.Count) { rotIndex = 0; }
        rot2Step++;
        if (rot2Step >= 2) { rot2Step = 0; }

        rot3Step++;
        if (rot3Step >= 3) { rot3Step = 0; }

		// The returned object is a copy made by SetInvokeAction, not an entry of actionList or
		// lotteryList.
		return invokeAction;
    }

    /// <summary>
    /// AI行動判定
    /// </summary>
    void Ai(BtlAIAction _action)
    {
        // Vets one candidate and, if it is refused, redraws recursively. The early return stops
        // all further work once any path has committed an action, including the gunbit override in
        // GetAction.
        if (isAiEnd) return;

        _action.target = my.targetCtrl;
        // Cleared so the callbacks below signal acceptance only by setting it.
        invokeAction = null;

        // 通常攻撃、防御
        if (_action.actionId == 100000 || _action.actionId == 100001)
        {
            // Normal attack and guard carry no skill record, so they are committed without any
            // callback, SP or use-limit check.
            SetInvokeAction(_action);
        }
		else if (my.status.now.HasStatusEffect(BtlStatusEffect.Kind.Silence)) {
			Debug.Log("沈黙なので通常攻撃");
			// A silenced unit never casts: the candidate is replaced by a normal attack on the
			// current target, at every AI level.
			NonSpLv0();
		}
        else
        {
            MasterSkill.Param skill = _action.skill;

            SkillTypes.Type type = (SkillTypes.Type)skill.type;
            Debug.Log("スキル行動タイプ " + type);
            // Each skill kind goes to its level's callback, which commits the action only if its
            // checks pass. A kind with no callback installed is committed as drawn. Resuscitation
            // is never committed here, so it always falls through to a redraw.
            switch (type)
            {
                case SkillTypes.Type.Attack:
                    if (attackSkillCallback != null) attackSkillCallback(_action);
                    else SetInvokeAction(_action);
                    break;
                case SkillTypes.Type.DeBuff:
                    if (debuffSkillCallback != null) debuffSkillCallback(_action);
                    else SetInvokeAction(_action);
                    break;
                case SkillTypes.Type.Heal:
                    if (healSkillCallback != null) healSkillCallback(_action);
                    else SetInvokeAction(_action);
                    break;
                case SkillTypes.Type.AbnormalHeal:
                    if (healAbnormalSkillCallback != null) healAbnormalSkillCallback(_action);
                    else SetInvokeAction(_action);
                    break;
                case SkillTypes.Type.HpAbnormalHeal:
                    if (healHpAbnormalSkillCallback != null) healHpAbnormalSkillCallback(_action);
                    else SetInvokeAction(_action);
                    break;
                case SkillTypes.Type.Buff:
                    if (buffSkillCallback != null) buffSkillCallback(_action);
                    else SetInvokeAction(_action);
                    break;
                case SkillTypes.Type.Resuscitation:
                    break;
                case SkillTypes.Type.Absorption:
                    if (absorptionSkillCallback != null) absorptionSkillCallback(_action);
                    else SetInvokeAction(_action);
                    break;
                case SkillTypes.Type.Scapegoat:
                    if (scapegortSkillCallback != null) scapegortSkillCallback(_action);
                    else SetInvokeAction(_action);
                    break;
            }

            // Even a committed skill is swapped for the SP fallback when the unit cannot pay
            // need_sp. The SP check happens after the callbacks, so callbacks may commit skills
            // the unit cannot yet afford.
            if (invokeAction != null)
            {
                if (my.status.now.sp < invokeAction.skill.need_sp)
                {
                    nonSpCallback();
                }
                else
                {
                    int skId = invokeAction.skill.skill_id;
                    // Only a skill that will really be used bumps its limit counter, which
                    // CheckLimitSkill reads on later turns.
                    if (BattleSkillManager.Instance.dicLimitSkill.ContainsKey(skId))
                    {
                        BattleSkillManager.Instance.dicLimitSkill[skId].InvokeCntUp();
                    }
                }
            }
        }

        // 発動出来なかった場合は、再抽選
        if (invokeAction == null)
        {
            // ローテーションの場合はローテーションインデックスをあげる
            if (type == Type.Rotation)
            {
                // For plain Rotation the refused entry stays in the list and the index moves on,
                // so the next draw is the following action. Every other order, MigrationRotation
                // included, removes the refused entry instead.
                rotIndex++;
                if (rotIndex >= actionList.Count) { rotIndex = 0; }
            }
            else
            {
                // Remove matches by reference against the copies in lotteryList, so only the
                // refused entry leaves, and it cannot be drawn again this turn.
                lotteryList.Remove(_action);
            }
            // 抽選リストが残っているか
            if (lotteryList.Count > 0)
            {
                Debug.Log("<color=cyan>OneMore</color>");
                retryCnt++;
                Debug.Log("retryCnt " + retryCnt);
                Debug.Log("rotIndex " + rotIndex);
                // Redraws are capped by the size of actionList. Example: with four actions, the
                // fourth refusal rebuilds the full lottery list and forces an action instead of
                // drawing again. This cap is also the only end for Rotation retries, whose list
                // never shrinks.
                if (retryCnt >= actionList.Count)
                {
                    // 強制で進める
                    lotteryListCallback();
                    ForcedInvoke();
                }
                else
                {
                    // もう一回
                    BtlAIAction omorAction = lotteryCallback();
                    // The recursive call clears invokeAction and runs the whole check again for
                    // the new candidate.
                    Ai(omorAction);
                }
            }
            else
            {
                Debug.Log("<color=cyan>抽選リストがもうない場合</color>");
                // The list is rebuilt first because ForcedInvoke draws from lotteryList, which the
                // removals above have emptied.
                lotteryListCallback();

				ForcedInvoke();
            }
        }
    }

    /// <summary>
    /// Builds one memory entry per active living player. Level 1 keeps default-constructed entries
    /// and fills them in as it casts. Level 2 copies each player's current elemental and ailment
    /// resistances up front, so its checks start informed.
    /// </summary>
    void InitResistMemory(bool _isLv2 = false)
    {
        // Cleared so that a repeated ConstructAi does not make Add throw on keys that already
        // exist.
        dicResistMemory.Clear();

        List<BtlUnitControl> playerList = BattleUnitManager.Instance.GetActiveNoDeadPlayers();
        foreach(BtlUnitControl player in playerList)
        {
            // The key is the group type number and the index joined by a dash, for example group 1
            // index 2 gives "1-2". Every callback rebuilds the same string to look players up.
            string strIndex = (int)player.groupType + "-" + player.index;
            BtlResistMemory mem = new BtlResistMemory();
            if(_isLv2)
            {
                mem.fire = player.status.now.fireResist;
                mem.water = player.status.now.waterResist;
                mem.wind = player.status.now.windResist;
                mem.earth = player.status.now.earthResist;
                mem.light = player.status.now.lightResist;
                mem.dark = player.status.now.darkResist;
                mem.poison = player.status.now.poisonResist;
                mem.darkness = player.status.now.darknessResist;
                mem.silence = player.status.now.silenceResist;
                mem.sleep = player.status.now.sleepResist;
                mem.fog = player.status.now.fogResist;
                mem.paralyze = player.status.now.paralyzeResist;
                mem.attack = player.status.now.attackResist;
                mem.spell = player.status.now.spellResist;
                mem.bless = player.status.now.blessResist;
                mem.death = player.status.now.deathResist;
            }
            dicResistMemory.Add(strIndex, mem);
        }
    }

    /// <summary>
    /// アクションリストの構築
    /// </summary>
    void ConstructActionList()
    {
        // Fills originActionList from the enemy skill master for the current status id, or from
        // the unit's own battle skills when the master has no rows. It fills movedActionList the
        // same way for the migration status id.
        Debug.Log("<color=lime>ConstructActionList() 行動リスト生成 </color>");
        actionList = new List<BtlAIAction>();
        originActionList = new List<BtlAIAction>();
		movedActionList = new List<BtlAIAction>();

		// At construction time nowStatusId equals originStatusId, so this reads the original set.
		List<MasterEnemySkills.Param> enemeySkillList = MasterDataManager.Instance.GetEnemySkill(unitId, nowStatusId);
        Debug.Log("unitId " + unitId + " aiType " + aiType + " nowStatusId " + nowStatusId);
        if (enemeySkillList != null && enemeySkillList.Count > 0)
        {
			Debug.Log("MasterEnemySkills list " + enemeySkillList.Count);
            foreach (MasterEnemySkills.Param enemySkill in enemeySkillList)
            {
                // Inactive master rows are skipped. per takes the row's rate and serves as the
                // weight in LotteryProbability.
                if (enemySkill.is_active == 0) continue;

                BtlAIAction action = new BtlAIAction();
                action.actionId = enemySkill.skill_id;

                // Normal attack and guard have no skill record. Every other id gets its master
                // skill, which the callbacks, SP checks and ForcedInvoke read.
                if (action.actionId != 100000 && action.actionId != 100001)
                {
                    action.skill = MasterDataManager.Instance.GetSkill(action.actionId);
                }

                action.per = enemySkill.rate;
				Debug.Log("ability " + action.actionId);

				originActionList.Add(action);
            }
        }
        else
        {
			Debug.Log("MasterEnemySkills list is null");
			// Fallback set: every battle skill except info type 2, each with a flat weight of 50.
			List<SkillInfo> infoList = my.unitData.battleSkillInfos;

			if (infoList == null) {
				Debug.Log("infoList is null");
			} else {
				Debug.Log("iinfoList.Count " + infoList.Count);
			}
			foreach (SkillInfo info in infoList)
            {
                if (info.type == 2) continue;

                BtlAIAction action = new BtlAIAction();
                action.actionId = info.id;
                if (action.actionId != 100000 && action.actionId != 100001)
                {
                    action.skill = MasterDataManager.Instance.GetSkill(action.actionId);
                }

                action.per = 50;

                originActionList.Add(action);
            }
        }
		// The migrated set is built only when a migration row exists; otherwise it stays empty and
		// CheckMovedActionSet never selects it.
		if (movedAbiSetList != null) 
		{
			// 移行用スキルセット取得
			enemeySkillList = MasterDataManager.Instance.GetEnemySkill(unitId, movedAbiSetList.moved_status_id);
			if (enemeySkillList != null && enemeySkillList.Count > 0) {
				Debug.Log("移行型時のスキルセット取得 list " + enemeySkillList.Count);
				foreach (MasterEnemySkills.Param enemySkill in enemeySkillList)
				{
					if (enemySkill.is_active == 0) continue;

					BtlAIAction action = new BtlAIAction();
					action.actionId = enemySkill.skill_id;
					if (action.actionId != 100000 && action.actionId != 100001)
					{
						action.skill = MasterDataManager.Instance.GetSkill(action.actionId);
					}

					action.per = enemySkill.rate;
					Debug.Log("ability " + action.actionId);

					movedActionList.Add(action);
				}
			} 
			else {
				// When the migration status has no master rows, the migrated set falls back to the
				// unit's battle skills with the same type 2 exclusion and weight 50 as above.
				List<SkillInfo> infoList = my.unitData.battleSkillInfos;

				foreach (SkillInfo info in infoList)
				{
					if (info.type == 2) continue;

					BtlAIAction action = new BtlAIAction();
					action.actionId = info.id;
					if (action.actionId != 100000 && action.actionId != 100001)
					{
						action.skill = MasterDataManager.Instance.GetSkill(action.actionId);
					}

					action.per = 50;

					movedActionList.Add(action);
				}
			}
		}

		// SetLottery3StepList reads indices 0 through 5, so a set with fewer than six entries
		// cannot serve the three-step order.
		if (originActionList.Count < 6) {
			Debug.LogWarning(originActionList.Count + "!!!!!!!!!!!!!!! スキルセットが６個以下 !!!!!!!!!!!!!!!");
		}

        // An empty original set gets a normal attack with weight 80 and a guard with weight 20, so
        // the lottery always has candidates.
        if (originActionList.Count <= 0)
        {
            Debug.Log("スキルセットが１つもない場合とりあえず通常攻撃,ガードの情報を入れておく");
            BtlAIAction action = new BtlAIAction();
            action.actionId = 100000;
            action.per = 80;
            originActionList.Add(action);

            action = new BtlAIAction();
            action.actionId = 100001;
            action.per = 20;
            originActionList.Add(action);
        }
		// actionList starts as the original set itself, not a copy.
		actionList = originActionList;
	}

    /// <summary>
    /// ターゲットをヘイト値により決める
    /// </summary>
    void SetHateTarget()
    {
        // Draws a target with probability proportional to hate. Example: hates of 10 and 30 give a
        // total of 40. A draw of 0 to 9 picks the first unit, and 10 to 39 the second. With a
        // total of 0 the draw is 0, no running sum exceeds it, and my.targetCtrl keeps its
        // previous value.
        Debug.Log("ヘイト値によるターゲット決定");
		int judgPer = 0;
		int totalPer = 0;
        List<BtlUnitControl> targetList = null;

        // Player-side units target enemies and enemy-side units target players.
        if (my.isPlayer)
        {
            targetList = BattleUnitManager.Instance.GetActiveNoDeadEnemys();
        }
        else
        {
            targetList = BattleUnitManager.Instance.GetActiveNoDeadPlayers();
        }
        foreach (BtlUnitControl p in targetList)
        {
            if (p.status.now.isDead) continue;
            Debug.Log(p.unitData.name + " : " + p.status.now.hate);

			// Hate is truncated to int before summing, so a unit whose hate is below 1 adds
			// nothing and cannot be drawn.
			totalPer += (int)p.status.now.hate;
        }

		Debug.Log("total " + totalPer);
		judgPer = UnityEngine.Random.Range(0, totalPer);

		Debug.Log("judg " + judgPer);

		int idx = 0;

		foreach (BtlUnitControl p in targetList)
		{
			// The running sum must exceed the draw strictly. Each unit therefore owns exactly as
			// many draw values as its truncated hate.
			idx += (int)p.status.now.hate;
			Debug.Log(p.unitData.name + " : " + idx);

			if (idx > judgPer)
			{
				Debug.Log(p.unitData.name + "がターゲット");
				my.targetUnitIndex = p.index;
				my.targetCtrl = p;
				break;
			}

		}
    }

    /// <summary>
    /// 属性によりターゲットを決める
    /// </summary>
    BtlUnitControl GetElementTarget(int _atkElement)
    {
        // Finds the living opponent whose element matches the attack attribute and whose
        // resistance correction for it is lowest, with ties going to the lower HP percentage.
        // Returns null when no opponent has that element.
        Debug.Log("指定属性によるターゲット取得");

        int eleIdx = 0;

        List<BtlUnitControl> targetList = null;
        List<BtlUnitControl> eleList = new List<BtlUnitControl>();
        BtlUnitControl target = null;

        if(my.isPlayer)
        {
            targetList = BattleUnitManager.Instance.GetActiveNoDeadEnemys();
        }
        else
        {
            targetList = BattleUnitManager.Instance.GetActiveNoDeadPlayers();
        }
         
        // Maps the attack attribute to the element number stored on units and passed to
        // GetResistCorrectionValue. An attribute not listed leaves eleIdx at 0.
        switch((UnitTypes.Attribute)_atkElement)
        {
            case UnitTypes.Attribute.Fire: eleIdx = 3; break;
            case UnitTypes.Attribute.Water: eleIdx = 1; break;
            case UnitTypes.Attribute.Wind: eleIdx = 4; break;
            case UnitTypes.Attribute.Earth: eleIdx = 2; break;
            case UnitTypes.Attribute.Light: eleIdx = 6; break;
            case UnitTypes.Attribute.Darkness: eleIdx = 5; break;
        }

        foreach(BtlUnitControl player in targetList)
        {
            if (player.status.now.isDead) continue;

            int pEle = player.status.now.element;
            if (pEle == eleIdx)
            {
                eleList.Add(player);
            }
        }

        // Single pass that keeps the best unit so far; on equal resistance and equal HP percentage
        // the earlier unit stays.
        foreach(BtlUnitControl player in eleList)
        {
            if(target != null)
            {
                // Resistances are truncated to int before comparing, so corrections that differ
                // only in their fraction count as equal and go to the HP tiebreak.
                int resist = (int)target.status.now.GetResistCorrectionValue(eleIdx);
                int newResist = (int)player.status.now.GetResistCorrectionValue(eleIdx);
                if (resist == newResist)
                {
                    if (target.status.now.GetHpPer() > player.status.now.GetHpPer())
                    {
                        target = player;
                    }
                }
                else if(resist > newResist)
                {
                    target = player;
                }
            }
            else
            {
                target = player;
            }
        }
        return target;
    }

    /// <summary>
    /// 種族によりターゲットを決める
    /// </summary>
    BtlUnitControl GetTribeTarget(int _tribe)
    {
        // Returns the living opponent of the given tribe with the lowest HP percentage, keeping
        // the first one found on ties, or null when none has that tribe. AttackAiLv2 uses it to
        // retarget skills whose other_effects list tribes.
        Debug.Log("指定種族に合わせたターゲット取得");

        List<BtlUnitControl> targetList = null;
        List<BtlUnitControl> tribeList = new List<BtlUnitControl>();
        BtlUnitControl target = null;

        if (my.isPlayer)
        {
            targetList = BattleUnitManager.Instance.GetActiveNoDeadEnemys();
        }
        else
        {
            targetList = BattleUnitManager.Instance.GetActiveNoDeadPlayers();
        }

        foreach (BtlUnitControl player in targetList)
        {
            if (player.status.now.isDead) continue;

            int pTribe = player.status.now.tribe;
            if (pTribe == _tribe)
            {
                tribeList.Add(player);
            }
        }

        // Example: tribe members at 60 and 30 percent HP give the one at 30.
        foreach (BtlUnitControl player in tribeList)
        {
            if(target == null)
            {
                target = player;
            }
            else if(target.status.now.GetHpPer() > player.status.now.GetHpPer())
            {
                target = player;
            }
        }

        return target;
    }

    /// <summary>
    /// True means the skill has reached its use limit, and the calling callback returns without
    /// committing. A skill missing from dicLimitSkill is never limited here. Its count grows in Ai
    /// each time a limited skill is committed with enough SP.
    /// </summary>
    bool CheckLimitSkill(int _skillId)
    {
        bool isOver = false;

        if(BattleSkillManager.Instance.dicLimitSkill.ContainsKey(_skillId))
        {
            isOver = BattleSkillManager.Instance.dicLimitSkill[_skillId].isCheckInvoke();
        }
        if (isOver) Debug.Log("<color=red>制限Over</color>");

        return isOver;
    }
    #region AI type
	/// <summary>
	/// Copies every entry of the current actionList so that removals during redraws never touch
	/// actionList itself. Skill references are shared, not cloned.
	/// </summary>
	void SetLotteryList()
	{
        Debug.Log("抽選リストの設定");
        // The old list is emptied before being replaced, so any other holder of that reference
        // also sees it empty.
        if (lotteryList != null) lotteryList.Clear();
        lotteryList = new List<BtlAIAction>();

		foreach (BtlAIAction act in actionList) 
		{
			BtlAIAction a = new BtlAIAction();
			a.actionId = act.actionId;
            a.skill = act.skill;
			a.per = act.per;
            lotteryList.Add(a);
		}
    }

    /// <summary>
    /// Offers only the first action on step 0 and all the other actions on step 1. Example with
    /// five actions: turns alternate between action 0 and a uniform pick among actions 1 to 4.
    /// </summary>
    void SetLottery2StepList()
    {
        Debug.Log("抽選リストの設定 2段階ローテーション用");
        if (lotteryList != null) lotteryList.Clear();
        lotteryList = new List<BtlAIAction>();

        // A refused step-0 action empties this one-entry list, so Ai goes straight to a rebuild
        // and ForcedInvoke.
        if (rot2Step == 0)
        {
            BtlAIAction a = new BtlAIAction();
            a.actionId = actionList[0].actionId;
            a.skill = actionList[0].skill;
            a.per = actionList[0].per;
            lotteryList.Add(a);
        }
        else
        {
            for (int i = 1; i < actionList.Count; i++)
            {
                BtlAIAction a = new BtlAIAction();
                a.actionId = actionList[i].actionId;
                a.skill = actionList[i].skill;
                a.per = actionList[i].per;
                lotteryList.Add(a);
            }
        }
    }

    /// <summary>
    /// Offers a pair per step: actions 0 and 1 on step 0, 2 and 3 on step 1, and 4 and 5 on step 2.
    /// Entries past index 5 are never offered. actionList must hold at least six entries, or the
    /// indexing throws.
    /// </summary>
    void SetLottery3StepList()
    {
        Debug.Log("抽選リストの設定 3段階ローテーション用");
        if (lotteryList != null) lotteryList.Clear();
        lotteryList = new List<BtlAIAction>();

        if (rot3Step == 0)
        {
            BtlAIAction a = new BtlAIAction();
            a.actionId = actionList[0].actionId;
            a.skill = actionList[0].skill;
            a.per = actionList[0].per;
            lotteryList.Add(a);

            a = new BtlAIAction();
            a.actionId = actionList[1].actionId;
            a.skill = actionList[1].skill;
            a.per = actionList[1].per;
            lotteryList.Add(a);
        }
        else if (rot3Step == 1)
        {
            BtlAIAction a = new BtlAIAction();
            a.actionId = actionList[2].actionId;
            a.skill = actionList[2].skill;
            a.per = actionList[2].per;
            lotteryList.Add(a);

            a = new BtlAIAction();
            a.actionId = actionList[3].actionId;
            a.skill = actionList[3].skill;
            a.per = actionList[3].per;
            lotteryList.Add(a);
        }
        else
        {
            BtlAIAction a = new BtlAIAction();
            a.actionId = actionList[4].actionId;
            a.skill = actionList[4].skill;
            a.per = actionList[4].per;
            lotteryList.Add(a);

            a = new BtlAIAction();
            a.actionId = actionList[5].actionId;
            a.skill = actionList[5].skill;
            a.per = actionList[5].per;
            lotteryList.Add(a);
        }
        Debug.Log("候補1 :" + lotteryList[0].actionId);
        Debug.Log("候補2 :" + lotteryList[1].actionId);
    }
    #endregion

    #region AI Type
    /// <summary>
    /// Uniform pick from the lottery list.
    /// </summary>
    BtlAIAction LotteryRandom()
	{
		Debug.Log("行動抽選 完全ランダム");

		int randIndex = UnityEngine.Random.Range(0, lotteryList.Count);
        BtlAIAction action = lotteryList[randIndex];

        // An unaffordable skill is replaced by a new normal attack on the current target, which Ai
        // commits directly.
        if (action.skill != null && my.status.now.sp < action.skill.need_sp)
        {
            Debug.Log("SPがないので通常攻撃");
            return new BtlAIAction() { actionId = 100000, target = my.targetCtrl };
        }

        return lotteryList[randIndex];
	}

	/// <summary>
	/// Weighted pick by per, walking the running sums until the draw fits.
	/// </summary>
	BtlAIAction LotteryProbability()
	{
		Debug.Log("行動抽選 偏向型ランダム(確率)");

		int n = 0;
		int totalPer = 0;
		foreach (BtlAIAction act in lotteryList)
		{
			totalPer = totalPer + act.per;
		}

		// Example: weights 50, 30 and 20 give a total of 100. A draw of 65 passes 50, stops at the
		// running sum 80 and returns index 1.
		int judgePer = UnityEngine.Random.Range(0, totalPer);

        totalPer = 0;
		foreach (BtlAIAction act in lotteryList)
		{
			totalPer = totalPer + act.per;
			// Because the test is <=, a draw equal to a running sum selects that entry, for
			// example a draw of 50 gives index 0.
			if (judgePer <= totalPer)
				break;
			n++;
		}

		return lotteryList[n];
	}

	/// <summary>
	/// Returns the entry at rotIndex. The index wraps to 0 when it has run past the list, which
	/// happens after the set switches to a shorter list.
	/// </summary>
	BtlAIAction LotteryRotation()
	{
		Debug.Log("行動抽選 ローテーション");

        if (rotIndex >= lotteryList.Count)
        {
            rotIndex = 0;
        }
      
		return lotteryList[rotIndex];
	}

    /// <summary>
    /// Uniform pick within the slice prepared by the two-step or three-step builder. SP is checked
    /// later in Ai, not here.
    /// </summary>
    BtlAIAction LotteryRotationStep()
    {
        Debug.Log("行動抽選 段階ローテーション");

        BtlAIAction _action = null;

		int randIndex = UnityEngine.Random.Range(0, lotteryList.Count);

        _action = lotteryList[randIndex];

        return _action;
    }
    #endregion

    /// <summary>
    /// Commits a copy of the action, including its current target, and sets isAiEnd so Ai stops.
    /// Later changes to the source entry do not affect the committed action.
    /// </summary>
    void SetInvokeAction(BtlAIAction _action)
    {
        invokeAction = new BtlAIAction();
        invokeAction.actionId = _action.actionId;
        invokeAction.skill = _action.skill;
        invokeAction.per = _action.per;
        invokeAction.target = _action.target;

        isAiEnd = true;
    }

    #region Lv1
    /// <summary>
    /// Level 1 learns resistances. It refuses a skill only when memory already holds a resistance
    /// above 0 for a target, and it writes the observed value after deciding to cast, so a resisted
    /// element is avoided on later turns.
    /// </summary>
    void AttackAiLv1(BtlAIAction _action)
    {
        MasterSkill.Param skill = _action.skill;

        Debug.Log("<color=lime>CheckAttack Lv1 </color>" + skill.name);

        // A skill at its use limit is refused here, and Ai then redraws.
        if(CheckLimitSkill(skill.skill_id)) return;

        // 複数対象ならtrue
        if (skill.bounds == 3 || skill.bounds == 5)
        {
            // 発動ターゲットのいずれか1名でも耐性なしならtrue
            bool isFlg = true;

            // Area skills (bounds 3 or 5) are judged against every living player.
            List<BtlUnitControl> targetList = BattleUnitManager.Instance.GetNoDeadNowPlayers();

            // special_effect 26 skips the resistance check and commits as soon as some player has
            // SP above 0.
            if (skill.special_effect == 26)
            {
                foreach (BtlUnitControl player in targetList)
                {
                    if (player.status.now.sp > 0)
                    {
                        SetInvokeAction(_action);
                    }
                }
            }
            else
            {
                foreach (BtlUnitControl player in targetList)
                {
                    string strIndex = (int)player.groupType + "-" + player.index;
                    float resistPer = 0.0f;
                    if (dicResistMemory.ContainsKey(strIndex)) resistPer = dicResistMemory[strIndex].GetResistValue(skill.element_attribute);
                    if (resistPer > 0)
                    {
                        Debug.Log("耐性あるから発動しない");
                        isFlg = false;
                        break;
                    }
                }

                // Casts only when no player shows a remembered resistance, then writes a value
                // into memory for each player who has an entry.
                if (isFlg)
                {
                    foreach (BtlUnitControl player in targetList)
                    {
                        string strIndex = (int)player.groupType + "-" + player.index;
                        int tmpEle = skill.element_attribute;
                        // Attribute 8 is replaced by the caster's own element for the live
                        // resistance lookup, while memory is still read and written under the
                        // skill's attribute.
                        if (tmpEle == 8)
                        {
                            tmpEle = my.unitData.element;
                        }
                        float patNo = _action.target.status.now.GetResistCorrectionValue(tmpEle);
                        if (dicResistMemory.ContainsKey(strIndex)) dicResistMemory[strIndex].UpdateResistValue(skill.element_attribute, patNo);
                    }

                    SetInvokeAction(_action);
                }
            }
        }
        else
        {
            if (skill.special_effect == 26)
            {
                if (_action.target.status.now.sp > 0)
                {
                    SetInvokeAction(_action);
                }
            }
            else
            {
                string strIndex = (int)_action.target.groupType + "-" + _action.target.index;
                float patNo = 0.0f;
                if (dicResistMemory.ContainsKey(strIndex)) patNo = dicResistMemory[strIndex].GetResistValue(skill.element_attribute);
                Debug.Log(_action.target.unitData.name + " : resist " + patNo);
                // A target missing from memory keeps patNo at 0 and is attacked.
                if (patNo <= 0)
                {
                    Debug.Log("発動");
                    int tmpEle = skill.element_attribute;
                    if (tmpEle == 8)
                    {
                        tmpEle = my.status.now.element;
                    }
                    float resist = _action.target.status.now.GetResistCorrectionValue(tmpEle);
                    if (dicResistMemory.ContainsKey(strIndex)) dicResistMemory[strIndex].UpdateResistValue(skill.element_attribute, resist);
                    SetInvokeAction(_action);
                }
                else
                {
                    Debug.Log("耐性あるからやめる");
                }

            }
        }
    }
    #endregion

    #region Lv2
    /// <summary>
    /// Level 2 memory is seeded with real resistances, so this checks before casting and never
    /// writes memory. An area skill is cast if any living player's remembered resistance is 0 or
    /// below. A single-target skill checks only its target, after an optional tribe retarget.
    /// </summary>
    void AttackAiLv2(BtlAIAction _action)
    {
        MasterSkill.Param skill = _action.skill;

        Debug.Log("<color=lime>CheckAttack Lv2 </color>" + skill.name);

        if (CheckLimitSkill(skill.skill_id)) return;

        // Fetched for both branches, though only the area branch reads it.
        List<BtlUnitControl> targetList = BattleUnitManager.Instance.GetNoDeadNowPlayers();

        // 複数対象ならtrue
        if (skill.bounds == 3 || skill.bounds == 5)
        {
            foreach (BtlUnitControl player in targetList)
            {
                if (skill.special_effect == 26)
                {
                    if (player.status.now.sp > 0)
                    {
                        SetInvokeAction(_action);
                    }
                }
                else
                {
                    string strIndex = (int)player.groupType + "-" + player.index;
                    float resistPer = 0.0f;
                    if (dicResistMemory.ContainsKey(strIndex)) resistPer = dicResistMemory[strIndex].GetResistValue(skill.element_attribute);
                    Debug.Log(player.unitData.name + " : resist " + resistPer);
                    // One non-resisting player is enough, and the break stops the scan.
                    if (resistPer <= 0)
                    {
                        Debug.Log("発動");
                        SetInvokeAction(_action);
                        break;
                    }
                }
            }

            // Only a log line; refusal is signalled by invokeAction staying null for Ai.
            if (invokeAction == null)
            {
                Debug.Log("全員耐性あるからやめる");
            }
        }
        else
        {
            if (skill.special_effect == 26)
            {
                if (_action.target.status.now.sp > 0)
                {
                    SetInvokeAction(_action);
                }
            }
            else if (!string.IsNullOrEmpty(skill.other_effects))
            {
                Debug.Log("特殊効果付き");
                // other_effects lists tribe numbers separated by commas. They are tried in order,
                // and the first tribe with a living member supplies the new target.
                string[] tribeNo = skill.other_effects.Split(',');
                BtlUnitControl target = null;

                // Retargeting happens only when the current target's calculated hate is exactly
                // 25. Otherwise the target stays, and the resistance test below applies.
                if ((int)my.targetCtrl.status.calc.hate == 25)
                {
                    foreach (string no in tribeNo)
                    {
                        target = GetTribeTarget(int.Parse(no));
                        if (target != null)
                        {
                            Debug.Log("ターゲット " + target.unitData.name + " に変更");
                            my.targetUnitIndex = target.index;
                            my.targetCtrl = target;
							// The unit's target fields and the action's target change together, so
							// the committed copy carries the new target.
							_action.target = target;
                            break;
                        }
                    }
                }
                else
                {
                    Debug.Log("ヘイトが基準値じゃないのでターゲットは変更しない");
                }
                

                // A tribe retarget commits without any resistance check.
                if (target != null)
                {
                    Debug.Log("発動");
                    SetInvokeAction(_action);
                }
                else
                {
                    string strIndex = (int)_action.target.groupType + "-" + _action.target.index;
                    float resist = 0.0f;
                    // Unlike level 1, memory is read under the resolved element, so attribute 8
                    // looks up the caster's own element.
                    if (dicResistMemory.ContainsKey(strIndex))
                    {
                        int tmpEle = skill.element_attribute;
                        if (tmpEle == 8)
                        {
                            tmpEle = my.status.now.element;
                        }
                        resist = dicResistMemory[strIndex].GetResistValue(tmpEle);
                    }
                    Debug.Log(_action.target.unitData.name + " : resist " + resist);
                    if (resist <= 0)
                    {
                        Debug.Log("発動");
                        SetInvokeAction(_action);
                    }
                    else
                    {
                        Debug.Log("耐性あるからやめる");
                    }
                }
            }
            else
            {
                string strIndex = (int)_action.target.groupType + "-" + _action.target.index;
                float resist = 0.0f;
                if (dicResistMemory.ContainsKey(strIndex))
                {
                    int tmpEle = skill.element_attribute;
                    if(tmpEle == 8)
                    {
                        tmpEle = my.status.now.element;
                    }
                    resist = dicResistMemory[strIndex].GetResistValue(tmpEle);
                }
                Debug.Log(_action.target.unitData.name + " : resist " + resist);
                if (resist <= 0)
                {
                    Debug.Log("発動");
                    SetInvokeAction(_action);
                }
                else
                {
                    Debug.Log("耐性あるからやめる");
                }

            }
        }
    }

    /// <summary>
    /// Commits a debuff when, for some target and listed effect, memory shows no resistance and the
    /// effect is either absent or is a staged effect whose nowStage is still above -2. After
    /// committing, it writes every target's real resistance to each listed effect, so memory then
    /// blocks later casts against resisted effects.
    /// </summary>
    void DeBuffAiLv1(BtlAIAction _action)
    {
        MasterSkill.Param skill = _action.skill;

        if (CheckLimitSkill(skill.skill_id)) return;

        // status_effect_ids is a comma-separated list of effect ids, each parsed with int.Parse.
        string[] st = skill.status_effect_ids.Split(',');

        bool isCharg = false;

        if (skill.bounds == 3 || skill.bounds == 5)
        {
            List<BtlUnitControl> targetList = BattleUnitManager.Instance.GetNoDeadNowPlayers();

            foreach (BtlUnitControl player in targetList)
            {
                string strIndex = (int)player.groupType + "-" + player.index;
                // resistPer starts at 0 per player and is overwritten per effect, so a player
                // missing from memory counts as unresisted for every effect.
                float resistPer = 0.0f;
                foreach (string se in st)
                {
                    BtlStatusEffect statusEffect = BtlStatusEffect.GetStatusEffect(int.Parse(se));
                    if (dicResistMemory.ContainsKey(strIndex)) resistPer = dicResistMemory[strIndex].GetResistAbnormalValue(statusEffect.kind);
                    if (resistPer <= 0)
                    {
                        if (!player.status.now.HasStatusEffect(statusEffect.kind))
                        {
                            Debug.Log("かかっていないから発動");
                            isCharg = true;
                            // This break leaves only the effect loop. The player loop goes on, but
                            // isCharg is never reset to false.
                            break;
                        }
                        else
                        {
                            if (statusEffect.stage > 0)
                            {
                                if (player.status.now.GetBtlStatusEffect(statusEffect.kind).nowStage > -2)
                                {
                                    Debug.Log("段階MAXじゃないから発動");
                                    isCharg = true;
                                }
                                else
                                {
                                    Debug.Log("段階MAXだからやめる");
                                }
                            }
                            else
                            {
                                Debug.Log("かかっている、やめる");
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("耐性あるからやめる");
                    }
                }
            }

            // Skill id 100 is cast regardless of the checks above.
            if (skill.skill_id == 100)
            {
                Debug.Log("ケイオスウェイブは例外なく発動");
                isCharg = true;
            }

            // Memory is written only for a committed cast, so refused debuffs teach nothing.
            if (isCharg)
            {
                foreach(BtlUnitControl player in targetList)
                {
                    string strIndex = (int)player.groupType + "-" + player.index;
                    foreach (string se in st)
                    {
                        BtlStatusEffect statusEffect = BtlStatusEffect.GetStatusEffect(int.Parse(se));
                        float patNo = player.status.now.GetAbnormalResist(statusEffect.kind);
                        if (dicResistMemory.ContainsKey(strIndex)) dicResistMemory[strIndex].UpdateResistAbnormalValue(statusEffect.kind, patNo);
                    }
                }
                SetInvokeAction(_action);
            }
        }
        else
        {
            string strIndex = (int)_action.target.groupType + "-" + _action.target.index;
            float resistPer = 0.0f;
            foreach (string se in st)
            {
                BtlStatusEffect statusEffect = BtlStatusEffect.GetStatusEffect(int.Parse(se));
                if (dicResistMemory.ContainsKey(strIndex)) resistPer = dicResistMemory[strIndex].GetResistAbnormalValue(statusEffect.kind);
                if (resistPer <= 0)
                {
                    if (_action.target.status.now.HasStatusEffect(statusEffect.kind))
                    {
                        if (statusEffect.stage > 0 && _action.target.status.now.GetBtlStatusEffect(statusEffect.kind).nowStage > -2)
                        {
                            Debug.Log("段階MAXじゃないから発動");
                            isCharg = true;
                        }
                    }
                    else
                    {
                        Debug.Log("かかっていないから発動");
                        isCharg = true;
                    }
                }
                else
                {
                    Debug.Log("耐性あるからやめる");
                }
            }

            if (isCharg)
            {
                foreach (string se in st)
                {
                    BtlStatusEffect statusEffect = BtlStatusEffect.GetStatusEffect(int.Parse(se));
                    float patNo = _action.target.status.now.GetAbnormalResist(statusEffect.kind);
                    if (dicResistMemory.ContainsKey(strIndex)) dicResistMemory[strIndex].UpdateResistAbnormalValue(statusEffect.kind, patNo);
                }
                SetInvokeAction(_action);
            }
        }
    }

    /// <summary>
    /// Applies the same tests as level 1 but commits at once and never writes memory, which level 2
    /// seeded with real resistances. Skill id 100 is again cast regardless.
    /// </summary>
    void DeBuffAiLv2(BtlAIAction _action)
    {
        MasterSkill.Param skill = _action.skill;

        if (CheckLimitSkill(skill.skill_id)) return;

        string[] st = skill.status_effect_ids.Split(',');

        if (skill.bounds == 3 || skill.bounds == 5)
        {
            List<BtlUnitControl> targetList = BattleUnitManager.Instance.GetNoDeadNowPlayers();

            foreach (BtlUnitControl player in targetList)
            {
                string strIndex = (int)player.groupType + "-" + player.index;
                float resistPer = 0.0f;
                foreach (string se in st)
                {
                    BtlStatusEffect statusEffect = BtlStatusEffect.GetStatusEffect(int.Parse(se));
                    if (dicResistMemory.ContainsKey(strIndex))
                    {
                        resistPer = dicResistMemory[strIndex].GetResistAbnormalValue(statusEffect.kind);
                    }
                    if (resistPer <= 0)
                    {
                        if (!player.status.now.HasStatusEffect(statusEffect.kind))
                        {
                            Debug.Log("かかっていないから発動");
                            // Any later pass that commits again only rewrites an equal copy, since
                            // each SetInvokeAction copies the same action.
                            SetInvokeAction(_action);
                            break;
                        }
                        else
                        {
                            if (statusEffect.stage > 0)
                            {
                                if (player.status.now.GetBtlStatusEffect(statusEffect.kind).nowStage > -2)
                                {
                                    Debug.Log("段階MAXじゃないから発動");
                                    SetInvokeAction(_action);
                                }
                                else
                                {
                                    Debug.Log("段階MAXだからやめる");
                                }
                            }
                            else
                            {
                                Debug.Log("かかっている、やめる");
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("耐性あるからやめる");
                    }
                }
            }
            if (skill.skill_id == 100)
            {
                Debug.Log("ケイオスウェイブは例外なく発動");
                SetInvokeAction(_action);
            }
        }
        else
        {
            string strIndex = (int)_action.target.groupType + "-" + _action.target.index;
            float resistPer = 0.0f;
            foreach (string se in st)
            {
                BtlStatusEffect statusEffect = BtlStatusEffect.GetStatusEffect(int.Parse(se));
                if (dicResistMemory.ContainsKey(strIndex))
                {
                    resistPer = dicResistMemory[strIndex].GetResistAbnormalValue(statusEffect.kind);
                }
                if (resistPer <= 0)
                {
                    if (_action.target.status.now.HasStatusEffect(statusEffect.kind))
                    {
                        if (statusEffect.stage > 0 && _action.target.status.now.GetBtlStatusEffect(statusEffect.kind).nowStage > -2)
                        {
                            Debug.Log("段階MAXじゃないから発動");
                            SetInvokeAction(_action);
                        }
                    }
                    else
                    {
                        Debug.Log("かかっていないから発動");
                        SetInvokeAction(_action);
                    }
                }
                else
                {
                    Debug.Log("耐性あるからやめる");
                }
            }
        }
    }
    #endregion


    /// <summary>
    /// Heals the living enemy-side unit with the lowest HP percentage below 100, and refuses when
    /// every unit is at 100. Example: units at 100, 40 and 70 percent pick the one at 40.
    /// </summary>
    void HealAi(BtlAIAction _action)
    {
        MasterSkill.Param skill = _action.skill;

        if (CheckLimitSkill(skill.skill_id)) return;

        // HP回復対象
        List<BtlUnitControl> targetList = BattleUnitManager.Instance.GetNoDeadNowEnemies();
        BtlUnitControl target = null;
        for (int i = 0; i < targetList.Count; i++)
        {
            // Units at full HP are skipped, so they can never become the target.
            if (targetList[i].status.now.GetHpPer() == 100) continue;

            if (target == null) { target = targetList[i]; }
            if (target.status.now.GetHpPer() > targetList[i].status.now.GetHpPer())
            { target = targetList[i]; }
        }
        if (target != null)
        {
            Debug.Log("発動");
            _action.target = target;
            SetInvokeAction(_action);
        }
    }

    /// <summary>
    /// Commits the cure on the first enemy-side unit, in list order, that has an ailment removed by
    /// one of the skill's listed anti-effects. AntiAbnormalAll accepts any ailment that
    /// CheckAbnormal reports, and no match refuses the skill.
    /// </summary>
    void AbnormalHealAi(BtlAIAction _action)
    {
        bool isCharge = false;

        MasterSkill.Param skill = _action.skill;

        if (CheckLimitSkill(skill.skill_id)) return;

        string[] st = skill.status_effect_ids.Split(',');

        // 異常対象
        List<BtlUnitControl> targetList = BattleUnitManager.Instance.GetNoDeadNowEnemies();

        BtlUnitControl target = null;
        foreach (BtlUnitControl tgt in targetList)
        {
            // 状態異常回復
            foreach (string se in st)
            {
                BtlStatusEffect eff = BtlStatusEffect.GetStatusEffect(int.Parse(se));
                // Effect kinds outside these cases leave isCharge unchanged. It is still false
                // here, because any true result exits both loops.
                switch (eff.kind)
                {
                    case BtlStatusEffect.Kind.AntiPoison: isCharge = tgt.status.now.HasStatusEffect(BtlStatusEffect.Kind.Poison); break;
                    case BtlStatusEffect.Kind.AntiDarkness: isCharge = tgt.status.now.HasStatusEffect(BtlStatusEffect.Kind.Darkness); break;
                    case BtlStatusEffect.Kind.AntiFog: isCharge = tgt.status.now.HasStatusEffect(BtlStatusEffect.Kind.Fog); break;
                    case BtlStatusEffect.Kind.AntiParalysis: isCharge = tgt.status.now.HasStatusEffect(BtlStatusEffect.Kind.Paralysis); break;
                    case BtlStatusEffect.Kind.AntiSilence: isCharge = tgt.status.now.HasStatusEffect(BtlStatusEffect.Kind.Silence); break;
                    case BtlStatusEffect.Kind.AntiSleep: isCharge = tgt.status.now.HasStatusEffect(BtlStatusEffect.Kind.Sleep); break;
                    case BtlStatusEffect.Kind.AntiAbnormalAll: isCharge = tgt.status.now.CheckAbnormal(); break;
                }
                
                if (isCharge)
                {
                    target = tgt;
                    break;
                }
            }

            if (isCharge) break;
        }

        if (isCharge)
        {
            Debug.Log("発動");
            _action.target = target;
            SetInvokeAction(_action);
        }


    }

    /// <summary>
    /// HP comes first: the enemy-side unit with the lowest HP percentage under 80 is chosen. Only
    /// when nobody is under 80 are ailments checked, with the same first-match rule as
    /// AbnormalHealAi. Example: units at 90 and 75 percent pick the one at 75 without looking at
    /// ailments.
    /// </summary>
    void HpAbnormalHealAi(BtlAIAction _action)
    {
        Debug.Log("HpAbnormalHealAi HP回復、状態異常回復スキル時の思考");
        bool isCharge = false;
        MasterSkill.Param skill = _action.skill;

        if (CheckLimitSkill(skill.skill_id)) return;

        string[] st = skill.status_effect_ids.Split(',');

        List<BtlUnitControl> targetList = BattleUnitManager.Instance.GetNoDeadNowEnemies();

        BtlUnitControl target = null;
        // HP回復
        for (int i = 0; i < targetList.Count; i++)
        {
            // Units at 80 percent or above are skipped, so this threshold is stricter than
            // HealAi's full-HP check.
            if (targetList[i].status.now.GetHpPer() >= 80) continue;

            if (target == null) { target = targetList[i]; }
            else if (target.status.now.GetHpPer() > targetList[i].status.now.GetHpPer())
            { target = targetList[i]; }
        }
        if (target != null) 
        {
            Debug.Log("回復対象がいる");
            isCharge = true;
        }

        if (!isCharge && !string.IsNullOrEmpty(skill.status_effect_ids))
        {
            st = skill.status_effect_ids.Split(',');
            foreach (BtlUnitControl tgt in targetList)
            {
                // 状態異常回復
                foreach (string se in st)
                {
                    BtlStatusEffect eff = BtlStatusEffect.GetStatusEffect(int.Parse(se));
                    switch (eff.kind)
                    {
                        case BtlStatusEffect.Kind.AntiPoison: isCharge = tgt.status.now.HasStatusEffect(BtlStatusEffect.Kind.Poison); break;
                        case BtlStatusEffect.Kind.AntiDarkness: isCharge = tgt.status.now.HasStatusEffect(BtlStatusEffect.Kind.Darkness); break;
                        case BtlStatusEffect.Kind.AntiFog: isCharge = tgt.status.now.HasStatusEffect(BtlStatusEffect.Kind.Fog); break;
                        case BtlStatusEffect.Kind.AntiParalysis: isCharge = tgt.status.now.HasStatusEffect(BtlStatusEffect.Kind.Paralysis); break;
                        case BtlStatusEffect.Kind.AntiSilence: isCharge = tgt.status.now.HasStatusEffect(BtlStatusEffect.Kind.Silence); break;
                        case BtlStatusEffect.Kind.AntiSleep: isCharge = tgt.status.now.HasStatusEffect(BtlStatusEffect.Kind.Sleep); break;
                        case BtlStatusEffect.Kind.AntiAbnormalAll: isCharge = tgt.status.now.CheckAbnormal(); break;
                    }
                    
                    if (isCharge)
                    {
                        target = tgt;
                        break;
                    }
                }

                if (isCharge) break;
            }
        }
        
        // どれかが当てはまった場合は発動
        if (isCharge)
        {
            Debug.Log("発動");
            _action.target = target;
            SetInvokeAction(_action);
        }
    }

    /// <summary>
    /// An area buff is committed when any enemy-side unit lacks one of the listed effects. A self
    /// buff (bounds 1) or a single-ally buff is committed when the effect is missing, or when it is
    /// present as a staged effect whose nowStage is below 2.
    /// </summary>
    void BuffAi(BtlAIAction _action)
    {
        MasterSkill.Param skill = _action.skill;

        Debug.Log("<color=lime>CheckBuff </color>"+ skill.name);

        if (CheckLimitSkill(skill.skill_id)) return;

        string[] st = skill.status_effect_ids.Split(',');
        List<BtlUnitControl> targetList = BattleUnitManager.Instance.GetNoDeadNowEnemies();

        // The inner break leaves only the unit loop, and the outer loop goes on to the next
        // effect; once committed, later passes only rewrite an equal copy.
        if (skill.bounds == 3 || skill.bounds == 5)
        {
            foreach (string se in st)
            {
                BtlStatusEffect buffUp = BtlStatusEffect.GetStatusEffect(int.Parse(se));

                foreach (BtlUnitControl p in targetList)
                {
                    if (!p.status.now.HasStatusEffect(buffUp.kind))
                    {
                        Debug.Log("発動");
                        SetInvokeAction(_action);
                        break;
                    }
                }
            }
        }
        else
        {
            foreach (string se in st)
            {
                BtlStatusEffect buffUp = BtlStatusEffect.GetStatusEffect(int.Parse(se));
                
                // bounds 1 checks only this unit; other single-target bounds scan the whole enemy
                // side.
                if(skill.bounds == 1)
                {
                    Debug.Log("自身にかける系");
                    if (my.status.now.HasStatusEffect(buffUp.kind))
                    {
                        // A present effect without stages never triggers a cast.
                        if(buffUp.stage > 0)
                        {
                            BtlStatusEffect aeffect = my.status.now.GetBtlStatusEffect(buffUp.kind);
                            if(aeffect != null)
                            {
                                if(aeffect.nowStage < 2)
                                {
                                    Debug.Log("効果段階がMaxじゃないので発動");
                                    SetInvokeAction(_action);
                                    break;
                                }
                            }
                            else
                            {
                                // If the effect is reported present but cannot be fetched, the
                                // buff is committed anyway.
                                SetInvokeAction(_action);
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("効果がかかっていないので発動");
                        SetInvokeAction(_action);
                        break;
                    }
                }
                else
                {
                    foreach (BtlUnitControl p in targetList)
                    {
                        if (p.status.now.HasStatusEffect(buffUp.kind))
                        {
                            if (buffUp.stage > 0)
                            {
                                BtlStatusEffect aeffect = p.status.now.GetBtlStatusEffect(buffUp.kind);
                                if(aeffect != null)
                                {
                                    if (aeffect.nowStage < 2)
                                    {
                                        Debug.Log("効果段階がMaxじゃないので発動");
                                        SetInvokeAction(_action);
                                        break;
                                    }
                                }
                                else
                                {
                                    SetInvokeAction(_action);
                                }

                            }
                        }
                        else
                        {
                            Debug.Log("効果がかかっていないので発動");
                            SetInvokeAction(_action);
                            break;
                        }
                    }
                }

                
            }
        }
    }

    /// <summary>
    /// Picks the last active living enemy-side unit that has no scapegoat set and is not this unit.
    /// The loop keeps overwriting target, so list order decides. With no such unit the skill is
    /// refused.
    /// </summary>
    void ScapegortAi(BtlAIAction _action)
    {
        if (CheckLimitSkill(_action.skill.skill_id)) return;

        BtlUnitControl target = null;

        List<BtlUnitControl> targetList = BattleUnitManager.Instance.GetActiveNoDeadEnemys();

        foreach(BtlUnitControl tgt in targetList)
        {
            if (tgt.scapegoat != null) continue;
            // This unit is excluded by comparing index only.
            if (tgt.index == my.index) continue;
            target = tgt;
        }

        if(target != null)
        {
            _action.target = target;
            SetInvokeAction(_action);
        }
    }

    /// <summary>
    /// special_effect 25 is committed while this unit's HP is below 100 percent, and 26 while its
    /// SP is below 100 percent. Any other special effect is refused and falls to a redraw.
    /// </summary>
    void AbsorptionAi(BtlAIAction _action)
    {
        if (CheckLimitSkill(_action.skill.skill_id)) return;

        if(_action.skill.special_effect == 25)
        {
            if (my.status.now.GetHpPer() < 100)
            {
                SetInvokeAction(_action);
            }
        }
        else if(_action.skill.special_effect == 26)
        {
            if (my.status.now.GetSpPer() < 100)
            {
                SetInvokeAction(_action);
            }
        }
    }

    /// <summary>
    /// Fallback when a chosen skill costs more SP than the unit has: a normal attack on the current
    /// target. Ai also calls it directly for silenced units.
    /// </summary>
    void NonSpLv0()
    {
        BtlAIAction action = new BtlAIAction();
        action.actionId = 100000;
        action.target = my.targetCtrl;
        SetInvokeAction(action);
    }

    /// <summary>
    /// Same normal-attack fallback as level 0.
    /// </summary>
    void NonSpLv1()
    {
        BtlAIAction action = new BtlAIAction();
        action.actionId = 100000;
        action.target = my.targetCtrl;
        SetInvokeAction(action);
    }

    /// <summary>
    /// Looks through actionList for special_effect 26 skills. One that costs no SP is used on the
    /// current target; one that needs SP yields a normal attack. Each match overwrites the result,
    /// so the last such skill in the list decides. Without any match, a normal attack is used.
    /// </summary>
    void NonSpLv2()
    {
        Debug.Log("NonSpLv2 Spが無い場合");
        // 吸収スキルがあるか
        bool isCharge = false;
        foreach (BtlAIAction act in actionList)
        {
            if (act.skill != null)
            {
                if (act.skill.special_effect == 26)
                {
                    Debug.Log("Sp吸収系のスキルを所持しているが発動SPが無い");
                    if (act.skill.need_sp > 0)
                    {
                        BtlAIAction action = new BtlAIAction();
                        action.actionId = 100000;
                        action.target = my.targetCtrl;
                        SetInvokeAction(action);
                    }
                    else
                    {
                        // The target is set on the actionList entry itself before SetInvokeAction
                        // copies it.
                        act.target = my.targetCtrl;
                        SetInvokeAction(act);
                    }
                    isCharge = true;
                }
            }
        }

        if (!isCharge)
        {
            Debug.Log("Sp吸収系のスキルを所持していない場合");
            BtlAIAction action = new BtlAIAction();
            action.actionId = 100000;
            action.target = my.targetCtrl;
            SetInvokeAction(action);
        }
    }

    /// <summary>
    /// Last resort after the redraws run out. Candidates are lotteryList entries without a skill,
    /// such as normal attack and guard, plus skills whose type is not 2, 8, 9 or 4. One is picked
    /// uniformly and is committed without the kind callbacks or use-limit checks.
    /// </summary>
    void ForcedInvoke()
    {
        Debug.Log(" 強制発動 ");
        //回復、異常、デバフ以外
        List<BtlAIAction> invokeList = new List<BtlAIAction>();
        foreach (BtlAIAction action in lotteryList)
        {
            MasterSkill.Param skill = action.skill;
            if (action.skill != null)
            {
                // These four skill types are the only ones excluded from forcing.
                if (action.skill.type != 2
                    && action.skill.type != 8
                    && action.skill.type != 9
                    && action.skill.type != 4)
                {
                    invokeList.Add(action);
                }
            }
            else
            {
                invokeList.Add(action);
            }
        }

        // With no eligible entry nothing is picked here, and the final fallback below applies.
        if (invokeList.Count > 0)
        {
            int randIndex = UnityEngine.Random.Range(0, invokeList.Count);

            BtlAIAction forcedAction = invokeList[randIndex];
            if (forcedAction.skill != null)
            {
                Debug.Log(" forcedAction skill " + forcedAction.skill.name);
                // An unaffordable forced skill goes to the level's SP fallback instead.
                if (my.status.now.sp < forcedAction.skill.need_sp)
                {
                    nonSpCallback();
                }
                else
                {
                    SetInvokeAction(forcedAction);
                }

            }
            else
            {
                Debug.Log(" forcedAction " + forcedAction.actionId);
                SetInvokeAction(forcedAction);
            }


        }
        // バフ、攻撃しかない場合-> 通常攻撃
        if (invokeAction == null)
        {
            // Guarantees a committed action on leaving, so GetAction never returns null through
            // this path.
            Debug.Log("まだ発動アクションが決まっていないので強制通常攻撃");
            BtlAIAction action = new BtlAIAction();
            action.actionId = 100000;
            action.target = my.targetCtrl;
            SetInvokeAction(action);
        }
    }
}
