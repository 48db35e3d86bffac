/*
 * Runs the unit-strengthening tutorial as a state machine advanced one Processing call at a time
 * after the CRTRoot transition ends, with progress as the step and WaitCase, which matches no
 * case, holding it until a tap, dialog or window callback assigns the next one. The list
 * constructor adds a unit to the user's units, and the last step calls RemoveUnitData with the
 * matching number. The steps lead from the upgrade menu through the selection and material scenes,
 * polling SceneControl.NowScene after each scene change, then to the strengthen button and its
 * effect. CrateResultData stores an upgrade response in GameDataManager when the material button
 * is tapped, and ResultUnitStrength applies the same values to the selected unit at the end.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialUnitStrength {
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

	// 強化選択シーンステート
	private UnitStrengtheningSelectSceneState uss;

	// 素材ユニット選択シーンステート
	private UnitExpMaterialSelectSceneState uexp;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TutorialUnitStrength() {
		tm = SingletonMonoBehaviour<TutorialManager>.Instance;
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TutorialUnitStrength(List<TutorialText.Param> _list) {
		tm = SingletonMonoBehaviour<TutorialManager>.Instance;
		textList = _list;

		// ユーザーユニットに追加しておく
		for(int i = 1; i < 2; i++) {
			SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.AddData(221, 100 + i, true);
		}

		// トランジションの終了コールバック設定
		CRTControll crt = tm.GetObjComponent<CRTControll>("CRTRoot");
		crt.endCallback = () => isPlay = true;
	}

	/// <summary>
	/// 強化の処理
	/// </summary>
	public void Processing() {

		// 待ち
		if(!isPlay) {
			return;
		}

		switch(progress) {
			// 初期化
			case 0:	
				// セリフを消しておく
				tm.DialogEnable(false);

				// セリフを表示
				tm.SetDialogMessage(textList[0], () => {
					// 背景を暗転しておく
					tm.ChangeMaskColor(TutorialManager.MaskType.Black);

					// 指していくオブジェクトを指定
					tm.PickUpGameObject("BtnUnitUpGrade", () => {
						tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
						tm.CommonHide();
						tm.DialogEnable(false);

						// Goes to step 13 rather than 1, so the selection scene must be current
						// before the window callback is attached.
						progress = 13;
						wait = 20f;
					});
					tm.SetArrow(new Vector3(160f, -70f, 0f));
					tm.SetTouchObj(new Vector3(160f, -10f, 0f));
				}, new Vector2(0f, -400f), DialogMessage.Size.Normal);

				progress = WaitCase;
				break;
			
			case 13:
				// 強化選択シーン以外ならはじく
				if(SceneControl.NowScene != SceneType.UnitStrengtheningSelect) {
					UnityEngine.Debug.Log("まだ");
					return;
				}

				// 強化選択シーンステート取得
				if(uss == null) {
					uss = tm.GetObjComponent<UnitStrengtheningSelectSceneState>("SceneState");
					return;
				}

				// 強化ウインドウの入りコールバック
				uss.inCallback = () => {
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
				// 背景を暗転しておく
				tm.ChangeMaskColor(TutorialManager.MaskType.Black);

				// 指していくオブジェクトを指定
				tm.PickUpGameObject("unitListItem(Clone): 0x0", () => {
					tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
					tm.CommonHide();
					progress = 2;
					wait = 30f;
				});
				tm.SetArrow(new Vector3(-254f, 278f, 0f));
				tm.SetTouchObj(new Vector3(-246f, 330f, 0f));

				progress = WaitCase;
				break;

			// 素材選択ボタンを紐付け
			case 2:
				if(Wait()) {
					return;
				}

				// 背景を暗転しておく
				tm.ChangeMaskColor(TutorialManager.MaskType.Black);
				// 指していくオブジェクトを指定
				tm.PickUpGameObject("materialBtn1", () => {
					tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
					tm.CommonHide();
					progress = 3;
					wait = 30f;

					// The upgrade response is stored at this tap, well ahead of the strengthen
					// button in step 9.
					CrateResultData();
				});
				tm.SetArrowTouch(-253f, -20f);

				progress = WaitCase;
				break;

			// 素材選択シーンまでWait
			case 3:
				// 素材選択シーン以外ならはじく
				if(SceneControl.NowScene != SceneType.UnitExpMaterialSelect) {
					return;
				}

				// 強化素材選択シーンステート取得
				if(uexp == null) {
					uexp = tm.GetObjComponent<UnitExpMaterialSelectSceneState>("SceneState");
					return;
				}

				// 強化ウインドウの入りコールバック
				uexp.inCallback = () => {
					// The material window's arrival moves to step 60, which waits 20 calls before
					// highlighting a unit.
					progress = 60;
					wait = 20f;
				};

				progress = WaitCase;
				break;

			case 60:
				if(Wait()) {
					return;
				}

				// Looked up afresh rather than through uexp; isNoUpdateCell is set before the list
				// item is highlighted.
				UnitExpMaterialSelectSceneState ues = tm.GetObjComponent<UnitExpMaterialSelectSceneState>("SceneState");
				ues.isNoUpdateCell = true;

				// 背景を暗転しておく
				tm.ChangeMaskColor(TutorialManager.MaskType.Black);

				// 指していくオブジェクトを指定
				tm.PickUpGameObject("unitListItem(Clone): 2x0", () => {
					tm.CommonHide();
					tm.DialogEnable(false);

					// Tapping this list item jumps straight to step 6, the OK button.
					progress = 6;
				});
				tm.SetArrowTouch(-9f, 266f);

				progress = WaitCase;
				break;

			case 4:
				tm.PickUpGameObject("unitListItem(Clone): 3x0", () => {
					tm.CommonHide();

					progress = 5;
				});
				tm.SetArrow(new Vector3(100f, 280f, 0f));
				tm.SetTouchObj(new Vector3(100f, 340f, 0f));

				progress = WaitCase;
				break;

			case 5:
				tm.PickUpGameObject("unitListItem(Clone): 4x0", () => {
					tm.CommonHide();
					tm.DialogEnable(false);

					progress = 6;
				});
				tm.SetArrow(new Vector3(220f, 280f, 0f));
				tm.SetTouchObj(new Vector3(220f, 340f, 0f));

				progress = WaitCase;
				break;
	

			case 6:
				tm.PickUpGameObject("OkBtn(nomalButton)", () => {
					tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
					// 非表示
					tm.CommonHide();
					
					progress = 7;
					wait = 30f;
				});
				tm.SetArrowTouch(250f, -242f);

				progress = WaitCase;
				break;

			case 7:
				if(Wait()) {
					return;
				}
				// Steps 7, 8 and 9 show textList[1] to [3] in turn, each dismissal assigning the
				// next step.
				tm.SetDialogMessage(textList[1], () => {
					progress = 8;
				}, new Vector2(0f,400f), DialogMessage.Size.Normal);

				progress = WaitCase;
				break;

			case 8:
				tm.SetDialogMessage(textList[2], () => {
					progress = 9;
				}, new Vector2(0f,400f), DialogMessage.Size.Normal);

				progress = WaitCase;
				break;

			case 9:
				// Empty callback: only the strengthen button tap below advances, setting 10 and
				// loading the effect scene.
				tm.SetDialogMessage(textList[3], () => {
                    
				}, new Vector2(0f,400f), DialogMessage.Size.Normal);


				tm.ChangeMaskColor(TutorialManager.MaskType.Black);

				// 指していくオブジェクトを指定
				tm.PickUpGameObject("StrengthButton (1)", () => {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
					tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
					tm.CommonHide();
					tm.DialogEnable(false);
					tm.MaskEnable(false);
					progress = 10;
					tm.SetUiRoot(true);
					SceneControl.Load(SceneType.StrengtheningEffect, true);
				}, true);
				tm.SetArrow(new Vector3(124f, -271f, 0f));
				tm.SetTouchObj(new Vector3(124f, -210f, 0f));

				progress = WaitCase;
				break;

			case 10:
				// 強化シーンでない場合
				if(SceneControl.NowScene != SceneType.UnitStrengthening) {
					return;
				}
				tm.MaskEnable(true);
				wait = 20f;
				progress = 11;
				break;

			case 11:
				if(Wait()) {
					return;
				}

				tm.SetDialogMessage(textList[4], () => {
					progress = 12;
				}, new Vector2(0f,-400f), DialogMessage.Size.Normal);

				progress = WaitCase;
				break;

			case 12:
				tm.SetDialogMessage(textList[5], () => {
					// ヘッダーフッター操作不能
					SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetDisableHfBtn(true);
					tm.ChangeMaskColor(TutorialManager.MaskType.Black);

					// 指していくオブジェクトを指定
					tm.PickUpGameObject("imgBtn", () => {
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
						tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
						SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialUnitUp);
						// Tutorial progress moves to UnitEvo and is saved before unit 101 is
						// removed and the upgrade is applied.
						SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.UnitEvo;
						SingletonMonoBehaviour<GameDataManager>.Instance.Save();

						tm.CommonHide();
						tm.DialogEnable(false);
						SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.RemoveUnitData(101);
						ResultUnitStrength();
						SceneControl.Load(SceneType.Unit, true);
						SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetDisableHfBtn(false);
					});
					tm.SetArrowTouchLeft(-155f, -380f);
				
				}, new Vector2(0f, 400f), DialogMessage.Size.Normal);
				progress = WaitCase;
				break;
		}
	}

	/// <summary>
	/// ディレイ処理
	/// </summary>
	private bool Wait() {
		// With wait 30 from the OK button, 29 calls return before the next line appears.
		wait--;
		return wait > 0f;
	}

	private void CrateResultData() {
		// Reads SelectUnit when called, so a unit must already be selected; a null value would
		// throw at the first field read.
		UnitData targetUnit = SingletonMonoBehaviour<GameDataManager>.Instance.SelectUnit;

		ResUpgradeUnit resUpgradeUnit = new ResUpgradeUnit();
		resUpgradeUnit.status = 0;
		resUpgradeUnit.log = new ResUpgradeUnit.Log();
		resUpgradeUnit.log.unique_unit_id = targetUnit.uniqueId;
		resUpgradeUnit.log.unit_id = targetUnit.unitId;
		// The log goes from the current level and experience to maxLv and the value MathTotalExp
		// returns for maxLv, cast to uint; for a unit at level 3 with maxLv 20, from_level is 3
		// and to_level is 20. Trust values are zero and bonus_scale is 3.
		resUpgradeUnit.log.from_level = targetUnit.lv;
		resUpgradeUnit.log.to_level = targetUnit.maxLv;
		resUpgradeUnit.log.from_experience = targetUnit.exp;
		resUpgradeUnit.log.to_experience = (uint)targetUnit.MathTotalExp(targetUnit.maxLv);
		resUpgradeUnit.log.remain_required_by_next_unit_level = 0;
		resUpgradeUnit.log.achievement_rate_by_next_unit_level = 0;
		resUpgradeUnit.log.from_trust_per = 0f;
		resUpgradeUnit.log.to_trust_per = 0f;
		resUpgradeUnit.log.is_give_trust = 0;
		resUpgradeUnit.log.bonus_scale = 3f;
		resUpgradeUnit.log.trust = new ResUpgradeUnit.Trust();
			

		SingletonMonoBehaviour<GameDataManager>.Instance.upgradeResponse = resUpgradeUnit;

		// ボタン選択時に保持を行うデータ
		// ユニット個別強化選択
		SingletonMonoBehaviour<GameDataManager>.Instance.selectStrengthType = 0;
	}

	private void ResultUnitStrength() {
		// Rebuilds the same log from SelectUnit instead of reading upgradeResponse, then passes
		// maxLv, the MathTotalExp total and 0 to UpdateStatus.
		UnitData targetUnit = SingletonMonoBehaviour<GameDataManager>.Instance.SelectUnit;

		ResUpgradeUnit resUpgradeUnit = new ResUpgradeUnit();
		resUpgradeUnit.status = 0;
		resUpgradeUnit.log = new ResUpgradeUnit.Log();
		resUpgradeUnit.log.unique_unit_id = targetUnit.uniqueId;
		resUpgradeUnit.log.unit_id = targetUnit.unitId;
		resUpgradeUnit.log.from_level = targetUnit.lv;
		resUpgradeUnit.log.to_level = targetUnit.maxLv;
		resUpgradeUnit.log.from_experience = targetUnit.exp;
		resUpgradeUnit.log.to_experience = (uint)targetUnit.MathTotalExp(targetUnit.maxLv);
		resUpgradeUnit.log.remain_required_by_next_unit_level = 0;
		resUpgradeUnit.log.achievement_rate_by_next_unit_level = 0;
		resUpgradeUnit.log.from_trust_per = 0f;
		resUpgradeUnit.log.to_trust_per = 0f;
		resUpgradeUnit.log.is_give_trust = 0;
		resUpgradeUnit.log.bonus_scale = 3f;
		resUpgradeUnit.log.trust = new ResUpgradeUnit.Trust();
			
		targetUnit.UpdateStatus(resUpgradeUnit.log.to_level, resUpgradeUnit.log.to_experience, resUpgradeUnit.log.to_trust_per);
	}
}
