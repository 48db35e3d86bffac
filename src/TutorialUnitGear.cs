/*
 * Runs the skill-board tutorial as a call-by-call state machine gated on the CRTRoot transition
 * finishing, with progress choosing the step and WaitCase, which matches no case, holding it until
 * a callback moves it. Early steps show dialog lines and highlight the unit and gear buttons; once
 * the SkillBoard scene is current, camera pinch is turned off and a chain of window callbacks
 * walks the player through learning one sphere. The final step saves tutorial progress as Equip,
 * applies a result built in code to sphere, skill and item data, re-enables touch and loads the
 * Unit scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialUnitGear : MonoBehaviour {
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

	// 遷移終了フラグ
	private bool isPlay;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TutorialUnitGear() {
		// No endCallback is hooked here, so isPlay keeps its default of false.
		tm = SingletonMonoBehaviour<TutorialManager>.Instance;
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TutorialUnitGear(List<TutorialText.Param> _list) {
		tm = SingletonMonoBehaviour<TutorialManager>.Instance;
		textList = _list;

		// トランジションの終了コールバック設定
		CRTControll crt = tm.GetObjComponent<CRTControll>("CRTRoot");
		// Until the transition ends, Processing returns before reaching the switch.
		crt.endCallback = () => isPlay = true;
	}

	/// <summary>
	/// 天賦の処理
	/// </summary>
	public void Processing() {

		// 待ち
		if(!isPlay) {
			return;
		}

		switch(progress) {
			// セリフだけの進行
			case 0:
				// Touch stays disabled until the final dialog's callback restores it.
				TouchUtil.isTouchOff = true;
				// セリフを消しておく
				tm.DialogEnable(false);

				// セリフを表示
				tm.SetDialogMessage(textList[0], () => {
					progress = 1;
				}, new Vector2(0f,-300f), DialogMessage.Size.Normal);

				progress = WaitCase;
				break;
			
			case 1:
				// セリフを表示
				tm.SetDialogMessage(textList[1], () => {
					// 背景を暗転しておく
					tm.ChangeMaskColor(TutorialManager.MaskType.Black);
					// 指していくオブジェクトを指定
					tm.PickUpGameObject("Member1-1", null, true);
					tm.PickUpGameObject("btnUnit1", () => {
						tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
						// 非表示
						tm.CommonHide();
						tm.DialogEnable(false);

						progress = 2;
						wait = 10f;
					});
					tm.SetArrowTouch(-180f, 260f);
				}, new Vector2(0f,-300f), DialogMessage.Size.Normal);

				progress = WaitCase;
				break;

			case 2:
				if(Wait()) {
					return;
				}

				// セリフ
				tm.SetDialogMessage(textList[2], () => {
					// 背景を暗転しておく
					tm.ChangeMaskColor(TutorialManager.MaskType.Black);
					// 指していくオブジェクトを指定
					tm.PickUpGameObject("BtnGear(nomalButton)", () => {
						tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
						// セリフを消す
						tm.DialogEnable(false);
						// 非表示
						tm.CommonHide();

						progress = 3;
						wait = 10f;
					});
					tm.SetArrowTouch(240f, -30f);
				}, new Vector2(0f,-300f), DialogMessage.Size.Normal);

				progress = WaitCase;
				break;

			case 3:
				// Wait is tested before the scene, so once the 10 calls run out the scene check
				// alone decides each later call.
				if(Wait()) {
					return;
				}

				// 天賦シーンでない場合
				if(SceneControl.NowScene != SceneType.SkillBoard) {
					return;
				}

				// シーンステートを取得
				GameObject sceneState = GameObject.Find("SceneState");
				// If no SceneState object is found, the pinch setting is skipped and the step
				// still advances.
				if(sceneState != null) {
					SkillBoardSceneState ss = sceneState.GetComponent<SkillBoardSceneState>();
					// 操作不能の設定
					ss.SetCameraPinch(false);
				}

				progress = 4;
				wait = 10f;
				break;

			case 4:
				if(Wait()) {
					return;
				}

				tm.SetDialogMessage(textList[3], () => {
					tm.ChangeMaskColor(TutorialManager.MaskType.Black);
					// 指していくオブジェクトを指定
					tm.PickUpGameObject("Sphere_1", () => {
						tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
						
						// 球体学習ウインドウをゲットする
						GetSphereLearnWindow();
						
						// セリフを消す
						tm.DialogEnable(false);
						// 非表示
						tm.CommonHide();
					});
					tm.SetArrow(new Vector3(0f, 90f, 0f));
					tm.SetTouchObj(new Vector3(0f, 140f, 0f));
				
				}, new Vector2(0f,-400f), DialogMessage.Size.Normal);

				progress = WaitCase;
				break;

			case 5:
				tm.SetDialogMessage(textList[4], () => {
					// Progress is saved as Equip before the result data is applied and the scene
					// changes.
					SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialUnitGear);
					SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.Equip;
					SingletonMonoBehaviour<GameDataManager>.Instance.Save();

					tm.CommonHide();
					tm.DialogEnable(false);

					// ユニット能力解放レスポンスデータ作成
					CrateResultData();

					TouchUtil.isTouchOff = false;
					tm.SetUiRoot(true);
					SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(false, false);
					SceneControl.callback = null;
					SceneControl.Load(SceneType.Unit, true);
				}, new Vector2(0f,-400f), DialogMessage.Size.Normal);

				progress = WaitCase;
				break;
		}
	}

	/// <summary>
	/// ディレイ処理
	/// </summary>
	private bool Wait() {
		wait--;
		return wait > 0f;
	}

	private void GetSphereLearnWindow() {
		// ss is captured by both nested callbacks: the learn window's arrival highlights
		// LearningBtn (1), whose tap registers the result window's inCallback, which highlights
		// OkBtn, whose tap sets progress to 5.
		SkillBoardSceneState ss = tm.GetObjComponent<SkillBoardSceneState>("SceneState");

		ss.learnWindow.inCallback = () => {
			tm.ChangeMaskColor(TutorialManager.MaskType.Black);
			// 指していくオブジェクトを指定
			tm.PickUpGameObject("LearningBtn (1)", () => {
				tm.DialogEnable(false);
				tm.CommonHide();

				// 球体学習結果ウインドウ
				ss.learnResultWindow.inCallback = () => {
					tm.PickUpGameObject("OkBtn(nomalButton)", () => {
						tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
						
						// 非表示
						tm.CommonHide();

						progress = 5;
					});

					tm.SetArrowTouch(114f, -162f);
				};
			});
			tm.SetArrowTouch(160f, -438f);
		};
	}

	private void CrateResultData() {
		// The sphere and ability values are fixed strings passed as they are to UpdateSphereData
		// and AddData, and DecreaseItem is then called with fixed arguments; no request is made
		// here.
		ResSphereUnit resSphereUnit = new ResSphereUnit();
		resSphereUnit.honor = "";
		// 消費アイテム
		resSphereUnit.item_box = "8,3074009847,8,1,0";
		// 天賦学習リスト
		resSphereUnit.learn_unit_ability = "1,1,12,2,48";
		// 天賦学習球体リスト
		resSphereUnit.sphere = "1,3074009847,1,3074009847,1,1,209";
		resSphereUnit.status = 0;

		SingletonMonoBehaviour<GameDataManager>.Instance.sphereData.UpdateSphereData(resSphereUnit.sphere);
		// 技リスト更新
		SingletonMonoBehaviour<GameDataManager>.Instance.masteredSkill.AddData(resSphereUnit.learn_unit_ability);
		// アイテム使用
		SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.DecreaseItem(8, 1, 1);
	}
}
