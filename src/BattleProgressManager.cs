/*
 * Drives the battle as a state machine polled in Update. Setting Progress marks the state as just
 * entered and clears the wait, so a state's one-time work runs on its first polled frame. States
 * with a wait move on by themselves on a later frame; the others move on only when another manager
 * or a UI callback sets Progress. Nothing runs until the scene is initialised and a wave has
 * started. NextWave clears isWaveStart, which pauses the loop until the curtain-open action sets
 * it again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトル進行管理。Progress の状態ごとに各マネージャーへ処理を渡して
/// ウェーブ開始 → 行動選択 → 戦闘 → ターン終了 → ウェーブ終了 → リザルト と進める
/// </summary>
public class BattleProgressManager : SingletonMonoBehaviour<BattleProgressManager>
{
	private BattleTypes.ProgressType progress;
	// 状態が変わった直後のフレームか
	private bool isEnter;
	// 状態ごとの待ち時間
	private float waitTime;
	// 敵補充中
	private bool isReload;

	/// <summary>
	/// 現在の進行状態
	/// </summary>
	public BattleTypes.ProgressType Progress
	{
		get { return progress; }
		set
		{
			Debug.Log("<color=cyan>Progress</color> " + progress + " -> " + value);
			progress = value;
			isEnter = true;
			waitTime = 0f;
		}
	}

	void Update()
	{
		BattleSceneManager bsm = BattleSceneManager.Instance;
		// Both flags gate everything, including the countdown of waitTime.
		if (!bsm.isInitialize || !bsm.isWaveStart)
		{
			return;
		}
		if (waitTime > 0f)
		{
			waitTime -= Time.deltaTime;
			return;
		}
		// isEnter is consumed before the switch, so a state set inside the switch raises it again
		// for the next frame.
		bool enter = isEnter;
		isEnter = false;
		BattleUnitManager bum = BattleUnitManager.Instance;

		switch (progress)
		{
			case BattleTypes.ProgressType.CamMove:
				if (enter)
				{
					BattleCameraManager.Instance.SetCommandPosition();
					// The wave-start passive runs once per wave; NextWave resets the flag.
					if (!bum.isWaveStartPassive)
					{
						bum.WaveStartPassive();
						bum.isWaveStartPassive = true;
					}
					// Returning keeps the state. After 0.5 s, the next frame sees enter as false
					// and moves on to BattleSetting.
					waitTime = 0.5f;
					return;
				}
				Progress = BattleTypes.ProgressType.BattleSetting;
				break;

			case BattleTypes.ProgressType.BattleSetting:
				if (enter) TurnSetting();
				break;

			case BattleTypes.ProgressType.ActionSelect:
				if (enter) BattleUIManager.Instance.StartCommand();
				break;

			case BattleTypes.ProgressType.BattleWait:
				if (enter)
				{
					BattleUIManager.Instance.CloseCommandView();
					bsm.ChangeBtlSpeed();
					waitTime = 0.5f;
					return;
				}
				Progress = BattleTypes.ProgressType.Battle;
				break;

			case BattleTypes.ProgressType.Battle:
				// Runs every frame while in Battle; leaving this state is up to the unit manager.
				bum.BattleAction();
				break;

			case BattleTypes.ProgressType.InvokeSustain:
				if (enter) bum.InvokeSustain();
				break;

			case BattleTypes.ProgressType.TurnEnd:
				if (enter)
				{
					TurnEnd();
				}
				else if (isReload)
				{
					bum.Reload();
				}
				break;

			case BattleTypes.ProgressType.GameOver:
				if (enter) GameOver();
				break;

			case BattleTypes.ProgressType.ResultDirection:
				if (enter)
				{
					BattleCameraManager.Instance.ClearCamera();
					bum.BtlClearAnimation();
					waitTime = 1f;
					return;
				}
				Progress = BattleTypes.ProgressType.Clear;
				BattleUIManager.Instance.waveCutIn.ShowWaveBattleClear(() =>
				{
					// The callback advances only if nothing changed the state in the meantime, so
					// a late cut-in cannot override a newer state.
					if (progress == BattleTypes.ProgressType.Clear) Progress = BattleTypes.ProgressType.Drop;
				});
				break;

			case BattleTypes.ProgressType.Drop:
				if (enter)
				{
					BattleDropItemManager.Instance.PlayResult(() =>
					{
						// Same check as the clear cut-in: the drop result advances only from Drop.
						if (progress == BattleTypes.ProgressType.Drop) Progress = BattleTypes.ProgressType.ResultConnect;
					});
				}
				break;

			case BattleTypes.ProgressType.ResultConnect:
				if (enter)
				{
					// The state moves to ResultWait before the callback, so a state the callback
					// sets wins.
					Progress = BattleTypes.ProgressType.ResultWait;
					if (bsm.battleResultCallback != null) bsm.battleResultCallback();
				}
				break;
		}
	}

	/// <summary>
	/// ターン開始前の準備 (敵の行動決定・行動順・中断データ保存)
	/// </summary>
	private void TurnSetting()
	{
		BattleSceneManager bsm = BattleSceneManager.Instance;
		BattleUnitManager bum = BattleUnitManager.Instance;
		isReload = false;
		bsm.multiPlayerActionSelect.Clear();
		bsm.isMultiPlayerActionStart = false;
		foreach (BtlUnitControl p in bum.playerUnits)
		{
			p.isActionSelected = false;
		}
		bum.BattleUnitSetting();
		bum.CreateOrder();
		bum.ResetDamageUiPos();
		BattleSaveDataManager.Instance.BattleDataSave();
		Progress = BattleTypes.ProgressType.ActionSelect;
	}

	/// <summary>
	/// ターン終了。全滅・ウェーブ終了・敵補充を判定して次へ
	/// </summary>
	private void TurnEnd()
	{
		BattleSceneManager bsm = BattleSceneManager.Instance;
		BattleUnitManager bum = BattleUnitManager.Instance;
		bsm.ResetBtlSpeed();
		// The turn count rises before status effects are updated and the wipe checks run.
		bsm.turnCnt++;
		bum.UpdateStatusEffects();
		foreach (BtlUnitControl p in bum.playerUnits)
		{
			if (p.isActive) BattleUIManager.Instance.UpdatePlayerStatus(p);
		}
		BattleCameraManager.Instance.Reset3DCam(false);

		bool playerDead = bum.CheckPlayerGroupDeath();
		bool enemyDead = bum.CheckEnemyGroupDeath();
		if (GameDataManager.Instance.battleMode == GameDataManager.BattleMode.Arena)
		{
			// In arena, a wipe on either side ends the battle straight away, with no waves, drops
			// or game-over flow. The enemy check here uses its false variant.
			if (playerDead || bum.CheckEnemyGroupDeath(false))
			{
				Progress = BattleTypes.ProgressType.ResultWait;
				bsm.ArenaBattleEnd();
				return;
			}
			Progress = BattleTypes.ProgressType.BattleSetting;
			return;
		}
		// A player wipe is tested first, so a mutual wipe is a game over.
		if (playerDead)
		{
			Progress = BattleTypes.ProgressType.GameOver;
		}
		else if (enemyDead)
		{
			bum.BattleWinPlayersPassive();
			// When CheckWave is true the result direction follows; otherwise the next wave begins.
			if (bsm.CheckWave())
			{
				Progress = BattleTypes.ProgressType.ResultDirection;
			}
			else
			{
				NextWave();
			}
		}
		else if (bum.IsReloadEnemy())
		{
			bum.ReloadEnemy();
			isReload = true;
		}
		else
		{
			Progress = BattleTypes.ProgressType.BattleSetting;
		}
	}

	/// <summary>
	/// 次のウェーブへ。幕が閉じている間に敵を入れ替え、幕が開いたら戦闘再開
	/// </summary>
	private void NextWave()
	{
		BattleSceneManager bsm = BattleSceneManager.Instance;
		BattleUIManager ui = BattleUIManager.Instance;
		// These are read before the wave advances; read after bsm.NextWave, they would be
		// evaluated against the new wave.
		bool isBoss = bsm.IsNextWaveToBoss();
		bool isLast = bsm.CheckNextWaveToLast();
		bsm.NextWave();
		bsm.isWaveStart = false;
		BattleUnitManager.Instance.isWaveStartPassive = false;
		// Wait has no case in Update, so nothing runs until the open action sets CamMove.
		Progress = BattleTypes.ProgressType.Wait;

		System.Action setup = () =>
		{
			BattleUnitManager.Instance.NextWaveEnemy();
			foreach (BtlUnitControl e in BattleUnitManager.Instance.enemyUnits)
			{
				if (e.isActive) ui.UpdateEnemyStatusInfo(e);
			}
			ui.UpdateTargetNum();
			bsm.ChangeBtlBgm();
		};
		System.Action open = () =>
		{
			bsm.isWaveStart = true;
			BattleUnitManager.Instance.BtlStartVoice(isBoss);
			Progress = BattleTypes.ProgressType.CamMove;
		};
		// Boss is tested before last. Each branch hands the same setup and open actions to its own
		// cut-in.
		if (isBoss)
		{
			ui.WaveEndToBattleStart = setup;
			ui.WaveEndToBattleOpenStart = open;
			ui.WaveEndToBattleOpenEnd = null;
			ui.ShowWaveBossBattleStart();
		}
		else if (isLast)
		{
			ui.WaveEndToLastBattle = setup;
			ui.WaveEndToLastBattleOpen = open;
			ui.ShowWaveLastBattle(false);
		}
		else
		{
			ui.WaveEndToNextBattle = setup;
			ui.WaveEndToNextBattleOpen = open;
			ui.ShowWaveNextBattle(false);
		}
	}

	/// <summary>
	/// 全滅。敗北演出のあとコンティニュー確認 (レイドは敗北リザルト、コンティニュー不可はリタイア)
	/// </summary>
	private void GameOver()
	{
		BattleSceneManager bsm = BattleSceneManager.Instance;
		BattleCameraManager.Instance.LoseCamera();
		BattleUIManager.Instance.CloseCommandView();
		BattleUIManager.Instance.waveCutIn.ShowWaveBattleLose(null);
		StartCoroutine(WaitGameOver(bsm));
	}

	private System.Collections.IEnumerator WaitGameOver(BattleSceneManager bsm)
	{
		// The state is checked again after 2 s, so a change during the wait cancels the rest.
		yield return new WaitForSeconds(2f);
		if (progress != BattleTypes.ProgressType.GameOver) yield break;
		// Online clients other than the master only show a wait dialog; the choice below is made
		// on the master or offline.
		if (!PhotonNetwork.offlineMode && !PhotonNetwork.isMasterClient)
		{
			BattleUIManager.Instance.ShowActionWaitDialog(true);
			yield break;
		}
		MasterQuest.Param quest = GameDataManager.Instance.selectQuest;
		// With no selected quest, continuing is allowed; otherwise is_continue must be 1. An event
		// type value of 6 takes the failed-result path instead of a retire.
		bool isContinue = quest == null || quest.is_continue == 1;
		bool isRaid = false;
		if (quest != null)
		{
			MasterEvent.Param ev = MasterDataManager.Instance.GetEvent(quest.event_id);
			isRaid = ev != null && ev.event_type == 6;
		}
		if (isContinue)
		{
			BattleUIManager.Instance.ShowContinueDialog();
		}
		else if (isRaid)
		{
			bsm.ConnectBattleResult(false);
		}
		else
		{
			BattleUIManager.Instance.isRetireSelf = true;
			bsm.ConnectRetireBattle();
		}
	}
}
