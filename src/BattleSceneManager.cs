/*
 * Runs one battle scene from loading to the exit scene. Start picks a setup path from the battle
 * mode and the static isRestart flag: arena, a fresh single or multi battle fetched from the
 * server, a scenario battle, or a restart rebuilt from PlayerPrefs. Each path has the field, unit,
 * drop, UI and skill managers build their data, then waits for isInitialize before showing the
 * wave-start UI and moving BattleProgressManager on. In online play the master client fetches the
 * enemy and drop data, turns it into delimited strings and sends them to guests by Photon RPC.
 * Turns are also synced by RPC: each client's chosen actions are gathered until every player has
 * submitted, then the master sends out one combined action string. Retire, result, continue and
 * disconnect handlers post to the server and change scene, using isRetire, isErrorMultiBattleInit
 * and isApplicationQuit to keep from running an exit twice.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// 制御クラス
public class BattleSceneManager : Photon.MonoBehaviour
{
	#region class変数
	/// <summary>
	/// Singleton slot. Awake fills it from the first component in the scene, or the Instance getter
	/// fills it with a new GameObject.
	/// </summary>
	private static BattleSceneManager instance = null;			///<制御クラス

	// オフラインか
	public bool isOffline = true;
	public static int memberCount;			// 今バトルをしてるユーザーの数
	/// <summary>
	/// Gold and experience totals for the battle. A restart reads them back from save entries 9 and
	/// 10.
	/// </summary>
	public int dropGold;					// ドロップしたシルバー(ゲーム内通貨)の数
	public int dropExp;						// ドロップした経験値の数
	public RespBattleResult battleResultData;				// リザルト画面用のデータ
	public RespBattleResultArena respBattleResultArena;		// アリーナ用のデータ
	/// <summary>
	/// Wave number starting at 1; CheckWave, CheckNextWaveToLast and IsNextWaveToBoss all compare
	/// it against wave ids. A restart overwrites it from save entry 6, and WaitInit lowers it by
	/// one for a moment while it picks the start cut-in.
	/// </summary>
	public int	wave		= 1;		// ウェーブ数
	/// <summary>
	/// Wave count compared against wave. For example, with waveMax 3, CheckWave is true only at
	/// wave 3 and CheckNextWaveToLast only at wave 2.
	/// </summary>
	public int	waveMax;						//最大ウェーブ数
	public bool	isWaveStart;		//開始フラグ
	public bool isNextWave;			// 次のウェーブかどうか
	/// <summary>
	/// Set only as a side effect of IsNextWaveToBoss. StartBattleToWaveEnd passes it to the start
	/// voice, so the value from the last lookup is the one used.
	/// </summary>
	public bool isBoss;				// ボス戦かどうか
	public bool isBattleStart;
	/// <summary>
	/// Index into btlSpeed. Start copies it from GameDataManager and ChangeBtlSpeed writes it back,
	/// so the choice carries over to the next battle. Valid values are 0 to 2.
	/// </summary>
	public int	btlSpeedStage;		// 戦闘速度の段階

	// ゲームデータ関係
	private GameDataManager gdm;

	// -------------------------------------------------- ゲームロジック変数

	public bool isInitialize;		// 初期化が全て終わったか
	/// <summary>
	/// Turn count. Awake sets it to 0, a restart reads it from save entry 7, and it goes into every
	/// battle-log record and the result request as sum_turn_num.
	/// </summary>
	public int turnCnt;				// 戦闘中のターン数
	/// <summary>
	/// Action count. A restart reads it from save entry 8, and it is logged per record and sent as
	/// sum_action_num.
	/// </summary>
	public int actionCnt;			// 戦闘中のアクション数
	public bool isResultOk;			// リザルトOKかどうか
	public bool isRetireOk;			// リタイアOKかどうか
	public bool isEndSkip;			// 終了演出スキップ
	/// <summary>
	/// Only compared with zero: a non-zero value sends is_down = 1 in the result request.
	/// </summary>
	public int playerDownCnt;		// プレイヤーが死んでしまった回数
	/// <summary>
	/// BattleContinue and BattleContinueRPC raise it by one per continue; any non-zero value sends
	/// is_continue = 1.
	/// </summary>
	public int continueCnt; 		// コンティニューした回数
	/// <summary>
	/// Drop table for every wave. It comes from the appearance response on the master, from the
	/// drop string sent to guests, and is used as it stands on a restart. GetDropItemsInfo
	/// serialises it.
	/// </summary>
	public ResBattleDropItem dropItemData; // ドロップアイテムのデータ

	/// <summary>
	/// Sound sheet and cue handed to PlayBGM. ChangeBtlBgm replaces the cue with a wave-specific
	/// one when dicBtlBgm has an entry, or with "cave" when dicBtlBgm is null; otherwise the last
	/// cue set stays.
	/// </summary>
	public string	bgmSheet		= "battle";					// バトル時に再生するBGMのシート名
	public string	bgmCue			= "castle";					// バトル時に再生するBGMのCue名
	/// <summary>
	/// Keyed by wave number: ChangeBtlBgm looks it up with the current wave value. It stays null
	/// when no quest is selected at Start.
	/// </summary>
	public Dictionary<int, MasterBattleBgm.Param> dicBtlBgm;     // key:ウェーブID / value:BGMのパラメータ
	/// <summary>
	/// Static so it lasts across scene loads. While true, Start rebuilds the battle from saved data
	/// instead of asking the server. Retiring or requesting the result sets it back to false.
	/// </summary>
	public static bool isRestart = false;						// コンティニュー時の再入場フラグ
	/// <summary>
	/// One PlayerPrefs string per key in BattleSaveDataManager.battleData, in key order. Positions
	/// are therefore fixed: 6 to 10 hold counters, 14 to 17 the party state and 49 to 55 the enemy
	/// state.
	/// </summary>
	private List<string> restartSaveData = new List<string>();	// 再開時の保存データ
	/// <summary>
	/// Battle log text. Records are split by the control character 0x01 and fields by tabs. The
	/// whole text goes in the retire and result requests and can be written to or read from
	/// BattleLog.csv.
	/// </summary>
	private string btlLog = string.Empty;						// バトル時のログ

	/// <summary>
	/// Set when Photon player 1 leaves while a guest is loading after MultiBattleSettingOther but
	/// before isInitialize. Checked once loading ends and again when the battle starts, and then
	/// calls RemoveOnerAction.
	/// </summary>
	private bool isOwnerQuit = false;
	/// <summary>
	/// Set by MultiBattleSettingOther just before the guest starts loading. It decides whether the
	/// owner leaving is put off (isOwnerQuit) or handled at once.
	/// </summary>
	private bool isMultiLoadStart = false;
	/// <summary>
	/// Set only by MultiBattleStartRPC. WaitInit holds online battles until it is true, and the
	/// disconnect handler uses it to tell the loading phase from the battle itself.
	/// </summary>
	private bool isMultiInitialize = false;	// マルチ用。初期化が全て終わったか

	/// <summary>
	/// Auto-battle flag. Any continue turns it off and updates the auto button image.
	/// </summary>
	public bool isAuto;

	// バトル結果取得時のコールバック
	public System.Action battleResultCallback;

	#region 戦闘中ムービーの再生関係
	/// <summary>
	/// Black overlay shown from the moment a movie file is set until the player reports Playing.
	/// </summary>
	public GameObject		movieFade;
	public CriManaMovieMaterial movieTexture;
	/// <summary>
	/// True from Play until MovieStop. OnMovieSkipButton does nothing while it is false.
	/// </summary>
	private bool isMovieStart				= false;
	/// <summary>
	/// Effect bundles loaded before the arena unit bundles. "result0001" is the effect
	/// ArenaBattleEnd creates on a win.
	/// </summary>
	private List<string> otherEffectNames	= new List<string>{ "result0001" };	// ビジャモンエフェクトだけは別で読み込んでおく
	#endregion

	// 状態異常になった時によるチュートリアル
	private Dictionary<int,int> dicAbnormalTips = new Dictionary<int, int>(); // key:状態異常ID / value:表示済みかのフラグ(0が未表示)

	#region タイミング同期用
	/// <summary>
	/// Sync counter. Awake sets it to 0 and every SyncCountUp RPC adds one, so it counts SyncCount
	/// calls made by all clients, this one included.
	/// </summary>
	public int syncCnt;
	#endregion

	#region ムービーの再生関係
	/// <summary>
	/// Movie flag with no reads or writes in this class.
	/// </summary>
	public bool isWaveMovie;
	#endregion

	#region カットインチャージ回数取得
	/// <summary>
	/// Filled by Start with wave_id → parsed cond JSON for the selected quest. Waves with an empty
	/// cond or JSON that parses to null get no entry, and the first row for a wave id wins.
	/// </summary>
	public Dictionary<int,BtlWaveCondData> dicWaveCond;
	#endregion

	#endregion

	/// <summary>
	/// Time.timeScale per speed stage; stage 1 gives 1.5x. A btlSpeedStage outside 0 to 2 makes
	/// ChangeBtlSpeed throw IndexOutOfRangeException.
	/// </summary>
	private float[] btlSpeed = new float[] { 1f, 1.5f, 2f };
	/// <summary>
	/// Shared by both ConnectRetireBattle overloads, so one retire request at most is sent per
	/// manager, even if a second call comes while the first is still waiting.
	/// </summary>
	private bool isRetire = false;

	/// <summary>
	/// インスタンス化関数
	/// </summary>
	/// <value>The instance.</value>
	public static BattleSceneManager Instance
	{
		// AddComponent runs Awake straight away, and Awake stores the new component in instance.
		// Later reads then return the same object without creating another GameObject.
		get
		{
			if(instance == null) {
				GameObject go = new GameObject("BattleSceneManager");
				instance = go.AddComponent<BattleSceneManager>();
			}
			return instance;
		}
	}

	/// <summary>
	/// マルチ系 ※PhotonNetwork.playerList.Lengthだと落ちにくいやつのフラグ
	/// </summary>
	/// <returns><c>true</c>, if initialize was multied, <c>false</c> otherwise.</returns>
	public bool GetMultiInitialize()
	{
		// Online flows wait on this flag instead of checking PhotonNetwork.playerList.Length.
		return this.isMultiInitialize;
	}

	/// <summary>
	/// Set on application quit and just before each deliberate Photon disconnect. OnLeftRoom then
	/// treats the room exit as expected and shows no error dialog.
	/// </summary>
	private  bool isApplicationQuit = false;

	/// <summary>
	/// 起動時に呼ばれる
	/// </summary>
	void Awake()
	{
		// シングルトン
		if(instance == null)
		{
			// The first instance wins. Any later copy destroys its whole GameObject, and instance
			// keeps pointing at the first.
			instance = this;
		}
		else
		{
			Destroy(this.gameObject);
		}
		// Counters start at zero for every new scene instance; BattleRestert may then replace
		// turnCnt with the saved value.
		turnCnt = 0;
		syncCnt = 0;
	}

	/// <summary>
	/// 開始時に呼ばれる
	/// </summary>
	IEnumerator Start()
	{
		// ローディング画像表示
		LoadingManager.Instance.Draw( Color.black );
		// Load progress is reset before any setup path starts, because every path reports into
		// BattleLoadManager and InitializeCheck polls it.
		BattleLoadManager.Instance.InitLoadProgress();

		this.gdm			= GameDataManager.Instance;
		// The stored speed stage is read here. Time.timeScale changes only when ChangeBtlSpeed or
		// ResetBtlSpeed is called.
		this.btlSpeedStage	= this.gdm.btlSpeedStage;

		// Selections from an earlier turn must not count towards the all-players check, so the
		// dictionary and the turn-start flag begin empty.
		if(this.multiPlayerActionSelect != null)
		{
			this.multiPlayerActionSelect.Clear();
		}

		this.isMultiPlayerActionStart = false;

		Debug.Log("<color=lime>戦闘速度</color> " + this.btlSpeedStage);

		// ====================================================
		//  WaveBGM情報を設定します
		// ====================================================
		MasterQuest.Param quest = this.gdm.selectQuest;
		// With no selected quest, dicBtlBgm and dicWaveCond stay null. ChangeBtlBgm then falls
		// back to the "cave" cue.
		if (quest != null) {

			// BGM情報マスタを辞書に、再生情報を格納.
			this.dicBtlBgm = MasterDataManager.Instance.GetBattleBgm (
				                quest.event_id,
				                quest.world_id,
				                quest.dungeon_id,
				                quest.quest_id
			                );

			// ウェーブ開始カットイン演出の溜め回数.
			this.dicWaveCond = new Dictionary<int, BtlWaveCondData> ();

			List<MasterWave.Param> params_wave = MasterDataManager.Instance.master_wave.param;

			// Keeps only wave rows whose event, world, dungeon and quest ids all match the
			// selected quest.
			foreach (MasterWave.Param wave_param in params_wave) {
				if (wave_param.event_id == quest.event_id &&
					wave_param.world_id == quest.world_id &&
					wave_param.dungeon_id == quest.dungeon_id &&
					wave_param.quest_id == quest.quest_id) {
					if (string.IsNullOrEmpty (wave_param.cond)) {
						continue;
					}
					// A wave id already present keeps its first condition, so duplicate master
					// rows are ignored.
					if (!this.dicWaveCond.ContainsKey (wave_param.wave_id)) {
						BtlWaveCondData wave_cond = JsonUtility.FromJson <BtlWaveCondData> (wave_param.cond);
						if (wave_cond != null) {
							this.dicWaveCond.Add (wave_param.wave_id, wave_cond);
						}
					}
				}
			}
		}

		// コンティニュー時に呼ばれるコールバック
		BattleUIManager.Instance.ContinueCallback = () =>
		{
			// The UI calls this when the player agrees to continue. It revives the party and
			// informs the other clients.
			this.BattleContinue();
		};

		// リタイア時に呼ばれるコールバック
		BattleUIManager.Instance.RetireCallback = () =>
		{
			// 使用したアイテム数を戻す
			foreach (BtlUnitControl u in BattleUnitManager.Instance.playerUnits) {
				if (u.isActive) {
					if (u.actionResult != null && u.actionResult.actionDataList.Count > 0) {
						foreach (BtlActionData action in u.actionResult.actionDataList) {
							int itemId = action.itemId;
							if (itemId > 0) {
								int itemIndex = action.itemIndex;
								if (GameDataManager.Instance.itemFormation.battleFormation.Count > itemIndex) {
									if (GameDataManager.Instance.itemFormation.battleFormation [itemIndex].itemId == itemId) {
										GameDataManager.Instance.itemFormation.battleFormation [itemIndex].count += 1;	// アイテム数を戻す
									}
								} 
							} 
						}
					}
				}
			}
			// The refund comes first, so the counts are already restored when the retire request
			// and the scene change begin.
			this.ConnectRetireBattle();
		};

		// 全滅時に呼ばれるコールバック
		this.battleResultCallback = () =>
		{
			// Invoked when the party is wiped out; it posts the result with is_clear = 1 through
			// ConnectBattleResult's default argument.
			this.ConnectBattleResult();
		};

		// 再開入場じゃない場合
		if(isRestart == false)
		{
			// 別画面でオフラインかどうかを変更できないため
			Debug.Log("PhotonNetwork.offlineMode : " + PhotonNetwork.offlineMode);
			Debug.Log("++ gdm.battleMode : " + gdm.battleMode);
			// Arena and multi battles allow only 5 seconds in the background before Photon times
			// out. Every exit path puts the limit back to 60.
			if(this.gdm.battleMode == GameDataManager.BattleMode.Arena) {
				// アリーナ
				PhotonNetwork.BackgroundTimeout = 5f;
				this.ArenaBattleInit();
			}
			else {
				// ルーム作成orルームに参加を通ってくる
				if (this.gdm.battleMode == GameDataManager.BattleMode.Multi) {
					PhotonNetwork.BackgroundTimeout = 5f;
				}

				//　フィールドCreate
				quest = this.gdm.selectQuest;
				// Tutorial battles 1 and 2 build the field straight from the quest ids and send no
				// appearance request.
				if(this.gdm.tutorialProgress == TutorialProgress.Battle1 || this.gdm.tutorialProgress == TutorialProgress.Battle2)
				{
					BattleFieldManager.Instance.CreateField(quest.event_id, quest.world_id, quest.dungeon_id, quest.quest_id);
					// チュートリアル用(ウェーブ1～2の時のみチュートリアル情報がある)
					TutorialManager.Instance.ConstructTutorialBattleData();
				}
				else
				{
					// シナリオ中のバトルかどうか
					if (this.gdm.isScenarioBattle) {
						// Scenario battles use the enemies-only endpoint. The others use the
						// appearance endpoint, which also sends room, friend and party data.
						this.ConnectAppearanceEnemysOnly();
					} else {
						this.ConnectAppearanceEnemy();
					}
				}
			}
		}
		else {
			// 回線切れ再開
			PhotonNetwork.offlineMode = true;
			this.BattleRestert();	
		}
			
		// ====================================================
		// phpで取得した情報から、自動で80%くらいの初期化を行う
		// ====================================================
		yield return StartCoroutine(this.InitializeCheck());	// 親クラス(制御クラス)（このクラスも含め）の初期化はすべて行えた

		// ====================================================
		// 細かな設定を行っていく（初期化）
		// ====================================================
		if(gdm.battleMode == GameDataManager.BattleMode.Arena) {
			// アリーナ
			yield return StartCoroutine(this.WaitArenaInit());
		}
		else {
			// ルーム作成orルームに参加を通ってくる
			yield return StartCoroutine(this.WaitInit());
		}
	}

	/// <summary>
	/// 毎フレーム呼ばれる
	/// </summary>
	void Update()
	{
	}

	/// <summary>
	/// 戦闘速度の倍率を変更
	/// </summary>
	public void ChangeBtlSpeed()
	{
		// シングルバトルのみ
		if (GameDataManager.Instance.battleMode == GameDataManager.BattleMode.Single) {
			// Only single battles honour the speed stage. Every other mode is held at 1.
			Time.timeScale = btlSpeed [btlSpeedStage];
			// The stage is written back so the next battle's Start reads the same setting.
			GameDataManager.Instance.btlSpeedStage = btlSpeedStage;
		} 
		else {
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// 戦闘速度の倍率を元に戻す
	/// </summary>
	public void ResetBtlSpeed()
	{
		if (GameDataManager.Instance.battleMode == GameDataManager.BattleMode.Single) {
			// btlSpeed[0] is 1, so single and other modes both end at normal speed.
			Time.timeScale = btlSpeed [0];
		} 
		else {
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// バトル再開時の処理
	/// </summary>
	private void BattleRestert()
	{
		if(BattleSceneManager.isRestart == true)
		{
			this.restartSaveData.Clear();
			// The values are read in battleData key order, so their positions in restartSaveData
			// match the fixed indices used below.
			foreach(string saveKey in BattleSaveDataManager.battleData)
			{
				this.restartSaveData.Add(PlayerPrefs.GetString(saveKey));
			}

			// The save manager gets the raw list first, before any counters or unit states are
			// parsed out of it.
			BattleSaveDataManager.Instance.BattleDataRestartInit(this.restartSaveData);
			// int.Parse throws on an empty or non-numeric entry, so a missing or partial save
			// stops the restart here.
			this.wave				= int.Parse(this.restartSaveData[6]);
			this.turnCnt			= int.Parse(this.restartSaveData[7]);
			this.actionCnt			= int.Parse(this.restartSaveData[8]);
			this.dropGold			= int.Parse(this.restartSaveData[9]);
			this.dropExp			= int.Parse(this.restartSaveData[10]);
			/*
			 * PlayerStatusNowHp	= 14
			 * PlayerStatusNowSp	= 15
			 * PlayerStatusEffectId = 16
			 * PlayerStatusEffectTurn = 17
			 * enemies_status_now_hp	= 49
			 * enemies_status_now_sp	= 50
			 * enemies_status_effect_id	= 51
			 * enemies_status_effect_turn = 52
			 * enemies_rot_index		= 53
			 * enemies_rot_2_step		= 54
			 * enemies_rot_3_step		= 55
			 */
			Debug.Log("++ wave : " + this.wave);
			Debug.Log("++ turnCnt : " + this.turnCnt);
			Debug.Log("++ actionCnt : " + this.actionCnt);

			// フィールドCreate
			MasterQuest.Param quest = this.gdm.selectQuest;
			BattleFieldManager.Instance.CreateField(quest.event_id, quest.world_id, quest.dungeon_id, quest.quest_id);

			// Uses dropItemData and waveEnemysData as they already stand; this method assigns
			// neither.
			BattleDropItemManager.Instance.ConstructWaveItems(this.dropItemData);
			BattleUnitManager.Instance.ConstructWaveEnemys(BattleUnitManager.Instance.waveEnemysData);

			// ユニットデータ生成
			BattleUnitManager.Instance.CreatePlayerUnitsData();
			// The restart path passes true here, while the fresh paths call it with no argument.
			BattleUnitManager.Instance.CreateEnemyUnitsData(true);
			// Unit status is restored only after drop resources and unit bundles have loaded,
			// inside the nested callbacks, because the saved values are written onto the
			// playerUnits and enemyUnits lists.
			BattleDropItemManager.Instance.LoadDropResource(() => {
				Debug.Log("ドロップ素材ロード完了");
				BattleUnitManager.Instance.LoadUnitsBundle(() => {
					Debug.Log("出現ユニットのBundleロード完了");

					string partysNowHp = this.restartSaveData[14];
					string partysNowSp = this.restartSaveData[15];
					string partysNowEffect = this.restartSaveData[16];
					string partysNowEffectTurn = this.restartSaveData[17];

					// HP and SP hold one comma-separated value per unit. Effects and their turns
					// hold one '@' group per unit, with effects split by commas inside each group.
					// Example: effects "3,7@@12" with turns "2,1@@4" gives unit 0 effects 3 and 7
					// with 2 and 1 turns left, unit 1 none, and unit 2 effect 12 with 4 turns
					// left.
					string[] hpNowArr = partysNowHp.Split(',');
					string[] spNowArr = partysNowSp.Split(',');
					string[] partysNowEffectArr = partysNowEffect.Split('@');
					string[] partysNowEffectTurnArr = partysNowEffectTurn.Split('@');

					Debug.Log("++ partysNowHp : " + partysNowHp);
					Debug.Log("++ partysNowSp : " + partysNowSp);
					Debug.Log("++ partysNowEffect : " + partysNowEffect);
					Debug.Log("++ partysNowEffectTurn : " + partysNowEffectTurn);

					// The saved HP list sets the loop length, and position i maps to
					// playerUnits[i]. More saved entries than units throws.
					for(int i = 0; i < hpNowArr.Length; i++)
					{
						BtlUnitControl unit = BattleUnitManager.Instance.playerUnits[i];
						// Inactive units still use up their position in every saved list, so
						// indices stay aligned.
						if(unit.isActive) {
							unit.status.now.hp = int.Parse(hpNowArr[i]);
							unit.status.now.sp = int.Parse(spNowArr[i]);

							// 状態異常へ反映
							if(partysNowEffectArr[i].Length > 0) {
								string[] partysNowEffectArrChild = partysNowEffectArr[i].Split(',');
								string[] partysNowEffectTurnArrChild = partysNowEffectTurnArr[i].Split(',');

								for(int j = 0; j < partysNowEffectArrChild.Length; j++) {
									int effectId = int.Parse(partysNowEffectArrChild[j]);
									int turn = int.Parse(partysNowEffectTurnArrChild[j]);
									// 戦闘中の状態異常のIDを保存
									MasterStatusEffect.Param masterEffect = MasterDataManager.Instance.GetStatusEffect(effectId);
									// The effect is built from master data and its remaining turns
									// are then replaced with the saved count.
									BtlStatusEffect effect = BtlStatusEffect.GetStatusEffect(masterEffect, 0);
									effect.turn = turn;
									unit.status.now.AddStatusEffectNoCheck(effect, true);
								}
							}

							// Passives are re-evaluated after HP and SP are set, and CheckDeath
							// then runs on the restored values, so a unit saved at 0 HP comes back
							// dead.
							unit.status.now.passive.HpChangePassive();
							unit.status.now.passive.SpChangePassive();
							unit.CheckDeath();
						}
					}

					// Enemy entries use the same separators as the party entries, plus three comma
					// lists of AI rotation state.
					string enemysNowHp = this.restartSaveData[49];
					string enemysNowSp = this.restartSaveData[50];
					string enemysNowEffect = this.restartSaveData[51];
					string enemysNowEffectTurn = this.restartSaveData[52];
					string enemysNowRotIndex = this.restartSaveData[53];
					string enemysNowRot2StepIndex = this.restartSaveData[54];
					string enemysNowRot3StepIndex = this.restartSaveData[55];

					Debug.Log("++ enemysNowHp : " + enemysNowHp);
					Debug.Log("++ enemysNowSp : " + enemysNowSp);
					Debug.Log("++ enemysNowEffect : " + enemysNowEffect);
					Debug.Log("++ enemysNowEffectTurn : " + enemysNowEffectTurn);
					Debug.Log("++ enemysNowRotIndex : " + enemysNowRotIndex);
					Debug.Log("++ enemysNowRot2StepIndex : " + enemysNowRot2StepIndex);
					Debug.Log("++ enemysNowRot3StepIndex : " + enemysNowRot3StepIndex);

					string[] enemysNowHpArr = enemysNowHp.Split(',');
					string[] enemysNowSpArr = enemysNowSp.Split(',');
					string[] enemysNowEffectArr = enemysNowEffect.Split('@');
					string[] enemysNowEffectTurnArr = enemysNowEffectTurn.Split('@');
					string[] enemysNowRotIndexArr = enemysNowRotIndex.Split(',');
					string[] enemysNowRot2StepIndexArr = enemysNowRot2StepIndex.Split(',');
					string[] enemysNowRot3StepIndexArr = enemysNowRot3StepIndex.Split(',');

					for(int i = 0; i < enemysNowHpArr.Length; i++)
					{
						BtlUnitControl unit = BattleUnitManager.Instance.enemyUnits[i];
						if(unit.isActive) {
							unit.status.now.hp = int.Parse(enemysNowHpArr[i]);
							unit.status.now.sp = int.Parse(enemysNowSpArr[i]);

							// 状態異常へ反映
							if(enemysNowEffectArr[i].Length > 0) {
								string[] enemysNowEffectArrChild = enemysNowEffectArr[i].Split(',');
								string[] enemysNowEffectTurnArrChild = enemysNowEffectTurnArr[i].Split(',');
								for(int j = 0; j < enemysNowEffectArrChild.Length; j++) {
									int effectId = int.Parse(enemysNowEffectArrChild[j]);
									int turn = int.Parse(enemysNowEffectTurnArrChild[j]);
									// 戦闘中の状態異常のIDを保存
									MasterStatusEffect.Param masterEffect = MasterDataManager.Instance.GetStatusEffect(effectId);
									BtlStatusEffect effect = BtlStatusEffect.GetStatusEffect(masterEffect, 0);
									effect.turn = turn;
									unit.status.now.AddStatusEffectNoCheck(effect, true);
								}
							}

							unit.status.now.passive.HpChangePassive();
							unit.status.now.passive.SpChangePassive();
							
							// The rotation index and step counters are restored so each enemy's AI
							// carries on from its saved place in its pattern.
							unit.ai.rotIndex = int.Parse(enemysNowRotIndexArr[i]);
							unit.ai.rot2Step = int.Parse(enemysNowRot2StepIndexArr[i]);
							unit.ai.rot3Step = int.Parse(enemysNowRot3StepIndexArr[i]);

							unit.CheckDeath();
						}
					}

					// バトル用のUI生成
					BattleUIManager.Instance.Initialize();

					// スキルを初期化
					BattleSkillManager.Instance.ConstructSkills();

					// スキルのエフェクト情報をもとにロード
					BattleEffectManager.Instance.LoadSkillEffects();

					// Item counts are one comma list in party-slot order: value i goes to
					// battleFormation[i]. More values than slots throws.
					string itemCnts = PlayerPrefs.GetString(BattleSaveDataManager.battleData[42 + 33]);
					string[] itemCntArr = itemCnts.Split(',');
					for(int i = 0; i < itemCntArr.Length; i++) {
						GameDataManager.Instance.itemFormation.battleFormation[i].count = int.Parse(itemCntArr[i]);
					}
				});
			});
		}
	}

	/// <summary>
	/// 親クラス(制御クラス)（このクラスも含め）の初期化て呼ばれる
	///         ※fieldとかnowマップとか
	/// </summary>
	private IEnumerator InitializeCheck()
	{
		// ====================================================
		// 必要なタイミングをを全て適用させるまで
		// ====================================================
		while( !this.isInitialize ) {
			// Polls once per frame. When the load check passes it logs and yields one extra frame,
			// but the loop ends only when isInitialize is true.
			if( BattleLoadManager.Instance.CheckLoadEnd() ) {
				Debug.Log( "全初期化完了" );
				yield return true;
			}
			yield return null;
		}
	}

	/// <summary>
	/// 初期化待ち
	/// </summary>
	private IEnumerator WaitInit()
	{
		// ====================================================
		// メインの初期化(attack順番・行動にかかる時間の設定)を行えたかどうか
		// ====================================================
		while( !isInitialize ) {
			// Every path waits here until isInitialize becomes true.
			yield return null;
		}

		// Online battles also wait for MultiBattleStartRPC. If the 45-second timeout or a room
		// exit has already set the error flag, the start sequence is dropped.
		if (!PhotonNetwork.offlineMode)
		{
			// マルチ系 PhotonNetwork.playerList.Lengthだと落ちにくいやつのフラグクロスチェック
			while (!isMultiInitialize)
			{
				yield return null;
			}

			if (isErrorMultiBattleInit) {
				yield break;
			}

			// Clears the error flag and stops the 45-second timeout coroutine, because the multi
			// start has completed.
			isErrorMultiBattleInit = false;
			WaitMultiBattleEnd();
		}

		Debug.Log("WaitInit() 初期化終了");
		// BGM is chosen from the real wave number, before wave is changed below.
		this.ChangeBtlBgm();

		// 必要なタイミングをを全て適用させるまで
		int tmpWave = wave;
		// IsNextWaveToBoss and CheckNextWaveToLast both look at wave + 1, so lowering wave by one
		// makes them test the current wave. Example: restarting at wave 3 of 3 gives wave 2, and 2
		// + 1 == 3 picks the last-battle cut-in.
		wave -= 1;
		bool isBoss = IsNextWaveToBoss();

		BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.BattleSetting;

		// wave == 0 here means the battle starts at wave 1. Wave 1 and boss waves use the
		// battle-start cut-in, and only boss waves use the boss version.
		if (wave == 0 || isBoss) {
			// Each branch replaces the UI callbacks, so only the open callback of the chosen
			// cut-in starts the battle through StartBattleToWaveEnd.
			BattleUIManager.Instance.WaveEndToBattleStart = () => {
				
			};
			BattleUIManager.Instance.WaveEndToBattleOpenStart = () => {
				this.StartBattleToWaveEnd();
			};
			BattleUIManager.Instance.WaveEndToBattleOpenEnd = () => {
				
			};

			if (isBoss) {
				BattleUIManager.Instance.ShowWaveBossBattleStart();
			} else {
				BattleUIManager.Instance.ShowWaveBattleStart();
			}
		} else if (CheckNextWaveToLast()) {
			BattleUIManager.Instance.WaveEndToLastBattle = () => {

			};

			BattleUIManager.Instance.WaveEndToLastBattleOpen = () => {
				this.StartBattleToWaveEnd();
			};

			BattleUIManager.Instance.ShowWaveLastBattle(true);
		} 
		else {
			BattleUIManager.Instance.WaveEndToNextBattle = () => {
				
			};

			BattleUIManager.Instance.WaveEndToNextBattleOpen = () => {
				this.StartBattleToWaveEnd();
			};

			BattleUIManager.Instance.ShowWaveNextBattle(true);
		}

		// The real wave number is put back before anything else reads it.
		wave = tmpWave;

		// Only online battles show the loading-explanation screen, so only they hide it.
		if ( !PhotonNetwork.offlineMode )
		{
			// マルチ系 ロードの説明画面を隠す
			BattleLoadManager.Instance.HideLoadUi ();
		}

		// One short delay before the loading screen is removed.
		yield return new WaitForSeconds(0.1f);
		LoadingManager.Instance.Destroy();
	}

	/// <summary>
	/// Runs from the cut-in open callback. It marks the wave as started, plays the start voice with
	/// the boss flag from the last IsNextWaveToBoss call, sets up the tutorial for tutorial
	/// battles, and moves progress to CamMove.
	/// </summary>
	private void StartBattleToWaveEnd()
	{
		// 開始フラグ
		Instance.isWaveStart = true;
		BattleUnitManager.Instance.BtlStartVoice(this.isBoss);	// 戦闘開始ボイスを再生

		if(this.gdm.tutorialProgress == TutorialProgress.Battle1)
		{
			TutorialManager.Instance.Initialize(TutorialProgress.Battle1); 	// チュートリアル初期設定1
		}
		else if(this.gdm.tutorialProgress == TutorialProgress.Battle2)
		{
			TutorialManager.Instance.Initialize(TutorialProgress.Battle2);	// チュートリアル初期設定2
		}

		BattleProgressManager.Instance.Progress	= BattleTypes.ProgressType.CamMove;
	}

	/// <summary>
	/// 敵出現情報・ドロップ情報を取得
	/// シナリオ以外で使用
	/// </summary>
	private void ConnectAppearanceEnemy()
	{
		// An online guest sends no request. It writes a "true" marker into one battle-save key and
		// waits for the master's data to come by RPC.
		if(PhotonNetwork.offlineMode == false && PhotonNetwork.isMasterClient == false) {
			PlayerPrefs.SetString(BattleSaveDataManager.battleData[42 + 31], "true");
			return;
		}

		string url = "appearance_enemy/appearance/";
		MasterEvent.Param masterEvent = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvent(this.gdm.selectQuest.event_id);
		// An event whose event_type is 6 uses the raid endpoint instead.
		if(masterEvent.event_type == 6) {
			url = "raid/appearance_enemy";
		}

		// 通信による敵出現情報・ドロップ情報を取得処理開始
		NetworkManager.Instance.PostConnect<ResAppearEnemysAndItems>( 
			url,
			() =>
			{
				ReqAppearEnemysAndItems param 	= new ReqAppearEnemysAndItems();

				// The room id is sent only for multi battles.
				if( this.gdm.battleMode == GameDataManager.BattleMode.Multi ) {
					param.room_id		= this.gdm.selectRoomId;
				}

				param.user_id		= this.gdm.UserId;
				param.is_msgp		= 0;
				param.dungeon_id	= GameDataManager.Instance.selectQuest.dungeon_id;
				param.world_id		= GameDataManager.Instance.selectQuest.world_id;
				param.quest_id		= GameDataManager.Instance.selectQuest.quest_id;
				param.event_id		= GameDataManager.Instance.selectQuest.event_id;
				// The friend id is 0 when no friend unit is taking part.
				param.friend_id		= (this.gdm.battleFriend == null) ? 0 : this.gdm.battleFriend.userId;

				List<UnitData> btlUnits = this.gdm.battleUnits;
				List<uint> partyMemberIds = new List<uint>();
				// party_member lists each other user id in the battle party once. Offline the
				// condition is never met, so the array is empty.
				foreach (UnitData btlUnitData in btlUnits) {
					if (btlUnitData.userId != this.gdm.UserId && 
						PhotonNetwork.offlineMode == false &&
						!partyMemberIds.Contains (btlUnitData.userId)) {
						partyMemberIds.Add (btlUnitData.userId);
					}
				}

				param.party_member = partyMemberIds.ToArray ();
					
				return JsonUtility.ToJson( param );
			},
			( ResAppearEnemysAndItems _res ) =>	// 成功時
			{
				// A reply that arrives with a non-zero error code shows the server message, then
				// goes through ErrorCallabck with that code.
				if (_res.error.code != 0) {
					string errorMsg = _res.error.message;
					DialogManager.Instance.OpenSingle (errorMsg, () => {  
						this.ErrorCallabck (_res.error.code);
					});
				} 
				else {

					// The response is stored first, because the online master builds its battle
					// later from these fields in MultiStartOkReturn, after every guest has
					// answered.
					this.gdm.enterableQuest.Construct( _res.enterable_quest_list );
					this.dropItemData = _res.drop_item;
					BattleUnitManager.Instance.waveEnemysData  = _res.enemies;

					try
					{
						//オンラインバトルならば、
						if(!PhotonNetwork.offlineMode) {
							// マスタ初期設定
							MultiInitSettingMaster();
						}
						else {
							// フィールドCreate
							BattleFieldManager.Instance.CreateField(GameDataManager.Instance.selectQuest.event_id, GameDataManager.Instance.selectQuest.world_id, GameDataManager.Instance.selectQuest.dungeon_id, GameDataManager.Instance.selectQuest.quest_id);

							// 取得した出現情報をもとに出現予定敵&出現予定ドロップアイテム情報基礎作成
							BattleDropItemManager.Instance.ConstructWaveItems(_res.drop_item);
							BattleUnitManager.Instance.ConstructWaveEnemys(_res.enemies);

							// ユニットデータ生成
							BattleUnitManager.Instance.CreatePlayerUnitsData();
							BattleUnitManager.Instance.CreateEnemyUnitsData();
							// The save data is set up only after player and enemy unit data exist.
							BattleSaveDataManager.Instance.BattleDataInit();
							BattleDropItemManager.Instance.LoadDropResource(() => {
								Debug.Log("ドロップ素材のロード完了");
								BattleUnitManager.Instance.LoadUnitsBundle(() => {
									Debug.Log("出現ユニットのBundleロード完了");
									
									// バトル用のUI生成
									BattleUIManager.Instance.Initialize();

									// スキルを初期化
									BattleSkillManager.Instance.ConstructSkills();

									// スキルのエフェクト情報をもとにロード
									BattleEffectManager.Instance.LoadSkillEffects();
								});
							});
						}
					}
					catch(Exception e)
					{
						// An exception anywhere in the synchronous setup shows a dialog. The
						// server battle session is then deleted, an online client also disconnects
						// and clears its room keys, and the game returns to the title.
						Debug.Log("<color=red>例外処理 Exception </color>" + e.Message);
						DialogManager.Instance.OpenSingle("予期せぬエラーが発生しました。\nタイトルに戻ります。", () => 
						{
							this.ConnectBattleSessionDelete(() => {
								//オンラインバトルなら、切断
								if(!PhotonNetwork.offlineMode) {
									PhotonNetwork.Disconnect ();
									PlayerPrefs.SetString ("GoToMultiRoomId", string.Empty);
									PlayerPrefs.SetString ("ReceiveMultiRoomId", string.Empty);
									PlayerPrefs.Save ();
								}
								PhotonNetwork.BackgroundTimeout = 60f;
								// ゲームデータの初期化
								GameDataManager.Instance.ClearAllData ();
								SceneControl.Load ( SceneType.Title, true );
							});
						});
					}
				}
			},
			( ResStatus _error ) =>	// 失敗時
			{	
				int _code = _error.error.code;
				// Failure codes other than 100, 153, 1001 and 1002 go to the title. Code 153 has
				// its own dialog. Codes 100, 1001 and 1002 act only online, by running the
				// owner-left handling.
				if(_code != 100 && _code != 153 && _code != 1001 && _code != 1002) {
					DialogManager.Instance.OpenSingle ( "通信に失敗しました。\nタイトルに戻ります。\nエラーコード : " +  _code.ToString(), () => 
					{
						if(!PhotonNetwork.offlineMode) {
							PhotonNetwork.Disconnect ();
							PlayerPrefs.SetString ("GoToMultiRoomId", string.Empty);
							PlayerPrefs.SetString ("ReceiveMultiRoomId", string.Empty);
							PlayerPrefs.Save ();
						}
						PhotonNetwork.BackgroundTimeout = 60f;
						// ゲームデータの初期化
						GameDataManager.Instance.ClearAllData();
						SceneControl.Load ( SceneType.Title, true );
					});
				}
				else if (_code == 153) {
					// 期間外のイベントの場合
					DialogManager.Instance.OpenSingle ( "開催期間が終了しているイベントのため\nタイトルに戻ります。", () => 
					{
						if(!PhotonNetwork.offlineMode) {
							PhotonNetwork.Disconnect ();
							PlayerPrefs.SetString ("GoToMultiRoomId", string.Empty);
							PlayerPrefs.SetString ("ReceiveMultiRoomId", string.Empty);
							PlayerPrefs.Save ();
						}
						PhotonNetwork.BackgroundTimeout = 60f;
						// ゲームデータの初期化
						GameDataManager.Instance.ClearAllData();
						SceneControl.Load ( SceneType.Title, true );
					});
				}
				else{
					if(!PhotonNetwork.offlineMode) {
						RemoveOnerAction();
					}
				}
			},
			() =>	// リトライ時
			{
				// コネクトリトライ
				this.ConnectAppearanceEnemy();
			}
		);
	}

	/// <summary>
	/// エラー時にはmyページとめんどうなので、indexへ飛ばす
	/// </summary>
	private void ErrorCallabck(int _code)
	{
		Debug.Log (" ErrorCallabck _code " + _code);
		// Code 202 first retires through the private overload, then clears data and loads the
		// title. Every other code clears data and loads the title straight away.
		switch (_code) {
		case 202:
			//既にパーティ、ルームから出ている場合、リタイアしてindexへ飛ばす
			DialogManager.Instance.OpenSingle ("通信に失敗しました。\nタイトルに戻ります。\nエラーコード : " +  _code.ToString(), () => 
				{
					this.ConnectRetireBattle (() => {
						PhotonNetwork.BackgroundTimeout = 60f;
						// ゲームデータの初期化
						GameDataManager.Instance.ClearAllData ();
						SceneControl.Load (SceneType.Title, true);
					});
				});
			break;
		default:
			DialogManager.Instance.OpenSingle ("通信に失敗しました。\nタイトルに戻ります。\nエラーコード : " +  _code.ToString(), () => 
				{
					PhotonNetwork.BackgroundTimeout = 60f;
					// ゲームデータの初期化
					GameDataManager.Instance.ClearAllData();
					SceneControl.Load ( SceneType.Title, true );
				});
			break;
		}
	}

	/// <summary>
	/// シナリオ用出現敵情報
	/// </summary>
	private void ConnectAppearanceEnemysOnly()
	{
		// Sends only user and quest ids. There is no master-client check, and a failed request
		// does nothing.
		Debug.Log("ConnectAppearanceEnemysOnly 出現敵情報取得 シナリオ時のイベントバトル用");
		// 通信による敵出現情報・ドロップ情報を取得処理開始
		NetworkManager.Instance.PostConnect<ResAppearEnemysAndItems> ( 
			"appearance_enemy/enemies_only/",
			() =>
			{
				return JsonUtility.ToJson ( new ReqEnemysOnly ()
				{
					user_id		= this.gdm.UserId,
					event_id	= this.gdm.selectQuest.event_id,
					world_id	= this.gdm.selectQuest.world_id,
					dungeon_id	= this.gdm.selectQuest.dungeon_id,
					quest_id	= this.gdm.selectQuest.quest_id,
					is_msgp		= 0
				});
			},
			( ResAppearEnemysAndItems _res ) =>	// 成功時
			{
				if (_res.error.code != 0) {
					string errorMsg = _res.error.message;
					DialogManager.Instance.OpenSingle (errorMsg, () => {  
						this.ErrorCallabck (_res.error.code);
					});
					return;
				}

				try 
				{
					// フィールドCreate
					BattleFieldManager.Instance.CreateField(GameDataManager.Instance.selectQuest.event_id, GameDataManager.Instance.selectQuest.world_id, GameDataManager.Instance.selectQuest.dungeon_id, GameDataManager.Instance.selectQuest.quest_id);

					// 取得した出現情報をもとに出現予定敵&出現予定ドロップアイテム情報基礎作成
					BattleDropItemManager.Instance.ConstructWaveItems(_res.drop_item);
					BattleUnitManager.Instance.ConstructWaveEnemys(_res.enemies);

					// ユニットデータ生成
					BattleUnitManager.Instance.CreatePlayerUnitsData();
					BattleUnitManager.Instance.CreateEnemyUnitsData();
					BattleSaveDataManager.Instance.BattleDataInit();
					BattleDropItemManager.Instance.LoadDropResource(() => {
						Debug.Log("ドロップ素材のロード完了");
						BattleUnitManager.Instance.LoadUnitsBundle(() => {
							Debug.Log("出現ユニットのBundleロード完了");

							// バトル用のUI生成
							BattleUIManager.Instance.Initialize();

							// スキルを初期化
							BattleSkillManager.Instance.ConstructSkills();

							// スキルのエフェクト情報をもとにロード
							BattleEffectManager.Instance.LoadSkillEffects();
						});
					});
				}
				catch(Exception e)
				{
					Debug.Log("<color=red>例外処理 Exception </color>" + e.Message);
					DialogManager.Instance.OpenSingle("予期せぬエラーが発生しました。\nタイトルに戻ります。", () => 
					{
						this.ConnectBattleSessionDelete(() => {
							PhotonNetwork.BackgroundTimeout = 60f;
							// ゲームデータの初期化
							GameDataManager.Instance.ClearAllData ();
							SceneControl.Load ( SceneType.Title, true );
						});
					});
				}
			},
			( ResStatus _error ) =>	// 失敗時
			{
				// 失敗時は特に何もしない
			},
			() =>	// リトライ時
			{
				// コネクトリトライ
				this.ConnectAppearanceEnemysOnly();
			}
		);
	}

	/// <summary>
	/// バトルをリタイアする
	/// </summary>
	public void ConnectRetireBattle()
	{
		// リタイア済みなら何もしない
		if(this.isRetire == true) {
			return;
		}
		this.isRetire = true;

		this.RequestRetireBattle(() => 
		{
			// Runs after the request whether it succeeds or fails. It ends restart mode, deletes
			// the battle save and puts the time scale back before leaving.
			BattleSceneManager.isRestart = false;
			BattleSaveDataManager.Instance.BattleSaveDataClear();
			Time.timeScale = 1;

			if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Arena) {
				
				// マスタークライアント変更が遅く遷移できないのでディスコネクト実行
				// マルチは作成・参加時に実行・離脱時にディスコネクトが実行されるので
				this.isApplicationQuit = true;
				PhotonNetwork.Disconnect();
				PhotonNetwork.offlineMode = true;
				PhotonNetwork.BackgroundTimeout = 60f;

				SceneControl.Load (SceneType.MyPage, true);
			}
			else {
				if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Multi) {

					this.isApplicationQuit = true;
					PhotonNetwork.Disconnect();
					PhotonNetwork.offlineMode = true;
					PhotonNetwork.BackgroundTimeout = 60f;
				}

				// Multi and single battles go to the world screen; arena battles go to MyPage.
				SceneControl.Load (SceneType.World, true);
			}
		});
	}

	/// <summary>
	/// バトルをリタイアする
	/// </summary>
	private void ConnectRetireBattle(Action _callback)
	{
		// リタイア済みなら何もしない
		if(this.isRetire == true) {
			return;
		}
		this.isRetire = true;

		this.RequestRetireBattle(() => 
		{
			BattleSceneManager.isRestart = false;
			Time.timeScale = 1;
			BattleSaveDataManager.Instance.BattleSaveDataClear(); 

			if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Arena || SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Multi) {

				// マスタークライアント変更が遅く遷移できないのでディスコネクト実行
				// マルチは作成・参加時に実行・離脱時にディスコネクトが実行されるので
				this.isApplicationQuit = true;
				PhotonNetwork.Disconnect();
				PhotonNetwork.offlineMode = true;
			} 

			if (_callback != null) {
				_callback ();
			}
		});
	}

	/// <summary>
	/// バトルをリタイアする処理
	/// </summary>
	private void RequestRetireBattle(Action _callback)
	{
		// アリーナバトル
		if(SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Arena)
		{
			// PlayerPrefs.GetInt returns 0 for a missing key. options is "leftRoom<tab>taskKill",
			// for example "1\t0" after a room exit without quitting the app.
			int leftRoom = PlayerPrefs.GetInt("ArenaBattleLeftRoom");
			int taskKill = PlayerPrefs.GetInt("BattleQuitApplication");

			NetworkManager.Instance.PostConnect<ResStatus>( 
				"pvp/retire/",
				() =>
				{
					return JsonUtility.ToJson(
						new ReqBattleRetireArena()
						{
							user_id = this.gdm.UserId,
							options	= leftRoom.ToString() + "\t" + taskKill.ToString()	
						}
					);
				},
				( ResStatus res ) =>	// 成功時
				{
					// The callback runs on both success and failure, so leaving the battle on this
					// device never depends on the server reply.
					if (_callback != null) {
						_callback ();
					}
				},
				( ResStatus _error ) =>	// 失敗時
				{
					if (_callback != null) {
						_callback ();
					}
				},
				() =>
				{
					// リトライ再送
					this.RequestRetireBattle(_callback);
				}
			);
		}
		// シナリオバトル、レイドバトル
		else
		{
			// 接続が切れていたらサーバーサイドに通知する
			int leftRoom = PlayerPrefs.GetInt ("MultiBattleLeftRoom");
			int taskKill = PlayerPrefs.GetInt("BattleQuitApplication");

			string url = "retire_battle/execute/";
			MasterEvent.Param masterEvent = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvent(this.gdm.selectQuest.event_id);
			if(masterEvent.event_type == 6) {
				url = "raid/retire";
			}

			NetworkManager.Instance.PostConnect<RespBattleRetire>( 
				url,
				() =>
				{
					ReqBattleRetire param  	= new ReqBattleRetire();
					param.user_id	= this.gdm.UserId;
					param.options	= leftRoom.ToString() + "\t" + taskKill.ToString();	
					// type is 1 for a menu retire, 2 for a retire from the continue screen and 0
					// otherwise. The menu wins when both flags are set.
					param.self 		= (BattleUIManager.Instance.isRetireSelf == true) ? 1 : 0;
					param.type 		= (BattleUIManager.Instance.isRetireMenu == true) ? 1 : (BattleUIManager.Instance.isRetireContinue == true) ? 2 : 0;
					// The whole battle log so far goes with the retire request.
					param.log		= this.btlLog;
					Debug.Log("リタイア時のバトルログ " + param.log);
					return JsonUtility.ToJson( param );
				},
				(RespBattleRetire res) =>	// 成功時
				{
					// ユーザークエスト更新処理を行う
					gdm.userQuest.UpdateData(res.user_quest);

					// battle_item_edit may be null. Each entry replaces the battle-item slot named
					// by its no field.
					if(res.battle_item_edit != null) {
						foreach(RespBattleItem item in res.battle_item_edit) {
							// バトル用アイテムを更新
							GameDataManager.Instance.itemFormation.BattleItemExchangeResult(item.no, (byte)item.item_id, item.item_count);
						}
					}

					if (_callback != null) {
						_callback ();
					}
				},
				( ResStatus _error ) =>	// 失敗時
				{
					if (_callback != null) {
						_callback ();
					}
				},
				() =>
				{
					// リトライ再送
					this.RequestRetireBattle(_callback);
				}
			);
		}
	}

	/// <summary>
	/// セッションの破棄
	/// </summary>
	private void ConnectBattleSessionDelete(Action _callback)
	{
		// The callback runs only on success. A failure reply does nothing here.
		Debug.Log("通信 バトルセッションの破棄");
		NetworkManager.Instance.PostConnect<RespBattleRetire>( 
			"battle_session/delete/",
			() =>
			{
				return JsonUtility.ToJson(
						new ReqCheckBattleSession()
						{
							user_id	= this.gdm.UserId,
						}
					);
			},
			(RespBattleRetire res) =>	// 成功時
			{
				if (_callback != null) {
					_callback ();
				}
			},
			( ResStatus _error ) =>	// 失敗時
			{
			},
			() =>
			{
				// リトライ再送
				this.RequestRetireBattle(_callback);
			}
		);
	}

	/// <summary>
	/// 最終ウェーブまでしてしまったかどうか
	/// </summary>
	public bool CheckWave()
	{
		// True once the current wave is the last one. Example: wave 3 and waveMax 3.
		Debug.Log("wave : " + this.wave);
		Debug.Log("waveMax : " + this.waveMax);
		return this.wave == this.waveMax;
	}

	/// <summary>
	/// 次のウェーブが最後かどうか
	/// </summary>
	public bool CheckNextWaveToLast() {
		// True when the current wave is the second-to-last one.
		return (this.wave+1 == this.waveMax);
	}

	/// <summary>
	/// 次のウェーブにする
	/// </summary>
	public void NextWave()
	{
		// Moves to the next wave and raises isNextWave.
		this.wave++;
		this.isNextWave = true;
	}

	/// <summary>
	/// 次のウェーブがボス戦闘かどうか
	/// </summary>
	public bool IsNextWaveToBoss()
	{
		// Looks at the wave after the current one in master data. Returns false without touching
		// isBoss when the quest has no wave list or no row for that id; otherwise stores and
		// returns the row's boss flag.
		int next_wave_id	= this.wave+1;
		GameDataManager gdm = SingletonMonoBehaviour< GameDataManager >.Instance;
		MasterQuest.Param masterQuest = gdm.selectQuest;
		List<MasterWave.Param> masterWaveList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetQuestWithWave( masterQuest.event_id, masterQuest.world_id, masterQuest.dungeon_id, masterQuest.quest_id );
		if(masterWaveList == null) {
			return false;
		}
		
		var waveParam = masterWaveList.Find( p => p.wave_id == next_wave_id );
		if( waveParam == null) {
			return false;
		}
		
		isBoss = ( waveParam.is_boss_battle == 1 );
		return isBoss;
	}

	public void ChangeBtlBgm() {
		// Arena always plays its own cue and ignores the wave table.
		if (this.gdm.battleMode == GameDataManager.BattleMode.Arena) {
			Debug.Log ("++ ChangeBtlBgm  アリーナ用");
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM ("battle", "arena");	// デフォルト曲再生
		} 
		else {
			Debug.Log ("++ ChangeBtlBgm  wave : " + this.wave);
			if (this.dicBtlBgm != null) {
				// When the table exists but has no entry for this wave, bgmCue keeps its earlier
				// value, which starts as "castle".
				if (this.dicBtlBgm.ContainsKey (this.wave)) {
					// 特別BGM情報が登録されている場合は、そのBGMを設定.
					this.bgmCue = this.dicBtlBgm [this.wave].cue_name;
				}
			} else {
				Debug.Log ("<color=red>dicBtlBgm is null</color>");
				this.bgmCue = "cave";
			}

			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM (this.bgmSheet, this.bgmCue);	// デフォルト曲再生
		}
	}

	/// <summary>
	/// バトル結果を取得
	/// </summary>
	public void ConnectBattleResult(bool _isClear = true)
	{
		// Restart mode ends as soon as the result is requested, whatever the reply.
		BattleSceneManager.isRestart = false;

		// 通信によるバトル結果処理開始
		string url = "battle_result/result/";
		MasterEvent.Param masterEvent = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvent(this.gdm.selectQuest.event_id);
		if(masterEvent.event_type == 6) {
			url = "raid/result";
		}

		NetworkManager.Instance.PostConnect<RespBattleResult> ( 
			url,
			() => {
				ReqBattleResult param  	= new ReqBattleResult();
				param.is_msgp			= 0;
				param.user_id			= gdm.UserId;

				param.event_id			= gdm.selectQuest.event_id;
				param.world_id			= gdm.selectQuest.world_id;
				param.dungeon_id		= gdm.selectQuest.dungeon_id;
				param.quest_id			= gdm.selectQuest.quest_id;
				// Clearing and wipe-outs send 1 through the default argument; the raid branch of
				// the disconnect handler sends 0.
				param.is_clear			= _isClear ? 1 : 0;

				// Down and continue counts are reduced to 0/1 flags.
				param.is_down			= (this.playerDownCnt == 0) ? 0 : 1;
				param.is_continue		= (this.continueCnt  == 0) ? 0 : 1;
				param.sum_turn_num		= this.turnCnt;
				Debug.Log("<color=lime>turnCnt </color>" + this.turnCnt);
				param.sum_action_num	= this.actionCnt;
				param.log				= this.btlLog;
				param.status_tips 		= gdm.user.data.tips_status_for_cond;

				// オンラインバトルの場合は、ルームIDを付け足して送る
				if(GameDataManager.Instance.battleMode == GameDataManager.BattleMode.Multi) {
					param.room_id = GameDataManager.Instance.selectRoomId;
				}

				Debug.Log( "GoResltScene json=" + JsonUtility.ToJson( param ) );
				return JsonUtility.ToJson( param );
			},
			( RespBattleResult res ) => {	// 成功

				this.gdm.enterableQuest.Construct( res.enterable_quest_list );

				// ユーザークエスト更新処理を行う
				gdm.userQuest.UpdateData( res.user_quest );
				
				GameDataManager.Instance.battleResultData = res;
				// The battle save is deleted only after a successful reply.
				BattleSaveDataManager.Instance.BattleSaveDataClear();	// 通信に成功したら、セーブデータを削除する
							
				PhotonNetwork.BackgroundTimeout = 60f;

				SceneControl.Load ( SceneType.BattleResult, true );	// リザルトシーンに移行
			},
			( ResStatus _error ) =>	// 失敗時
			{
				Debug.Log( "_error.error.code " +  _error.error.code);
				Debug.Log( "_error.error.message " + _error.error.message);
				// Only code 204 gets a dialog and a return to the title; other failure codes are
				// left to the network manager's retry.
				if (_error.error.code == 204) {
					DialogManager.Instance.OpenSingle ( "通信に失敗しました。\nタイトルに戻ります。\nエラーコード : " +  _error.error.code.ToString(), () => 
					{
						PhotonNetwork.BackgroundTimeout = 60f;
						// ゲームデータの初期化
						GameDataManager.Instance.ClearAllData();
						SceneControl.Load ( SceneType.Title, true );
					});
				}
			},
			() =>	// リトライ時
			{
				// コネクトリトライ
				this.ConnectBattleResult(_isClear);
			}
		);
	}

	/// <summary>
	/// コンティニューする
	/// </summary>
	public void BattleContinue()
	{
		// Clears the cut-in, revives the party, turns auto off and counts the continue. It saves
		// afterwards, so the saved data already includes the new continue count.
		BattleUIManager.Instance.waveCutIn.DestroyCutIn();
		BattleUnitManager.Instance.ContinuePlayers();

		isAuto = false;
		BattleUIManager.Instance.ChangeAutoImg (isAuto);
		continueCnt += 1;	// コンティニュー回数を+1
		BattleSaveDataManager.Instance.BattleDataSave();

		if (PhotonNetwork.offlineMode == false ) {
			// In online play the other clients run the same steps through BattleContinueRPC.
			this.GetComponent<PhotonView>().RPC("BattleContinueRPC", PhotonTargets.Others);
		}
	}
	/// <summary>
	/// Runs on the other clients when one player continues. It does the same state changes and also
	/// closes the continue and action-wait dialogs they may be showing.
	/// </summary>
	[PunRPC]
	/// <summary>
	/// マルチ -> コンティニュー時の処理（処理は、シングル用とまったくに同じ）
	/// </summary>
	public void BattleContinueRPC()
	{
		isAuto = false;
		BattleUIManager.Instance.ChangeAutoImg (isAuto);
		continueCnt += 1;	// コンティニュー回数を+1
		BattleUIManager.Instance.waveCutIn.DestroyCutIn();
		BattleUnitManager.Instance.ContinuePlayers();

		// 待機ポップアップ等を閉じる
		BattleUIManager.Instance.HideContinueDialog ();
		BattleUIManager.Instance.ShowActionWaitDialog (false);
		BattleUIManager.Instance.ShowActionEndWaitDialog (false);
	}

	/// <summary>
	/// 終了時のスキップ
	/// </summary>
	public void EndSkip()
	{
		// The first call sets isEndSkip and later calls return at once. Progress moves to
		// ResultConnect only when the condition below holds.
		if( this.isEndSkip ) {
			return;
		}

		this.isEndSkip = true;
		if ( BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.Clear && BattleProgressManager.Instance.Progress  < BattleTypes.ProgressType.ResultConnect ) {
			BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.ResultConnect;
		}
	}

	/// <summary>
	/// バトルログを追加
	/// </summary>
	public void AddBattleLog(
		int actionTypeId, int isEnemy, uint activeUserId, 
		int activeUniqueUnitId, int activeUnitId, uint receiveUserId, 
		int receiveUniqueUnitId, int receiveUnitId, int beforeActiveUnitHp, 
		int afterActiveUnitHp, int beforeActiveUnitSp, int afterActiveUnitSp, 
		int beforeReceivedUnitHp, int afterReceivedUnitHp, int beforeReceivedUnitSp, 
		int afterReceivedUnitSp, int skillId, int skillType, 
		int isSkill, int itemId, int itemType, 
		int isNormal, int damage, int recovery = 0)
	{
		// Builds one 27-field tab-separated record. The fields are wave, turn, action count,
		// action type, item id and type, skill type and id, damage, recovery, enemy and normal
		// flags, the acting unit's ids and HP/SP before and after, the target's ids and HP/SP
		// before and after, and last the skill flag.
		string logStr = string.Empty;

		if(btlLog.Length > 0) {
			// The record separator goes before every record except the first, so the log never
			// starts or ends with one.
			logStr += '\x01';
		}

		logStr += this.wave.ToString() + '\t';
		logStr += this.turnCnt.ToString() + '\t';
		logStr += this.actionCnt.ToString() + '\t';
		logStr += actionTypeId.ToString() + '\t';			// アクションタイプID
		// The item type is written only when an item id is set; otherwise both fields are "0",
		// whatever itemType holds.
		if(itemId != 0) {
			logStr += itemId.ToString()	+ '\t';				// アイテムID
			logStr += itemType.ToString()	+ '\t';			// アイテムタイプ
		}
		else {
			logStr += "0"	+ '\t';				// アイテムID
			logStr += "0"	+ '\t';			// アイテムタイプ
		}

		// Skill type comes before skill id in the record, the reverse of the parameter order. Both
		// are "0" when there is no skill.
		if(skillId != 0) {
			logStr += skillType.ToString()	+ '\t';			// スキルタイプ（＝effect_type）
			logStr += skillId.ToString()	+ '\t';				// スキルID
		}
		else {
			logStr += "0"	+ '\t';			// スキルタイプ（＝effect_type）
			logStr += "0"	+ '\t';				// スキルID
		}

		logStr += damage.ToString()		   	+ '\t';				// ダメージ
		logStr += recovery.ToString()		   	+ '\t';				// 回復量
		logStr += isEnemy.ToString()		   	+ '\t';				// エネミーかどうか
		logStr += isNormal.ToString() 		   	+ '\t';				// 通常アクションかどうか
		logStr += activeUserId.ToString() 		+ '\t';				// アクションしたユーザーのユーザーID
		logStr += activeUnitId.ToString() 		+ '\t';				// アクションしたキャラのユニットID
		logStr += activeUniqueUnitId.ToString() + '\t';				// アクションしたキャラのユニークユニットID
		logStr += beforeActiveUnitHp.ToString() + '\t';				// 使用したキャラのアクション前hpを取得
		logStr += beforeActiveUnitSp.ToString() + '\t';				// 使用したキャラのアクション前spを取得
		logStr += afterActiveUnitHp.ToString() + '\t';				// 使用したキャラのアクション後hpを取得
		logStr += afterActiveUnitSp.ToString() + '\t';				// 使用したキャラのアクション後spを取得

		logStr += receiveUserId.ToString() 		+ '\t';				// 受けたユーザーのユーザーID
		logStr += receiveUnitId.ToString() 		+ '\t';				// 受けたキャラのユニットID
		logStr += receiveUniqueUnitId.ToString() + '\t';			// 受けたキャラのユニークユニットID
		logStr += beforeReceivedUnitHp.ToString() + '\t';			// 受けたキャラのアクション前hpを取得
		logStr += beforeReceivedUnitSp.ToString() + '\t';			// 受けたキャラのアクション前spを取得
		logStr += afterReceivedUnitHp.ToString() + '\t';			// 受けたキャラのアクション後hpを取得
		logStr += afterReceivedUnitSp.ToString() + '\t';			// 受けたキャラのアクション後spを取得


		// The last field has no tab after it.
		logStr += isSkill;			// スキルかどうか

		// The log keeps growing for the whole battle and is only replaced by GetBattleLogToCsv.
		this.btlLog += logStr;
	}

	public void GetBattleLogToCsv() {
		string savePath = Application.persistentDataPath + "/BattleLog.csv";
		// Without the file, the log in memory is left as it is.
		if (File.Exists (savePath)) {
			string loadBtlLog = File.ReadAllText(savePath);
			this.btlLog = loadBtlLog;
		}
	}

	/// <summary>
	/// バトルログの結果をCSVに書き出す
	/// </summary>
	public void SaveBattleLogToCsv() {
		string savePath = Application.persistentDataPath + "/BattleLog.csv";
		// The whole file is rewritten with the full log each time.
		File.WriteAllText (savePath, btlLog);
	}

	/// <summary>
	/// バトルログを消す
	/// </summary>
	public void DeleteBattleLogToCsv() {
		string savePath = Application.persistentDataPath + "/BattleLog.csv";
		if (File.Exists (savePath)) {
			File.Delete (savePath);
		}
	}

	#region バトルロジック変数
	/// <summary>
	/// ※マルチ
	/// ルームから退室した場合
	/// </summary>
	private void OnLeftRoom()
	{
		Debug.Log ("<color=red>ルーム退出</color>");

		// Photon room-exit callback. In arena, when the exit was not deliberate, it shows the
		// error dialog and marks ArenaBattleLeftRoom = 1, which RequestRetireBattle later sends to
		// the server.
		if (this.gdm.battleMode == GameDataManager.BattleMode.Arena) {

			// アプリケーションから終了した場合は何もしない
			if (!isApplicationQuit) {

				// 対戦相手がバトル開始時に通信回線が切れた場合の対戦相手
				DialogManager.Instance.OpenSingle ("通信エラーにより\nバトルが強制終了されました。\nタイトルに戻ります", () => {
					// 確定では全情報をリセットして指定画面へ遷移する.
					HeaderFooterManager.Instance.DisplayHf(false);

					// ゲームデータクリア.
					GameDataManager.Instance.ClearAllData();
					PhotonNetwork.BackgroundTimeout = 60f;
					SceneControl.Load( SceneType.Title, true );
				});

				PlayerPrefs.SetInt ("ArenaBattleLeftRoom", 1);
				PlayerPrefs.SetString ("GoToMultiRoomId", string.Empty);
				PlayerPrefs.SetString ("ReceiveMultiRoomId", string.Empty);
				PlayerPrefs.Save ();
			}
		} else {
			// For multi and single battles, the isErrorMultiBattleInit flag lets the error dialog
			// and the left-room marker happen only once.
			Debug.Log("++ Player ID : " + PhotonNetwork.player.ID + ", isMaster : " + PhotonNetwork.player.isMasterClient);
			Debug.Log("PhotonNetwork.isMasterClient : " + PhotonNetwork.isMasterClient);

			// 接続切れの場合、
			if (!isApplicationQuit)
			{
				if (!this.isErrorMultiBattleInit) {
					this.isErrorMultiBattleInit = true;

					#region バトルを抜けた時に自分が接続エラー時のフォローできないため
					// MultiBattleLeftRoom = 1 goes into the options of the next retire request.
					// The room ids are cleared so the room is not joined again.
					PlayerPrefs.SetInt ("MultiBattleLeftRoom", 1);
					PlayerPrefs.SetString ("GoToMultiRoomId", string.Empty);
					PlayerPrefs.SetString ("ReceiveMultiRoomId", string.Empty);
					PlayerPrefs.Save ();

					DialogManager.Instance.OpenSingle ("通信エラーにより切断されました。\nタイトルに戻ります", () => {
						// 確定では全情報をリセットして指定画面へ遷移する.
						HeaderFooterManager.Instance.DisplayHf(false);

						// ゲームデータクリア.
						GameDataManager.Instance.ClearAllData();
						PhotonNetwork.BackgroundTimeout = 60f;
						SceneControl.Load(SceneType.Title, true);
					});
					#endregion
				}

				this.RemoveOnerAction ();
			}
		}
	}

	/// <summary>
	/// ※マルチ
	/// 他ユーザーが退室してきたタイミングで呼ばれ
	/// </summary>
	private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		Debug.Log("<color=red>他のユーザールーム退室時</color>");	// 入力時に、途中でやめた場合に呼ばれる
		// When a player leaves during GameOver, the master decides how the battle ends: a continue
		// dialog if the quest allows continues (the default when no quest is selected), a failed
		// result for event type 6, or otherwise a retire.
		if (BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.GameOver) {
			Debug.Log("++ otherPlayer ID : " + otherPlayer.ID + ", isMaster : " + otherPlayer.isMasterClient);
			Debug.Log("++ Player ID : " + PhotonNetwork.player.ID + ", isMaster : " + PhotonNetwork.player.isMasterClient);

			if(PhotonNetwork.isMasterClient) {
				bool is_continue	= true;
				bool isRaidBattle	= false;
				if ( this.gdm.selectQuest != null ) {
					is_continue = ( this.gdm.selectQuest.is_continue == 1 );

					MasterEvent.Param masterEvent = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvent(this.gdm.selectQuest.event_id);
					isRaidBattle = masterEvent.event_type == 6;
				}

				// コンティニュー可能なイベントバトルの場合.
				if ( is_continue ) {
					// 表示してたらコンティニュー表示 -> OKしたらコンティニュー -> リザルト
					BattleUIManager.Instance.ShowContinueDialog();
				} else if (isRaidBattle) {
					ConnectBattleResult (false);	// レイドバトルは敗北ダイアログからリザルトへ移行
				}else {
					ConnectRetireBattle();	// シンプルに戻る
				}
			}

			int playerID			= otherPlayer.ID;
			bool isMasterClient		= otherPlayer.isMasterClient;

			Debug.Log("++ Player ID : " + PhotonNetwork.player.ID + ", isMaster : " + PhotonNetwork.player.isMasterClient);
			Debug.Log("PhotonNetwork.isMasterClient : " + PhotonNetwork.isMasterClient);

			// Photon player IDs are used as 1-based positions in playerUnits. Example: player ID 2
			// maps to playerUnits[1].
			BtlUnitControl btlUnit	= BattleUnitManager.Instance.playerUnits[playerID - 1];
			uint _userId 	= btlUnit.unitData.userId;

			if (!this.multiRemovePlayerUserIds.Contains(_userId)) {
				this.multiRemovePlayerUserIds.Add(_userId);
			}
		}
		else {

			//Wave終了時は処理しない
			if (BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ResultDirection ||
				BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ResultConnect ||
				BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.Clear ||
				BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ResultWait ||
				BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.GameOver) {
				return;
			}

			if (this.gdm.battleMode == GameDataManager.BattleMode.Arena) {

				// Arena ends once, guarded by isArenaBattleEnd. It closes the wait dialogs, forces
				// the battle end and stops the 45-second timeout.
				if (!isArenaBattleEnd) {
					isArenaBattleEnd = true;
					BattleUIManager.Instance.ShowActionWaitDialog(false);
					BattleUIManager.Instance.ShowActionEndWaitDialog(false);

					DialogManager.Instance.OpenInfo("対戦相手との接続が切れました。\nバトルを終了します", () => {
					});

					ErrorArenaBattleEnd ();
					this.isErrorArenaBattleInit = false;

					if (coroutineWaitArenaBattleInit != null) {
						StopCoroutine(coroutineWaitArenaBattleInit);
						coroutineWaitArenaBattleInit = null;
					}
				}
			}
			else {
				Debug.Log("++ otherPlayer ID : " + otherPlayer.ID + ", isMaster : " + otherPlayer.isMasterClient);

				int playerID			= otherPlayer.ID;

				Debug.Log("++ Player ID : " + PhotonNetwork.player.ID + ", isMaster : " + PhotonNetwork.player.isMasterClient);
				Debug.Log("PhotonNetwork.isMasterClient : " + PhotonNetwork.isMasterClient);

				uint _userId 	= 0;
				string _userName = string.Empty;
				// multiPlayers is keyed by Photon player ID. An unknown ID leaves user id 0 and an
				// empty name.
				if (GameDataManager.Instance.multiPlayers.ContainsKey(playerID)) {
					_userId 	= GameDataManager.Instance.multiPlayers[playerID].userId;
					_userName = GameDataManager.Instance.multiPlayers[playerID].userName;

					if (!this.multiRemovePlayerUserIds.Contains(_userId)) {
						Debug.Log ("multiRemovePlayerUserIds に追加");
						this.multiRemovePlayerUserIds.Add(_userId);
					}
				}

				// The leaver's pending selection is removed so the submission count and the
				// smaller player list stay comparable.
				if (this.multiPlayerActionSelect.ContainsKey (_userId)) {
					this.multiPlayerActionSelect.Remove (_userId);
				}

				// ローディング中に人が落ちたときの処理
				if (this.isMultiInitialize == false) {

					if (GameDataManager.Instance.multiPlayers.ContainsKey (playerID)) {
						uint userId = GameDataManager.Instance.multiPlayers [playerID].userId;
						this.GetComponent<PhotonView> ().RPC ("MultiSetEmptyRPC", PhotonTargets.All, userId.ToString ());
					} 

					// When player 1 leaves while the guest is loading, the return is put off until
					// loading ends. Otherwise it happens now.
					if (otherPlayer.ID == 1) {
						if (isMultiLoadStart && !isInitialize) {
							isOwnerQuit = true;
						} else {
							RemoveOnerAction ();	// オーナーが抜けた場合	通常はSYNCWAITより先に入らないのでここに記載
						}
					} else {
						// -10が入力されるはすなので、人数チェック
						if (this.multiStartOkReturnFlag == false && this.multiMemberCount > 0) {
							if (PhotonNetwork.playerList.Length <= 1) {
								this.MultiStartOkReturn ();	// 開始準備メソッドへ移動
							} else {
								if (PhotonNetwork.isMasterClient) {
									this.MultiStartOkReturn();	// 開始準備メソッドへ移動
								}
							}
						}
					}
				} else {
					// After the battle has started, a departure shows a notice and checks the
					// selections again, because the remaining players may now all have chosen.
					string message = _userName + "さんが退室しました。";
					DialogManager.Instance.OpenInfo(message, () => {
					});

					// 中にオーナー離脱した場合にオーナーが動かない
					MultiCheckAllPlayerSelectAction();
				}
			}
		}
	}
	private void OnApplicationPause(bool pauseStatus)
	{
		// Only logs.
		Debug.Log ("<color=red>OnApplicationPause</color>");
	}

	/// <summary>
	/// アプリケーション終了時
	/// </summary>
	private void OnApplicationQuit()
	{
		Debug.Log("<color=red>OnApplicationQuit</color>");

		// These values are read back by the next retire request: both left-room markers become 0
		// and BattleQuitApplication becomes 1. The room ids are cleared.
		PlayerPrefs.SetInt ("ArenaBattleLeftRoom", 0);	// 正常終了だった
		PlayerPrefs.SetInt ("MultiBattleLeftRoom", 0);	// 誤って、アプリケーションを終了された時用（正常終了だった）
		PlayerPrefs.SetInt ("BattleQuitApplication", 1);	// アプリケーションを終了した
		PlayerPrefs.SetString ("GoToMultiRoomId", string.Empty);
		PlayerPrefs.SetString ("ReceiveMultiRoomId", string.Empty);
		PlayerPrefs.Save ();

		// イベントやシーン参照系などでは、
		// バトル途中をセーブする必要がなく、
		// 途中スタート時のみ途中スタートを行うため、
		// 終了ボタンを押してしまった、回線が切れた場合は、通信を送る必要がないため。
		this.isApplicationQuit = true;
	}

	// マルチ -> バトル初期化でエラーになったかどうか
	private bool isErrorMultiBattleInit = false;
	/// <summary>
	/// Handle to the multi start timeout, kept so WaitMultiBattleEnd can stop it.
	/// </summary>
	private Coroutine coroutineWaitMultiBattleInit;

	/// <summary>
	/// マルチ -> オーナー退出処理中かどうか
	/// </summary>
	private bool isMultiMasterToRemove = false;
	/// <summary>
	/// User ids of players who left. When a turn is resolved, their living units that have no
	/// action get a normal attack.
	/// </summary>
	private List<uint> multiRemovePlayerUserIds = new List<uint> ();

	/// <summary>
	/// マルチ -> バトル初期化のタイムアウト監視
	/// </summary>
	private IEnumerator IE_WaitMultiBattleInit()
	{
		// 初期化処理を待つ
		yield return new WaitForSeconds( 45 );

		// バトル初期化中にルームから退室する
		this.isErrorMultiBattleInit = true;
		// After 45 seconds, unless stopped first, the error flag is set, so WaitInit stops and
		// RemoveOnerAction returns early. The dialog's return to the title is skipped when the
		// title is already loaded.
		DialogManager.Instance.OpenSingle( "通信に失敗しました。\nタイトルに戻ります。", () => 
		{
			if (SceneControl.NowScene != SceneType.Title) {
				HeaderFooterManager.Instance.DisplayHf(false);

				// ゲームデータクリア.
				GameDataManager.Instance.ClearAllData();

				PhotonNetwork.Disconnect ();
				PhotonNetwork.offlineMode = true;
				PlayerPrefs.SetString ("GoToMultiRoomId", string.Empty);
				PlayerPrefs.SetString ("ReceiveMultiRoomId", string.Empty);
				PlayerPrefs.Save ();
				Time.timeScale = 1;
				PhotonNetwork.BackgroundTimeout = 60f;
				SceneControl.Load (SceneType.Title, true);
			}
		});
	}

	public void WaitMultiBattleInit ()
	{
		// Any earlier timer is stopped first, so only one timeout runs at a time.
		this.WaitMultiBattleEnd ();	// ここだけ念のため(多重にならないため)
		Debug.Log ("<color=lime>WaitMultiBattleInit</color>");
		this.coroutineWaitMultiBattleInit = StartCoroutine (this.IE_WaitMultiBattleInit());
	}

	public void WaitMultiBattleEnd ()
	{
		Debug.Log ("<color=lime>WaitMultiBattleEnd</color>");
		if (this.coroutineWaitMultiBattleInit != null) {
			StopCoroutine(this.coroutineWaitMultiBattleInit);
			this.coroutineWaitMultiBattleInit = null;
		}
	}

	/// <summary>
	/// マルチ -> オーナーが抜けたときに戻す
	/// </summary>
	private void RemoveOnerAction()
	{
		// Once the error flag is set, further calls do nothing.
		if (this.isErrorMultiBattleInit) {
			return;	// 二重呼出し防止
		}

		// From here on, MultiStartOther ignores start requests, so this client never answers the
		// master.
		this.isMultiMasterToRemove = true;

		DialogManager.Instance.OpenSingle( "オーナーが退出しました。マイページに戻ります", () => 
		{
			// After the dialog is closed: retire request, disconnect, switch to offline mode,
			// clear room keys and battle save, then MyPage.
			this.RequestRetireBattle(() => 
			{	
				// Disconnect() 及び PhotonNetwork .LeaveRoom()を呼び出すと、
				// リッスンしているサーバーからの切断要求が
				// 成功した後はすぐにログアウトされる状態になります。
				// これからは<OnLeftRoom>()メソッドに加え
				// <OnDisconnectedFromPhoton>()の両方が後にコールバックされます。
				PhotonNetwork.Disconnect ();

				// ゲーム開始が遅くなると、間に合わないのでここでディスコネクト無しにする
				PhotonNetwork.offlineMode = true;
				Time.timeScale = 1;

				PlayerPrefs.SetString ("GoToMultiRoomId", string.Empty);
				PlayerPrefs.SetString ("ReceiveMultiRoomId", string.Empty);
				PlayerPrefs.Save ();

				BattleSaveDataManager.Instance.BattleSaveDataClear ();
				PhotonNetwork.BackgroundTimeout = 60f;
				SceneControl.Load( SceneType.MyPage ,true );
			});
		});
			
		// These run as soon as the dialog opens, before the user closes it. The flag is cleared
		// and the timeout stopped.
		this.isErrorMultiBattleInit = false;
		this.WaitMultiBattleEnd ();
	}

	/// <summary>
	/// マルチ初期設定
	/// </summary>
	private void MultiInitSettingMaster()
	{
		// オンラインかつマスターの場合に初期設定を行っていく
		if (PhotonNetwork.offlineMode == false 
			&& PhotonNetwork.isMasterClient) {

			// Only the online master counts itself as one member and asks the others to reply.
			// Every client, guests included, then starts the 45-second timeout.
			PhotonPlayer[] photonPlayers = PhotonNetwork.playerList;
			Debug.Log("++ photonPlayers.Count : " + photonPlayers.Length);
			foreach (PhotonPlayer player in photonPlayers) {
				Debug.Log("++ player ID : " + player.ID + ", isMaster : " + player.isMasterClient);
			}

			this.multiMemberCount += 1;
			this.GetComponent<PhotonView> ().RPC ("MultiStartOther", PhotonTargets.Others);
		}

		this.WaitMultiBattleInit ();
	}

	[PunRPC]
	/// <summary>
	/// マルチ開始時に通知処理（その場の誰か一人に通知し、OKを返してもらう）
	/// </summary>
	private void MultiStartOther()
	{
		// Runs on guests and answers the master, unless owner-removal handling has started.
		if (this.isMultiMasterToRemove) {
			return;
		}

		Debug.Log("++ MultiStartOther");
		this.GetComponent<PhotonView> ().RPC ("MultiStartOkReturn", PhotonTargets.MasterClient);
	}

	/// <summary>
	/// The master counts itself, each guest reply and each guest that leaves during loading. The
	/// battle is built once the count reaches the current player count.
	/// </summary>
	private int multiMemberCount;
	private bool multiStartOkReturnFlag = false;

	[PunRPC]
	/// <summary>
	/// マルチ開始時にOKを返す通知処理（人数分返ってくればOK）
	/// </summary>
	private void MultiStartOkReturn()
	{
		// OnPhotonplayerDisconnected でしか減らないのでif文で通す
		if (this.multiStartOkReturnFlag) {
			return;
		}

		this.multiMemberCount += 1;
		Debug.Log ("++ MultiStartOkReturn multiMemberCount : " + this.multiMemberCount);

		// 参加している２人分のOKが返ってきた場合
		if (this.multiMemberCount >= PhotonNetwork.playerList.Length) {
			Debug.Log ("++ バトル開始準備へ Master");
			this.multiStartOkReturnFlag = true;

			// フィールドCreate
			BattleFieldManager.Instance.CreateField(GameDataManager.Instance.selectQuest.event_id, GameDataManager.Instance.selectQuest.world_id, GameDataManager.Instance.selectQuest.dungeon_id, GameDataManager.Instance.selectQuest.quest_id);

			// 取得した出現情報をもとに出現予定敵&出現予定ドロップアイテム情報基礎作成
			BattleDropItemManager.Instance.ConstructWaveItems(this.dropItemData);
			BattleUnitManager.Instance.ConstructWaveEnemys(BattleUnitManager.Instance.waveEnemysData);

			// ユニットデータ生成
			BattleUnitManager.Instance.CreatePlayerUnitsData();
			BattleUnitManager.Instance.CreateEnemyUnitsData();
			BattleSaveDataManager.Instance.BattleDataInit();
			// The master loads its own resources while its serialised data goes to the guests, so
			// both sides load at the same time.
			BattleDropItemManager.Instance.LoadDropResource(() => {
				Debug.Log("ドロップ素材のロード完了");
				BattleUnitManager.Instance.LoadUnitsBundle(() => {
					Debug.Log("出現ユニットのBundleロード完了");

					// バトル用のUI生成
					BattleUIManager.Instance.Initialize();

					// スキルを初期化
					BattleSkillManager.Instance.ConstructSkills();

					// スキルのエフェクト情報をもとにロード
					BattleEffectManager.Instance.LoadSkillEffects(() => {
					});
				});
			});

			// Serialised from the data the appearance response stored, so guests rebuild the same
			// waves and drops without asking the server.
			string waveEnemyInfoStr = this.GetWaveEnemysInfo();
			string dropItemInfoStr = this.GetDropItemsInfo();

			Debug.Log("++ waveEnemyInfoStr : " + waveEnemyInfoStr);
			this.GetComponent<PhotonView> ().RPC ("MultiBattleSettingOther", PhotonTargets.Others, waveEnemyInfoStr, dropItemInfoStr);
		}
	}

	[PunRPC]
	/// <summary>
	/// マルチ開始準備をしだす
	/// </summary>
	private void MultiBattleSettingOther(string waveEnemyInfoStr, string dropItemInfoStr)
	{
		// フィールドCreate
		Debug.Log ("++ バトル開始準備へ Guest");
		Debug.Log ("dropItemInfoStr " + dropItemInfoStr);

		// Guests parse the master's strings and store the results where the construction calls
		// below read them.
		ResWaveEnemys work1 = this.GetResWaveEnemys (waveEnemyInfoStr);
		ResBattleDropItem work2 = this.GetResBattleDropItem (dropItemInfoStr);
		BattleUnitManager.Instance.waveEnemysData = work1;
		Instance.dropItemData = work2;

		BattleFieldManager.Instance.CreateField(GameDataManager.Instance.selectQuest.event_id, GameDataManager.Instance.selectQuest.world_id, GameDataManager.Instance.selectQuest.dungeon_id, GameDataManager.Instance.selectQuest.quest_id);

		// 取得した出現情報をもとに出現予定敵&出現予定ドロップアイテム情報基礎作成
		BattleDropItemManager.Instance.ConstructWaveItems (this.dropItemData);
		BattleUnitManager.Instance.ConstructWaveEnemys (BattleUnitManager.Instance.waveEnemysData);

		// ユニットデータ生成
		BattleUnitManager.Instance.CreatePlayerUnitsData ();
		BattleUnitManager.Instance.CreateEnemyUnitsData ();
		BattleSaveDataManager.Instance.BattleDataInit ();
		// Set before loading starts, so an owner leaving from now until isInitialize is put off
		// through isOwnerQuit.
		this.isMultiLoadStart = true;
		BattleDropItemManager.Instance.LoadDropResource (() => {
			Debug.Log ("ドロップ素材のロード完了");
			BattleUnitManager.Instance.LoadUnitsBundle (() => {
				Debug.Log ("出現ユニットのBundleロー完了");

				// バトル用のUI生成
				BattleUIManager.Instance.Initialize ();

				// スキルを初期化
				BattleSkillManager.Instance.ConstructSkills ();

				// スキルのエフェクト情報をもとにロード
				BattleEffectManager.Instance.LoadSkillEffects (() => {
						// オーナーが途中で抜けた場合は、強制的に戻る
						if (this.isOwnerQuit) {
							RemoveOnerAction ();
						}
				});
			});
		});
	}

	/// <summary>
	/// Number of clients that have reported finished loading.
	/// </summary>
	private int multiBtlSetEndMemberCount;

	/// <summary>
	/// 全てのロード(余談)処理が完了した場合はMasterへ戻す
	/// </summary>
	[PunRPC]
	private void MultiBattleSettingEndOther()
	{
		// タイムラグが出ないように、IE_ProgressWait()を使わない
		this.multiBtlSetEndMemberCount += 1;
		// When the count reaches the player count, MultiBattleStart goes to every client, and only
		// the master acts on it.
		if (this.multiBtlSetEndMemberCount >= PhotonNetwork.playerList.Length) {

			// ------------------------------------------------
			// ローディング時に人が落ちた場合は、エラー表示するように
			// ------------------------------------------------
			this.GetComponent<PhotonView> ().RPC ("MultiBattleStart", PhotonTargets.All);
		}
	}

	/// <summary>
	/// バトル実行
	/// </summary>
	[PunRPC]
	public void MultiBattleStart()
	{
		// Only the master starts the battle, so the start RPC goes out once.
		if (PhotonNetwork.isMasterClient == false) {
			return;
		}

		this.GetComponent<PhotonView> ().RPC ("MultiBattleStartRPC", PhotonTargets.All);
	}

	[PunRPC]
	private void MultiBattleStartRPC()
	{
		// Releases WaitInit on every client.
		this.isMultiInitialize = true;
		Debug.Log("<color=lime>MultiBattleStart() バトル開始</color>");

		// オーナーが途中で抜けた場合は、強制的に戻る
		if (this.isOwnerQuit) {
			RemoveOnerAction ();
		}
	}
	#endregion

	#region タイミング同期
	/// <summary>
	/// シングルバトルで呼ばれ、シングルの人はバトルスタート
	/// </summary>
	public void SyncCount()
	{
		// Sent to all clients including this one.
		this.GetComponent<PhotonView>().RPC("SyncCountUp", PhotonTargets.All);
	}
	[PunRPC]
	private void SyncCountUp()
	{
		Debug.Log("SyncCountUp()");
		this.syncCnt++;
	}
	#endregion

	#region マルチプレイヤーのユニット行動選択ステート
	/// <summary>
	/// Set when the master resolves a turn, so later checks in the same turn don't resolve it
	/// again. Start clears it.
	/// </summary>
	public bool isMultiPlayerActionStart;

	// キーをユーザーIDにしているのは、中で暴走して通ってくることもあり、
	// それを、防ぐため、unique_id等がライレーション的に変更した可能性もあり
	// 上手く動かないことを考えて、ユーザーIDにしている。
	public Dictionary<uint, string> multiPlayerActionSelect = new Dictionary<uint, string> ();

	/// <summary>
	/// マルチ ※全てのマルチプレイヤーが同じタイミングで行動できるように、全ての人のログを貯め、送る。
	/// プレイヤーキャラの選択行動を行う
	/// </summary>
	public void MultiPlayerActionSelect(List<BtlUnitControl> _units)
	{
		// Every given unit's action is turned into a string and joined with '$', then sent to all
		// clients including this one.
		string allAction = string.Empty;
		foreach (BtlUnitControl unit in _units) {
			if (allAction.Length > 0) {
				allAction += "$";
			}

			// マルチかシングルかを判別するのに必要な情報を埋め込む
			unit.actionResult.actionUnitIndex = unit.index;

			// Struct型はそのままSendに送れないため、一旦文字化
			unit.actionResult.ConstructStringData();
			string _action = unit.actionResult.stringResult;

			allAction += _action;
		}

		// マルチ全てのプレイヤーの行動を送る準備をしておく
		this.GetComponent<PhotonView>().RPC("RecievePlayerAction", PhotonTargets.All, allAction);
	}

	/// <summary>
	/// マルチ
	/// 他ユーザーの行動情報を受信
	/// </summary>
	[PunRPC]
	private void RecievePlayerAction(string _allUnitAction)
	{
		Debug.Log ("++ client action : " + _allUnitAction);

		// バトル中の場合、この時点で通さない
		if (BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.Battle) {
			return;
		}

		uint playerUserId = 0;
		bool hasPlayerUnit = false;
		string[] actions = _allUnitAction.Split ('$');
		foreach (string action in actions) {
			// Field 1 of each '@'-split action is the player unit index. Entries with fewer than
			// two fields or a non-numeric index are skipped.
			string[] actionParts = action.Split('@');
			int unitId;
			if (actionParts.Length < 2 || !int.TryParse(actionParts[1], out unitId)) {
				continue;
			}

			// いなかったらNullが返ってくる
			BtlUnitControl unit = BattleUnitManager.Instance.GetIndexPlayer(unitId);
			if (unit == null || unit.unitData == null) {
				continue;
			}

			hasPlayerUnit = true;
			playerUserId = unit.unitData.userId;
			// This client's own units are not overwritten. Other players' units get the received
			// action, are marked as having chosen, and update the target marker and action window.
			if (playerUserId != this.gdm.UserId) {
				unit.SetActionResultData(action);
				unit.isActionSelected = true;

				BattleUIManager.Instance.SetPlayerToEnemyTargetIndex(unit.index, unit.actionResult.enemyTargetIndex);

				// ターゲットを選択した場合、アイコンのフリップをしていく
				BattleUIManager.Instance.UpdatePlayerActionWindow(unit);
			}
		}

		// A message with no recognised unit records nothing.
		if (!hasPlayerUnit) {
			return;
		}

		Debug.Log ("playerUserId " + playerUserId);
		// Keyed by the user id of the last recognised unit. Only the first message from each user
		// in a turn is kept.
		if (!this.multiPlayerActionSelect.ContainsKey (playerUserId)) {
			Debug.Log ("multiPlayerActionSelectに追加");
			this.multiPlayerActionSelect.Add (playerUserId, _allUnitAction);
		}

		this.MultiCheckAllPlayerSelectAction ();
	}

	/// <summary>
	/// 毎フレーム、プログレスのステートを監視
	/// </summary>
	private IEnumerator IE_ProgressWait()
	{
		// Waits each frame until progress leaves Wait and BattleSetting, then runs the check
		// again.
		while (BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.Wait || BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.BattleSetting) {
			yield return null;
		}

		this.MultiCheckAllPlayerSelectAction ();
	}

	/// <summary>
	/// マルチ用 選択済み行動が、マルチ中に送れていないものがあったら、
	/// ターン実行プログレスへ行かないorバトル中の場合、この時点で通さない
	/// </summary>
	private void MultiCheckAllPlayerSelectAction()
	{
		Debug.Log ("++ MultiCheckAllPlayerSelectAction");

		// バトル中の場合、この時点で通さない
		if (BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.Battle) {
			return;
		}

		// 同時に入ったときに、落ちてしまうためステートを監視する
		if (BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.Wait ||
		    BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.BattleSetting) {
			// While progress is still in Wait or BattleSetting, the check is put off to a
			// coroutine instead of being resolved now.
			StartCoroutine (this.IE_ProgressWait ());
			return;
		}

		Debug.Log ("PhotonNetwork.playerList.Length " + PhotonNetwork.playerList.Length);
		Debug.Log ("multiPlayerActionSelect.Keys.Count " + multiPlayerActionSelect.Keys.Count);
		// Only the master resolves the turn, once, when there are at least as many submitting
		// users as players. Example: 3 players with 3 submissions, or 2 after one leaves.
		if( this.multiPlayerActionSelect.Keys.Count >= PhotonNetwork.playerList.Length 
		   && PhotonNetwork.isMasterClient 
		   && !this.isMultiPlayerActionStart) {
			Debug.Log ("++ 全員の行動が決定したら、ターン実行する");

			#region 全員の行動が決定したら、ターン実行する
			this.isMultiPlayerActionStart = true;

			#region 切断しているので通常攻撃を設定
			Debug.Log ("multiRemovePlayerUserIds.Count " + multiRemovePlayerUserIds.Count);
			// Units of departed users that are alive, not asleep, not fogged and have no action
			// get a normal attack on the target the UI holds for them.
			foreach (uint _userId in this.multiRemovePlayerUserIds) {
				Debug.Log ("_userId " + _userId);
				foreach (BtlUnitControl unit in BattleUnitManager.Instance.playerUnits) {
					Debug.Log ("unit " + unit.name);
					Debug.Log ("unit.isActive " + unit.isActive);

					if (unit.isActive && unit.unitData.userId == _userId) {
						if (unit.status.now.hp <= 0 || unit.status.now.HasStatusEffect (BtlStatusEffect.Kind.Sleep) || unit.status.now.HasStatusEffect (BtlStatusEffect.Kind.Fog)) {
							continue;
						}

						if (unit.isActionSelected) {
							continue;
						}

						Debug.Log ("切断しているので通常攻撃を設定 isPlayer " + unit.isPlayer);

						int targetUnitIndex = BattleUIManager.Instance.GetPlayerToEnemyTargetIndex (unit.index);
						unit.targetUnitIndex = targetUnitIndex;

						// アクティブプレイヤーの場合
						unit.ConstructActionInfoNormal ();
						unit.isActionSelected = true;
					}
				}
			}
			#endregion

			// 今現在の情報から、Manager内のアクションデータリストを入れ替えていく。
			BattleUnitManager.Instance.SetUnitsActionResult ();

			// その時点のアクションデータリスト全員を取得し、文字化をする
			string allAction = BattleUnitManager.Instance.GetAllActionInfoString ();

			// Client側にRPCを送り、次のターン実行プログレスへ移動させる
			this.GetComponent<PhotonView> ().RPC ("RecieveAllPlayerAction", PhotonTargets.Others, allAction);

			// The master runs the same combined string it sent to the others, so every client
			// plays the same turn.
			this.MultiExecTurnAction (allAction);
			#endregion
		}
	}

	/// <summary>
	/// マルチを行っていて、接続切れの場合、
	/// 最終判定を行った場合、（イベント、シナリオ以外は接続切れの判定なし）
	/// クライアント側から接続不可の場合　ややこいのでオーナーが切れても、切れなかった場合、短く
	/// </summary>
	[PunRPC]
	private void RecieveAllPlayerAction(string _allAction)
	{
		Debug.Log ("++ _allAction : " + _allAction);
		// Guests run the master's combined actions.
		this.MultiExecTurnAction (_allAction);
	}

	/// <summary>
	/// マルチ ※全てのマルチプレイヤーが同じタイミングで行動できるように、全ての人のログを貯め、送る。
	/// プレイヤーの行動の格納と、行動を行った後の初期化処理を行う
	/// </summary>
	private void MultiExecTurnAction(string _allAction)
	{
		Debug.Log ("++ _allAction : " + _allAction);

		// ------------------------------------------------
		// クライアント側に情報を反映する
		// ------------------------------------------------
		if (PhotonNetwork.isMasterClient == false) {
			// Only guests parse the string; the master already holds the resolved actions.
			BattleUnitManager.Instance.SetAllActionInfoString (_allAction, false);
		}

		BattleUIManager.Instance.UpdateAllPlayerSelectAction();
		BattleUIManager.Instance.ShowActionWaitDialog(false);
		BattleUIManager.Instance.ShowActionEndWaitDialog(false);

		// The wait dialogs close, the camera shows the player layer and resets, and guard units
		// are set before progress moves to BattleWait.
		BattleCameraManager.Instance.SetLayerCullingMask("Player", true);
		BattleCameraManager.Instance.Reset3DCam(true);
		BattleUnitManager.Instance.SetGuardUnit();

		// ------------------------------------------------
		// ターン実行(アニメーション待機プログレス)へ飛ばしていく
		// ------------------------------------------------
		BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.BattleWait;
	}
	#endregion

	#region マルチプレイヤーの敵情報の同期系
	/// <summary>
	/// マルチ文字化された情報をResWaveEnemysに戻す
	/// ※一つだけなら、文字化をする必要がないのですが、マルチだったのでコストを上げてるわけではないです。
	/// </summary>
	/// <returns>The res wave enemys.</returns>
	/// <param name="waveEnemyInfoStr">Wave enemy info string.</param>
	private ResWaveEnemys GetResWaveEnemys(string waveEnemyInfoStr)
	{
		// Reads 13 '/'-separated sections in the order GetWaveEnemysInfo writes them. Inside each
		// section, waves are split by '@' and enemies by ','. Example: unit ids "10,11@12" gives
		// wave_1 with two enemies and wave_2 with one. World, dungeon and quest ids come from the
		// local selected quest.
		string[] waveEnemyInfoStrs = waveEnemyInfoStr.Split ('/');

		string waveIds 				= waveEnemyInfoStrs [0];
		string appearanceIds 		= waveEnemyInfoStrs [1];
		string aiTypes 				= waveEnemyInfoStrs [2];
		string statusIds 			= waveEnemyInfoStrs [3];
		string unitIds 				= waveEnemyInfoStrs [4];
		string levels 				= waveEnemyInfoStrs [5];
		string isBosses 			= waveEnemyInfoStrs [6];
		string isModelClears 		= waveEnemyInfoStrs [7];
		string isFixedValues 		= waveEnemyInfoStrs [8];
		string isEnemySkills 		= waveEnemyInfoStrs [9];
		string give_exps	 		= waveEnemyInfoStrs [10];
		string give_szs				= waveEnemyInfoStrs [11];
		string is_trusts			= waveEnemyInfoStrs [12];

		string[] waveIdStrsArr 				= waveIds.Split('@');
		string[] appearanceIdStrsArr 		= appearanceIds.Split('@');
		string[] aiTypeStrsArr 				= aiTypes.Split('@');
		string[] statusIdsStrsArr 			= statusIds.Split('@');
		string[] unitIdsStrsArr 			= unitIds.Split('@');
		string[] levelsStrsArr				= levels.Split('@');
		string[] isBossesStrsArr 			= isBosses.Split('@');
		string[] isModelClearsStrsArr 		= isModelClears.Split('@');
		string[] isFixedValuesStrsArr 		= isFixedValues.Split('@');
		string[] isEnemySkillsStrsArr 		= isEnemySkills.Split('@');
		string[] give_expsStrsArr 			= give_exps.Split('@');
		string[] give_szsStrsArr			= give_szs.Split('@');
		string[] is_trustsStrsArr			= is_trusts.Split('@');

		ResWaveEnemys resWaveEnemys = new ResWaveEnemys();

		// The unit-id section sets the wave and enemy counts. Every other section must have the
		// same shape, or indexing or int.Parse throws.
		for (int i = 0; i < unitIdsStrsArr.Length; i++) {
			List<ResEnemy> resEnemies = new List<ResEnemy>();
			string[] waveIdStrsArrChild 				= waveIdStrsArr [i].Split(',');
			string[] appearanceIdStrsArrChild 			= appearanceIdStrsArr [i].Split(',');
			string[] aiTypeStrsArrChild 				= aiTypeStrsArr [i].Split(',');
			string[] statusIdsStrsArrChild 				= statusIdsStrsArr [i].Split(',');
			string[] unitIdsStrsArrChild 				= unitIdsStrsArr [i].Split(',');
			string[] levelsStrsArrChild					= levelsStrsArr[i].Split(',');
			string[] isBossesStrsArrChild 				= isBossesStrsArr [i].Split(',');
			string[] isModelClearsStrsArrChild 			= isModelClearsStrsArr [i].Split(',');
			string[] isFixedValuesStrsArrChild			= isFixedValuesStrsArr [i].Split(',');
			string[] isEnemySkillsStrsArrChild			= isEnemySkillsStrsArr [i].Split(',');
			string[] give_expsStrsArrChild 				= give_expsStrsArr [i].Split(',');
			string[] give_szsStrsArrChild				= give_szsStrsArr [i].Split(',');
			string[] is_trustsStrsArrChild				= is_trustsStrsArr [i].Split(',');

			for (int j = 0; j < unitIdsStrsArrChild.Length; j++) {
				ResEnemy resEnemy = new ResEnemy ();
				resEnemy.world_id 		= this.gdm.selectQuest.world_id;
				resEnemy.dungeon_id 	= this.gdm.selectQuest.dungeon_id;
				resEnemy.quest_id 		= this.gdm.selectQuest.quest_id;
				resEnemy.wave_id 		= int.Parse (waveIdStrsArrChild [j]);
				resEnemy.appearance_id 	= int.Parse (appearanceIdStrsArrChild [j]);
				resEnemy.ai_type 		= int.Parse (aiTypeStrsArrChild [j]);
				resEnemy.status_id 		= int.Parse (statusIdsStrsArrChild [j]);
				resEnemy.unit_id 		= int.Parse (unitIdsStrsArrChild [j]);
				resEnemy.level  		= int.Parse (levelsStrsArrChild [j]);
				resEnemy.is_boss 		= int.Parse (isBossesStrsArrChild [j]);
				resEnemy.is_model_clear = int.Parse (isModelClearsStrsArrChild [j]);
				// The flags are true only for the exact text "1".
				resEnemy.is_fixed_value = (isFixedValuesStrsArrChild [j] == "1") ? true : false;
				resEnemy.is_enemy_skills = (isEnemySkillsStrsArrChild [j] == "1") ? true : false;
				resEnemy.give_exp 		= int.Parse (give_expsStrsArrChild [j]);
				resEnemy.give_sz 		= int.Parse (give_szsStrsArrChild [j]);
				resEnemy.is_trust 		= (is_trustsStrsArrChild [j] == "1") ? true : false;
				resEnemies.Add(resEnemy);
			}

			// Only the first ten wave groups are kept.
			switch (i) {
			case 0:
				resWaveEnemys.wave_1 = resEnemies;
				break;
			case 1:
				resWaveEnemys.wave_2 = resEnemies;
				break;
			case 2:
				resWaveEnemys.wave_3 = resEnemies;
				break;
			case 3:
				resWaveEnemys.wave_4 = resEnemies;
				break;
			case 4:
				resWaveEnemys.wave_5 = resEnemies;
				break;
			case 5:
				resWaveEnemys.wave_6 = resEnemies;
				break;
			case 6:
				resWaveEnemys.wave_7 = resEnemies;
				break;
			case 7:
				resWaveEnemys.wave_8 = resEnemies;
				break;
			case 8:
				resWaveEnemys.wave_9 = resEnemies;
				break;
			case 9:
				resWaveEnemys.wave_10 = resEnemies;
				break;
			}
		}

		return resWaveEnemys;
	}

	/// <summary>
	/// Builds the string GetResWaveEnemys reads. Non-null wave lists are collected in order, and
	/// serialising stops at the first empty list. With no enemy data, the 13 sections are all
	/// empty.
	/// </summary>
	private string GetWaveEnemysInfo()
	{
		string waveEnemyInfoStr = string.Empty;
		string waveIds = string.Empty;
		string appearanceIds = string.Empty;
		string aiTypes = string.Empty;
		string statusIds = string.Empty;
		string unitIds = string.Empty;
		string levels = string.Empty;
		string isBosses = string.Empty;
		string isModelClears = string.Empty;
		string isFixedValues = string.Empty;
		string isEnemySkills = string.Empty;
		string give_exps	 = string.Empty;
		string give_szs		 = string.Empty;
		string is_trusts	 = string.Empty;

		if (BattleUnitManager.Instance.waveEnemysData != null) {
			ResWaveEnemys resWaveEnemys = BattleUnitManager.Instance.waveEnemysData;
			List<List<ResEnemy>> resEnemyWaveList = new List<List<ResEnemy>> ();
			if (resWaveEnemys.wave_1 != null) {
				resEnemyWaveList.Add (resWaveEnemys.wave_1);
			} 
			if (resWaveEnemys.wave_2 != null) {
				resEnemyWaveList.Add (resWaveEnemys.wave_2);
			} 
			if (resWaveEnemys.wave_3 != null) {
				resEnemyWaveList.Add (resWaveEnemys.wave_3);
			} 
			if (resWaveEnemys.wave_4 != null) {
				resEnemyWaveList.Add (resWaveEnemys.wave_4);
			} 
			if (resWaveEnemys.wave_5 != null) {
				resEnemyWaveList.Add (resWaveEnemys.wave_5);
			} 
			if (resWaveEnemys.wave_6 != null) {
				resEnemyWaveList.Add (resWaveEnemys.wave_6);
			} 
			if (resWaveEnemys.wave_7 != null) {
				resEnemyWaveList.Add (resWaveEnemys.wave_7);
			} 
			if (resWaveEnemys.wave_8 != null) {
				resEnemyWaveList.Add (resWaveEnemys.wave_8);
			} 
			if (resWaveEnemys.wave_9 != null) {
				resEnemyWaveList.Add (resWaveEnemys.wave_9);
			} 
			if (resWaveEnemys.wave_10 != null) {
				resEnemyWaveList.Add (resWaveEnemys.wave_10);
			}

			for (int i = 0; i < resEnemyWaveList.Count; i++) {
				List<ResEnemy> resEnemyList = resEnemyWaveList [i];
				if (resEnemyList.Count <= 0) {
					break;
				}

				// '@' separates waves and ',' separates enemies, in all 13 sections at once, so
				// the sections stay the same shape.
				if (i > 0) {
					waveIds += "@";
					appearanceIds += "@";
					aiTypes += "@";
					statusIds += "@";
					unitIds += "@";
					levels += "@";
					isBosses += "@";
					isModelClears += "@";
					isFixedValues += "@";
					isEnemySkills += "@";
					give_exps += "@";
					give_szs += "@";
					is_trusts += "@";
				}

				int count = 0;
				foreach (ResEnemy resEnemy in resEnemyList) {
					if (count > 0) {
						waveIds += ",";
						appearanceIds += ",";
						aiTypes += ",";
						statusIds += ",";
						unitIds += ",";
						levels += ",";
						isBosses += ",";
						isModelClears += ",";
						isFixedValues += ",";
						isEnemySkills += ",";
						give_exps += ",";
						give_szs += ",";
						is_trusts += ",";
					} 

					waveIds += resEnemy.wave_id.ToString ();
					appearanceIds += resEnemy.appearance_id.ToString ();
					aiTypes += resEnemy.ai_type.ToString ();
					statusIds += resEnemy.status_id.ToString ();
					unitIds += resEnemy.unit_id.ToString ();
					levels += resEnemy.level.ToString ();
					isBosses += resEnemy.is_boss.ToString ();
					isModelClears += resEnemy.is_model_clear.ToString ();
					isFixedValues += resEnemy.is_fixed_value ? "1" : "0";
					isEnemySkills += resEnemy.is_enemy_skills ? "1" : "0";
					give_exps += resEnemy.give_exp.ToString ();
					give_szs += resEnemy.give_sz.ToString ();
					is_trusts += resEnemy.is_trust ? "1" : "0";

					count++;
				}
			}
		}

		// The section order must match the indices 0 to 12 that GetResWaveEnemys reads.
		waveEnemyInfoStr = waveIds + "/" + appearanceIds + "/" + aiTypes + "/" + statusIds + "/" + unitIds + "/" + levels + "/" +
			isBosses + "/" + isModelClears + "/" + isFixedValues + "/" + isEnemySkills + "/" + give_exps + "/" + give_szs + "/" + is_trusts;

		return waveEnemyInfoStr; 
	}

	/// <summary>
	/// マルチプレイ時のドロップアイテム情報のデータクラスに戻す
	/// </summary>
	/// <returns>The res battle drop item.</returns>
	/// <param name="dropItemInfoStr">Drop item info string.</param>
	private ResBattleDropItem GetResBattleDropItem(string dropItemInfoStr)
	{
		// Reads waves split by '@'. "non" stands for a wave with no drops and becomes an empty
		// list. Items are split by '/' and each has nine comma fields. Example:
		// "non@1,2,3,2,4,10,1,5,6" gives an empty wave_1 and one wave_2 item with world 1, dungeon
		// 2, quest 3, wave 2, type 4, id 10, count 1, appearance 5 and unique id 6.
		ResBattleDropItem result = new ResBattleDropItem ();

		string[] dropItemInfoStrs = dropItemInfoStr.Split ('@');

		int count = 0;
		foreach (string dropItemStr in dropItemInfoStrs) {
			List<ResDropItem> resDropItemList = new List<ResDropItem>();

			if (dropItemStr != "non") {
				string[] dropItemStrsChild = dropItemStr.Split ('/');

				foreach (string dropItemStrChild in dropItemStrsChild) {
					string[] _dropItemStrsChild = dropItemStrChild.Split (',');

					ResDropItem resDropItem = new ResDropItem ();
					resDropItem.world_id = int.Parse (_dropItemStrsChild [0]);
					resDropItem.dungeon_id = int.Parse (_dropItemStrsChild [1]);
					resDropItem.quest_id = int.Parse (_dropItemStrsChild [2]);
					resDropItem.wave_id = int.Parse (_dropItemStrsChild [3]);
					resDropItem.item_type = int.Parse (_dropItemStrsChild [4]);
					resDropItem.item_id = int.Parse (_dropItemStrsChild [5]);
					resDropItem.item_count = int.Parse (_dropItemStrsChild [6]);
					resDropItem.appearance_id = int.Parse (_dropItemStrsChild [7]);
					resDropItem.unique_id = int.Parse (_dropItemStrsChild [8]);
					resDropItemList.Add (resDropItem);
				}
			}

			// Only the first ten wave groups are kept.
			switch (count) {
			case 0:
				result.wave_1 = resDropItemList;
				break;
			case 1:
				result.wave_2 = resDropItemList;
				break;
			case 2:
				result.wave_3 = resDropItemList;
				break;
			case 3:
				result.wave_4 = resDropItemList;
				break;
			case 4:
				result.wave_5 = resDropItemList;
				break;
			case 5:
				result.wave_6 = resDropItemList;
				break;
			case 6:
				result.wave_7 = resDropItemList;
				break;
			case 7:
				result.wave_8 = resDropItemList;
				break;
			case 8:
				result.wave_9 = resDropItemList;
				break;
			case 9:
				result.wave_10 = resDropItemList;
				break;
			}

			count++;
		}

		return result;
	}

	private string GetDropItemsInfo()
	{
		Debug.Log ("<color=lime>GetDropItemsInfo ドロップアイテム情報を文字列に変換する &&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&</color>");

		string waveItemInfoStr = string.Empty;
		// Always writes ten wave groups split by '@', with none after the last. With no drop data
		// the result is an empty string.
		if (Instance.dropItemData != null) {
			ResBattleDropItem res = Instance.dropItemData;

			waveItemInfoStr += this.GetWaveDropItemString (res.wave_1);
			waveItemInfoStr += this.GetWaveDropItemString (res.wave_2);
			waveItemInfoStr += this.GetWaveDropItemString (res.wave_3);
			waveItemInfoStr += this.GetWaveDropItemString (res.wave_4);
			waveItemInfoStr += this.GetWaveDropItemString (res.wave_5);
			waveItemInfoStr += this.GetWaveDropItemString (res.wave_6);
			waveItemInfoStr += this.GetWaveDropItemString (res.wave_7);
			waveItemInfoStr += this.GetWaveDropItemString (res.wave_8);
			waveItemInfoStr += this.GetWaveDropItemString (res.wave_9);
			waveItemInfoStr += this.GetWaveDropItemString (res.wave_10, false);
		}
		Debug.Log (waveItemInfoStr);

		return waveItemInfoStr;
	}

	private string GetWaveDropItemString(List<ResDropItem> _list, bool _addEnd = true) {
		string waveItemInfoStr = string.Empty;

		// Count is read directly, so every wave list must be non-null. An empty list becomes
		// "non", and items are split by '/'.
		if (_list.Count > 0) {
			int j = 0;
			foreach (ResDropItem item in _list) {
				if (j > 0) {
					waveItemInfoStr += "/";
				}

				waveItemInfoStr += item.world_id.ToString () + ",";
				waveItemInfoStr += item.dungeon_id.ToString () + ",";
				waveItemInfoStr += item.quest_id.ToString () + ",";
				waveItemInfoStr += item.wave_id.ToString () + ",";
				waveItemInfoStr += item.item_type.ToString () + ",";
				waveItemInfoStr += item.item_id.ToString () + ",";
				waveItemInfoStr += item.item_count.ToString () + ",";
				waveItemInfoStr += item.appearance_id.ToString () + ",";
				waveItemInfoStr += item.unique_id.ToString ();
				j++;
			}
		} else {
			waveItemInfoStr += "non";
		}

		if (_addEnd) {
			waveItemInfoStr += "@";
		}

		return waveItemInfoStr;
	}
	#endregion

	#region ロードの進捗をほかのパーティメンバーへ送信

	/// <summary>
	/// 自分のロード進捗をほかのメンバーへ送信し、反映させる
	/// </summary>
	public void MultiUpdateLoadProgress() {
		// Sent to every client, this one included, with this user's id as text.
		this.GetComponent<PhotonView>().RPC("MultiUpdateLoadProgressRPC", PhotonTargets.All, GameDataManager.Instance.UserId.ToString());
	}

	/// <summary>
	/// 他の人のロードの進捗情報を更新
	/// </summary>
	[PunRPC]
	public void MultiUpdateLoadProgressRPC(string _userId) {
		Debug.Log ("------<color=lime> MultiUpdateLoadProgressRPC </color>------");
		BattleLoadManager.Instance.UpdateLoadProgress (_userId);
	}

	[PunRPC]
	public void MultiSetEmptyRPC(string _userId) {
		Debug.Log ("------<color=lime> MultiSetEmptyRPC </color>------");
		uint userId;
		// A user id that is not numeric is ignored.
		if (!uint.TryParse (_userId, out userId)) {
			return;
		}
		BattleLoadManager.Instance.SetEmpty (userId);
	}
	#endregion

	#region アリーナ
	/// <summary>
	/// Raised by the arena timeout coroutine. WaitArenaInit stops if it is set.
	/// </summary>
	private bool isErrorArenaBattleInit;
	private Coroutine coroutineWaitArenaBattleInit;
	/// <summary>
	/// Set by ArenaBattleStart. WaitArenaInit waits on it, and the result handler uses it to pick
	/// between showing the result and leaving.
	/// </summary>
	private bool isArenaInitialize;
	/// <summary>
	/// Arena clients that have finished setup; the start happens at 2.
	/// </summary>
	private int arenaBtlSetEndMemberCount;
	/// <summary>
	/// Action submissions received this turn, set back to 0 when the turn runs.
	/// </summary>
	private int arenaPlayerActionSelectCount;
	private string playerSelectAllAction = string.Empty;
	/// <summary>
	/// Set once the arena result has been requested or the opponent has left, so the battle ends
	/// only once.
	/// </summary>
	public bool isArenaBattleEnd;
	#endregion

	/// <summary>
	/// ※アリーナ
	/// バトル初期化待ち
	/// </summary>
	private IEnumerator  IE_WaitArenaBattleInit()
	{
		// 初期化処理を待つ
		yield return new WaitForSeconds(45);

		// バトル初期化中にルームから退室する
		this.isErrorArenaBattleInit = true;
		// Same 45-second timeout as multi, but it leaves the stored room ids as they are.
		DialogManager.Instance.OpenSingle( "通信に失敗しました。\nタイトルに戻ります。", () => 
		{
			if (SceneControl.NowScene != SceneType.Title) {
				HeaderFooterManager.Instance.DisplayHf(false);

				// ゲームデータクリア.
				GameDataManager.Instance.ClearAllData();
				PhotonNetwork.Disconnect();
				PhotonNetwork.offlineMode = true;
				Time.timeScale = 1;
				PhotonNetwork.BackgroundTimeout = 60f;
				SceneControl.Load( SceneType.Title, true );
			}
		});
	}

	/// <summary>
	/// アリーナ初期化処理
	/// </summary>
	private void ArenaBattleInit()
	{
		// Builds the arena field, sends the start request (master only) and starts the 45-second
		// timeout.
		BattleFieldManager.Instance.CreateArenaField();
		this.ConnectPvpStart();
		this.isErrorArenaBattleInit = false;
		this.coroutineWaitArenaBattleInit = StartCoroutine(this.IE_WaitArenaBattleInit());
	}

	/// <summary>
	/// pvp受注開始処理
	/// </summary>
	private void ConnectPvpStart()
	{
		if (PhotonNetwork.offlineMode == false 
			&& PhotonNetwork.isMasterClient == false) {

			// An online guest sends no request. It writes a "true" marker into another battle-save
			// key and waits for ArenaBattleSettingOthers.
			PlayerPrefs.SetString(BattleSaveDataManager.battleData[42 + 32], "true");
			return;
		}

		NetworkManager.Instance.PostConnect<ResStatus> ( 
			"pvp/start/",
			() =>
			{
				ReqArenaBattleInfo param  	= new ReqArenaBattleInfo();
				List<uint> userIdList = new List<uint> ();
				// The request names both fighters: this user first, then the matched opponent.
				userIdList.Add(this.gdm.UserId);
				userIdList.Add(this.gdm.matchingUserId);
				param.user_ids				= userIdList.ToArray();
				return JsonUtility.ToJson( param );
			},
			( ResStatus _res ) =>	// 成功時
			{
				// On success the master tells the opponent to build its units, then builds its
				// own.
				base.GetComponent<PhotonView>().RPC("ArenaBattleSettingOthers", PhotonTargets.Others);

				// ユニットデータ生成
				BattleUnitManager.Instance.CreatePlayerUnitsData();
				BattleUnitManager.Instance.CreateEnemyUnitsArenaData();
				BattleSaveDataManager.Instance.BattleDataInit();

				// The extra effect bundles load before the arena unit bundles. UI and skills are
				// set up only after both have loaded.
				EffectManager.Instance.ConstructToBundleLoad(otherEffectNames, () => {
					BattleUnitManager.Instance.LoadUnitsBundleArena(() => {
						// バトル用のUI生成
						BattleUIManager.Instance.Initialize();

						// スキルを初期化
						BattleSkillManager.Instance.ConstructSkills();

						// スキルのエフェクト情報をもとにロード
						BattleEffectManager.Instance.LoadSkillEffects();
					});
				});
			},
			( ResStatus _error ) =>	// 失敗時
			{
			},
			() =>	// リトライ時
			{
				// コネクトリトライ
				this.ConnectPvpStart();
			}
		);
	}

	/// <summary>
	/// アリーナ初期化待ち
	/// </summary>
	private IEnumerator WaitArenaInit()
	{
		// ====================================================
		// メインの初期化(attack順番・行動にかかる時間の設定)を行えたかどうか
		// ====================================================
		while( !isInitialize ) {
			yield return null;
		}

		// The master counts itself and a guest reports to the master. The start needs exactly 2
		// reports, not the player-list length.
		if (PhotonNetwork.isMasterClient) {
			this.arenaBtlSetEndMemberCount += 1;
			Debug.Log("++ arenaBtlSetEndMemberCount : " + this.arenaBtlSetEndMemberCount);
			Debug.Log("++ PhotonNetwork.playerList.Length : " + PhotonNetwork.playerList.Length);
			if (this.arenaBtlSetEndMemberCount >= 2) {
				this.GetComponent<PhotonView>().RPC("ArenaBattleStart", PhotonTargets.All);
			}
		} else {
			// マスタでなければマスタにメッセージを送る
			this.GetComponent<PhotonView>().RPC("ArenaBattleSettingEndOther", PhotonTargets.MasterClient);
		}

		// Waits for ArenaBattleStart, then stops if the battle has already ended or the timeout
		// has fired.
		while (!this.isArenaInitialize) {
			yield return null;
		}

		// バトル実行終了後にエラーが起こった場合は以下の処理はスルー
		if (this.isArenaBattleEnd) {
			yield break;
		}

		if (this.isErrorArenaBattleInit) {
			yield break;
		}

		Debug.Log("初期化終了");
		this.ChangeBtlBgm();

		BattleUIManager.Instance.WaveEndToArenaBattleStart = () => {
		};

		// The arena battle starts only after the cut-in's open animation.
		BattleUIManager.Instance.WaveEndToArenaBattleStartOpen = () => {
			StartCoroutine(this.ArenaBattleStartSetup());
		};

		// 必要なタイミングをを全て適用させるまで
		BattleLoadManager.Instance.HideLoadUi ();
		BattleUIManager.Instance.ShowArenaBattleStart();
		yield return new WaitForSeconds(0.1f);
		LoadingManager.Instance.Destroy();
	}

	private IEnumerator ArenaBattleStartSetup()
	{
		// One frame is waited before and after the switch to BattleSetting, so that state lasts at
		// least one frame before CamMove.
		yield return null;
		BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.BattleSetting;
		yield return null;
		// 開始フラグ
		Instance.isWaveStart = true;
		BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.CamMove;
	}

	[PunRPC]
	private void ArenaBattleSettingOthers()
	{
		Debug.Log("++ ArenaBattleSettingOthers");

		// ユニットデータ生成
		BattleUnitManager.Instance.CreatePlayerUnitsData();
		BattleUnitManager.Instance.CreateEnemyUnitsArenaData();
		BattleSaveDataManager.Instance.BattleDataInit();

		EffectManager.Instance.ConstructToBundleLoad(otherEffectNames, () => {
			BattleUnitManager.Instance.LoadUnitsBundleArena(() => {
				// バトル用のUI生成
				BattleUIManager.Instance.Initialize();

				// スキルを初期化
				BattleSkillManager.Instance.ConstructSkills();

				// スキルのエフェクト情報をもとにロード
				BattleEffectManager.Instance.LoadSkillEffects();
			});
		});
	}

	[PunRPC]
	private void ArenaBattleSettingEndOther()
	{
		this.arenaBtlSetEndMemberCount += 1;
		Debug.Log("++ arenaBtlSetEndMemberCount : " + this.arenaBtlSetEndMemberCount);
		Debug.Log("++ PhotonNetwork.playerList.Length : " + PhotonNetwork.playerList.Length);
		if (this.arenaBtlSetEndMemberCount >= 2) {
			this.GetComponent<PhotonView>().RPC("ArenaBattleStart", PhotonTargets.All);
		}
	}

	/// <summary>
	/// アリーナでの戦闘の初期化が完了した時実行
	/// </summary>
	[PunRPC]
	private void ArenaBattleStart()
	{
		Debug.Log("++ ArenaBattleStart");
		// Marks the arena as ready and stops the 45-second timeout on every client.
		this.isArenaInitialize = true;
		this.isErrorArenaBattleInit = false;
		if (this.coroutineWaitArenaBattleInit != null) {
			StopCoroutine(this.coroutineWaitArenaBattleInit);
			this.coroutineWaitArenaBattleInit = null;
		}
	}

	/// <summary>
	/// アリーナ
	/// マルチ ※全てのマルチプレイヤーが同じタイミングで行動できるように、全ての人のログを貯め、送る。
	/// 決定したプレイヤーキャラの選択行動を行う
	/// </summary>
	public void ArenaPlayerActionSelect()
	{
		// The master counts its own selection at once; a guest sends its selection to the master.
		this.playerSelectAllAction = BattleUnitManager.Instance.GetAllActionInfoStringPlayer();

		if (PhotonNetwork.isMasterClient) {
			Debug.Log("++ master action : " + this.playerSelectAllAction);
			this.ArenaCheckAllPlayerSelectAction();
		} else {
			// マスタでなければ送信
			this.GetComponent<PhotonView>().RPC("ArenaRecievePlayerActionRPC", PhotonTargets.MasterClient, this.playerSelectAllAction);
		}
	}

	/// <summary>
	/// マスタが受け取る
	/// </summary>
	[PunRPC]
	private void ArenaRecievePlayerActionRPC(string _action)
	{
		Debug.Log ("++ client action : " + _action);

		string[] actions = _action.Split ('$');
		foreach (string action in actions) {
			string[] actionParts = action.Split ('@');
			int unitId;
			if (actionParts.Length < 2 || !int.TryParse (actionParts [1], out unitId)) {
				continue;
			}

			// いなかったらNullが返ってくる
			BtlUnitControl unit = BattleUnitManager.Instance.GetIndexEnemy (unitId);
			if (unit == null) {
				continue;
			}
			unit.actionResult = new BtlActionResult ();
			unit.SetActionResultData (action, true);
		}

		this.ArenaCheckAllPlayerSelectAction ();
	}

	private void ArenaCheckAllPlayerSelectAction()
	{
		// Counts submissions, not distinct players. Example: with 2 players, the second submission
		// resolves the turn.
		this.arenaPlayerActionSelectCount += 1;
		if( this.arenaPlayerActionSelectCount >= PhotonNetwork.playerList.Length ) {

			// 今現在の情報から、Manager内のアクションデータリストを入れ替えていく。
			BattleUnitManager.Instance.SetUnitsActionResult();

			// その時点のアクションデータリスト全員を取得し、文字化をする
			string allAction = BattleUnitManager.Instance.GetAllActionInfoString();

			// Client側にRPCを送り、次のターン実行プログレスへ移動させる
			this.GetComponent<PhotonView>().RPC("ArenaRecieveAllPlayerActionRPC", PhotonTargets.Others, allAction);

			this.ArenaExecTurnAction(allAction);
		}
	}

	[PunRPC]
	private void ArenaRecieveAllPlayerActionRPC(string _allAction)
	{
		this.ArenaExecTurnAction(_allAction);
	}

	/// <summary>
	/// アリーナ実行
	/// </summary>
	private void ArenaExecTurnAction(string _allAction)
	{
		Debug.Log ("++ _allAction : " + _allAction);

		// ------------------------------------------------
		// クライアント側に情報を反映する
		// ------------------------------------------------
		if (PhotonNetwork.isMasterClient == false) {
			// Guests parse the master's combined string.
			BattleUnitManager.Instance.SetAllActionInfoString(_allAction, true);
		}

		// The counter starts over for the next turn.
		this.arenaPlayerActionSelectCount = 0;

		BattleUIManager.Instance.UpdateAllPlayerSelectAction();
		BattleUIManager.Instance.ShowActionWaitDialog(false);
		BattleUIManager.Instance.ShowActionEndWaitDialog(false);

		BattleCameraManager.Instance.SetLayerCullingMask("Player", true);

		BattleCameraManager.Instance.Reset3DCam(true);
		BattleUnitManager.Instance.SetGuardUnit();

		// ------------------------------------------------
		// ターン実行(アニメーション待機プログレス)へ飛ばしていく
		// ------------------------------------------------
		BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.BattleWait;
	}

	/// <summary>
	/// アリーナのバトルを終了する 
	/// </summary>
	private void ErrorArenaBattleEnd()
	{
		// 強制で敵を全員死亡させる
		foreach (BtlUnitControl enemy in BattleUnitManager.Instance.enemyUnits) {
			// Every active enemy is set to 0 HP so the battle ends with this player the winner.
			if (enemy.isActive) {
				enemy.status.now.hp = 0;
			}
		}

		// 派生でゲームオーバー
		if (this.isArenaInitialize) {
			// Once the battle has started, progress is parked, the command view closed and the
			// action countdown stopped.
			BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.Wait;
			BattleUIManager.Instance.FadeOutGo ();
			BattleUIManager.Instance.CloseCommandView ();
			BattleUIManager.Instance.arenaActionTimeBar.StopCountdown ();
		}

		this.ArenaBattleEnd ();
	}

	/// <summary>
	/// アリーナバトル終了
	/// </summary>
	public void ArenaBattleEnd()
	{
		Debug.Log("++ ArenaBattleEnd");
		// The flag is set first so repeated triggers end the battle only once. The request lists
		// the HP of the active units on both sides: this user first, then the opponent.
		this.isArenaBattleEnd = true;
		NetworkManager.Instance.PostConnect<RespBattleResultArena> ( 
			"pvp/result/",
			() =>
			{
				ReqBattleResultArena resultArena = new ReqBattleResultArena();
				resultArena.user_id 		= this.gdm.UserId;
				resultArena.log				= new List<BattleLogArena>();

				BattleLogArena log1			= new BattleLogArena();
				log1.user_id				= this.gdm.UserId;
				List<int> unitList1			= new List<int>();
				foreach (BtlUnitControl unit in BattleUnitManager.Instance.playerUnits) {
					if (unit.isActive) {
						unitList1.Add(unit.status.now.hp);
					}
				}
				log1.units					= unitList1.ToArray();

				BattleLogArena log2			= new BattleLogArena();
				log2.user_id				= this.gdm.matchingUserId;
				List<int> unitList2			= new List<int>();
				foreach (BtlUnitControl unit in BattleUnitManager.Instance.enemyUnits) {
					if (unit.isActive) {
						unitList2.Add(unit.status.now.hp);
					}
				}
				log2.units					= unitList2.ToArray();

				resultArena.log.Add(log1);
				resultArena.log.Add(log2);

				return JsonUtility.ToJson( resultArena );
			},
			( RespBattleResultArena res ) =>	// 成功
			{
				// データ送信が失敗しても良いケースがあるのは、バトルを離脱した場合か強制的にゲーム終了させた場合
				if (this.isArenaInitialize) {
					// 通信に成功した場合、セーブデータとタスクキルを削除する
					GameDataManager.Instance.btlResultArena = res;
					BattleSaveDataManager.Instance.BattleSaveDataClear();
					BattleUIManager.Instance.WaveEndToArenaBattleEnd = () => {
						this.ArenaGoResult();
					};
					BtlArenaResultData arenaResultData = new BtlArenaResultData();
					arenaResultData.Construct(res.result);
					// 1 for a win, 2 for a loss, 3 when neither flag is set. Example: win_flag 0
					// and lose_flag 1 gives 2.
					int resultType = (arenaResultData.win_flag == 1) ? 1 : (arenaResultData.lose_flag == 1) ? 2 : 3;
					BattleUIManager.Instance.ShowArenaBattleEnd(resultType);
					if (resultType == 1) {
						BattleCameraManager.Instance.ClearCamera ();
						// 勝利エフェクト
						SingletonMonoBehaviour<EffectManager>.Instance.CreateBishamonEffect("result0001", new Vector3(0.0f, 0.0f, 0.0f), this.gameObject.transform);
					} else {
						BattleCameraManager.Instance.LoseCamera ();
					}
				}else {
					PhotonNetwork.BackgroundTimeout = 60f;
					SceneControl.Load ( SceneType.ArenaTop, true );

					// マスターを変更して、自分が抜けたため終了
					PhotonNetwork.Disconnect();
				}

			},
			( ResStatus _error ) =>	// 失敗
			{
				// Only code 204 returns to the title; other failures rely on the retry.
				if (_error.error.code == 204) {
					// タイトルへ移動
					DialogManager.Instance.OpenSingle ( "通信に失敗しました。\nタイトルに戻ります。\nエラーコード : " +  _error.error.code.ToString(), () => 
					{
						PhotonNetwork.BackgroundTimeout = 60f;
						// ゲームデータの初期化
						GameDataManager.Instance.ClearAllData();
						SceneControl.Load ( SceneType.Title, true );
					});
				}
			},
			() =>	// リトライ時
			{
				// コネクトリトライ
				this.ArenaBattleEnd();
			}
		);
	}

	public void ArenaGoResult()
	{
		Debug.Log("++ ArenaGoResult");
		// The background timeout goes back to 60 seconds before the arena result scene loads.
		PhotonNetwork.BackgroundTimeout = 60f;
		SceneControl.Load ( SceneType.BattleResultArena, true );// リザルトシーンに移行
	}

	#region コールバック
	/// <summary>
	/// Set by each ShowMovie call, so a later call replaces the callbacks of an earlier one.
	/// </summary>
	private System.Action callbackMoviePlay;
	private System.Action callbackMovieEnd;
	#endregion

	#region フィールド＆変数
	// ダイアログ参照.
	private GameObject Dialog;
	
	// ムービー停止ボタン.
	public GameObject movieSkipBtn;
	#endregion
	/// <summary>
	/// ムービーを再生させる
	/// </summary>
	public void ShowMovie( string _movieName, System.Action _playCallback, System.Action _endCallback)
	{
		// ".usm" is added to the name, and the file is loaded from CriWare.installTargetPath under
		// Movie.
		this.callbackMoviePlay = _playCallback;
		this.callbackMovieEnd = _endCallback;

		// ムービーファイル名を生成する.
		string movieFileName = _movieName + ".usm";
		StartCoroutine(IE_MovieStart(movieFileName));
	}
	
	private IEnumerator IE_MovieStart(string _fileName)
	{
		// ムービー再生中の表示（タップで停止できる.）.
		this.movieTexture.gameObject.SetActive(true);
		// The skip button is hidden when playback starts.
		this.movieSkipBtn.SetActive(false);

		yield return null;	// １フレーム待ち.
		
		string path = CriWare.installTargetPath + "/Movie/" + _fileName;		// インストール時に生成.
		
		Debug.Log( "Movie Start : " + _fileName );
		
		this.movieFade.SetActive(true);	// 黒フィルター表示!
		
		movieTexture.player.SetFile(null, path);
		this.movieTexture.gameObject.GetComponent<UITexture>().alpha = 1;
		// Playback starts with the texture fully opaque and the black overlay showing.
		movieTexture.Play();
		this.isMovieStart = true;

		// Polls every frame until the player reports Playing. The play callback and hiding the
		// overlay wait for that.
		while(movieTexture.player.status != CriMana.Player.Status.Playing)
		{
			yield return null;
		}

		// 念のため.
		yield return null;
		
		// コールバック指定時は実行する.
		if ( this.callbackMoviePlay != null ) {
			this.callbackMoviePlay();
		}

		Debug.Log( "Movie 再生中---------------------------------------------------------------" );
		this.movieFade.SetActive(false);
		
		// A second coroutine watches for the end, so MovieStop runs after natural playback ends.
		StartCoroutine( IE_MovieEndWait() );

		yield return null;
	}

	/// <summary>
	/// ムービー再生終了監視.
	/// </summary>
	private IEnumerator IE_MovieEndWait()
	{
		yield return null;	// １フレーム待ち.
	
		// Polls every frame until the player reports PlayEnd.
		while( movieTexture.player.status != CriMana.Player.Status.PlayEnd )
		{
			yield return null;
		}

		// ムービー再生停止処理開始.
		this.MovieStop();
	}
	
	/// <summary>
	/// ムービー再生停止.
	/// </summary>
	private void MovieStop()
	{
		// コールバック指定時は実行する.
		if ( this.callbackMovieEnd != null ) {
			// The end callback runs before playback stops, whether MovieStop was reached by the
			// end of the movie or by the skip dialog.
			this.callbackMovieEnd();
		}
		
		// ダイアログ削除.
		if ( this.Dialog != null ) {
			// Closes the skip dialog if it is still open when the movie ends.
			Destroy( this.Dialog );
			this.Dialog = null;
		}
		
		movieTexture.Stop();
		this.movieTexture.gameObject.GetComponent<UITexture>().alpha = 0.0f;
		this.movieTexture.gameObject.SetActive( false );

		this.movieSkipBtn.SetActive( false );
		this.isMovieStart = false;
	}
	
	/// <summary>
	/// 再生停止ボタンイベント処理.
	/// </summary>
	public void OnMovieSkipButton()
	{
		// Skip is offered only while a movie is playing. Confirming runs MovieStop and cancelling
		// does nothing.
		if ( !this.isMovieStart ) {
			return;
		}
		
		// 処理的に一時停止はなし.
		this.Dialog = DialogManager.Instance.Open( "スキップしますか?", () => {
			this.MovieStop();
		}, () => {
		});
	}
}
