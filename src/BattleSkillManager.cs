/*
 * Holds skill master data keyed by ID and starts skill presentations. ConstructSkills must run
 * first. Each Invoke method reads the acting unit from the unit manager, sets invokeSkill and
 * invokeSetting for the presentation to read, and activates the matching behaviour. totalFrame
 * counts presentation time while FrameCounter(true) is in effect.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトル中のスキル管理。スキルと演出設定をマスタから持ち、発動を演出コンポーネント
/// (BtlSkillBehavior / BtlBurstSkillBehavior / BtlScapegoat) へ渡す
/// </summary>
public class BattleSkillManager : SingletonMonoBehaviour<BattleSkillManager>
{
	/// <summary> スキルID → スキル </summary>
	public Dictionary<int, MasterSkill.Param> skills = new Dictionary<int, MasterSkill.Param>();
	/// <summary> スキルID → 演出設定 </summary>
	public Dictionary<int, MasterSkillSettings.Param> settings = new Dictionary<int, MasterSkillSettings.Param>();
	/// <summary> アビリティID → 使用回数制限 </summary>
	public Dictionary<int, LimitSkill> dicLimitSkill = new Dictionary<int, LimitSkill>();
	/// <summary>
	/// Having an entry here is what routes a skill to the burst presentation instead of the normal
	/// one.
	/// </summary>
	private Dictionary<int, MasterBurstSkillSettings.Param> burstSettings = new Dictionary<int, MasterBurstSkillSettings.Param>();

	/// <summary> スキル演出開始からのフレーム数 (60/秒) </summary>
	public float totalFrame;
	private bool isFrameCount;

	/// <summary> 発動中のスキルと演出設定 </summary>
	public MasterSkill.Param invokeSkill;
	public MasterSkillSettings.Param invokeSetting;

	/// <summary> 通常スキル演出 </summary>
	public BtlSkillBehavior sb;
	/// <summary> 必殺スキル演出 </summary>
	public BtlBurstSkillBehavior burst;
	/// <summary> かばうフィールドの元 </summary>
	public BtlScapegoat scapegoatOrigin;

	void Update()
	{
		if (isFrameCount)
		{
			// Counts 60 frames per second of scaled game time, so the value is fractional; for
			// example, 0.5 s adds 30.
			totalFrame += 60f * Time.deltaTime;
		}
	}

	/// <summary>
	/// スキル・演出設定・制限スキルをマスタから構築する
	/// </summary>
	public void ConstructSkills()
	{
		MasterDataManager mdm = MasterDataManager.Instance;
		skills.Clear();
		settings.Clear();
		burstSettings.Clear();
		dicLimitSkill.Clear();
		foreach (MasterSkill.Param p in mdm.master_skill.param)
		{
			// In each table the first row per ID wins; later duplicates are ignored.
			if (!skills.ContainsKey(p.skill_id)) skills.Add(p.skill_id, p);
		}
		foreach (MasterSkillSettings.Param p in mdm.master_skill_settings.param)
		{
			if (!settings.ContainsKey(p.skill_id)) settings.Add(p.skill_id, p);
		}
		foreach (MasterBurstSkillSettings.Param p in mdm.master_burst_skill_settings.param)
		{
			if (!burstSettings.ContainsKey(p.skill_id)) burstSettings.Add(p.skill_id, p);
		}
		foreach (MasterLimitedAbility.Param p in mdm.master_limited_ability.param)
		{
			if (!dicLimitSkill.ContainsKey(p.ability_id)) dicLimitSkill.Add(p.ability_id, new LimitSkill { limit = p });
		}
		Debug.Log("ConstructSkills skills : " + skills.Count + " settings : " + settings.Count);
	}

	/// <summary>
	/// スキル演出のフレームカウント開始・停止 (停止で0に戻す)
	/// </summary>
	public void FrameCounter(bool _isCount)
	{
		isFrameCount = _isCount;
		// Stopping resets the count to 0, while starting keeps the current count.
		if (!_isCount)
		{
			totalFrame = 0f;
		}
	}

	/// <summary>
	/// 通常スキル (_isSkill が false なら特別行動で、行動終了は呼び出し元)
	/// </summary>
	public void InvokeSkill(int _skillId, bool _isSkill)
	{
		BtlUnitControl invoker = BattleUnitManager.Instance.actionUnit;
		invokeSkill = skills.ContainsKey(_skillId) ? skills[_skillId] : null;
		invokeSetting = settings.ContainsKey(_skillId) ? settings[_skillId] : null;
		// A missing skill, setting or behaviour skips the presentation entirely.
		if (invokeSkill == null || invokeSetting == null || sb == null)
		{
			Debug.Log("<color=red>スキル演出なし</color> " + _skillId);
			// With _isSkill false the caller ends the action itself, so ActionEnd is not called
			// here.
			if (_isSkill) invoker.action.ActionEnd();
			return;
		}
		BtlSkillBehaviorData data = new BtlSkillBehaviorData();
		data.SettingImport(invokeSetting);
		sb.gameObject.SetActive(true);
		sb.Initialize(data, _isSkill);
	}

	/// <summary>
	/// 必殺スキル (演出設定が無ければ通常スキルとして発動)
	/// </summary>
	public void InvokeBurstSkill(int _skillId)
	{
		if (!burstSettings.ContainsKey(_skillId) || burst == null)
		{
			// Falling back with _isSkill true means the action still ends when there is no burst
			// presentation.
			InvokeSkill(_skillId, true);
			return;
		}
		invokeSkill = skills[_skillId];
		invokeSetting = settings.ContainsKey(_skillId) ? settings[_skillId] : null;
		BtlBurstSkillBehaviorData data = new BtlBurstSkillBehaviorData();
		data.SettingImport(burstSettings[_skillId]);
		BtlUnitControl invoker = BattleUnitManager.Instance.actionUnit;
		// The hit count is the number of hit frames other than -1; for example, frames 10, -1 and
		// 25 give 2.
		invoker.invokeHitCnt = data.hitFrames.FindAll(f => f != -1).Count;
		burst.gameObject.SetActive(true);
		burst.Initialize(data);
	}

	/// <summary>
	/// かばうフィールドを行動対象に張る
	/// </summary>
	public void InvokeScapegoat(int _skillId)
	{
		BtlUnitControl invoker = BattleUnitManager.Instance.actionUnit;
		invokeSkill = skills.ContainsKey(_skillId) ? skills[_skillId] : null;
		invokeSetting = settings.ContainsKey(_skillId) ? settings[_skillId] : null;
		// Only the setting and the origin are required, so invokeSkill may stay null here.
		if (invokeSetting == null || scapegoatOrigin == null)
		{
			invoker.action.ActionEnd();
			return;
		}
		// With no target, the field is placed on the invoker itself.
		BtlUnitControl target = invoker.targetCtrl != null ? invoker.targetCtrl : invoker;
		BtlScapegoat scapegoat = Instantiate(scapegoatOrigin, target.transform.position, Quaternion.identity);
		scapegoat.SetInvoke(invoker, target, _skillId);
	}
}
