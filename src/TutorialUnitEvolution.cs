/*
 * Guides the player through one unit evolution as a state machine that advances one step per call
 * to Processing, with progress as the current step. A step highlights a button or shows a dialog
 * line through the TutorialManager, then parks progress at WaitCase, which matches no case, until
 * a tap, dialog or window callback assigns the next step. Steps after a scene change poll
 * SceneControl.NowScene, and Wait spaces steps out by counting calls. A ResEvolutionUnit built in
 * code is stored when the evolve button is tapped and applied to the user's data at the end.
 */
using System.Collections.Generic;

public class TutorialUnitEvolution {
	// 待ち
	private const int WaitCase = 99;

	// チュートリアルマネージャー
	private TutorialManager tm;

	// チュートリアルテキストデータ
	private List<TutorialText.Param> textList;

	// 進捗状況
	private int progress;
	
	// ウェイト
	private float wait;

	// 進化レスポンスデータ
	private ResEvolutionUnit res;

	// 遷移終了フラグ
	private bool isPlay;

	// 進化選択シーンステート
	private UnitEvolutionSelectSceneState ues;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TutorialUnitEvolution() {
		// No endCallback is hooked and textList stays null here, so isPlay stays false.
		tm = SingletonMonoBehaviour<TutorialManager>.Instance;
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TutorialUnitEvolution(List<TutorialText.Param> _list) {
		tm = SingletonMonoBehaviour<TutorialManager>.Instance;
		textList = _list;

		CRTControll crt = tm.GetObjComponent<CRTControll>("CRTRoot");
		crt.endCallback = () => isPlay = true;
	}

	/// <summary>
	/// 進化の処理
	/// </summary>
	public void Processing() {

		if(!isPlay) {
			return;
		}

		switch(progress) {
		// 初期化
			case 0:
				// セリフを消しておく
				tm.DialogEnable(false);
				// 背景を暗転しておく
				tm.ChangeMaskColor(TutorialManager.MaskType.Black);

				// 指していくオブジェクトを指定
				tm.PickUpGameObject("BtnUnitEvo", () => {
					tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
					tm.CommonHide();
					// The evolve menu tap jumps to step 8, which waits for the selection scene.
					progress = 8;
					wait = 20f;
				});
				tm.SetArrow(new UnityEngine.Vector3(-160f, -180f, 0f));
				tm.SetTouchObj(new UnityEngine.Vector3(-160f, -120f, 0f));

				progress = WaitCase;
				break;
			
			case 8:
				// 進化選択シーン以外ならはじく
				if(SceneControl.NowScene != SceneType.UnitEvolutionSelect) {
					UnityEngine.Debug.Log("まだ");
					return;
				}
				UnityEngine.Debug.Log("OK");

				// 進化選択シーンステート取得
				if(ues == null) {
					ues = tm.GetObjComponent<UnitEvolutionSelectSceneState>("SceneState");
					return;
				}
				UnityEngine.Debug.Log("取得");

				// 進化ウインドウの入りコールバック
				ues.inCallback = () => {
					progress = 1;
					wait = 20f;
				};

				progress = WaitCase;
				break;

			// 素材選択ボタンまでWait
			case 1:
				if(Wait()) {
					return;
				}
				progress = 2;
				break;

			// 素材選択ボタンを紐付け
			case 2:
				// 背景を暗転しておく
				tm.ChangeMaskColor(TutorialManager.MaskType.Black);
				// 指していくオブジェクトを指定
				tm.PickUpGameObject("unitListItem(Clone): 0x0", () => {
					tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
					tm.CommonHide();
					tm.DialogEnable(false);
					progress = 3;
					wait = 30f;
				});
				tm.SetArrow(new UnityEngine.Vector3(-254f, 278f, 0f));
				tm.SetTouchObj(new UnityEngine.Vector3(-246f, 330f, 0f));

				
				progress = WaitCase;
				break;

			// セリフ
			case 3:
				if(Wait()) {
					return;
				}

				tm.ChangeMaskColor(TutorialManager.MaskType.Black);
				// Dismissing this line goes to step 4; the three material buttons are highlighted
				// with no tap callback.
				tm.SetDialogMessage(textList[0], () => {
					tm.CommonHide();
					progress = 4;
				}, new UnityEngine.Vector2(0f,400f), DialogMessage.Size.Normal);

				tm.PickUpGameObject("materialBtn1", null, true);
				tm.PickUpGameObject("materialBtn2", null, true);
				tm.PickUpGameObject("materialBtn3", null, true);

				progress = WaitCase;
				break;

			case 4:
				// Empty callback: only the evolve button tap below advances this step.
				tm.SetDialogMessage(textList[1], () => {
				}, new UnityEngine.Vector2(0f,400f), DialogMessage.Size.Normal);


				// 進化実行ボタンを紐付け
				tm.PickUpGameObject("evoButton(nomalButton)", () => {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
					tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
					tm.DialogEnable(false);
					tm.CommonHide();

					// Order matters: SetEvolutionButton copies res, which CreateResEvoUnitData has
					// just built, and loads the effect scene.
					CreateResEvoUnitData();
					SetEvolutionButton();
					progress = 5;
				}, true);
				tm.SetArrow(new UnityEngine.Vector3(0f, -260f, 0f));
				tm.SetTouchObj(new UnityEngine.Vector3(0f, -200f, 0f));	

				progress = WaitCase;
				break;

			case 5:

				// 進化シーンでない場合
				if(SceneControl.NowScene != SceneType.EvolutionResult) {
					return;
				}
				tm.SetUiRoot(true);
				tm.MaskEnable(true);
				wait = 10f;
				progress = 6;
				break;

			case 6:
				if(Wait()) {
					return;
				}

				tm.SetDialogMessage(textList[2], () => {
					progress = 7;
				}, new UnityEngine.Vector2(0f,-400f), DialogMessage.Size.Normal);
				progress = WaitCase;
				break;

			case 7:
				tm.SetDialogMessage(textList[3], () => {
					// Tutorial progress is saved as UnitGear before the stored result is applied
					// and the Unit scene loads.
					SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialUnitEvolution);
					SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.UnitGear;
					SingletonMonoBehaviour<GameDataManager>.Instance.Save();
					tm.DialogEnable(false);

					ResultUnitEvo();

					tm.SetUiRoot(true);
					SceneControl.Load(SceneType.Unit, true);
				}, new UnityEngine.Vector2(0f, -400f), DialogMessage.Size.Normal);
				progress = WaitCase;
				break;
		}
	}

