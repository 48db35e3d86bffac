/*
 * Singleton MonoBehaviour that runs both sides of a turn-based battle. It fills fixed player and
 * enemy BtlUnitControl slots from GameDataManager data and the per-wave enemy lists, loads their
 * asset bundles, and builds and spaces their models. A turn flows through shared public state:
 * CreateOrder sorts living units by speed into orderList. SetUnitsActionResult computes every
 * result and rebuilds orderList through a '$'/'@' result string. Repeated BattleAction calls then
 * play the actions at battleIndex. After the last action the sustained-effect phase runs, and
 * BattleProgressManager.Progress is moved on to InvokeSustain, TurnEnd, or BattleSetting once
 * reinforcements or a continue have finished.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class BattleUnitManager : MonoBehaviour {

	/// <summary>
	/// Backing field for Instance; set by Awake for the first instance, or through the getter when
	/// it has to create one.
	/// </summary>
	private static BattleUnitManager instance;

	/// <summary>
	/// Lazily returns the singleton, creating a GameObject named BattleUnitManager with this
	/// component when none exists; AddComponent runs Awake immediately, which also assigns
	/// instance.
	/// </summary>
	public static BattleUnitManager Instance {
		get {
			if(instance == null){
				GameObject obj = new GameObject("BattleUnitManager");
				instance = obj.AddComponent<BattleUnitManager> ();
			}
			return instance;
		}
	}
		/// <summary>
		/// Keeps the first instance and destroys the GameObject of any later one, then takes the
		/// party list reference from GameDataManager.
		/// </summary>
		private void Awake() {
		if(instance == null){
			instance = this;
		}else{
			Destroy(this.gameObject);
		}
			var gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
			battleUnits = gdm.battleUnits;
		}
	
	private const string UnitBundlePath = "Assets/AssetBundleSample_Wrk/2_Unit/Models/Local/{0}.unity3d";

	/// <summary>
	/// Cleared at the start of each bundle load and set only when the load callback reports
	/// success.
	/// </summary>
	[Header("----- バンドルロード済み -----")]
	[SerializeField]
	public bool isLoadBundle;

	/// <summary>
	/// Holds the last result of IsMemberCommand or IsMultiMemberCommand.
	/// </summary>
	public bool isMemberAllOk = true;

	[Header("----- プレイヤー側ユニット -----")]
	public List<BtlUnitControl> playerUnits;

	[Header("----- エネミー側ユニット -----")]
	public List<BtlUnitControl> enemyUnits;

	[Header("----- 行動選択中のユニット -----")]
	public BtlUnitControl selectUnit;

	[Header("----- 行動中のユニット -----")]
	public BtlUnitControl actionUnit;

	[Header("----- 行動中グループ -----")]
	public List<BtlUnitControl> actionGroup;

	[Header("----- ターゲットのユニット -----")]
	public BtlUnitControl targetUnit;

	[Header("----- ターゲットグループ -----")]
	public List<BtlUnitControl> targetGroup;

	[Header("----- 行動順のデータ -----")]
	public int orderMaxIndex;
	/// <summary>
	/// Acting units of the current turn in acting order; BattleAction reads the entry at
	/// battleIndex.
	/// </summary>
	public List<BtlUnitControl> orderList;

	/// <summary>
	/// Group centres; Start sets them to y 1 and z PlayerGroupPosZ or EnemyGroupPosZ, and
	/// SetActionUnit copies one of them into actionGroupPos and targetGroupPos.
	/// </summary>
	public Vector3 playerGroupPos;
	public Vector3 enemyGroupPos;

	public Vector3 actionGroupPos;
	public Vector3 targetGroupPos;

	/// <summary>
	/// Sum of GetWidth over active units, recomputed by CreatePlayerModels, CreateEnemyModels and
	/// ReloadEnemy.
	/// </summary>
	public float totalPlayerGroupSize;
	public float totalEnemyGroupSize;

	public static float PlayerGroupPosZ = 2.4f;
	public static float EnemyGroupPosZ = -2.4f;

	public List<UnitData> battleUnits;
	/// <summary>
	/// Enemies per wave number, 1 to 10, filled by ConstructWaveEnemys; LoadUnitsBundle and
	/// CreateEnemyUnitsData both read it, so it has to be built before either runs.
	/// </summary>
	public Dictionary<int , List<BtlEnemyData>> dicWaveEnemys;
	public ResWaveEnemys waveEnemysData;
	public List<UnitData> arenaEnemyUnits;
	public bool isWaveStartPassive;
	private const float StartZpos = 8f;

	void Start() {
		playerGroupPos = new Vector3 (0f, 1f, PlayerGroupPosZ);
		enemyGroupPos = new Vector3 (0f, 1f, EnemyGroupPosZ);
	}

	void Update () {
	}

	/// <summary>
	/// 選択ユニットのメニューを開く
	/// </summary>
	public void OnMenu(){
		// unitIndex is used directly as a slot index into playerUnits.
		playerUnits [unitIndex].Action ();
	}

	/// <summary>
	/// ユニットバンドルロード 他
	/// </summary>
	public void LoadUnitsBundle(Action _callback = null){
		// Keyed by unit id so each model bundle is requested once, even when several units share
		// an id.
		Dictionary<int , string> dicBundlePath = new Dictionary<int, string> ();

		var gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		battleUnits = gdm.battleUnits;

		isLoadBundle = false;

		foreach (var unitData in battleUnits) {
			int id = unitData.unitId;
			if(!dicBundlePath.ContainsKey(id)){
				dicBundlePath.Add (id , AssetBundlePath.GetUnitPath(id));
			}
		}
		// Enemies of every wave are collected, not only the current one, so later waves need no
		// further download.
		foreach (var wave in dicWaveEnemys.Keys) {
			var enemys = dicWaveEnemys [wave];
			foreach (var enemy in enemys) {
				int id = enemy.unitData.unitId;
				if(!dicBundlePath.ContainsKey(id)){
					dicBundlePath.Add (id , AssetBundlePath.GetUnitPath(id));
				}
			}
		}

		// A single callback covers the whole batch of bundles.
		AssetBundleManager.Instance.LoadAssetBundle (dicBundlePath.Values.ToArray (), (_isSuccess, _error) => {

			// Models are created before the camera base position is updated and before the
			// caller's callback runs; load progress is reported last.
			if(_isSuccess){
				isLoadBundle = true;
				CreatePlayerModels();
				CreateEnemyModels();

				BattleCameraManager.Instance.UpdateBasePosition();
				if(_callback != null)_callback();

				BattleLoadManager.Instance.UpdateLoadProgress();
			}else{
				Debug.LogError("LoadUnitsBundle : " + _error);
				// On failure a dialog is shown whose close action repeats the whole load with the
				// same callback, so each failed attempt offers another retry.
				DialogManager.Instance.OpenSingle("ダウンロードに失敗しました。\n※通信環境の\nいい場所で実行してください。", () => LoadUnitsBundle(_callback));
			}
		});
	}

	/// <summary>
	/// Arena form of LoadUnitsBundle: opponents come from GameDataManager.arenaEnemyUnits instead
	/// of wave data, and the success steps are the same.
	/// </summary>
	public void LoadUnitsBundleArena(Action _callback = null){
		Dictionary<int , string> dicBundlePath = new Dictionary<int, string> ();

		var gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		battleUnits = gdm.battleUnits;
		arenaEnemyUnits = gdm.arenaEnemyUnits;

		isLoadBundle = false;


		foreach (var unitData in battleUnits) {
			int id = unitData.unitId;
			if(!dicBundlePath.ContainsKey(id)){
				dicBundlePath.Add (id , AssetBundlePath.GetUnitPath(id));
			}
		}

		foreach (var unitData in arenaEnemyUnits) {
			int id = unitData.unitId;
			Debug.Log("アリーナ敵 " + unitData.userId);
			if(!dicBundlePath.ContainsKey(id)){
				dicBundlePath.Add (id , AssetBundlePath.GetUnitPath(id));
			}
		}


		AssetBundleManager.Instance.LoadAssetBundle (dicBundlePath.Values.ToArray (), (_isSuccess, _error) => {

			if(_isSuccess){
				isLoadBundle = true;
				CreatePlayerModels();
				CreateEnemyModels();

				BattleCameraManager.Instance.UpdateBasePosition();
				if(_callback != null)_callback();

				BattleLoadManager.Instance.UpdateLoadProgress();
			}
		});
	}



	/// <summary>
	/// バトルアクション
	/// </summary>
	public void BattleAction(){
		// isPlayAction makes the setup below run once per action; later calls for the same action
		// only reach the end check further down.
		if (!isPlayAction) {

			BattleCameraManager.Instance.SetLayerCullingMask ("Player", true);
			BattleCameraManager.Instance.SetLayerCullingMask ("Enemy", true);


			// battleIndex picks the acting unit; IE_CheckActionEnd advances it only after every
			// action of that unit has played.
			SetActionUnit (orderList [battleIndex]);

			// The acting side's scapegoat layer is hidden and the opposing side's is shown.
			string actionCullingMask = actionUnit.isPlayer ? "ScapegoatPlayer" : "ScapegoatEnemy";
			string targetCullingMask = actionUnit.isPlayer ? "ScapegoatEnemy" : "ScapegoatPlayer";

			BattleCameraManager.Instance.SetLayerCullingMask (actionCullingMask, false);
			BattleCameraManager.Instance.SetLayerCullingMask (targetCullingMask, true);



			// actionNum selects which precomputed action plays now, so a unit with several entries
			// in actionDataList acts more than once before battleIndex moves on.
			actionUnit.actionData = actionUnit.actionResult.GetNowActionData (actionUnit.actionNum);
			actionUnit.SetTargetCtrl ();
			actionUnit.SetAction ();

			// isActionEnd starts as true when the opposing side is already wiped out, so
			// IE_CheckActionEnd does not wait on that action; the enemy check passes false to skip
			// the pending-wave test.
			if (actionUnit.isPlayer) {
				actionUnit.isActionEnd = CheckEnemyGroupDeath (false);
			} else {
				actionUnit.isActionEnd = CheckPlayerGroupDeath ();
			}

			actionUnit.Action ();

			isPlayAction = true;
		}
		// Unity runs a started coroutine synchronously up to its first yield, so stopping it at
		// once means each BattleAction call performs one immediate end check. If the action has
		// ended and no drop is pending, the coroutine completes inside this call and advances the
		// turn; otherwise a later call checks again.
		var wk = StartCoroutine ("IE_CheckActionEnd");
		if (wk != null) {
			StopCoroutine (wk);
		}
	}


	/// <summary>
	/// Counts finished actions in the turn; reset by BattleUnitSetting.
	/// </summary>
	private int battleEndCnt;

	private bool isPlayAction;

	/// <summary>
	/// Finishes one action: waits for the acting unit's isActionEnd and for any pending drop, then
	/// moves to that unit's next action, the next unit in orderList, or the sustain phase.
	/// </summary>
	private IEnumerator IE_CheckActionEnd(){
		while (!actionUnit.isActionEnd) {
			yield return null;
		}
		while(isWaitDropEnd){
			yield return null;
		}


		battleEndCnt++;

		// Example: a unit with 2 entries in actionDataList plays actionNum 0 and then 1; after the
		// second, actionNum becomes 2, which is not below the count, so the turn moves to the next
		// unit.
		actionUnit.actionNum++;
		if (actionUnit.actionNum >= actionUnit.actionResult.actionDataList.Count) {
			// Once battleIndex equals orderMaxIndex, the last unit has finished and the action
			// phase of the turn ends.
			if (battleIndex < orderMaxIndex) {
				battleIndex++;
				isPlayAction = false;
			} else {
				//バトル終わり
				Debug.Log ("<color=cyan>" + "*********************** バトル終了 ***********************" + "</color>");

				// CheckInvokeSustain fills pList, eList and the invoke flags that IE_InvokeSustain
				// reads later.
				CheckInvokeSustain ();
				BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.InvokeSustain;
				yield return true;
			}
		} else {
			// Same unit, next action: clearing isPlayAction lets the next BattleAction call set it
			// up.
			isPlayAction = false;
		}
	}

	/// <summary>
	/// Starts the sustain-phase coroutine; IE_InvokeSustain returns at once while an earlier run is
	/// still in progress.
	/// </summary>
	public void InvokeSustain(){
		var wk = StartCoroutine (IE_InvokeSustain());
	}
	/// <summary>
	/// Snapshots the living units of each side and records whether at least one unit per side has a
	/// sustained effect to fire. Each loop stops checking after the first unit whose check returns
	/// true.
	/// </summary>
	private void CheckInvokeSustain(){
		pList =	GetNoDeadNowPlayers ();
		eList = GetNoDeadNowEnemies ();

		isPlayerInvoke = false;
		isEnemyInvoke = false;

		foreach (var uc in pList) {
			if(isPlayerInvoke)break;
			isPlayerInvoke = uc.status.CheckInvokeSustain ();
		}
		foreach (var ec in eList) {
			if(isEnemyInvoke)break;
			isEnemyInvoke = ec.status.CheckInvokeSustain ();
		}
	}

	private bool isPlayerInvoke;
	private bool isEnemyInvoke;

	private List<BtlUnitControl> pList;
	private List<BtlUnitControl> eList;

	/// <summary>
	/// Set once a side's effects have been started, so the start loop runs only once per run of
	/// IE_InvokeSustain.
	/// </summary>
	private bool isPInvoke;
	private bool isEInvoke;

	/// <summary>
	/// Re-entry guard for IE_InvokeSustain; true while a run is in progress.
	/// </summary>
	private bool isBreak;
	/// <summary>
	/// While true, both IE_CheckActionEnd and IE_InvokeSustain keep waiting, which holds the turn
	/// until it is cleared.
	/// </summary>
	public bool isWaitDropEnd;
	public  IEnumerator IE_InvokeSustain(){
		if(isBreak)yield break;
		isBreak = true;
		// Player side goes first. Every unit in the snapshot starts its sustain coroutine,
		// including units whose own check was false. The side then waits until all players from
		// GetNoDeadPlayers report isNextTurnOk, plus one second.
		if(isPlayerInvoke){
			if (!isPInvoke) {
				Debug.Log ("Player側");
				BattleCameraManager.Instance.SetMemberViewPosition (BattleTypes.GroupType.Player);
				foreach (var uc in pList) {
					Debug.Log (uc.unitData.name + "発動");
					StartCoroutine (uc.status.InvokeSustainability ());
				}
				isPInvoke = true;
			}
			while(!IsAllPlayerNextTurnOk()){
				yield return null;
			}
			isPlayerInvoke = false;
			isPInvoke = false;
			yield return new WaitForSeconds (1f);
			Debug.Log ("Player側終了");
		}
		// The enemy side starts only after the player side has finished, and it uses the same wait
		// pattern.
		if(isEnemyInvoke){
			if (!isEInvoke) {
				Debug.Log ("Enemy側");
				BattleCameraManager.Instance.SetMemberViewPosition (BattleTypes.GroupType.Enemy);

				foreach (var ec in eList) {
					Debug.Log (ec.unitData.name + "発動");
					StartCoroutine (ec.status.InvokeSustainability ());
				}
				isEInvoke = true;
			}
			while(!IsAllEnemyNextTurnOk()){
				yield return null;
			}
			isEnemyInvoke = false;
			isEInvoke = false;
			yield return new WaitForSeconds (1f);
			Debug.Log ("Enemy側終了");
		}

		while(isWaitDropEnd){
			yield return null;
		}
		Debug.Log ("<color=red>IE_InvokeSustain 終了</color>");
		// Progress moves to TurnEnd only after both sides and any pending drop have finished;
		// isBreak is cleared last so that a new run can start.
		BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.TurnEnd;

		isBreak = false;
	}

	// 行動するユニット
	private void SetActionUnit(BtlUnitControl _unit){
		actionUnit = _unit;
		targetUnit = actionUnit.targetCtrl;

		actionGroup = (actionUnit.isPlayer) ? GetActiveNoDeadPlayers () : GetActiveNoDeadEnemys ();
		actionGroupPos = (actionUnit.isPlayer) ? playerGroupPos : enemyGroupPos;

		// The target side comes from the current action's groupType, so an action aimed at the
		// actor's own side gets that side's living units and position.
		var actionData = actionUnit.actionResult.GetNowActionData (actionUnit.actionNum);
		if (actionData != null) {
			targetGroup = (actionData.groupType == BattleTypes.GroupType.Player) ? GetActiveNoDeadPlayers () : GetActiveNoDeadEnemys ();
			targetGroupPos = (actionData.groupType == BattleTypes.GroupType.Player) ? playerGroupPos : enemyGroupPos;
		} else {
			// With no action data, targetGroup and targetGroupPos keep their previous values.
			Debug.Log ("<color=red>" + "SetActionUnit : info is NULL" + "</color>");	
			}

	}

	/// <summary>
	/// 行動する順番をすべて出す AGI
	/// </summary>
	public void CreateOrder(){
		Debug.Log ("<color=lime> ==================== 行動順決め ==================== </color>");

		// Only active units that are not dead in their current state take part in the order.
		orderList = new List<BtlUnitControl>();

		foreach (var unit in playerUnits) {
			//生き残っているユニットをリストに入れる
			if (unit.isActive && !unit.status.now.isDead) {
				orderList.Add (unit);
			}
		}
		foreach (var unit in enemyUnits) {
			//生き残っているユニットをリストに入れる
			if (unit.isActive && !unit.status.now.isDead) {
				orderList.Add (unit);
			}
		}

		// Comparing b minus a sorts by speed, highest first; List.Sort is not stable, so this step
		// does not fix the order among equal speeds.
		orderList.Sort (
			(BtlUnitControl a , BtlUnitControl b) => {
				return b.status.now.speed - a.status.now.speed;
			}
		);

		// Equal-speed neighbours are swapped when Random.Range(0,2), which returns 0 or 1, gives
		// 1. A swapped unit can be compared again at the next position: with speeds 9,7,7,7, the
		// first 7 can end up last.
		for(int i = 0; i < orderList.Count; i++){
			int next = i+1;
			if(next >= orderList.Count)break;
			var iu = orderList[i];
			var nu = orderList[next];
			if(iu.status.now.speed == nu.status.now.speed)
			{
				int wk = UnityEngine.Random.Range(0,2);
				if(wk>0){
					orderList[i] = nu;
					orderList[next] = iu;
				}
			}
		}

		OrderListLog ();
		orderMaxIndex = orderList.Count - 1;
	}

	/// <summary>
	/// Removes the unit and keeps orderMaxIndex at Count - 1; battleIndex is left unchanged.
	/// </summary>
	public void RemoveOrder(BtlUnitControl _unit){
		orderList.Remove (_unit);
		orderMaxIndex = orderList.Count - 1;
	}

	private void OrderListLog(){
		Debug.Log ("orderList数 = " + orderList.Count);
		int log = 1;
		foreach (var ord in orderList) {
			string c = ord.isPlayer ? "自チーム : " : "敵チーム : ";
			Debug.Log (log + " : " + c + ord.unitData.name + " : SPD : " + ord.status.now.speed);
			log++;
		}
	}

	/// <summary>
	/// Slot index used by OnMenu.
	/// </summary>
	public int unitIndex;
	private bool isBattleEnd;
	/// <summary>
	/// Position in orderList of the unit now acting; reset to 0 by BattleUnitSetting.
	/// </summary>
	public int battleIndex;

	/// <summary>
	/// ユニットのガードエフェクト
	/// </summary>
	public void CreateUnitsGuardEffect(){
		// Players pass false and enemies pass true to CreateGuardEffect.
		foreach (var unit in playerUnits) {
			unit.CreateGuardEffect(false);
		}
		foreach (var unit in enemyUnits) {
			unit.CreateGuardEffect(true);
		}

	}

	/// <summary>
	/// ユニットの横の配置を決める
	/// </summary>
	private void UnitsAlignment(List<BtlUnitControl> _list){
		int cnt = 0;
		// A unit at least lowerBase wide uses width / 2.5 as its spacing, and a narrower one uses
		// width / 2. Example: width 3 gives 1.2, width 1.5 gives 0.75.
		float lowerBase = 2f;
		float defaultBase = 2f;
		float defaultDiv = 2.5f;
		for (int i = 0; i < _list.Count; i++) {
			if (_list [i].isActive) {
				cnt++;
			}
		}
		Vector3 pos = Vector3.zero;
		switch (cnt) {
		// A single unit is centred at x 0.
		case 1:
			pos = _list [0].transform.position;
			pos.x = 0f;
			_list [0].transform.position = pos;
			break;
		// Slot 0 goes to positive x and slot 1 to negative x, each offset by its own spacing.
		case 2:
			pos = _list [0].transform.position;
			if (_list [0].GetWidth () >= lowerBase) {
				pos.x = _list [0].GetWidth () / defaultDiv;
			} else {
				pos.x = _list [0].GetWidth () / defaultBase;
			}
		
			_list [0].transform.position = pos;

			pos = _list [1].transform.position;
			if (_list [1].GetWidth () >= lowerBase) {
				pos.x = -(_list [1].GetWidth () / defaultDiv);
			} else {
				pos.x = -(_list [1].GetWidth () / defaultBase);
			}
			_list [1].transform.position = pos;
			break;
		// Slot 1 sits at the centre, and slots 0 and 2 are pushed out by their own spacing plus
		// slot 1's. The outer unit's width alone picks the divisor for both terms: widths 2.5, 1,
		// 2.5 put slot 0 at 2.5/2.5 + 1/2.5 = 1.4 and slot 2 at -1.4.
		case 3:
			pos = _list [1].transform.position;
			pos.x = 0f;
			_list [1].transform.position = pos;

			pos = _list [0].transform.position;
			if (_list [0].GetWidth () >= lowerBase) {
				pos.x = _list [0].GetWidth () / defaultDiv + _list [1].GetWidth () / defaultDiv;
			} else {
				pos.x = _list [0].GetWidth () / defaultBase + _list [1].GetWidth () / defaultBase;
			}

			_list [0].transform.position = pos;

			pos = _list [2].transform.position;
			if (_list [2].GetWidth () >= lowerBase) {
				pos.x = -(_list [2].GetWidth () / defaultDiv + _list [1].GetWidth () / defaultDiv);
			} else {
				pos.x = -(_list [2].GetWidth () / defaultBase + _list [1].GetWidth () / defaultBase);
			}
			_list [2].transform.position = pos;
			break;
		// Slots 1 and 2 flank the centre as in the two-unit case. Slots 0 and 3 are then placed
		// outward from the positions just written, so 1 and 2 have to be set first.
		case 4:
			pos = _list [1].transform.position;
			if (_list [1].GetWidth () >= lowerBase) {
				pos.x = _list [1].GetWidth () / defaultDiv;
			} else {
				pos.x = _list [1].GetWidth () / defaultBase;
			}
			_list [1].transform.position = pos;

			pos = _list [2].transform.position;
			if (_list [2].GetWidth () >= lowerBase) {
				pos.x = -(_list [2].GetWidth () / defaultDiv);
			} else {
				pos.x = -(_list [2].GetWidth () / defaultBase);
			}
			_list [2].transform.position = pos;

			pos = _list [0].transform.position;
			if (_list [0].GetWidth () >= lowerBase) {
				pos.x = _list [1].transform.position.x + _list [0].GetWidth () / defaultDiv + _list [1].GetWidth () / defaultDiv;
			} else {
				pos.x = _list [1].transform.position.x + _list [0].GetWidth () / defaultBase + _list [1].GetWidth () / defaultBase;
			}
			_list [0].transform.position = pos;

			pos = _list [3].transform.position;
			if (_list [3].GetWidth () >= lowerBase) {
				pos.x = _list [2].transform.position.x + -(_list [3].GetWidth () / defaultDiv + _list [2].GetWidth () / defaultDiv);
			} else {
				pos.x = _list [2].transform.position.x + -(_list [3].GetWidth () / defaultBase + _list [2].GetWidth () / defaultBase);
			}
			_list [3].transform.position = pos;
			break;
		}
	}


	/// <summary>
	/// 行動順で行動結果を決める
	/// </summary>
	public void SetUnitsActionResult(){
		Debug.Log ("<color=lime>==================== 全ユニットの行動結果を出す ====================</color>");
		Debug.Log ("orderList数 = " + orderList.Count);	
		List<BtlUnitControl> newOrderList = new List<BtlUnitControl> ();
		List<BtlUnitControl> noGuardList = new List<BtlUnitControl> ();
		// Guarding units move to the front with their relative order kept, and the rest follow in
		// their previous order: A attack, B guard, C attack becomes B, A, C.
		foreach(var ol in orderList){
			if (ol.actionResult.actionType == BattleTypes.ActionType.Guard) {
				newOrderList.Add (ol);
			} else {
				noGuardList.Add (ol);
			}

		}
		foreach(var nl in noGuardList){
			newOrderList.Add (nl);
		}
		orderList = newOrderList;
		foreach (var unit in orderList) {
			Debug.Log ("<color=cyan>" + "--------------------------------------------------------------" + "</color>");
			string c = unit.isPlayer ? "プレイヤー側 " : "敵側 ";
			Debug.Log (c + unit.unitData.name);
			// A sleeping unit still goes through SetActionResult below, but with isResultSkip set
			// and actionType Non.
			if (unit.status.now.HasStatusEffect (BtlStatusEffect.Kind.Sleep)) {
				Debug.Log ("<color=cyan>" + "睡眠" + "</color>");
				unit.isResultSkip = true;
				unit.actionResult.actionType = BattleTypes.ActionType.Non;
			}

			// Player units check the group with enum value 1 and enemy units value 0, using calc
			// death state rather than now; a wiped-out group turns this unit's action into Non.
			var groupType = (BattleTypes.GroupType)((unit.isPlayer) ? 1 : 0);
			if (CheckCalcGroupDeath (groupType)) {
				Debug.Log ("相手が全滅");
				unit.isResultSkip = true;
				unit.actionResult.actionType = BattleTypes.ActionType.Non;
			}

			// Results are computed in the order built above, so guards are settled before any
			// other action; actionNum restarts at 0 for playback.
			unit.SetActionResult ();
			unit.actionNum = 0;
			Debug.Log ("<color=cyan>" + "--------------------------------------------------------------" + "</color>");
		}
		//持続系発動

		foreach (var p in playerUnits) {
			if(!p.isActive)continue;
			p.status.CalcSustainability ();
		}
		foreach (var e in enemyUnits) {
			if(!e.isActive)continue;
			e.status.CalcSustainability ();
		}
		// Results are serialised, joined and parsed back through SetAllActionInfoString, so
		// orderList and every actionResult are rebuilt from the same string form.
		foreach (var unit in orderList) {
			Debug.Log (unit.unitData.name + "の行動データString");
			unit.actionResult.ConstructStringData ();
		}
		string all = GetAllActionInfoString ();
		Debug.Log ("all : " + all);
		SetAllActionInfoString (all, false);
	}

	/// <summary>
	/// 全ユニットの行動データストリング取得
	/// </summary>
	public string GetAllActionInfoString(){
		string info = string.Empty;
		int cnt = 0;
		foreach (var order in orderList) {
			if (cnt > 0) {
				info += "$";
			}
			info += order.actionResult.stringResult;
			cnt++;
		}
		return info;
	}
	/// <summary>
	/// プレイヤーユニットの行動データストリング取得
	/// </summary>
	public string GetAllActionInfoStringPlayer(){
		string info = string.Empty;
		int cnt = 0;
		foreach (var unit in playerUnits) {
			if(unit.isActive){
				if (cnt > 0) {
					info += "$";
				}
				if(unit.actionResult == null)continue;
				unit.actionResult.ConstructStringData ();
				info += unit.actionResult.stringResult;
			}
			cnt++;
		}
		return info;
	}
	/// <summary>
	/// 行動結果を反映。全ユニットのSetFirstPlayer的な
	/// </summary>
	public void SetAllActionInfoString(string _info, bool isArenaClient = false){
		Debug.Log ("SetAllActionInfoString : <color=lime>全ユニットの行動結果を各ユニットに反映</color>");
		string[] all = _info.Split ('$');
		orderList.Clear ();
		List<BtlUnitControl> noGuardList = new List<BtlUnitControl> ();
		foreach (var one in all) {
			string[] oneInfo = one.Split ('@');
			Debug.Log ("one[0] " + oneInfo [0]);
			// int.Parse throws a FormatException when a field is not an integer.
			BattleTypes.GroupType gType = (BattleTypes.GroupType)int.Parse (oneInfo [0]);
			int index = int.Parse (oneInfo [1]);
			// For an arena client the group is swapped before the lookup, so an entry written as
			// Player resolves to an enemy slot and the other way round.
			if (isArenaClient) {
				gType = (gType == BattleTypes.GroupType.Player) ? BattleTypes.GroupType.Enemy : BattleTypes.GroupType.Player;
			}
			BtlUnitControl unit = (gType == BattleTypes.GroupType.Player) ? GetIndexPlayer (index) : GetIndexEnemy (index);
			Debug.Log (unit.unitData.name + " : " + one);
	
			unit.actionResult = new BtlActionResult ();
			unit.SetActionResultData (one, isArenaClient);
			orderList.Add (unit);
		}

		OrderListLog ();
	}

	/// <summary>
	/// 全ユニットの状態異常更新
	/// </summary>
	public void UpdateStatusEffects(){
		var plist = GetNoDeadPlayers ();
		foreach(var p in plist){
			p.status.now.UpdateTurnStatusEffects ();
		}
		var elist = GetNoDeadEnemies ();
		foreach(var e in elist){
			e.status.now.UpdateTurnStatusEffects ();
		}
	}

	/// <summary>
	/// ターゲットグループの中から死んでいなければindexのユニットを取得
	/// </summary>
	public BtlUnitControl GetTargetGroupIndexUnit(int _index , bool _isNoDead = true){
		foreach (var unit in targetGroup) {
			if (unit.index == _index) {
				if (_isNoDead && unit.status.now.isDead) {
					return null;
				}
				return unit;
			}
		}
		return null;
	}

	/// <summary>
	/// タイプとindexで指定したユニットを返す
	/// </summary>
	public BtlUnitControl GetBtlUnitControl(BattleTypes.GroupType _type , int _index){

		if(_type == BattleTypes.GroupType.Player)return GetIndexPlayer(_index);
		return GetIndexEnemy(_index);
	}

	// アクション計算の結果、グループが全滅しているか
	public bool CheckCalcGroupDeath(BattleTypes.GroupType _type){
		bool isDeathRes = true;

		List<BtlUnitControl> list = null;

		if (_type == BattleTypes.GroupType.Player) {
			list = playerUnits;
		} else {
			list = enemyUnits;
		}
		foreach (var ctrl in list) {
			if (ctrl.isActive && !ctrl.status.calc.isDead) {
				isDeathRes = false;
				break;
			}
		}
		return isDeathRes;
	}




	/// <summary>
	/// プレイヤーのユニット生成
	/// </summary>
	public void CreatePlayerUnitsData(){
		var gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		battleUnits = gdm.battleUnits;
		int i = 0;
		foreach (var data in battleUnits) {
			Debug.Log("++ CreatePlayer  index : " + i);
			playerUnits [i].Initialize (data);
			i++;
		}
		foreach(var p in playerUnits){
			if(!p.isActive)continue;
			p.status.now.SetAlwaysPartyPassive();
		}
	}

	/// <summary>
	/// プレイヤーのモデル実体生成
	/// </summary>
	public void CreatePlayerModels(){
		// Width is summed over active units only, and alignment runs after all models exist
		// because spacing reads each model's width.
		totalPlayerGroupSize = 0f;
		foreach (var unit in playerUnits) {
			if(!unit.isActive)continue;
			unit.CreateModel(false);
			totalPlayerGroupSize += unit.GetWidth();
		}
		UnitsAlignment (playerUnits);
	}

	public void SetSelectUnit(int _index){
		selectUnit = playerUnits [_index];
	}

	/// <summary>
	/// 存在するプレイヤーのリスト取得
	/// </summary>
	public List<BtlUnitControl> GetActivePlayers(){
		List<BtlUnitControl> list = new List<BtlUnitControl>();
		foreach (var p in playerUnits) {
			if(p.isActive){
				list.Add (p);
			}
		}
		return list;
	}
	/// <summary>
	/// オブジェクトが存在し、生きているプレイヤーを取得
	/// </summary>
	public List<BtlUnitControl> GetActiveNoDeadPlayers(){
		List<BtlUnitControl> list = new List<BtlUnitControl>();
		foreach (var p in playerUnits) {
			if(p.isActive && !p.status.now.isDead){
				list.Add (p);
			}
		}
		return list;
	}

	/// <summary>
	/// index番目のプレイヤー取得
	/// </summary>
	public BtlUnitControl GetIndexPlayer(int _index){
		Debug.Log ("GetIndexPlayer index " + _index);
		if (_index < 0) {
			return null;
		}
		if (_index < playerUnits.Count && playerUnits [_index].isActive) {
			return playerUnits [_index];
		}
		return null;
	}
	/// <summary>
	/// プレイヤー側で死んでいないユニットを取得
	/// </summary>
	public List<BtlUnitControl> GetNoDeadNowPlayers(){
		
		List<BtlUnitControl> list = new List<BtlUnitControl>();
		foreach (var p in playerUnits) {
			if(!p.isActive)continue;
			if(!p.status.now.isDead){
				list.Add (p);
			}
		}
		return list;
	}

	/// <summary>
	/// Unlike GetNoDeadNowPlayers, this uses calc death state and also skips units with no
	/// actionResult.
	/// </summary>
	public List<BtlUnitControl> GetNoDeadPlayers(){
		List<BtlUnitControl> list = new List<BtlUnitControl>();
		foreach (var p in playerUnits) {
			if(!p.isActive || p.status.calc.isDead || p.actionResult == null )continue;
				list.Add (p);
			
		}
		return list;
	}
	/// <summary>
	/// チーム表示の有無
	/// </summary>
	/// <param name="_isEnable">If set to <c>true</c> is enable.</param>
	public void ChangeDisplayParty(bool _isEnable){
		// Inactive slots are left untouched.
		foreach(var p in playerUnits){
			if(p.isActive)
				p.gameObject.SetActive(_isEnable);
		}
	}

	/// <summary>
	/// バトル開始の台詞
	/// </summary>
	public void BtlStartVoice(bool _isBoss = false){
		VoiceType.Pattern pattern = VoiceType.Pattern.BtlStart;
		if(_isBoss){
			pattern = VoiceType.Pattern.BtlStartBoss;
		}
		foreach (var unit in playerUnits) {
			if (unit.isActive && !unit.status.now.isDead) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unit.unitData.unitId,(int)pattern);
			}
		}
	}

	/// <summary>
	/// アリーナリザルト中のアニメーション
	/// </summary>
	public void BtlClearAnimation(){
		foreach (var unit in playerUnits) {
			if (unit.isActive && !unit.status.now.isDead) {
				unit.anim.Win();
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unit.unitData.unitId,11);
			}
		}
	}

	/// <summary>
	/// プレイヤーグループで一体でも死んでいたらtrue
	/// </summary>
	public bool CheckPlayerGroupDeathOne(){
		foreach(var p in playerUnits){
			if(p.isActive && p.status.now.isDead){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// プレイヤーグループが全滅していたらtrue
	/// </summary>
	public bool CheckPlayerGroupDeath(){
		bool resFlg = true;
		foreach(var p in playerUnits){
			if(p.isActive && !p.status.now.isDead){
				resFlg = false;
			}
		}
		return resFlg;
	}
	/// <summary>
	/// 戦闘失敗で続ける。全員復活
	/// </summary>
	public void ContinuePlayers(){

		List<BtlUnitControl> list = GetActivePlayers ();
		var itemParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItem(6);
		BattleCameraManager.Instance.SetMemberViewPosition (BattleTypes.GroupType.Player);
		foreach (var p in list) {
			
			BattleEffectManager.Instance.CreateNameSpritEffect (itemParam.effect_names, p.GetFootPos());
			p.ContinueUnit ();
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(p.unitData.unitId,9);
			BattleUIManager.Instance.UpdatePlayerStatus (p);
		}
		BattleUIManager.Instance.UpdateTargetNum ();
		Invoke ("ContinueInvoke" , 2f);
	}

	private void ContinueInvoke(){
		Debug.Log("戦闘開始前準備へ");
		BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.BattleSetting;
	}
	/// <summary>
	/// 全員が次にいく準備ができたか判断
	/// </summary>
	public bool IsAllPlayerNextTurnOk(){
		bool res = true;
		var playerList = GetNoDeadPlayers ();
		foreach (var unit in playerList) {
			res = unit.isNextTurnOk;
			if(!res)break;
		}
		return res;
	}
	/// <summary>
	/// プレイヤー側で生きているユニットの平均座標を取得
	/// </summary>
	public Vector3 GetPlayerGroupCenterPos(){
		List<Vector3> pos = new List<Vector3>();
		foreach (var unit in playerUnits) {
			if(unit.isActive && !unit.status.now.isDead){
				pos.Add(unit.transform.position);
			}
		}
		if(pos.Count <= 0){
			return Vector3.zero;
		}
		pos.Sort(
			(Vector3 a , Vector3 b)=>{
				return (int)b.x - (int)a.x;
			}
		);
		Vector3 first = pos[0];
		Vector3 end = pos[pos.Count-1];
		return Vector3.Lerp(first , end , 0.5f);
	}
	/// <summary>
	/// プレイヤー全員にウェーブ中の回復を再開
	/// </summary>
	public void BattleWinPlayersPassive(){
		// Only active, living players get the wave-end heal.
		foreach(var p in playerUnits){
			if(p.isActive && !p.status.now.isDead){
				p.status.now.passive.WaveEndHealPassive();
			}
		}
	}
	/// <summary>
	/// プレイヤーのメンバーにコマンド可能なユニットがいるか
	/// </summary>
	public bool IsMemberCommand(){
		var list = GetNoDeadNowPlayers ();
		int cnt = 0;
		foreach(var ctrl in list){
			if(ctrl.status.CheckNowAbnormal()){
				cnt++;
			} 
		}
		isMemberAllOk = (cnt < list.Count);
		return isMemberAllOk;
	}
	/// <summary>
	/// 自分のユニットのコマンドのみ出す
	/// </summary>
	public bool IsMultiMemberCommand(){

		var list = new List<BtlUnitControl>();
		foreach(var unit in playerUnits){
			if(!unit.isActive) continue;
			if(!unit.status.now.isDead && unit.unitData.userId == SingletonMonoBehaviour<GameDataManager>.Instance.UserId){
				list.Add(unit);
			}
		}
		int cnt = 0;
		foreach(var ctrl in list){
			if(ctrl.status.CheckNowAbnormal()){
				cnt++;
			} 
		}
		isMemberAllOk = (cnt < list.Count);
		return isMemberAllOk;
	}

	public List<BtlEnemyData> nowWaveEnemy;


	/// <summary>
	/// Maximum number of enemies on the field at once; used when filling slots and when deciding on
	/// reinforcements.
	/// </summary>
	public const int MaxEnemyCnt = 3;

	/// <summary>
	/// エネミーユニットのデータ生成
	/// </summary>
	public void CreateEnemyUnitsData(bool _isRestert = false){
		Debug.Log("++CreateEnemyUnitsData 敵側ユニットの生成");
		int nowWave = BattleSceneManager.Instance.wave;

		nowWaveEnemy = new List<BtlEnemyData>();
		// A wave number with no entry leaves an empty list, so no slot is filled.
		if (dicWaveEnemys.ContainsKey (nowWave)) {
			nowWaveEnemy = dicWaveEnemys [nowWave];
		}
		// On restart, the saved condition and slot strings are tried first; if either is empty or
		// nothing could be built from them, normal creation follows.
		if (_isRestert) {
			string condition = PlayerPrefs.GetString (BattleSaveDataManager.battleData [56]);
			string dataIndex = PlayerPrefs.GetString (BattleSaveDataManager.battleData [57]);
			if (!string.IsNullOrEmpty (condition) && !string.IsNullOrEmpty (dataIndex)) {
				if (ReStartCreateEnemyUnitsData (condition, dataIndex))
					return;
			}
		}
		Debug.Log ("通常生成");
		int i = 0;
		// Enemies fill slots 0 to 2 in list order. The rest of the wave keep isAppearance false
		// and come in later through ReloadEnemy.
		foreach (var enem in nowWaveEnemy) {
			enemyUnits [i].groupType = BattleTypes.GroupType.Enemy;
			enemyUnits [i].enemyData = enem;
			enemyUnits [i].Initialize (enem.unitData);
			enemyUnits [i].ai.ConstructAi (enemyUnits [i], enem.resEnemy.status_id);
			enemyUnits[i].SetDropItem(enem.resEnemy);
			// The boss flag is set only when is_boss equals 1.
			enemyUnits[i].isBoss = (enem.resEnemy.is_boss == 1f);
			enem.isAppearance = true;

			i++;
			if (i >= MaxEnemyCnt)
				break;
		}
		foreach(var p in enemyUnits){
			if(!p.isActive)continue;
			p.status.now.SetAlwaysPartyPassive();
		}
	}
	/// <summary>
	/// ただいま再開生成
	/// </summary>
	private bool ReStartCreateEnemyUnitsData(string _condition , string _dataIndex){
		Debug.Log ("リスタート生成");
		//condition
		string[] aryCondition = _condition.Split (','); 
		if (aryCondition.Length > 0) {
			var ems = Instance.nowWaveEnemy;
			int cnt = 0;
			foreach (var em in ems) {
				// Position n refers to the n-th enemy of the wave; '0' marks it as appeared and
				// dead, so it is neither reloaded nor counted as pending.
				if (aryCondition.Length > cnt && aryCondition [cnt] == "0") {
					em.isAppearance = true;
					em.isDead = true;
				}
				cnt++;
			}
		}
		//dataIndex
		string[] aryDataIndex = _dataIndex.Split (','); 
		int j = 0; 
		int sussecc = 0;
		// Position j refers to enemy slot j. '0' leaves the slot as it is, and any other value is
		// matched against BtlEnemyData.index, which ConstructEnemys numbers from 1. Example:
		// '2,0,3' puts wave enemy 2 in slot 0 and enemy 3 in slot 2.
		foreach(var adi in aryDataIndex){
			if (adi != "0") {
				// int.Parse throws when an entry is not numeric.
				int eIndex = int.Parse (adi);
				BtlEnemyData wkData = null;
				foreach (var m in nowWaveEnemy) {
					if (eIndex == m.index) {
						wkData = m;
						break;
					}
				}
				if (wkData != null) {
					enemyUnits [j].groupType = BattleTypes.GroupType.Enemy;
					enemyUnits [j].enemyData = wkData;
					enemyUnits [j].Initialize (wkData.unitData);
					enemyUnits [j].ai.ConstructAi (enemyUnits [j], wkData.resEnemy.status_id);
					enemyUnits[j].SetDropItem(wkData.resEnemy);
					enemyUnits[j].isBoss = (wkData.resEnemy.is_boss == 1f);
					wkData.isAppearance = true;
					sussecc ++;
				}
			}
			j++;
			if(j >= enemyUnits.Count)
				break;
		}
		// Returning false makes CreateEnemyUnitsData fall back to normal creation.
		if (sussecc <= 0) {
			Debug.Log ("再開データを元に生成できなかった");
			return false;
		}
		foreach(var p in enemyUnits){
			if(!p.isActive)continue;
			p.status.now.SetAlwaysPartyPassive();
		}
		return true;
	}

	/// <summary>
	/// Arena opponents fill slots in list order, without the AI, drop or boss setup used for wave
	/// enemies.
	/// </summary>
	public void CreateEnemyUnitsArenaData(){

		arenaEnemyUnits = SingletonMonoBehaviour<GameDataManager>.Instance.arenaEnemyUnits;
		int i = 0;
		foreach (var data in arenaEnemyUnits) {
			enemyUnits [i].groupType = BattleTypes.GroupType.Enemy;
			Debug.Log("++ CreateEnemyArena  index : " + i);
			enemyUnits [i].Initialize (data);
			i++;
		}
		foreach(var p in enemyUnits){
			if(!p.isActive)continue;
			p.status.now.SetAlwaysPartyPassive();
		}
	}

	/// <summary>
	/// エネミーのモデル生成
	/// </summary>
	public void CreateEnemyModels(){
		// Models on every slot, active or not, are destroyed before new ones are built, so a slot
		// never keeps a model from an earlier wave.
		totalEnemyGroupSize = 0f;
		foreach (var unit in enemyUnits) {
			if (unit.model != null) {
				Destroy (unit.model);
			}
		}
		foreach (var unit in enemyUnits) {
			if(!unit.isActive)continue;

			unit.CreateModel(false);
			totalEnemyGroupSize += unit.GetWidth();

		}
		UnitsAlignment (enemyUnits);
	}

	/// <summary>
	/// エネミー側が全滅していたらtrue
	/// </summary>
	public bool CheckEnemyGroupDeath(bool _isWaveCheck = true){
		bool resFlg = true;
		foreach(var e in enemyUnits){
			if(e.isActive && !e.status.now.isDead){
				resFlg = false;
			}
		}
		//死んでいたら、次のウェーブはあるかチェック
		if (_isWaveCheck && nowWaveEnemy != null && resFlg) {
			foreach (var enem in nowWaveEnemy) {
				if (!enem.isAppearance) {
					resFlg = false;
					break;
				}
			}
		}
		return resFlg;
	}
	/// <summary>
	/// エネミーグループで行動可能状態になったか
	/// </summary>
	public bool IsAllEnemyNextTurnOk(){
		// True when every unit from GetNoDeadEnemies reports isNextTurnOk; an empty list gives
		// true.
		bool res = true;
		var enemyList = GetNoDeadEnemies ();
		foreach (var unit in enemyList) {
			res = unit.isNextTurnOk;
			if(!res)break;
		}
		return res;
	}
	/// <summary>
	/// 補充中のエネミー
	/// </summary>
	public List<BtlUnitControl> reloadList;
	/// <summary>
	/// Position in reloadList of the unit being shown; reset to 0 when the last one finishes.
	/// </summary>
	private int reloadIndex;
	private bool isReloadStart;
	private BtlUnitControl reloadEne;
	/// <summary>
	/// エネミーの補充が必要かチェック
	/// </summary>
	public bool IsReloadEnemy(){
		if(CheckMaxEnemyCnt())return false;
		return CheckReloadEnemy();
	}
	private bool CheckReloadEnemy(){

		foreach (var enem in nowWaveEnemy) {
			if (!enem.isAppearance) {
				return true;
			}
		}
		return false;
	}
	private bool CheckMaxEnemyCnt(){
		int cnt = 0;
		foreach(var ene in enemyUnits){
			if(ene.isActive && !ene.status.now.isDead){
				cnt++;
			}
		}
		return cnt >= MaxEnemyCnt;
	}
	/// <summary>
	/// エネミー補充
	/// </summary>
	public void ReloadEnemy(){
		// Fills each empty or dead slot with the next not-yet-appeared enemy of the wave, at most
		// one per slot, and collects the filled slots in reloadList.
		reloadList = new List<BtlUnitControl> ();
		foreach (var ene in enemyUnits) {
			if (!ene.isActive || ene.status.now.isDead) {
				foreach (var em in nowWaveEnemy) {
					if (!em.isAppearance) {
						Debug.Log ("<color=red>" + "!!!!!!エネミー補充!!!!!!" + "</color>");
						ene.groupType = BattleTypes.GroupType.Enemy;
						ene.enemyData = em;
						ene.Initialize (em.unitData);
						ene.ai.ConstructAi (ene, em.resEnemy.status_id);
						ene.CreateModel (true);
						ene.SetDropItem (em.resEnemy);
						ene.isBoss = (em.resEnemy.is_boss == 1f);
						em.isAppearance = true;
						Debug.Log (ene.name + " 追加 ");
						ene.isActive = true;
						BattleUIManager.Instance.UpdateEnemyStatusInfo (ene);
						reloadList.Add (ene);
						break;
					}
				}
			}
			// Checked after each slot, so with two living enemies one empty slot is filled and the
			// loop ends.
			if (CheckMaxEnemyCnt ())
				break;
		}
		totalEnemyGroupSize = 0f;
		foreach (var ene in enemyUnits) {
			if (ene.isActive) {
				totalEnemyGroupSize += ene.GetWidth ();
			}
		}
		UnitsAlignment (enemyUnits);
		BattleCameraManager.Instance.UpdateBasePosition ();
		BattleCameraManager.Instance.SetCommandPosition ();
		// Cleared so that the first Reload call starts showing reloadList[reloadIndex].
		isReloadStart = false;
	}
	/// <summary>
	/// 敵の補充
	/// </summary>
	public void Reload(){

		if (!isReloadStart) {
			Debug.Log ("<color=lime>補充開始</color>");
			reloadEne = reloadList [reloadIndex];
			reloadEne.model.SetActive (true);
			isReloadStart = true;
			BattleEffectManager.Instance.CreateEffect ("eoth0003", reloadEne.GetCenterPos (true));
		}
		var wk = StartCoroutine (IE_ReloadWait ());
		if (wk != null) {
			StopCoroutine (wk);
		}
	}

	/// <summary>
	/// Waits until the shown unit reports isReload, then moves to the next queued unit or ends the
	/// reinforcement step.
	/// </summary>
	private IEnumerator IE_ReloadWait(){
		reloadEne.AlphaView ();
		while (!reloadEne.isReload) {
			yield return null;
		}
		Debug.Log ("<color=lime>補充終了</color>");
		Debug.Log ("reloadList.Count " + reloadList.Count + " reloadIndex " + reloadIndex);
		// More units queued: advance to the next one and clear isReloadStart so the next Reload
		// call shows it. With 2 queued, index 0 finishes here and index 1 finishes in the else
		// branch.
		if (reloadIndex < reloadList.Count - 1) {
			Debug.Log ("<color=lime>" + "まだある" + "</color>");
			isReloadStart = false;
			reloadIndex++;
			reloadEne = reloadList [reloadIndex];
			yield break;
		} else {

			Debug.Log ("<color=lime>" + "補充処理終了　戦闘開始前準備へ" + "</color>");
			reloadList.Clear ();
			reloadIndex = 0;
			// All reinforcements are shown; the list and index are reset, and progress returns to
			// BattleSetting.
			BattleProgressManager.Instance.Progress = BattleTypes.ProgressType.BattleSetting;
			yield return true;
		}

	}
	/// <summary>
	/// ウェーブの敵の情報を作る
	/// </summary>
	public void ConstructWaveEnemys(ResWaveEnemys _enemies){
		// Rebuilds dicWaveEnemys from wave_1 to wave_10, skipping null waves.
		// BattleSceneManager.waveMax is incremented for each non-empty wave and is not reset here.
		dicWaveEnemys = new Dictionary<int, List<BtlEnemyData>>();

		if (_enemies.wave_1 != null) {
			ConstructEnemys (1, _enemies.wave_1);
		}
		if (_enemies.wave_2 != null) {
			ConstructEnemys (2, _enemies.wave_2);
		}
		if (_enemies.wave_3 != null) {
			ConstructEnemys (3, _enemies.wave_3);
		}
	    if (_enemies.wave_4 != null) {
			ConstructEnemys (4, _enemies.wave_4);
		}
	    if (_enemies.wave_5 != null) {
			ConstructEnemys (5, _enemies.wave_5);
		}
	    if (_enemies.wave_6 != null) {
			ConstructEnemys (6, _enemies.wave_6);
		}
		if (_enemies.wave_7 != null) {
			ConstructEnemys (7, _enemies.wave_7);
		}
	    if (_enemies.wave_8 != null) {
			ConstructEnemys (8, _enemies.wave_8);
		}
	    if (_enemies.wave_9 != null) {
			ConstructEnemys (9, _enemies.wave_9);
		}
		if (_enemies.wave_10 != null) {
			ConstructEnemys (10, _enemies.wave_10);
		}
	}

	private void ConstructEnemys(int _wave , List<ResEnemy> _enemies ){
		Debug.Log ("敵UnitData構築 : wave " + _wave + "敵数 : " + _enemies.Count);
		var list =  new List<BtlEnemyData> ();
		// Enemies are numbered from 1 in list order, which lets the restart slot data use '0' for
		// a slot with no enemy.
		int i = 1;
		foreach (var wave in _enemies) {
			var btl = new BtlEnemyData (wave , i);
			list.Add (btl);
			i++;
		}
		if (!dicWaveEnemys.ContainsKey (_wave)) {
			dicWaveEnemys.Add (_wave, list);
		}
		if (list.Count > 0) {
			BattleSceneManager.Instance.waveMax++;
		}

		Debug.Log ("++ waveMax : " + BattleSceneManager.Instance.waveMax);
	}

	/// <summary>
	/// 次のウェーブの敵を生成
	/// </summary>
	public void NextWaveEnemy(){
		Debug.Log ("敵生成");
		// Every slot is deactivated before the next wave's data and models are created, so units
		// left from the previous wave are replaced.
		foreach(var ene in enemyUnits){
			ene.isActive = false;
			ene.isDeathAlpha = false;
		}
		BattleSceneManager.Instance.isNextWave = false;
		CreateEnemyUnitsData ();
		CreateEnemyModels ();
		BattleCameraManager.Instance.UpdateBasePosition();
	}

	/// <summary>
	/// 生きているエネミーのリスト取得
	/// </summary>
	public List<BtlUnitControl> GetActiveNoDeadEnemys(){
		List<BtlUnitControl> list = new List<BtlUnitControl>();
		foreach (var e in enemyUnits) {
			if(e.isActive && !e.status.now.isDead){
				list.Add (e);
			}
		}
		return list;
	}

	/// <summary>
	/// index番目のエネミー取得
	/// </summary>
	public BtlUnitControl GetIndexEnemy(int _index){
		Debug.Log ("GetIndexPlayer index " + _index);
		if (_index < 0) {
			return null;
		}
		
		if (enemyUnits[_index].isActive ) {
			return enemyUnits [_index];
		}
		return null;
	}
	/// <summary>
	/// エネミー側で死んでいないユニットを取得
	/// </summary>
	public List<BtlUnitControl> GetNoDeadNowEnemies(){
		
		List<BtlUnitControl> list = new List<BtlUnitControl>();
		foreach (var e in enemyUnits) {
			if(!e.isActive)continue;
			if(!e.status.now.isDead){
				list.Add (e);
			}
		}
		return list;
	}

	/// <summary>
	/// Uses calc death state and skips enemies with no actionResult, like GetNoDeadPlayers.
	/// </summary>
	public List<BtlUnitControl> GetNoDeadEnemies(){
		List<BtlUnitControl> list = new List<BtlUnitControl>();
		foreach (var p in enemyUnits) {
			if(!p.isActive || p.status.calc.isDead || p.actionResult == null)continue;
			list.Add (p);

		}
		return list;
	}

	private void SetEnemyAction(){
		// Every living enemy picks its own action through AutoAction.
		var list = GetActiveNoDeadEnemys ();
		foreach(var e in list){
			e.AutoAction ();
		}
	}

	/// <summary>
	/// エネミー側のユニットの平均座標を取得
	/// </summary>
	public Vector3 GetEnemyGroupCenterPos(){
		// Same midpoint of truncated-x extremes as GetPlayerGroupCenterPos, over living enemies.
		List<Vector3> pos = new List<Vector3>();
		foreach (var unit in enemyUnits) {
			if(unit.isActive && !unit.status.now.isDead){
				pos.Add(unit.transform.position);
			}
		}
		if(pos.Count <= 0){
			return Vector3.zero;
		}
		pos.Sort(
			(Vector3 a , Vector3 b)=>{
				return (int)b.x - (int)a.x;
			}
		);
		Vector3 first = pos[0];
		Vector3 end = pos[pos.Count-1];
		Vector3 lerp = Vector3.Lerp(first , end , 0.5f);
		Debug.Log("エネミーグループの中間座標取得 lerp " + lerp);
		return lerp;
	}

	/// <summary>
	/// エネミー側のユニットの距離を測る
	/// </summary>
	public float GetEnemyGroupDistance(){
		// end comes from the right marker of the first living enemy in slot order, and start from
		// the left marker of the last one. start.x then drops and end.x rises by 0.25 per living
		// unit: with 3 units, each moves by 0.75. With none, both stay at zero and the result is
		// 0.
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		bool leftFlg = false;
		bool rightFlg = false;
		int cnt = 0;
		foreach (var unit in enemyUnits) {
			if(unit.isActive && !unit.status.now.isDead){
				if (!rightFlg) {
					end = unit.right.position;
					rightFlg = true;
				}

				start = unit.left.position;
				cnt++; 
				}

		}
		start.x -= (0.25f * cnt);
		end.x += (0.25f * cnt);
		float dis = Vector3.Distance (start, end);
		Debug.Log ("distance " + dis);

		return Mathf.Abs(dis);
	}
	/// <summary>
	/// プレイヤー側のユニットの平均座標を取得
	/// </summary>
	public Vector3 GetPlayerGroupCenterPosNoDead(){
		// Counts every active player, dead or alive, unlike GetPlayerGroupCenterPos.
		List<Vector3> pos = new List<Vector3>();
		foreach (var unit in playerUnits) {
			if(unit.isActive ){
				pos.Add(unit.transform.position);
			}
		}
		if(pos.Count <= 0){
			return Vector3.zero;
		}
		pos.Sort(
			(Vector3 a , Vector3 b)=>{
				return (int)b.x - (int)a.x;
			}
		);
		Vector3 first = pos[0];
		Vector3 end = pos[pos.Count-1];
		Vector3 lerp = Vector3.Lerp(first , end , 0.5f);
		Debug.Log("プレイヤーグループの中間座標取得 lerp " + lerp);
		return lerp;
	}
	/// <summary>
	/// プレイヤー側のユニットの距離を測る
	/// </summary>
	public float GetPlayerGroupDistance(){
		// start is the left marker of the first active player and end the right marker of the
		// last, dead or alive. start.x rises and end.x drops by 0.25 per counted unit.
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		bool leftFlg = false;
		bool rightFlg = false;
		int cnt = 0;
		foreach (var unit in playerUnits) {
			if(unit.isActive){
				if (!leftFlg) {
					start = unit.left.position;
					leftFlg = true;
				}
				end = unit.right.position;
				cnt++;
			}

		}
		start.x += (0.25f * cnt);
		end.x -= (0.25f * cnt);
		float dis = Vector3.Distance (start, end);
		Debug.Log ("distance " + dis);

		return Mathf.Abs(dis);
	}

	/// <summary>
	/// ダメージ表示の位置をリセットする
	/// </summary>
	public void ResetDamageUiPos(){
		// Only living units on each side have their damage label queue reset.
		var plist = GetActiveNoDeadPlayers();
		foreach (var p in plist) {
			p.damageLblCtrl.ResetPopList ();
		}
		plist =  GetActiveNoDeadEnemys();
		foreach (var e in plist) {
			e.damageLblCtrl.ResetPopList ();
		}
	}

	/// <summary>
	/// 戦闘の初期値セット
	/// </summary>
	public void BattleUnitSetting(){
		// Resets per-turn flags, guard state, action results and calc status for living units
		// before a new turn; dead units keep their previous values.
		var plist = GetActiveNoDeadPlayers ();
		foreach (var p in plist) {
			p.actionNum = 0;
			p.isActionEnd = false;
			p.isResultSkip = false;
			p.isNextTurnOk = false;
			p.status.now.isGuard = false;
			p.status.calc.isGuard = false;
			p.actionCallback = null;
			p.action.SetIdle ();
			p.actionResult.Clear ();
			p.actionResult.actionUnitGroup = p.groupType;
			p.actionResult.actionUnitIndex = p.index;
			p.damageLblCtrl.ResetPopList ();
			p.status.now.passive.HpChangePassive ();
			p.status.UpdateCalcStatus ();
		}
		plist = GetActiveNoDeadEnemys ();
		foreach (var e in plist) {
			e.actionNum = 0;
			e.isActionEnd = false;
			e.isResultSkip = false;
			e.status.now.isGuard = false;
			e.status.calc.isGuard = false;
			e.isNextTurnOk = false;
			e.actionCallback = null;
			e.action.SetIdle ();
			e.actionResult.Clear ();
			e.actionResult.actionUnitGroup = e.groupType;
			e.actionResult.actionUnitIndex = e.index;
			e.damageLblCtrl.ResetPopList ();
			e.status.now.passive.HpChangePassive ();
			e.status.UpdateCalcStatus ();
		}

		// Restores the default layer visibility that BattleAction changes during playback.
		BattleCameraManager.Instance.SetLayerCullingMask ("Player", false);
		BattleCameraManager.Instance.SetLayerCullingMask ("Enemy", true);
		BattleCameraManager.Instance.SetLayerCullingMask ("ScapegoatPlayer", false);
		BattleCameraManager.Instance.SetLayerCullingMask ("ScapegoatEnemy", false);

		// Turn counters are reset so the next BattleAction starts at orderList[0].
		isBattleEnd = false;
		battleEndCnt = 0;
		battleIndex = 0;
		isPlayAction = false;
		// Outside arena mode, enemies choose their actions here through AutoAction.
		if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode != GameDataManager.BattleMode.Arena) {

			SetEnemyAction ();
		}
	}

	/// <summary>
	/// ウェーブ開始時のパッシブ使用
	/// </summary>
	public void WaveStartPassive(){
		// Wave-start buffs go to living units on both sides.
		var plist = GetActiveNoDeadPlayers ();
		foreach (var p in plist) {
			p.status.now.passive.WaveStartBuff ();
		}
		plist = GetActiveNoDeadEnemys ();
		foreach (var e in plist) {
			e.status.now.passive.WaveStartBuff ();
		}
	}



	/// <summary>
	/// Starts the guard animation, with no callback, for each unit in orderList whose action type
	/// is Guard.
	/// </summary>
	public void SetGuardUnit(){
		foreach (var ord in orderList) {
			if(ord.actionResult.actionType == BattleTypes.ActionType.Guard){
				ord.anim.Guard(null);
			}
		}
	}

}
