/*
 * Tracks the current and previous scene in static fields and performs scene changes through Load
 * or LoadAsync. Before loading, Load can stop on a repeat destination, after a title return, or
 * when the stored day boundary has passed, and it sets or clears the arena flag. Both loaders run
 * a one-shot easyCallback and then let a registered callback gate the change by handing it a
 * continuation that does the load. Each tracked load updates OldScene and NowScene, clears the
 * exclusion list and loads the scene by name from sceneName.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// シーン制御
/// </summary>
public static class SceneControl
{
	#region Properties
	/// <summary>
	/// These fields are static, so they survive scene loads. NowScene holds the enum's default
	/// value until the first tracked load or SetNowScene.
	/// </summary>
	[SerializeField]
	private static SceneType nowScene;
	[SerializeField]
	private static SceneType oldScene;
	/// <summary>
	/// 現在のwシーン情報取得
	/// </summary>
	/// <value>現在のシーンを示すenum.</value>
	public static SceneType NowScene
	{
		get { return nowScene; }
		private set { nowScene = value; }
	}
	/// <summary>
	/// 前回のシーンの取得
	/// </summary>
	/// <value>前回のシーンを示すenum</value>
	public static SceneType OldScene
	{
		get { return oldScene; }
		private set { oldScene = value; }
	}
	#endregion
	#region Methods

	#region Args
	/// <summary>
	/// シーン名のstring配列
	/// </summary>
	public static string[] sceneName =
	{
		                         "SplashScene",			// 001
		                         "Title",				// 001

		                         "MyPage",				// 010
		                         "World",				// 011
		                         "Gacha",				// 012
		                         "ArenaTop",			// 013
		                         "Load",				// 015
		                         "Menu",				// 016
		                         "Information",			// 017
		                         "Present",				// 018
		                         "Mission",				// 019

		                         "Shop",				// 020
		                         "Unit",				// 021
		                         "UnitList",			// 022
		                         "ItemList",			// 023
		                         "ItemMenu",			// 024
		                         "ItemSale",			// 025
		                         "FriendList",			// 026
		                         "SkillBoard",			// 027
		                         "Library",				// 028
		                         "ShopPurchase",		// 029

		                         "Administration",		// 030
		                         "Option",				// 031
		                         "GachaResult",			// 032
		                         "GachaResultEffect",	// 033
		                         "GachaAcceResultEffect",// 033
		                         "MultiTop",			// 035
		                         "Alchemy",				// 036
		                         "LibraryList",			// 037
		                         "UnitSell",			// 038
		                         "UnitEvolution",		// 039

		                         "UnitEvolutionSelect",	// 040
		                         "UnitExpMaterialSelect",// 041
		                         "UnitStrengthening",	// 042
		                         "UnitStrengtheningSelect",// 043
		                         "UnitStrengtheningResult",// 044
		                         "StrengtheningEffect",	// 045
		                         "TrustUpEffect",		// 045
		                         "EvolutionEffect",		// 047
		                         "FriendGiftGet",		// 048
		                         "PreparationMaterialList",// 049

		                         "ItemFormationList",	// 050
		                         "AccessoryList",		// 051
		                         "AccessoryInfo",		// 052
		                         "UnitFormationList",	// 053
		                         "AccessorySale",		// 054
		                         "LibraryScenario",		// 055
		                         "Story",				// 056
		                         "ArenaRanking",		// 057
		                         "MultiMatching",		// 058
		                         "AbilityList",			// 059

		                         "AccessoryStrengthening",  // 060
		                         "AccessoryExpMaterialSelect",// 061
		                         "AccessoryStrengtheningResult",//062
		                         "AccessoryStrengtheningSelect",// 063
		                         "AccessoryEvolution",	// 064
		                         "AccessoryEvolutionSelect",// 065
		                         "AccessorySkillBoard", // 066
		                         "ArenaClassReward", 	// 067
		                         "MenuPlayerInfo", 		// 068
		                         "MenuContact",			// 069

		                         "PreparationMaterialSale",// 070
		                         "Battle", 				// 071
		                         "BattleResult",		// 072
		                         "BattleResultArena",	// 073
		                         "PrologueScene",		// 074
		                         "EvolutionResult",		// 075
		                         "LibraryMovie",		// 076
	};
	#endregion
	#region Scene moving control processing
	/// <summary>
	/// シーンのコールバック
	/// </summary>
	public static System.Action<System.Action> callback = null;

	/// <summary>
	/// 除外シーン
	/// </summary>
	public static List<SceneType> exclusionScenes = new List<SceneType>();

	/// <summary>
	/// コールバック
	/// </summary>
	public static System.Action easyCallback = null;

	/// <summary>
	/// Load the specified _type and _isCheckSame.
	/// </summary>
	/// <param name="_type">Type.</param>
	/// <param name="_isCheckSame">If set to <c>true</c> is check same.</param>
	public static void Load(SceneType _type, bool _isCheckSame = true)
	{
		// The repeat check compares against the tracked NowScene, not Unity's active scene.
		// Passing false reloads the current scene.
		if (_isCheckSame && CheckSameScene (_type))
		{
			return;
		}

		// Once isGoToTitle is set by a Title load, every later Load returns here; Load itself
		// never clears the flag.
		if (SingletonMonoBehaviour<GameDataManager>.Instance.isGoToTitle ) {
			return;
		}
		
		//日付変更時、タイトルに戻す処理
		if (_type == SceneType.BattleResult || _type == SceneType.BattleResultArena ||	//バトルリザルト系 除外シーン
			_type == SceneType.Title ||
			_type == SceneType.Load ||
			_type == SceneType.GachaResult || _type == SceneType.GachaResultEffect || _type == SceneType.GachaAcceResultEffect ||	//ガチャ系 除外シーン
			(int)SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress <= (int)TutorialProgress.PrologueFinish){
		} else {
			// The stored boundary and the current time are both Unix seconds. A boundary of 1000
			// with a current time of 1000 already counts as passed.
			int nextDayTime = PlayerPrefs.GetInt ("NextDayToTitleTime");
			int nowTime = (int)SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime ();
	
			Debug.Log ("get_time " + nextDayTime);
			Debug.Log ("now_time " + nowTime);
	
			if (nextDayTime <= nowTime) {
				// This path goes to Title whatever _type was asked for. It drops callback without
				// calling it, skips easyCallback and the arena handling, and does not set
				// isGoToTitle.
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("日付が変わりました。\nタイトルに戻ります。",
																			()=>{
																			SingletonMonoBehaviour<HeaderFooterManager>.Instance.DestroyHF();
																			SingletonMonoBehaviour<GameDataManager>.Instance.ClearAllData();
																			callback = null;
																			OldScene = NowScene;
																			NowScene = SceneType.Title;
																			exclusionScenes.Clear();
																			SceneManager.LoadScene(sceneName[(int)NowScene]);
																		}
																		);
				return;
			}
		}	
		
		//----- アリーナシーン制御 -----
		if (_type == SceneType.ArenaTop) {
			Debug.Log ("++ アリーナ状態 **true**");
			SingletonMonoBehaviour<GameDataManager>.Instance.isArenaScene = true;
			// Unit stats are recomputed after the flag changes so they match the arena state.
			SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.AllUnitMathUpStatus ();
		}
			
		//いまのシーンがアリーナならかつ行き先がユニット編成シーン以外ならアリーナ状態を解除する
		if(NowScene == SceneType.ArenaTop || NowScene == SceneType.ArenaClassReward || NowScene == SceneType.ArenaRanking){
			// UnitFormationList keeps arena state so team editing from an arena screen still uses
			// arena stats, and ArenaTop has just set it; any other destination clears the flag and
			// recomputes.
			if (_type != SceneType.UnitFormationList && _type != SceneType.ArenaTop) {
				Debug.Log ("++ アリーナ状態 **false**");
				SingletonMonoBehaviour<GameDataManager>.Instance.isArenaScene = false;
				SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.AllUnitMathUpStatus ();
			}
		}

		bool isCallbackOn = true;


		// easyCallback fires once for each Load that gets this far, before the scene changes,
		// whether or not the destination is excluded.
		if( easyCallback != null ){
			easyCallback.Invoke();
		}
		easyCallback = null;

		// callback acts as a gate. It receives a continuation, and the scene loads only when it
		// calls that continuation. If it never does, nothing loads and NowScene stays the same.
		// The continuation clears callback so the gate runs only once.
		if (callback != null) {
			//除外リストチェック
			foreach (SceneType ex in exclusionScenes) {
				if (_type == ex) {
					// An excluded destination loads at once without running callback. callback
					// stays registered for a later Load, but the exclusion list is cleared. For
					// example, with Shop excluded, Load(Shop) loads directly and the next
					// Load(Unit) goes through callback.
					isCallbackOn = false;
				}
			}

			//チェック状態
			if (isCallbackOn) {
				Debug.Log ("Scenecontrol データ更新");
				callback.Invoke (() => {
					callback = null;
					OldScene = NowScene;
					NowScene = _type;
					exclusionScenes.Clear();
					// sceneName is indexed by (int)SceneType, so the enum order must match the
					// array order. For example, value 0 loads "SplashScene".
					SceneManager.LoadScene (sceneName [(int)NowScene]);
				});
			} else {
				Debug.Log ("Scenecontrol データ更新あるけどしない");
				OldScene = NowScene;
				NowScene = _type;
				exclusionScenes.Clear();
				SceneManager.LoadScene (sceneName [(int)NowScene]);
			}
		} else {
			Debug.Log ("Scenecontrol データ更新なし");
			OldScene = NowScene;
			NowScene = _type;
			exclusionScenes.Clear();
			SceneManager.LoadScene (sceneName [(int)NowScene]);
		}

		// The flag is set after the load request. On the gated path it is set even if callback has
		// not yet continued.
		if (_type == SceneType.Title) {
			SingletonMonoBehaviour<GameDataManager>.Instance.isGoToTitle = true;
		}

	}

	/// <summary>
	/// Force load scene.
	/// </summary>
	/// <param name="_type">Scene type.</param>
	public static void ForcedLoad(SceneType _type){
		// Skips every check and leaves NowScene and OldScene unchanged, so later repeat checks
		// still use the previously tracked scene.
		SceneManager.LoadScene (sceneName [(int)_type]);
	}

	/// <summary>
	/// 非同期シーン遷移
	/// </summary>
	/// <param name="_type">遷移先のenum情報</param>
	public static void LoadAsync(SceneType _type)
	{
		// Unlike Load, this skips the title flag, the day-change and the arena handling, and the
		// operation LoadSceneAsync returns is not kept.
		if (CheckSameScene(_type))
		{
			return;
		}

		bool isCallbackOn = true;

		if (easyCallback != null) {
			easyCallback.Invoke ();
		}
		easyCallback = null;

		if (callback != null) {

			//除外リストチェック
			foreach (SceneType ex in exclusionScenes) {
				if (_type == ex) {
					isCallbackOn = false;
				}
			}

			//チェック状態
			if (isCallbackOn) {
				Debug.Log ("Scenecontrol データ更新");
				callback.Invoke (() => {
					callback = null;
					OldScene = NowScene;
					NowScene = _type;
					exclusionScenes.Clear();
					SceneManager.LoadSceneAsync (sceneName [(int)NowScene]);
				});
			} else {
				Debug.Log ("Scenecontrol データ更新あるけどしない");
				OldScene = NowScene;
				NowScene = _type;
				exclusionScenes.Clear();
				SceneManager.LoadSceneAsync (sceneName [(int)NowScene]);
			}
		} else{
			Debug.Log ("Scenecontrol データ更新なし");
			OldScene = NowScene;
			NowScene = _type;
			exclusionScenes.Clear();
			SceneManager.LoadSceneAsync(sceneName[(int)NowScene]);
		}
	}
	#endregion
	/// <summary>
	/// 強制的にコールバックを呼ぶメソッド
	/// </summary>
	/// <param name="_callback">渡したいコールバック。</param>
	public static void ForciblyCallback(System.Action _callback){
		// Runs the gate without changing scene. With no callback, _callback runs at once;
		// otherwise it runs after callback continues, once callback and the exclusions are
		// cleared. NowScene is not changed.
		if (callback == null) {
			Debug.Log ("データ更新なし");
			_callback.Invoke ();
		} else {
			Debug.Log ("データ更新");
			callback.Invoke ( () => {
				callback = null;
				exclusionScenes.Clear();
				_callback.Invoke ();
			});
		}
	}

	/// <summary>
	/// 現在のシーン取得
	/// </summary>
	/// <returns>現在のシーン</returns>
	static Scene GetNowScene()
	{
		// Returns Unity's active scene, which can differ from the tracked NowScene after
		// ForcedLoad or SetNowScene.
		return SceneManager.GetActiveScene();
	}

	/// <summary>
	/// 同じシーン遷移チェック
	/// </summary>
	/// <returns><c>true</c>, 同じシーンで戻す, <c>false</c> それ以外。</returns>
	/// <param name="_type">Type.</param>
	public static bool CheckSameScene(SceneType _type)
	{
		return _type == NowScene;
	}

	/// <summary>
	/// 管理者によるシーン強制変更
	/// </summary>
	/// <param name="_type">enum</param>
	public static void SetNowScene (SceneType _type) {
		// Writes the field directly and leaves OldScene unchanged.
		nowScene = _type;
	}
	#endregion
}
