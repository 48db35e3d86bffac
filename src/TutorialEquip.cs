/*
 * Drives the equipment part of the tutorial as a step machine that moves on each time Processing
 * is called. Each step shows a dialog from textList or highlights a named object through the
 * shared TutorialManager, then parks progress at WaitCase. The callbacks given to SetDialogMessage
 * or PickUpGameObject set the next step and a wait count, so the machine only moves on when those
 * callbacks run. Wait then burns down that count one call at a time before the next step acts.
 * Nothing runs until the CRTRoot end callback sets isPlay, and the last step saves
 * TutorialProgress.Gacha and reinitializes the manager for that stage.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialEquip {
    private TutorialManager tm;
    /// <summary>
    /// Dialog texts for the steps; entries 0 through 6 are read, so the list passed in needs at
    /// least seven items.
    /// </summary>
    private List<TutorialText.Param> textList;
    /// <summary>
    /// Current step, 0 at start; steps set it to WaitCase while one of their callbacks is still
    /// pending.
    /// </summary>
    private int progress;
    /// <summary>
    /// Parking value: case 99 does nothing, so Processing idles until a callback assigns a real
    /// step.
    /// </summary>
    private const int WaitCase = 99;
    /// <summary>
    /// Countdown consumed by Wait; callbacks set it together with the next step, and it starts at
    /// 0.
    /// </summary>
    private float wait;
    /// <summary>
    /// Gate for Processing; only the CRTRoot end callback set in the list constructor turns it on.
    /// </summary>
    private bool isPlay;

    /// <summary>
    /// 更新用のコンストラクタ
    /// </summary>
    public TutorialEquip() {
        // With this constructor textList stays null and isPlay stays false, so Processing on this
        // instance returns at once; it only turns the UI root on.
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
        tm.SetUiRoot(true);
    }

    /// <summary>
    /// テキスト読み込みのコンストラクタ
    /// </summary>
    /// <param name="_list">List list.</param>
    public TutorialEquip(List<TutorialText.Param> _list) {
        Debug.Log("++++ TutorialEquip");
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
        textList = _list;
        // Processing stays idle until the CRTControll on CRTRoot invokes this end callback.
        CRTControll buff = tm.GetObjComponent<CRTControll>("CRTRoot");
        buff.endCallback = () => {
            isPlay = true;
        };
    }

    /// <summary>
    /// チュートリアル処理
    /// </summary>
    public void Processing() {
        // No step runs before the CRTRoot callback, and progress keeps its value meanwhile.
        if (!isPlay) {
            return;
        }
        switch (progress) {
        case 0:
            //steep4
            tm.DialogEnable(false);
            // The highlights are only set up inside the dialog callback, so they appear after
            // SetDialogMessage invokes it.
            tm.SetDialogMessage(
                textList[0],
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                    // Member1-1 is highlighted with no callback; only the btnUnit1 callback
                    // advances the step.
                    tm.PickUpGameObject("Member1-1", null, true);
                    tm.PickUpGameObject(
                        "btnUnit1",
                        () => {
                            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                            tm.CommonHide();
                            tm.DialogEnable(false);
                            progress = 1;
                            // Ten counts: Wait returns true for 9 calls (wait 9 down to 1) and
                            // false on the tenth, when case 1 goes ahead.
                            wait = 10;
                        }
                    );
                    tm.SetArrowTouch(-180, 260);
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            // Parking right after registering keeps later calls from setting up the dialog again
            // while it is pending.
            progress = WaitCase;
            break;

        case 1:
            // Returns while counting down; the highlight setup below runs once, on the call where
            // the count reaches zero.
            if (Wait()) {
                return;
            }
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            tm.PickUpGameObject(
                "BtnEquip(nomalButton)",
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                    tm.CommonHide();
                    progress = 2;
                    wait = 15;
                }
            );
            tm.SetArrowTouch(80, -30);
            progress = WaitCase;
            break;

        case 2:
            if (Wait()) {
                return;
            }
            //steep5
            tm.SetDialogMessage(
                textList[1],
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                    tm.PickUpGameObject(
                        "Equip",
                        () => {
                            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                            tm.CommonHide();
                            tm.DialogEnable(false);
                            progress = 3;
                            // wait = 30 gives 29 idle calls before case 3 highlights the first
                            // accessory list item.
                            wait = 30;
                        }
                    );
                    tm.SetArrowTouch(-245, 451);
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 3:
            if (Wait()) {
                return;
            }
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            tm.PickUpGameObject(
                "acceListItem(Clone): 0x0",
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                    tm.CommonHide();
                    tm.DialogEnable(false);
                    progress = 4;
                    wait = 15;
                }
            );
            // Arrow and touch marker are placed separately here, with the touch point 52 units
            // above the arrow, instead of through SetArrowTouch.
            tm.SetArrow(new Vector3(-254, 341, 0));
            tm.SetTouchObj(new Vector3(-246, 393, 0));
            progress = WaitCase;
            break;

        case 4:
            if (Wait()) {
                return;
            }
            tm.PickUpGameObject(
                "OkButton",
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                    tm.CommonHide();
                    progress = 5;
                    wait = 15;
                }
            );
            tm.SetArrowTouch(0, -430);
            progress = WaitCase;
            break;

        case 5:
            if (Wait()) {
                return;
            }
            // Pure delay step: after case 4's 15-count wait ends, it chains another 10-count wait
            // before case 6.
            progress = 6;
            wait = 10;
            break;

        case 6:
            if (Wait()) {
                return;
            }
            tm.SetDialogMessage(
                textList[2],
                () => {
                    // Jumps straight to 8; case 8 shows its dialog without calling Wait.
                    progress = 8;
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 7:
            break;

        case 8:
            //steep6
            tm.SetDialogMessage(
                textList[3],
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                    tm.PickUpGameObject(
                        "EquipSkill (1)",
                        () => {
                            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                            tm.CommonHide();
                            progress = 9;
                            wait = 30;
                        }
                    );
                    tm.SetArrowTouch(205, 440);
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 9:
            if (Wait()) {
                return;
            }
            //step7
            tm.SetDialogMessage(
                textList[4],
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                    tm.PickUpGameObject(
                        "listItem (2)(Clone): 0x0",
                        () => {
                            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                            tm.CommonHide();
                            tm.DialogEnable(false);
                            progress = 10;
                            wait = 20;
                        }
                    );
                    tm.SetArrow(new Vector3(-160, 326, 0));
                    tm.SetTouchObj(new Vector3(-160, 386, 0));
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 10:
            if (Wait()) {
                return;
            }
            // Second OkButton confirm; unlike case 4, this callback leaves the mask colour as it
            // is.
            tm.PickUpGameObject(
                "OkButton",
                () => {
                    tm.CommonHide();
                    progress = 11;
                    wait = 15;
                }
            );
            tm.SetArrowTouch(0, -420);
            progress = WaitCase;
            break;

        case 11:
            if (Wait()) {
                return;
            }
            // Skips 12 and goes on to 13.
            progress = 13;
            wait = 10;
            break;

        case 12:
            break;

        case 13:
            tm.SetDialogMessage(
                textList[5],
                () => {
                    progress = 14;
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 14:
            //steep8
            tm.SetDialogMessage(
                textList[6],
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                    tm.PickUpGameObject(
                        "UnitInfoWindow(Clone)" + "/BottomGroup/BackButton/imgBtn",
                        () => {
                            tm.CommonHide();

                            // Closes the unit info window through its own BackButton method from
                            // inside the highlighted button's callback.
                            UnitInfoWindow script = tm.GetObjComponent<UnitInfoWindow>("UnitInfoWindow(Clone)");
                            script.BackButton();

                            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                            // Progress is set to Gacha and saved before Initialize(Gacha) starts
                            // the next stage, so the saved value matches the stage about to run.
                            SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialEquip);
                            SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.Gacha;
                            SingletonMonoBehaviour<GameDataManager>.Instance.Save();
                            tm.DialogEnable(false);
                            // Clears the scene callback before handing over to the next stage.
                            SceneControl.callback = null;
                            tm.SetUiRoot(true);

                            tm.Initialize(TutorialProgress.Gacha);

                            // ユニット一覧をタップさせる
                            GameObject sceneState = GameObject.Find("SceneState");
                            // Requires an object named SceneState with a UnitSceneState component
                            // to be present at this point.
                            UnitSceneState unitScene = sceneState.GetComponent<UnitSceneState>();
                            unitScene.UnselectUnit();
                        },
                        true
                    );
                    tm.SetArrowTouchLeft(-164, -453);
                }, new Vector2(0, 400), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 99:
            break;
        }
    }

    /// <summary>
    /// Decrements first, then tests, so a count of n holds for n-1 calls, and from 0 or below it
    /// returns false at once. Example: wait 15 gives true for 14 calls and false on the 15th.
    /// </summary>
    private bool Wait() {
        wait--;
        return wait > 0;
    }
}
