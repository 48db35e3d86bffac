/*
 * Runs the battle HUD as a singleton. After loading, Initialize fits the player windows and enemy
 * panels to the units in BattleUnitManager and copies the item formation for battle use. Each
 * command phase runs StartCommand, then NextSelectUnit prompts each undecided own unit in turn.
 * The button handlers build that unit's action, SelectEnd moves on, and when no unit is left
 * DecideAction hands the actions off according to the battle mode. All these steps share the
 * isCommand flag and the player-to-enemy target map. Cut-ins, dialogs, stamps and timed labels run
 * on callbacks that other managers assign.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルのHUD。味方・敵のステータス、各味方の攻撃対象、ウェーブのカットイン、行動選択のコマンド、
/// コンティニュー/リタイア、スキル名、説明、オート、スタンプを受け持つ
/// </summary>
public class BattleUIManager : SingletonMonoBehaviour<BattleUIManager>
{
	#region UI部品
	/// <summary>
	/// Root of the whole HUD, which ViewUi shows or hides as one piece.
	/// </summary>
	public GameObject hudRoot;
	/// <summary>
	/// Matched to units by their position in BattleUnitManager.playerUnits (see GetWindow), not by
	/// unit index; Initialize hides slots beyond the party size.
	/// </summary>
	public List<BtlUiPlayerStatusWindow> playerWindows = new List<BtlUiPlayerStatusWindow>();
	/// <summary>
	/// Indexed by each enemy unit's index, so an enemy whose index is past the end of this list
	/// gets no panel.
	/// </summary>
	public List<BtlUiEnemyStatus> enemyStatus = new List<BtlUiEnemyStatus>();
	public BtlUiBossStatus bossStatus;
	public BtlUiWaveCutIn waveCutIn;
	public BtlUiMenuDialog menuDialog;
	public BtlUiActionTimeBar arenaActionTimeBar;
	public BtlContinueDialog continueDialog;
	public BtlUiSkillSelectView skillSelectView;
	public BtlUiItemSelectView itemSelectView;
	public GameObject commandView;
	public GameObject actionWaitDialog;
	public GameObject actionEndWaitDialog;
	public GameObject skillNameObj;
	public UILabel lblSkillName;
	public GameObject battleDescObj;
	public UILabel lblBattleDesc;
	public UISprite imgAuto;
	public UISprite enemyStamp;
	public GameObject fadeObj;
	#endregion

	#region 状態
	/// <summary>
	/// The menu's retire action in Initialize sets these together, with isRetireContinue cleared,
	/// before RetireCallback runs.
	/// </summary>
	public bool isRetireSelf;
	public bool isRetireMenu;
	public bool isRetireContinue;
	/// <summary>
	/// Set by OnMenuButton so repeated presses don't reopen the menu; nothing in this class clears
	/// it.
	/// </summary>
	public bool isOpenMenuWindow;
	#endregion

	#region コールバック (BattleSceneManager が設定し、カットイン等の終わりで呼ぶ)
	/// <summary>
	/// Called from the continue dialog's buttons through ShowContinueDialog; RetireCallback is also
	/// called by the menu retire. A null callback is skipped.
	/// </summary>
	public Action ContinueCallback;
	public Action RetireCallback;
	/// <summary>
	/// The Show* cut-in methods pass these callbacks straight to waveCutIn, so they must be
	/// assigned before those methods are called.
	/// </summary>
	public Action WaveEndToBattleStart;
	public Action WaveEndToBattleOpenStart;
	public Action WaveEndToBattleOpenEnd;
	public Action WaveEndToLastBattle;
	public Action WaveEndToLastBattleOpen;
	public Action WaveEndToNextBattle;
	public Action WaveEndToNextBattleOpen;
	public Action WaveEndToArenaBattleStart;
	public Action WaveEndToArenaBattleStartOpen;
	public Action WaveEndToArenaBattleEnd;
	#endregion

	// 味方インデックス → 攻撃対象の敵インデックス
	private Dictionary<int, int> playerToEnemyTarget = new Dictionary<int, int>();
	// 行動選択中
	private bool isCommand;
	/// <summary>
	/// Timer that hides the battle description; it is kept so that a new SetBattleDesc can stop the
	/// old one.
	/// </summary>
	private Coroutine descCoroutine;
	private PlayerStatus _playerStatus;

	/// <summary>
	/// 味方ステータス窓の演出
	/// </summary>
	public PlayerStatus playerStatus
	{
		// Created on first access and bound to this manager, so its window lookups use the same
		// playerWindows.
		get
		{
			if (_playerStatus == null) _playerStatus = new PlayerStatus(this);
			return _playerStatus;
		}
	}

	/// <summary>
	/// 味方ステータス窓の演出 (行動効果・被ダメージ)
	/// </summary>
	public class PlayerStatus
	{
		private BattleUIManager ui;

		public PlayerStatus(BattleUIManager _ui)
		{
			ui = _ui;
		}

		/// <summary> 回復・強化などの効果をステータス窓に出す </summary>
		public void ActionEffect(BtlUnitControl _unit)
		{
			// A unit with no window does nothing.
			BtlUiPlayerStatusWindow window = ui.GetWindow(_unit);
			if (window == null) return;
			// Any pending window effect is shown before the status numbers refresh.
			ui.WindowEffect(window, _unit);
			window.UpdateStatus(_unit);
		}

		/// <summary> 被ダメージでステータス窓を揺らす </summary>
		public void DamageAction(BtlUnitControl _unit)
		{
			BtlUiPlayerStatusWindow window = ui.GetWindow(_unit);
			if (window == null) return;
			ui.WindowEffect(window, _unit);
			window.DamageAction();
		}
	}

	/// <summary>
	/// Each frame, an enemy panel is shown only while its unit is active, has a model and is not
	/// dead, and it is hidden once the unit dies; panels that are not initialised are left alone.
	/// </summary>
	void Update()
	{
		foreach (BtlUiEnemyStatus es in enemyStatus)
		{
			if (es != null && es.isInitialize && es.unitCtrl != null && es.unitCtrl.isActive && es.unitCtrl.model != null)
			{
				es.Display(!es.unitCtrl.status.now.isDead);
			}
		}
	}

	#region 初期化・ステータス
	/// <summary>
	/// バトル用UIの初期化 (ロード完了後)
	/// </summary>
	public void Initialize()
	{
		BattleUnitManager bum = BattleUnitManager.Instance;
		// Window i is filled from player unit i, so with 4 windows and 3 units the fourth window
		// is hidden.
		for (int i = 0; i < playerWindows.Count; i++)
		{
			if (i < bum.playerUnits.Count) playerWindows[i].InitStatusWindow(bum.playerUnits[i]);
			else playerWindows[i].gameObject.SetActive(false);
		}
		// All enemy panels and the boss panel start hidden; UpdateEnemyStatusInfo then reactivates
		// only those for active enemies.
		foreach (BtlUiEnemyStatus es in enemyStatus)
		{
			es.gameObject.SetActive(false);
		}
		if (bossStatus != null) bossStatus.gameObject.SetActive(false);
		// Targets from a previous battle are dropped, so every player starts aimed at the first
		// living enemy through GetPlayerToEnemyTargetIndex.
		playerToEnemyTarget.Clear();
		foreach (BtlUnitControl e in bum.enemyUnits)
		{
			if (e.isActive) UpdateEnemyStatusInfo(e);
		}
		if (menuDialog != null)
		{
			// A retire from the menu is marked as a self retire from the menu, not from the
			// continue dialog, and then hands over to RetireCallback.
			menuDialog.Set(() =>
			{
				isRetireMenu = true;
				isRetireSelf = true;
				isRetireContinue = false;
				if (RetireCallback != null) RetireCallback();
			});
			menuDialog.gameObject.SetActive(false);
		}
		// Resets every part of the command and wait UI so the battle opens with nothing selected.
		CloseCommandView();
		CloseSkillName();
		ShowActionWaitDialog(false);
		ShowActionEndWaitDialog(false);
		ChangeAutoImg(BattleSceneManager.Instance.isAuto);
		if (battleDescObj != null) battleDescObj.SetActive(false);
		if (enemyStamp != null) enemyStamp.gameObject.SetActive(false);
		// Needs the formation to be loaded already; items spent during battle are counted on the
		// copy this makes.
		SetBattleItems();
	}

	/// <summary>
	/// 編成のアイテムをバトル用に写す (再開時はこの後で個数を保存から戻す)
	/// </summary>
	private void SetBattleItems()
	{
		// Each formation entry is copied into a new ItemData, so the counts that OnSelectItem
		// decrements belong to the battleFormation objects. userId is set again after DataCopy.
		ItemFormation itemFormation = GameDataManager.Instance.itemFormation;
		List<ItemData> battleItems = new List<ItemData>();
		foreach (ItemData item in itemFormation.formation)
		{
			ItemData battleItem = new ItemData();
			battleItem.DataCopy(item);
			battleItem.userId = item.userId;
			battleItems.Add(battleItem);
		}
		itemFormation.battleFormation = battleItems;
	}

	/// <summary>
	/// 味方のステータス窓を更新
	/// </summary>
	public void UpdatePlayerStatus(BtlUnitControl _unit)
	{
		BtlUiPlayerStatusWindow window = GetWindow(_unit);
		// An inactive unit keeps its last shown status.
		if (window != null && _unit.isActive) window.UpdateStatus(_unit);
	}

	/// <summary>
	/// 敵 (入れ替わった敵も) のステータス表示を設定し直す。ボスはボス表示も
	/// </summary>
	public void UpdateEnemyStatusInfo(BtlUnitControl _unit)
	{
		// A boss fills the boss panel and, if its index fits the list, an ordinary panel as well.
		if (_unit.isBoss && bossStatus != null) bossStatus.Initialize(_unit);
		if (_unit.index < enemyStatus.Count)
		{
			enemyStatus[_unit.index].gameObject.SetActive(true);
			enemyStatus[_unit.index].UpdateInfo(_unit);
		}
	}

	/// <summary>
	/// 敵の頭上の攻撃対象マーカーを更新
	/// </summary>
	public void UpdateTargetNum()
	{
		foreach (BtlUiEnemyStatus es in enemyStatus)
		{
			// Only initialised panels of active enemies refresh their markers, which show the
			// players aiming at them.
			if (es.isInitialize && es.unitCtrl != null && es.unitCtrl.isActive) es.AttackUnitMarkerUpdate();
		}
		if (bossStatus != null && bossStatus.isInitialize) bossStatus.AttackUnitMarkerUpdate();
	}

	/// <summary>
	/// UI全体の表示切替 (スキル演出中は隠す)
	/// </summary>
	public void ViewUi(bool _isView)
	{
		if (hudRoot != null) hudRoot.SetActive(_isView);
	}
	#endregion

	#region 攻撃対象
	/// <summary>
	/// 味方の攻撃対象 (未設定や倒れた敵なら生きている先頭の敵)
	/// </summary>
	public int GetPlayerToEnemyTargetIndex(int _playerIndex)
	{
		// A stored target is kept only while that enemy is alive. Otherwise the first living enemy
		// in list order is used, or 0 if none lives, so the result is never negative.
		int index;
		if (playerToEnemyTarget.TryGetValue(_playerIndex, out index) && IsAliveEnemy(index))
		{
			return index;
		}
		index = GetNextAliveEnemy(-1);
		return index < 0 ? 0 : index;
	}

	public void SetPlayerToEnemyTargetIndex(int _playerIndex, int _enemyIndex)
	{
		// The index is stored even if that enemy is dead or out of range; the getter falls back in
		// that case.
		playerToEnemyTarget[_playerIndex] = _enemyIndex;
		UpdateTargetNum();
	}

	/// <summary>
	/// 倒れた敵を狙っていた味方の攻撃対象を次の敵へ
	/// </summary>
	public void ChangeTargetAtTargetDead(int _enemyIndex)
	{
		// The keys are copied first because entries are rewritten inside the loop. Every player
		// aiming at the fallen enemy moves to the next living enemy after it. If no enemy lives,
		// the old index stays and the getter falls back later.
		foreach (int key in new List<int>(playerToEnemyTarget.Keys))
		{
			if (playerToEnemyTarget[key] == _enemyIndex)
			{
				int next = GetNextAliveEnemy(_enemyIndex);
				if (next >= 0) playerToEnemyTarget[key] = next;
			}
		}
		UpdateTargetNum();
	}

	private bool IsAliveEnemy(int _index)
	{
		List<BtlUnitControl> enemies = BattleUnitManager.Instance.enemyUnits;
		// An index that is out of range, or points to an inactive or dead enemy, counts as not
		// alive.
		return _index >= 0 && _index < enemies.Count && enemies[_index].isActive && !enemies[_index].status.now.isDead;
	}

	// _index の次に生きている敵 (一巡して無ければ -1)
	private int GetNextAliveEnemy(int _index)
	{
		// Walks forward from _index with wrap-around and ends on _index itself. With 4 enemies and
		// _index 2 it checks 3, 0, 1, 2; with _index -1 it checks 0, 1, 2, 3. With no enemies the
		// loop never runs and -1 is returned.
		int count = BattleUnitManager.Instance.enemyUnits.Count;
		for (int i = 1; i <= count; i++)
		{
			int next = (_index + i + count) % count;
			if (IsAliveEnemy(next)) return next;
		}
		return -1;
	}
	#endregion

	#region 行動選択
	/// <summary>
	/// 行動選択を始める (行動を選べない自分の味方は選択済み、オートなら自動で決める)
	/// </summary>
	public void StartCommand()
	{
		// Must be set before NextSelectUnit and AutoSelectAll run, since both do nothing without
		// it.
		isCommand = true;
		foreach (BtlUnitControl p in BattleUnitManager.Instance.playerUnits)
		{
			if (!p.isActive) continue;
			BtlUiPlayerStatusWindow window = GetWindow(p);
			if (window != null) window.ResetSelectInfo();
			// Another user's units (in Multi) and units that can choose for themselves are left
			// for selection. Own units that are dead or under an abnormal status get no prompt and
			// are marked decided here.
			if (!IsMine(p) || IsOwnCommandUnit(p)) continue;
			// 混乱中は敵味方かまわず攻撃する
			if (!p.status.now.isDead && p.status.now.HasStatusEffect(BtlStatusEffect.Kind.Fog)) p.ConstructActionInfoFog();
			p.isActionSelected = true;
		}
		UpdateTargetNum();
		// In Arena a countdown runs alongside selection; when it runs out, every undecided unit is
		// set to a normal attack.
		if (GameDataManager.Instance.battleMode == GameDataManager.BattleMode.Arena && arenaActionTimeBar != null)
		{
			arenaActionTimeBar.TimeOverCallback = AutoSelectAll;
			arenaActionTimeBar.StartCountdown();
		}
		// Auto decides every unit at once; otherwise the first undecided unit is prompted.
		if (BattleSceneManager.Instance.isAuto) AutoSelectAll();
		else NextSelectUnit();
	}

	// 自分が操作する味方か (マルチは自分のユニットだけ)
	private bool IsMine(BtlUnitControl _unit)
	{
		// Outside Multi, every player unit counts as one's own.
		return GameDataManager.Instance.battleMode != GameDataManager.BattleMode.Multi || _unit.unitData.userId == GameDataManager.Instance.UserId;
	}

	// 自分が行動を選ぶユニットか (生きていて睡眠・混乱でない自分の味方)
	private bool IsOwnCommandUnit(BtlUnitControl _unit)
	{
		// Relies on CheckNowAbnormal to exclude units whose status takes away the choice.
		return _unit.isActive && IsMine(_unit) && !_unit.status.now.isDead && !_unit.status.CheckNowAbnormal();
	}

	// 行動未選択の次の味方を選択中にする。全員決まったら行動を確定
	private void NextSelectUnit()
	{
		// Once DecideAction or CloseCommandView has cleared isCommand, late calls from buttons or
		// the arena timer stop here.
		if (!isCommand) return;
		BattleUnitManager bum = BattleUnitManager.Instance;
		// Units are prompted in list order: the first own, choosing, undecided unit becomes the
		// select unit and the command view opens for it.
		for (int i = 0; i < bum.playerUnits.Count; i++)
		{
			BtlUnitControl p = bum.playerUnits[i];
			if (IsOwnCommandUnit(p) && !p.isActionSelected)
			{
				bum.SetSelectUnit(i);
				BtlUiPlayerStatusWindow window = GetWindow(p);
				if (window != null) window.SetSelecting();
				if (commandView != null) commandView.SetActive(true);
				return;
			}
		}
		// Reached only when no unit is left to prompt, including when no unit can choose at all.
		DecideAction();
	}

	// 行動を確定して送る (シングルはその場でターン実行へ)
	private void DecideAction()
	{
		// Clears isCommand first, so no more input is accepted while the actions are handed off.
		CloseCommandView();
		BattleSceneManager bsm = BattleSceneManager.Instance;
		BattleUnitManager bum = BattleUnitManager.Instance;
		GameDataManager.BattleMode mode = GameDataManager.Instance.battleMode;
		// Arena sends the choice and waits for the other side. Online Multi sends only this user's
		// active units and waits for the other users. Single and offline Multi resolve the turn
		// here at once.
		if (mode == GameDataManager.BattleMode.Arena)
		{
			if (arenaActionTimeBar != null) arenaActionTimeBar.StopCountdown();
			ShowActionEndWaitDialog(true);
			bsm.ArenaPlayerActionSelect();
		}
		else if (mode == GameDataManager.BattleMode.Multi && !PhotonNetwork.offlineMode)
		{
			ShowActionWaitDialog(true);
			List<BtlUnitControl> own = bum.playerUnits.FindAll(p => p.isActive && p.unitData.userId == GameDataManager.Instance.UserId);
			bsm.MultiPlayerActionSelect(own);
		}
		else
		{
			// The computed results fill the action windows, then the camera is reset and
			// SetGuardUnit runs before the progress moves to BattleWait.
			bum.SetUnitsActionResult();
			UpdateAllPlayerSelectAction();
			BattleCameraManager.Instance.SetLayerCullingMask("Player", true);
			BattleCameraManager.Instance.Reset3DCam(true);
			bum.SetGuardUnit();
			BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.BattleWait;
		}
	}

	// 選択中の味方の行動が決まった
	private void SelectEnd(BtlUnitControl _unit)
	{
		// The unit is marked decided before NextSelectUnit runs, or the same unit would be
		// prompted again.
		_unit.isActionSelected = true;
		UpdatePlayerActionWindow(_unit);
		NextSelectUnit();
	}

	// 行動を選べる味方 (選択中)
	private BtlUnitControl SelectingUnit()
	{
		BtlUnitControl unit = BattleUnitManager.Instance.selectUnit;
		// Returns null once the unit has decided, so a second tap cannot build a second action.
		return (isCommand && unit != null && !unit.isActionSelected) ? unit : null;
	}

	/// <summary> 攻撃ボタン </summary>
	public void OnAttackButton()
	{
		BtlUnitControl unit = SelectingUnit();
		if (unit == null) return;
		// Uses the player's stored target, with the usual fallback to a living enemy.
		unit.targetUnitIndex = GetPlayerToEnemyTargetIndex(unit.index);
		unit.ConstructActionInfoNormal();
		SelectEnd(unit);
	}

	/// <summary> 防御ボタン </summary>
	public void OnGuardButton()
	{
		BtlUnitControl unit = SelectingUnit();
		if (unit == null) return;
		unit.targetUnitIndex = GetPlayerToEnemyTargetIndex(unit.index);
		unit.ConstructActionInfoGuard();
		SelectEnd(unit);
	}

	/// <summary> スキルボタン (スキル一覧を開く) </summary>
	public void OnSkillButton()
	{
		BtlUnitControl unit = SelectingUnit();
		if (unit == null || skillSelectView == null) return;
		if (itemSelectView != null) itemSelectView.Hide();
		// Selection finishes in OnSelectSkill, which the list calls back.
		skillSelectView.CreateSkillList(unit, OnSelectSkill);
	}

	/// <summary> アイテムボタン (アイテム一覧を開く) </summary>
	public void OnItemButton()
	{
		BtlUnitControl unit = SelectingUnit();
		if (unit == null || itemSelectView == null) return;
		if (skillSelectView != null) skillSelectView.Hide();
		// Selection finishes in OnSelectItem, which the list calls back.
		itemSelectView.Init(OnSelectItem);
		itemSelectView.Disp();
	}

	/// <summary> 攻撃対象を次の敵へ (選択中の味方の targetUnitIndex も) </summary>
	public void OnTargetChange()
	{
		BtlUnitControl unit = SelectingUnit();
		if (unit == null) return;
		// Steps to the next living enemy after the current target, wrapping around. For example,
		// with enemies 0 and 2 alive and target 2, the next target is 0. Nothing changes if no
		// enemy lives.
		int next = GetNextAliveEnemy(GetPlayerToEnemyTargetIndex(unit.index));
		if (next < 0) return;
		SetPlayerToEnemyTargetIndex(unit.index, next);
		unit.targetUnitIndex = next;
	}

	/// <summary> オートの切り替え </summary>
	public void OnAutoButton()
	{
		BattleSceneManager bsm = BattleSceneManager.Instance;
		// Turning auto on during selection settles every undecided unit at once; turning it off
		// keeps the choices already made.
		bsm.isAuto = !bsm.isAuto;
		ChangeAutoImg(bsm.isAuto);
		if (bsm.isAuto && isCommand) AutoSelectAll();
	}

	/// <summary> メニューを開く </summary>
	public void OnMenuButton()
	{
		if (menuDialog == null || isOpenMenuWindow) return;
		isOpenMenuWindow = true;
		menuDialog.Show();
	}

	private void OnSelectSkill(BtlUiSkillSelectViewCell _cell)
	{
		BtlUnitControl unit = SelectingUnit();
		if (unit == null || _cell.skill == null || _cell.skill.skill == null) return;
		MasterSkill.Param skill = _cell.skill.skill;
		// With too little SP, the "ng" sound plays and the unit stays undecided with the list
		// still open.
		if (!skillSelectView.IsSpCheck(skill.need_sp))
		{
			SoundManager.Instance.PlaySE("ng");
			return;
		}
		BtlSelectSkillData select = new BtlSelectSkillData(_cell.skill);
		// A bounds value below 4 aims at an ally, a fallen one for resuscitation; any other bounds
		// aims at the stored enemy target.
		select.targetIndex = (skill.bounds < 4) ? GetAllyTarget(unit, skill.type == (int)SkillTypes.Type.Resuscitation) : GetPlayerToEnemyTargetIndex(unit.index);
		unit.ConstructActionInfoSkill(select);
		skillSelectView.Hide();
		SelectEnd(unit);
	}

	private void OnSelectItem(BtlItemStatus _item)
	{
		BtlUnitControl unit = SelectingUnit();
		if (unit == null || _item == null) return;
		List<ItemData> formation = GameDataManager.Instance.itemFormation.battleFormation;
		// An index past the battle list, or an empty stack, is refused with the "ng" sound.
		if (_item.itemIndex >= formation.Count || formation[_item.itemIndex].count <= 0)
		{
			SoundManager.Instance.PlaySE("ng");
			return;
		}
		// The item is spent when it is chosen, before the turn resolves.
		formation[_item.itemIndex].count--;
		// Uses the same ally or enemy split as skills: a bounds value below 4 aims at an ally.
		unit.targetUnitIndex = ((int)_item.bounds < 4) ? GetAllyTarget(unit, _item.effectType == BtlItemStatus.ItemEffType.Resuscitation) : GetPlayerToEnemyTargetIndex(unit.index);
		unit.ConstructActionInfoItem(_item);
		itemSelectView.Hide();
		SelectEnd(unit);
	}

	// 味方向けの対象 (蘇生なら倒れた味方、それ以外はHPの割合が一番低い味方)
	private int GetAllyTarget(BtlUnitControl _unit, bool _isRevive)
	{
		BtlUnitControl target = null;
		foreach (BtlUnitControl p in BattleUnitManager.Instance.playerUnits)
		{
			// Only active units whose dead state equals _isRevive compete, so a revive looks among
			// the fallen and other effects look among the living.
			if (!p.isActive || p.status.now.isDead != _isRevive) continue;
			// The lowest HP ratio wins and ties keep the earlier unit, so ratios 0.8, 0.3, 0.3
			// pick the second unit. With no candidate, the user's own index is returned.
			if (target == null || p.status.now.GetHpPer() < target.status.now.GetHpPer()) target = p;
		}
		return target != null ? target.index : _unit.index;
	}

	// 行動未選択の自分の味方はすべて通常攻撃にして確定
	private void AutoSelectAll()
	{
		// The arena timer and the auto button also call this, hence the isCommand check.
		if (!isCommand) return;
		foreach (BtlUnitControl p in BattleUnitManager.Instance.playerUnits)
		{
			if (!IsOwnCommandUnit(p) || p.isActionSelected) continue;
			p.targetUnitIndex = GetPlayerToEnemyTargetIndex(p.index);
			p.ConstructActionInfoNormal();
			p.isActionSelected = true;
			UpdatePlayerActionWindow(p);
		}
		// Every own unit is now decided, so this call reaches DecideAction.
		NextSelectUnit();
	}

	/// <summary>
	/// 味方の選んだ行動をステータス窓に出す
	/// </summary>
	public void UpdatePlayerActionWindow(BtlUnitControl _unit)
	{
		BtlUiPlayerStatusWindow window = GetWindow(_unit);
		if (window != null && _unit.actionResult != null)
		{
			// An action type of Non leaves the window as it was.
			switch (_unit.actionResult.actionType)
			{
				case BattleTypes.ActionType.Attack:
					window.SetSelectedActionToAttack();
					break;
				case BattleTypes.ActionType.Guard:
					window.SetSelectedActionToGuard();
					break;
				case BattleTypes.ActionType.Skill:
					List<BtlSelectSkillData> skills = new List<BtlSelectSkillData>();
					// Adds one entry per action data whose skill id resolves; if none resolve, the
					// window is left unchanged.
					foreach (BtlActionData data in _unit.actionResult.actionDataList)
					{
						BtlSelectSkillData sd = new BtlSelectSkillData(data.skillId);
						if (sd.skill != null) skills.Add(sd);
					}
					if (skills.Count > 0) window.SetSelectedActionToSkill(skills);
					break;
				case BattleTypes.ActionType.Item:
					// Only the first action data's item is shown, and a missing item shows an
					// empty name.
					MasterBattleItem.Param item = (_unit.actionResult.actionDataList.Count > 0) ? MasterDataManager.Instance.GetItem(_unit.actionResult.actionDataList[0].itemId) : null;
					window.SetSelectedActionToItem(item != null ? item.name : string.Empty);
					break;
			}
		}
		// The markers refresh even when no window or result was found.
		UpdateTargetNum();
	}

	/// <summary>
	/// 全味方の選んだ行動を表示
	/// </summary>
	public void UpdateAllPlayerSelectAction()
	{
		foreach (BtlUnitControl p in BattleUnitManager.Instance.playerUnits)
		{
			// Dead units are skipped so their windows are not overwritten.
			if (p.isActive && p.isActionSelected && !p.status.now.isDead) UpdatePlayerActionWindow(p);
		}
	}

	/// <summary>
	/// コマンドを閉じる
	/// </summary>
	public void CloseCommandView()
	{
		// Clearing isCommand here also blocks further input after DecideAction.
		isCommand = false;
		if (commandView != null) commandView.SetActive(false);
		if (skillSelectView != null) skillSelectView.Hide();
		if (itemSelectView != null) itemSelectView.Hide();
	}
	#endregion

	#region ダイアログ・表示
	public void ShowActionWaitDialog(bool _isShow)
	{
		if (actionWaitDialog != null) actionWaitDialog.SetActive(_isShow);
	}

	public void ShowActionEndWaitDialog(bool _isShow)
	{
		if (actionEndWaitDialog != null) actionEndWaitDialog.SetActive(_isShow);
	}

	/// <summary>
	/// コンティニュー確認 (コンティニュー/リタイアのコールバックを渡す)
	/// </summary>
	public void ShowContinueDialog()
	{
		if (continueDialog == null) return;
		// The callbacks are read when a button is pressed, not when the dialog opens.
		continueDialog.ContinueInit(() =>
		{
			if (ContinueCallback != null) ContinueCallback();
		}, () =>
		{
			if (RetireCallback != null) RetireCallback();
		});
	}

	public void HideContinueDialog()
	{
		if (continueDialog != null) continueDialog.gameObject.SetActive(false);
	}

	public void ShowSkillName(string _name)
	{
		if (lblSkillName != null) lblSkillName.text = _name;
		if (skillNameObj != null) skillNameObj.SetActive(true);
	}

	public void CloseSkillName()
	{
		if (skillNameObj != null) skillNameObj.SetActive(false);
	}

	/// <summary>
	/// 効果の説明を少しの間出す
	/// </summary>
	public void SetBattleDesc(string _desc)
	{
		// Empty text or a missing label leaves the current description as it is.
		if (string.IsNullOrEmpty(_desc) || lblBattleDesc == null) return;
		lblBattleDesc.text = _desc;
		// A running timer is stopped so the new text gets its full 2 seconds instead of being
		// hidden early by the old timer.
		if (descCoroutine != null) StopCoroutine(descCoroutine);
		descCoroutine = StartCoroutine(IE_HideLater(battleDescObj, 2f));
	}

	public void ChangeAutoImg(bool _isAuto)
	{
		if (imgAuto != null) imgAuto.spriteName = _isAuto ? "btn_auto_on" : "btn_auto_off";
	}

	/// <summary>
	/// 画面を暗くしていく (アリーナの強制終了)
	/// </summary>
	public void FadeOutGo()
	{
		if (fadeObj == null) return;
		fadeObj.SetActive(true);
		// Fades alpha to 1 over 0.5 seconds, and the object stays active afterwards.
		TweenAlpha.Begin(fadeObj, 0.5f, 1f);
	}

	/// <summary>
	/// マルチのスタンプをそのユーザーの味方窓に出す
	/// </summary>
	public void MultiStampPop(string _type, string _userId)
	{
		foreach (BtlUnitControl p in BattleUnitManager.Instance.playerUnits)
		{
			BtlUiPlayerStatusWindow window = GetWindow(p);
			// Matches the unit's userId as a string, so every window of that user shows the stamp
			// for 3 seconds.
			if (window == null || !p.isActive || p.unitData.userId.ToString() != _userId || window.stampSprite == null) continue;
			window.stampSprite.spriteName = _type;
			StartCoroutine(IE_HideLater(window.stampSprite.gameObject, 3f));
		}
	}

	/// <summary>
	/// アリーナの相手のスタンプ
	/// </summary>
	public void ArenaStampPop(string _type)
	{
		if (enemyStamp == null) return;
		enemyStamp.spriteName = _type;
		StartCoroutine(IE_HideLater(enemyStamp.gameObject, 3f));
	}

	private IEnumerator IE_HideLater(GameObject _obj, float _time)
	{
		// Shows the object, waits, then hides it; the second null check covers an object destroyed
		// during the wait.
		if (_obj == null) yield break;
		_obj.SetActive(true);
		yield return new WaitForSeconds(_time);
		if (_obj != null) _obj.SetActive(false);
	}
	#endregion

	#region カットイン
	public void ShowWaveBattleStart()
	{
		// Passes the three battle-start callbacks on; the boss variant below uses the same three.
		waveCutIn.ShowWaveBattleStart(WaveEndToBattleStart, WaveEndToBattleOpenStart, WaveEndToBattleOpenEnd);
	}

	public void ShowWaveBossBattleStart()
	{
		waveCutIn.ShowWaveBossBattleStart(WaveEndToBattleStart, WaveEndToBattleOpenStart, WaveEndToBattleOpenEnd);
	}

	public void ShowWaveLastBattle(bool _isRestart)
	{
		// The last and next battle cut-ins get no third callback and pass the restart flag
		// through.
		waveCutIn.ShowWaveLastBattleStart(WaveEndToLastBattle, WaveEndToLastBattleOpen, null, _isRestart);
	}

	public void ShowWaveNextBattle(bool _isRestart)
	{
		waveCutIn.ShowWaveNextBattle(WaveEndToNextBattle, WaveEndToNextBattleOpen, null, _isRestart);
	}

	public void ShowArenaBattleStart()
	{
		waveCutIn.ShowWaveArenaBattleStart(WaveEndToArenaBattleStart, WaveEndToArenaBattleStartOpen);
	}

	/// <summary>
	/// アリーナ終了 (1:勝ち 2:負け それ以外:引き分け)
	/// </summary>
	public void ShowArenaBattleEnd(int _resultType)
	{
		waveCutIn.ShowWaveArenaBattleEnd(_resultType, WaveEndToArenaBattleEnd);
	}
	#endregion

	// 味方のステータス窓
	private BtlUiPlayerStatusWindow GetWindow(BtlUnitControl _unit)
	{
		// The window is chosen by position in playerUnits, not by unit.index; a unit that is not
		// in the list, or is past the window count, gets null.
		int index = BattleUnitManager.Instance.playerUnits.IndexOf(_unit);
		return (index >= 0 && index < playerWindows.Count) ? playerWindows[index] : null;
	}

	// ユニットに溜まったステータス窓エフェクトを窓に出す
	private void WindowEffect(BtlUiPlayerStatusWindow _window, BtlUnitControl _unit)
	{
		// The effect name is cleared after one use, so the same effect is not shown twice.
		if (string.IsNullOrEmpty(_unit.statusWindowEffectName)) return;
		BattleEffectManager.Instance.CreateEffect(_unit.statusWindowEffectName, Vector3.zero, _window.transform);
		_unit.statusWindowEffectName = null;
	}
}
