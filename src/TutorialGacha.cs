/*
 * Walks the player through a first gacha pull as a step machine advanced by repeated Processing
 * calls, with a Wait countdown and TutorialManager callbacks moving progress on. Some steps poll
 * instead: case 2 waits for the Gacha scene, case 3 for the scene's asset load, and case 8 for the
 * GachaResult scene. SkipBannerSelcet picks the active group-1 gacha directly and opens it.
 * CreateGachaResult fills GameDataManager with a locally built result for TutorialGachaUnitId
 * before the result-effect scene loads. The last step saves TutorialProgress.UnitFormation and
 * loads the Unit scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialGacha {
    TutorialManager tm;
    /// <summary>
    /// Dialog texts; entries 0 through 3 are read.
    /// </summary>
    List<TutorialText.Param> textList;
    int progress;
    const int WaitCase = 99;

    /// <summary>
    /// Starts at 0; callbacks set it before each countdown.
    /// </summary>
    float wait;

    ResGachaExecute res;
    /// <summary>
    /// Set in case 2 and polled in case 3 for isAssetLoadSuccess.
    /// </summary>
    GachaSceneState gachaScene;
    /// <summary>
    /// Built by SkipBannerSelcet and copied into GameDataManager by CreateGachaResult.
    /// </summary>
    GachaListData selectGacha;

    public TutorialGacha() {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
    }

    /// <summary>
    /// テキスト読み込みのコンストラクタ
    /// </summary>
    /// <param name="_list">List list.</param>
    public TutorialGacha(List<TutorialText.Param> _list) {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
        textList = _list;
    }

    /// <summary>
    /// チュートリアル処理
    /// </summary>
    public void Processing() {
        switch (progress) {
        case 0:
            tm.DialogEnable(false);
            tm.SetDialogMessage(
                textList[0],
                () => {
                    progress = 1;
                }, new Vector2(0, -200), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 1:
            //steep16
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            // Cleared before the button highlight and again inside its callback; the comment there
            // gives the reason for the second clear.
            SceneControl.callback = null;
            tm.PickUpGameObject(
                "button4",
                () => {
                    //10連リトライ時の二重押し防止
                    SceneControl.callback = null;
                    tm.DialogEnable(false);
                    tm.CommonHide();
                    // A count of 2 together with the check in case 2: once the Gacha scene is
                    // current, one call returns early and the next goes ahead.
                    wait = 2;
                    progress = 2;
                }
            );
            tm.SetArrow(new Vector3(55, -440, 0));
            tm.SetTouchObj(new Vector3(55, -380, 0));
            progress = WaitCase;
            break;

        case 2:
            //コールバックでAppearCallになってしまうのを防ぐ
            tm.ChangeMaskColor(TutorialManager.MaskType.Hide);
            // The mask is set to Hide on every call, including calls that return because the scene
            // has not switched yet.
            if (SceneControl.NowScene != SceneType.Gacha) {
                return;
            }
            if (Wait()) {
                return;
            }
            // Looks up the scene's GachaSceneState once; case 3 reuses it.
            gachaScene = tm.GetObjComponent<GachaSceneState>("SceneState");

            progress = 3;
            break;

        case 3:
            // Nothing below runs until the scene reports isAssetLoadSuccess.
            if (!gachaScene.isAssetLoadSuccess) {
                return;
            }
            SkipBannerSelcet();
            wait = 20;
            progress = 4;
            break;

        case 4:
            if (Wait()) {
                return;
            }
            // Clears the mask 20 counts after the banner was opened.
            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
            progress = 5;
            break;

        case 5:
            tm.SetDialogMessage(
                textList[1],
                () => {
                    progress = 6;
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 6:
            //steep17
            tm.SetDialogMessage(
                textList[2],
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                    tm.PickUpGameObject(
                        "imgSingleBtn",
                        () => {
                            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                            tm.DialogEnable(false);
                            tm.CommonHide();

                            progress = 7;
                            wait = 10;
                        }
                    );
                    tm.SetArrowTouch(-40, -137);
                }, new Vector2(0, 400), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 7:
            if (Wait()) {
                return;
            }
            tm.PickUpGameObject(
                "OkButton",
                () => {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                    tm.DialogEnable(false);
                    tm.CommonHide();
                    tm.SetUiRoot(false);

                    // The result data is written before SceneControl.Load, so GameDataManager
                    // already holds the unit when the effect scene starts.
                    CreateGachaResult();

                    progress = 8;
                    wait = 10;

                    SceneControl.Load(SceneType.GachaResultEffect, true);
                },
            true);
            progress = WaitCase;
            break;

        case 8:
            // Once GachaResult is current, SetUiRoot(true) below runs on every call while the
            // 10-count wait runs down.
            if (SceneControl.NowScene != SceneType.GachaResult) {
                return;
            }
            tm.SetUiRoot(true);
            if (Wait()) {
                return;
            }
            tm.SetDialogMessage(
                textList[3],
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                    tm.PickUpGameObject(
                        "UnitInfoWindow(Clone)" + "/BottomGroup/BackButton/imgBtn",
                        () => {
                            tm.CommonHide();

                            UnitInfoWindow script = tm.GetObjComponent<UnitInfoWindow>("UnitInfoWindow(Clone)");
                            // Closes the unit info window through its BackButton before moving on
                            // to step 9.
                            script.BackButton();
                            tm.DialogEnable(false);

                            progress = 9;
                        },
                        true
                    );
                    tm.SetArrowTouchLeft(-164, -453);
                }, new Vector2(0, 300), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 9:
            // Runs at once with no wait; the button2 callback saves UnitFormation and loads the
            // Unit scene, which ends this stage.
            tm.PickUpGameObject(
                "button2",
                    () => {
                        tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                        SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialGacha);
                        SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.UnitFormation;
                        SingletonMonoBehaviour<GameDataManager>.Instance.Save();
                        tm.CommonHide();
                        tm.DialogEnable(false);
                        tm.SetUiRoot(true);
                        SceneControl.Load(SceneType.Unit, true);
                    }
            );
            tm.SetArrow(new Vector3(-160, -430, 0));
            tm.SetTouchObj(new Vector3(-160, -370, 0));
            progress = WaitCase;
            break;
        case 99:
            break;
        }
    }

    /// <summary>
    /// Decrements, then tests: a count of n holds for n-1 calls.
    /// </summary>
    private bool Wait() {
        wait--;
        return wait > 0;
    }

    private void SetGachaButton() {
        tm.PickUpGameObject(
            "OkButton",
            () => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
                SceneControl.Load(SceneType.GachaResultEffect, true);
            }, true
        );
    }

    /// <summary>
    /// バナー選択をスキップさせます。
    /// </summary>
    private void SkipBannerSelcet() {
        // Looks GachaSceneState up again into a local variable that shadows the field of the same
        // name.
        GameObject sceneState = GameObject.Find("SceneState");
        GachaSceneState gachaScene = sceneState.GetComponent<GachaSceneState>();

        //リクエストから流れる関数を一旦迂回、バナー選択をスキップ
        long tim = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
        List<MasterGacha.Param> _params = SingletonMonoBehaviour<MasterDataManager>.Instance.master_gacha.param;
        GachaListData gld = null;
        foreach (var n_param in _params) {
            if(n_param.start_time <= tim && n_param.end_time >= tim) {
                int groupId = n_param.gacha_group_id;
                // Only gacha_group_id 1 is taken, and all active entries of that group go into one
                // GachaListData. Example: active entries A (group 1), B (group 2) and C (group 1)
                // give gld built from A's fields, with gachaDatas [A, C].
                if (groupId == 1) {
                    // The first match supplies the group-level fields, the pickup banner ids and
                    // the banner data; later matches only add their own entry.
                    if (gld == null) {
                        gld = new GachaListData();
                        gld.group_id = groupId;
                        gld.amount_type = n_param.amount_type;
                        gld.discharge_item_type = n_param.discharge_item_type;
                        gld.discharge_count_type = n_param.discharge_count_type;
                        gld.limit_type = n_param.limit_type;
                        gld.start_time = n_param.start_time;
                        gld.end_time = n_param.end_time;
                        gld.gachaDatas = new List<MasterGacha.Param>();
                        gld.gachaDatas.Add(n_param);
                        gld.pickup_banner_ids = new List<int>();
                        List<MasterGachaPickup.Param> mpList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetGachaPickup(groupId);
                        foreach (var m_param in mpList) {
                            //ピックアップガチャの登録
                            gld.pickup_banner_ids.Add(m_param.pickup_banner_id);
                        }
                        // Banner id, limit display flag and sort priority come from the group's
                        // banner entry.
                        MasterGachaBannerList.Param picBanner = SingletonMonoBehaviour<MasterDataManager>.Instance.GetGachaBanner(groupId);
                        gld.banner_id = picBanner.banner_id;
                        gld.limitDisp = picBanner.is_limit_disp;
                        gld.sort_priority = picBanner.sort_priority;
                    }
                    else {
                        gld.gachaDatas.Add(n_param);
                    }
                }
            }
        }

        // If no group-1 entry is active, gld stays null and OnBannerClick receives null.
        selectGacha = gld;
        gachaScene.OnBannerClick(selectGacha);
    }

    /// <summary>
    /// チュートリアル用ガチャ実行後、ガチャからガチャダッシュへ行く途中で
    /// エラーが起きたのでガチャ実行処理をスキップ
    /// </summary>
    private void CreateGachaResult() {
        // Builds a one-unit result: the three result lists are replaced with new ones, and
        // gachaUnits gets a single ResUserUnit for TutorialGachaUnitId.
        int id = SingletonMonoBehaviour<GameDataManager>.Instance.TutorialGachaUnitId;
        SingletonMonoBehaviour<GameDataManager>.Instance.gachaAcce = new List<ResUserAccessory>();
        SingletonMonoBehaviour<GameDataManager>.Instance.gachaItem = new List<GachaItem>();
        SingletonMonoBehaviour<GameDataManager>.Instance.gachaUnits = new List<ResUserUnit>();
        ResUserUnit resUnit = new ResUserUnit();
        // The unique id here and the second argument to userUnit.AddData below are both 99.
        resUnit.unique_id = 99;
        resUnit.user_id = 0;
        resUnit.unit_id = id;
        //ガチャアンケート対象ユニットには必殺を始めから撃たせないのが良さそうなので、
        //特例としてレベルを落として配布
        resUnit.level = 1;
        resUnit.experience = 0;
        resUnit.unit_lock_flag = 0;
        resUnit.current_trust_cost = 0;
        resUnit.abilityFrameCnt = 1;
        resUnit.update_time = 0;
        resUnit.isNew = true;
        SingletonMonoBehaviour<GameDataManager>.Instance.gachaUnits.Add(resUnit);
        // The same unit is also added to the user's unit data, not only to the result list.
        SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.AddData(id, 99, true);

        // Stores the banner chosen in SkipBannerSelcet, which is null if none was found there.
        SingletonMonoBehaviour<GameDataManager>.Instance.selectGacha = selectGacha;
    }
} //class
