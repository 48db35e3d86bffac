/*
 * Runs the friend-selection and formation part of the tutorial as a step machine advanced by
 * repeated Processing calls. Steps show dialogs from textList and highlights through the shared
 * TutorialManager, park progress at WaitCase, and rely on callbacks to set the next step and a
 * Wait countdown. Case 3 instead polls until the formation window exists. CreateFriendList fills
 * the friend window from a bundled JSON resource, and SetItemDialogInCallback is the
 * item-selection step reached from case 7. The final GoButton callback records
 * TutorialProgress.Battle2 and loads the tutorial scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialFriend {
    private TutorialManager tm;
    /// <summary>
    /// Dialog texts; entries 0 through 6 are read.
    /// </summary>
    private List<TutorialText.Param> textList;
    private int progress;
    private const int WaitCase = 99;
    /// <summary>
    /// Starts at 10, so case 0 idles for 9 calls before showing its first dialog.
    /// </summary>
    private float wait = 10;


    /// <summary>
    /// 更新用のコンストラクタ
    /// </summary>
    public TutorialFriend() {
        // Sets only tm; with this constructor textList stays null.
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
    }

    /// <summary>
    /// テキスト読み込みのコンストラクタ
    /// </summary>
    /// <param name="_list">List list.</param>
    public TutorialFriend(List<TutorialText.Param> _list) {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
        textList = _list;    
    }

    /// <summary>
    /// チュートリアル処理
    /// </summary>
    public void Processing() {
        switch (progress) {
        case 0:
            //steep9
            tm.DialogEnable(false);
            // DialogEnable(false) is repeated on each call of the initial countdown, because it
            // comes before the Wait check.
            if (Wait()) {
                return;
            }
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            tm.SetDialogMessage(
                textList[0],
                () => {
                    // With its collider and UIButton turned off, the DetailButton inside quest1-2
                    // takes no input while the quest area is highlighted.
                    GameObject qArea = GameObject.Find("quest1-2");
                    GameObject gDetailButton = qArea.transform.Find("DetailButton").gameObject;
                    BoxCollider bCol = gDetailButton.GetComponent<BoxCollider>();
                    bCol.enabled = false;
                    UIButton uBtn = gDetailButton.GetComponent<UIButton>();
                    uBtn.enabled = false;

                    tm.PickUpGameObject(
                        "quest1-2",
                        () => {
                            tm.CommonHide();
                            tm.DialogEnable(false);
                            progress = 1;
                            wait = 5;
                        }
                    );
                    tm.SetArrow(new Vector3(0, 230, 0));
                    tm.SetTouchObj(new Vector3(0, 290, 0));
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 1:
            if (Wait()) {
                return;
            }
            // Runs once, after the 5-count wait, so the friend window is filled before case 2
            // points at its first item.
            CreateFriendList(); 
            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
            wait = 15;
            progress = 2;
            break;

        case 2:
            //steep10
            tm.SetDialogMessage(
                textList[1],
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                    tm.SetArrowTouch(0, 210);
                    tm.PickUpGameObject(
                        "friendListItem(Clone)0",
                        () => {
                            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                            tm.DialogEnable(false);
                            tm.CommonHide();

                            // The step advances only when the friend item itself is clicked: a
                            // delegate added to its onClick calls BtlFriendListItem.OnButton and
                            // then sets progress to 3.
                            UIButton tapBtn = tm.GetObjComponent<UIButton>("friendListItem(Clone)0");
                            EventDelegate.Add(tapBtn.onClick, () => {
                                BtlFriendListItem inBtn = tm.GetObjComponent<BtlFriendListItem>("friendListItem(Clone)0");
                                inBtn.OnButton();
                                progress = 3;
                            });
                        },
                        true
                    );
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 3:
            // Polls on every call until an object named FormationWindow(Clone) exists; nothing
            // else changes meanwhile.
            GameObject btlFrGo = GameObject.Find("FormationWindow(Clone)");
            if (btlFrGo == null) {
                return;
            }
            FormationWindow btlFrScrpt = btlFrGo.GetComponent<FormationWindow>();
            // Turns off scrolling in the formation window, then waits 35 counts before the next
            // dialog.
            btlFrScrpt.isScrollOk = false;
            wait = 35;
            progress = 4;
            break;

        case 4:
            if (Wait()) {
                return;
            }
            tm.SetUiRoot(true);
            tm.DialogEnable(true);
            //steep11
            tm.SetDialogMessage(
                textList[2],
                () => {
                    // Jumps to 6, past the empty case 5.
                    progress = 6;
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 5:
            break;

        case 6:
            //steep12
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            tm.SetDialogMessage(
                textList[3],
                () => {
                    tm.PickUpGameObject(
                        "item (1)",
                        () => {
                            tm.CommonHide();
                            // Forty counts pass before case 7 opens the item dialog.
                            wait = 40;
                            progress = 7;
                        },
                    false);
                    tm.SetArrow(new Vector3(-141, 109, 0));
                    tm.SetTouchObj(new Vector3(-141, 169, 0));
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitCase;
            break;

        case 7:
            if (Wait()) {
                return;
            }
            // The helper parks progress itself; its callback later moves on to step 8 with a
            // 15-count wait.
            SetItemDialogInCallback();
            progress = WaitCase;
            break;

        case 8:
            if (Wait()) {
                return;
            }
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            tm.PickUpGameObject(
                "OkButton",
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                    tm.CommonHide();

                    //steep12-4
                    tm.SetDialogMessage(
                        textList[5],
                        () => {
                            progress = 9;
                            wait = 10;
                        }, new Vector2(0, -400), DialogMessage.Size.Normal
                    );
                    // Progress is only parked inside the OkButton callback, which opens the
                    // follow-up dialog; that dialog's callback then sets step 9 with a 10-count
                    // wait.
                    progress = WaitCase;
                },
            false);
            tm.SetArrowTouch(130, -230);
            break;

        case 9:
            if (Wait()) {
                return;
            }
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            //steep13
            tm.SetDialogMessage(
                textList[6],
                () => {
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            // The dialog above has an empty callback; this GoButton highlight is registered at the
            // same time, and its callback alone finishes the stage.
            tm.PickUpGameObject(
                "GoButton",
                () => {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                    tm.CommonHide();
                    tm.DialogEnable(false);
                    tm.SetUiRoot(false);

                    SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialFormation);
                    // Battle2 is recorded as the tutorial progress before LoadTutorialScene is
                    // called.
                    SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.Battle2;
                    tm.LoadTutorialScene();
                },
                true
            );
            tm.SetArrowTouch(0, -65);
            progress = WaitCase;
            break;

        case 99:
            break;
        }
    }

    /// <summary>
    /// Loads TutorialData/tutorial_friend from Resources as a TextAsset, parses it with JsonUtility
    /// into ResFriendDetails, and passes the result to the open FriendBattleSelectWindow along with
    /// that window's own ResponceAction.
    /// </summary>
    public void CreateFriendList() {
        string loadName = "TutorialData/tutorial_friend";
        TextAsset textAsset = Resources.Load(loadName) as TextAsset;
        ResFriendDetails friendDetails = JsonUtility.FromJson<ResFriendDetails>(textAsset.text);
        FriendBattleSelectWindow win = tm.GetObjComponent<FriendBattleSelectWindow>("FriendBattleSelectWindow(Clone)");
        win.ConstructFriends(friendDetails, win.ResponceAction);
    }

    /// <summary>
    /// Shows textList[4]; once its callback runs, it places the arrow and touch marker and
    /// highlights the first list item, whose callback sets step 8 with a 15-count wait.
    /// </summary>
    public void SetItemDialogInCallback() {
        tm.ChangeMaskColor(TutorialManager.MaskType.Black);
        //steep12-3
        tm.SetDialogMessage(
            textList[4],
            () => {
                //回復剤タップさせる為のアローの位置調整
                tm.SetArrow(new Vector3(-230, -87, 0));
                tm.SetTouchObj(new Vector3(-230, -27, 0));
                tm.PickUpGameObject(
                    "listItem(Clone): 0",
                    () => {
                        tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                        tm.CommonHide();
                        tm.DialogEnable(false);
                        progress = 8;
                        wait = 15;
                    }
                );
            }, new Vector2(0, -400), DialogMessage.Size.Normal
        );
        progress = WaitCase;
    }

    /// <summary>
    /// Same countdown as the other steps: with wait starting at 10, case 0 goes ahead on the tenth
    /// call.
    /// </summary>
    private bool Wait() {
        wait--;
        return wait > 0;
    }
}