	/// <summary>
	/// ディレイ処理
	/// </summary>
	private bool Wait() {
		// Decrements first: wait 20 returns true 19 times and false on the 20th call, and a wait
		// of 0 returns false at once.
		wait--;
		return wait > 0f;
	}

	/// <summary>
	///  ユニット進化用レスポンスデータ作成
	/// </summary>
	private void CreateResEvoUnitData() {
		// Only unique_id comes from SelectUnit, which is read without a null check; the other
		// fields are fixed values set here.
		UnitData unitData = SingletonMonoBehaviour<GameDataManager>.Instance.SelectUnit;
		res = new ResEvolutionUnit();
		res.status = 0;
		res.unit = new ResAfterUnit();
		res.unit.id = 1;
		res.unit.user_id = 123456L;
		res.unit.unique_id = unitData.uniqueId;
		res.unit.unit_id = 12;
		res.unit.level = 1;
		res.unit.experience = 0;
		res.unit.current_trust_cost = 0f;
		res.unit.lock_flag = 0;
		res.unit.create_time = 0L;
		res.unit.update_time = 0L;
	}

	private void ResultUnitEvo() {
		// Reuses res from CreateResEvoUnitData, then calls DecreaseUnitEvoMaterialCnt with fixed
		// arguments and logs each item in the box.
		SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.EvolutionUnit(res);
		SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.DecreaseUnitEvoMaterialCnt(1, 3);
		SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.DecreaseUnitEvoMaterialCnt(7, 1);
		SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.DecreaseUnitEvoMaterialCnt(19, 1);

		foreach(ItemData tmp in SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.items) {
			UnityEngine.Debug.Log("item = " + tmp.name);
			UnityEngine.Debug.Log("itemType = " + tmp.itemType);
			UnityEngine.Debug.Log("itemId = " + tmp.itemId);
		}
	}
	
	/// <summary>
	///  ユニット進化実行ボタンのセット
	/// </summary>
	private void SetEvolutionButton() {
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		gdm.selectEvolutionType = 0;

		// 進化前ユニットデータセット
		gdm.beforeEvolutionUnitData = gdm.SelectUnit;

		// 進化実行ボタン押下時に保持しておくリクエストデータを作成
		// 進化実行(サーバ・クライアント)
		gdm.evolutionUnitResponse = res;

		tm.MaskEnable(false);

		SceneControl.Load(SceneType.EvolutionEffect, true);
	}
}
