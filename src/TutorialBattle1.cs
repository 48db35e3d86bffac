/*
 * Runs the first tutorial battle as a step-by-step script, and prepares a fixed battle result with
 * its end-of-battle handler. The list constructor registers that result, greys out the menu retire
 * option and the skill, item and guard buttons, and stores the tutorial texts. Processing is then
 * called repeatedly and acts on the current value of progress. Some steps advance progress
 * directly. Others park it at 99, which matches no case, until a dialog or pick-up callback sets
 * the next step. Collider and button fields are shared across steps, so they are enabled and
 * disabled in matching pairs as control passes between the guide and free play.
 */
using System.Collections.Generic;

/// <summary>
/// 第1戦チュートリアル
/// </summary>
public class TutorialBattle1
{
    // 管理クラス受け取り
    private TutorialManager tm = null;

    // チュートリアルテキスト
    private List<TutorialText.Param> textList = null;

    // チュートリアル進行状況
    private int progress = 0;

    // 時間計測
    private float time = 0.0f;

    // 格納用
    private int nowIndex = 0;

    /// <summary>
    /// Player unit whose targetUnitIndex is compared with nowIndex in step 3, to detect that the
    /// player has changed target.
    /// </summary>
    private BtlUnitControl targetTutorialUnit = null;
    /// <summary>
    /// Enemy colliders are turned off while a guide message is showing and on again during free
    /// play, so taps on enemies only register when the tutorial allows them. They are looked up
    /// again at waves 2 and 3 and null-checked from then on.
    /// </summary>
    private UnityEngine.BoxCollider enemyBox1 = null;
    private UnityEngine.BoxCollider enemyBox2 = null;
    /// <summary>
    /// Fetched once in step 0 and never looked up again, so later steps use it without a null
    /// check.
    /// </summary>
    private UnityEngine.BoxCollider targetSlider = null;

    /// <summary>
    /// Close button of the skill and item dialog, held so that step 22 can re-enable the button
    /// that step 21 disabled.
    /// </summary>
    private UIButton skillCloseBtn = null;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public TutorialBattle1()
    {
        // マネージャ取得
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public TutorialBattle1(List<TutorialText.Param> _list)
    {
        // The manager must be set before CreateResultData and the button helpers run, because both
        // use tm to find objects.
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
        textList = _list;

        // Built at construction so the result data and the end-of-battle callback are already in
        // place however the battle ends.
        CreateResultData();

        // メニュー項目を非アクティブ
        BattleUIManager.Instance.menuDialog.InvalidRetireButton();

        // 戦闘行動ボタン非アクティブ
        ActiveSkillBtn(false);
        ActiveItemBtn(false);
        // Only the plain attack stays usable at the start; the skill and item buttons are
        // re-enabled later in steps 11 and 20.
        ActiveGuardBtn(false);
    }

    /// <summary>
    /// チュートリアル進行管理
    /// </summary>
    public void Processing()
    {	
        // テキストが存在しない場合は処理しない
        if (textList == null)
        {
            // Without texts every call is a no-op, because each step indexes textList.
            return;
        }

        // Each call runs one step. Value 99 has no case, so the call does nothing until a callback
        // elsewhere writes the next step number.
        switch (progress)
        {
            // チュートリアル開始
            case 0:
                // Step 0 locks the menu, clears the mask and disables enemy and slider input so
                // the first message cannot be skipped by tapping the field.
                MenuButtonInactive();
                tm.DialogEnable(false);
                tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                enemyBox1 = tm.GetObjComponent<UnityEngine.BoxCollider>("EnemyUnit (1)");
                enemyBox2 = tm.GetObjComponent<UnityEngine.BoxCollider>("EnemyUnit (2)");
                targetSlider = tm.GetObjComponent<UnityEngine.BoxCollider>("TargetSlider");
                enemyBox1.enabled = false;
                enemyBox2.enabled = false;
                targetSlider.enabled = false;
                tm.SetDialogMessage(textList[0], () =>
                {
                    // The player unit's current target index is recorded only after the first
                    // message closes, so step 3 can tell when the player picks a different enemy.
                    targetTutorialUnit = tm.GetObjComponent<BtlUnitControl>("PlayerUnit (1)");

                    if (targetTutorialUnit != null)
                    {
                        nowIndex = targetTutorialUnit.targetUnitIndex;
                    }

                    progress = 1; // 次の説明へ
                }, new UnityEngine.Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
                // Parks the script so this step does not run again on the next call while the
                // message is still showing.
                progress = 99;
                break;

            // 敵ターゲット説明
            case 1:
                // The callback is left empty. Step 2 instead polls isMessageEnd, which lets the
                // script advance without waiting for a tap.
                tm.SetDialogMessage(textList[1], () =>
                {
                }, new UnityEngine.Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
                tm.TargetChangeDesc(true);
                progress = 2;
                break;

            // ターゲット説明待ち
            case 2:
                if(tm.dialogMessage.isMessageEnd)
                {
                    // Targeting input is re-enabled only at this point, so the player can change
                    // target only after the explanation has finished.
                    tm.PickUpGameObject("TargetSlider");
                    progress = 3;
                    enemyBox1.enabled = true;
                    enemyBox2.enabled = true;
                    targetSlider.enabled = true;

                }
                break;

            // ターゲット択待ち
            case 3:
                // Waits until the target index differs from the one saved in step 0; tapping the
                // current target again does not advance.
                if (nowIndex != targetTutorialUnit.targetUnitIndex)
                {
                    tm.TargetChangeDesc(false);
                    enemyBox1.enabled = false;
                    enemyBox2.enabled = false;
                    targetSlider.enabled = false;
                    tm.CommonHide();
                    progress = 4;
                }
                break;

            // 攻撃ボタン説明
            case 4:
                tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                tm.SetDialogMessage(textList[2], () =>
                {
                }, new UnityEngine.Vector2(0.0f, 400.0f), DialogMessage.Size.Normal);
                // Steps 4, 5 and 6 each register AttackButton again and advance only from its
                // callback, so three callbacks are needed before step 7 hides the guide.
                tm.PickUpGameObject("AttackButton", () =>
                {
                    progress = 5;
                });
                // The arrow sits at y -300 and the touch marker 60 units higher at -240. The same
                // pair is reused for later attack button prompts.
                tm.SetArrow(new UnityEngine.Vector3(0.0f, -300.0f, 0.0f));
                tm.SetTouchObj(new UnityEngine.Vector3(0.0f, -240.0f, 0.0f));
                progress = 99;
                break;

            // 攻撃ボタン待ち
            case 5:
                tm.PickUpGameObject("AttackButton", () =>
                {
                    progress = 6;
                });
                progress = 99;
                break;

            // 攻撃ボタン待ち
            case 6:
                tm.PickUpGameObject("AttackButton", () =>
                {
                    progress = 7;
                });
                progress = 99;
                break;

            case 7:
                tm.CommonHide();
                progress = 8;
                break;

            // 戦闘行動ボタン選択待ち
            case 8:
                // Hands the battle back to the player: mask cleared, tutorial UI root hidden, and
                // enemy and slider input enabled until the next wave.
                tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                tm.DialogEnable(false);
                tm.CommonHide();
                tm.SetUiRoot(false);

                enemyBox1.enabled = true;
                enemyBox2.enabled = true;
                targetSlider.enabled = true;
                progress = 9;
                break;

            case 9:
                // Waits for the start of the second wave's action select phase before showing the
                // skill lesson.
                if (BattleSceneManager.Instance.wave == 2 && BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ActionSelect)
                {
                    tm.SetUiRoot(true);
                    enemyBox1 = tm.GetObjComponent<UnityEngine.BoxCollider>("EnemyUnit (1)");
                    enemyBox2 = tm.GetObjComponent<UnityEngine.BoxCollider>("EnemyUnit (2)");

                    if(enemyBox1 != null)
                    {
                        enemyBox1.enabled = false;
                    }

                    if(enemyBox2 != null)
                    {
                        enemyBox2.enabled = false;
                    }

                    targetSlider.enabled = false;
                    progress = 10;
                }
                break;

            case 10:
                // Counts calls, not seconds. It starts at 0 and adds 1 per call, so the test time
                // > 15 first passes on the 16th call, which then resets time for the next wait.
                time += 1.0f;
                if(time > 15.0f)
                {
                    time = 0.0f;
                    progress = 11;
                }
                break;

            case 11:
                tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                tm.DialogEnable(true);
                tm.SetDialogMessage(textList[3], () =>
                {
                    // The skill button is unlocked only after the message is dismissed, so it
                    // cannot be pressed while the text is still showing.
                    ActiveSkillBtn(true);
                    tm.PickUpGameObject("SkillButton", () =>
                    {
                        tm.CommonHide();
                        progress = 12;
                    });
                    tm.SetArrowTouch(200.0f, -300.0f);
                }, new UnityEngine.Vector2(0.0f, 400.0f), DialogMessage.Size.Normal);
                progress = 99;
                break;

            case 12:
                tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                progress = 13;
                break;

            case 13:
                time += 1.0f;
                if(time > 15.0f)
                {
                    time = 0.0f;
                    // Highlights the first entry in the skill list. Its callback brings the mask
                    // back and points at the attack button, so the chosen skill is then confirmed
                    // with attack.
                    tm.PickUpGameObject("SkillButton1(Clone): 0x0", () =>
                    {
                        tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                        tm.CommonHide();
                        tm.SetArrow(new UnityEngine.Vector3(0.0f, -300.0f, 0.0f));
                        tm.SetTouchObj(new UnityEngine.Vector3(0.0f, -240.0f, 0.0f));
                        progress = 14;
                    });
                    tm.SetArrowTouch(-150.0f, -200.0f);
                    progress = 99;
                }
                break;

            case 14:
                // Steps 14 and 15 repeat the two-callback attack wait from steps 5 and 6, after
                // which step 16 hides the guide.
                tm.PickUpGameObject("AttackButton", () =>
                {
                    progress = 15;
                });
                progress = 99;
                break;

            case 15:
                tm.PickUpGameObject("AttackButton", () =>
                {
                    progress = 16;
                });
                progress = 99;
                break;

            case 16:
                tm.CommonHide();
                progress = 17;
                break;

            case 17:
                // Same hand-back as step 8, with null checks because the enemy colliders were
                // looked up again in step 9.
                tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                tm.DialogEnable(false);
                tm.CommonHide();

                if (enemyBox1 != null)
                {
                    enemyBox1.enabled = true;
                }

                if (enemyBox2 != null)
                {
                    enemyBox2.enabled = true;
                }

                targetSlider.enabled = true;
                tm.SetUiRoot(false);
                progress = 18;
                break;

            case 18:
                // Waits for the third wave's action select phase, then blocks enemy and slider
                // input before the item lesson.
                if (BattleSceneManager.Instance.wave == 3 && BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ActionSelect)
                {
                    progress = 19;

                    enemyBox1 = tm.GetObjComponent<UnityEngine.BoxCollider>("EnemyUnit (1)");
                    enemyBox2 = tm.GetObjComponent<UnityEngine.BoxCollider>("EnemyUnit (2)");

                    if (enemyBox1 != null)
                    {
                        enemyBox1.enabled = false;
                    }

                    if (enemyBox2 != null)
                    {
                        enemyBox2.enabled = false;
                    }

                    targetSlider.enabled = false;
                }
                break;

            case 19:
                tm.DialogEnable(true);
                tm.SetUiRoot(true);
                // Texts 4 and 5 are shown in sequence, each advancing from its own dialog
                // callback.
                tm.SetDialogMessage(textList[4], () =>
                {
                    progress = 20;
                }, new UnityEngine.Vector2(0.0f, 400.0f), DialogMessage.Size.Normal);
                progress = 99;
                break;

            case 20:
                tm.SetDialogMessage(textList[5], () =>
                {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                    // The item button is enabled and highlighted only once the second item message
                    // closes.
                    ActiveItemBtn(true);
                    tm.PickUpGameObject("ItemButton", () =>
                    {
                        tm.CommonHide();
                        progress = 21;
                    });
                    tm.SetArrow(new UnityEngine.Vector3(-190.0f, -300.0f, 0.0f));
                    tm.SetTouchObj(new UnityEngine.Vector3(-190.0f, -250.0f, 0.0f));
                }, new UnityEngine.Vector2(0.0f, 400.0f), DialogMessage.Size.Normal);
                progress = 99;
                break;

            case 21:
                time += 1.0f;
                if (time > 15.0f)
                {
                    time = 0.0f;
                    // The dialog is highlighted with an empty callback, so it adds no step.
                    // Progress moves on only from the Item1 pick-up below.
                    tm.PickUpGameObject("SkillAndItemDialog", () =>
                    {
                    });

                    // A full scene path is used here rather than tm's lookup. Disabling this close
                    // button keeps the player in the dialog until an item has been used on Player1
                    // in step 22.
                    UnityEngine.GameObject tmp = UnityEngine.GameObject.Find("TutorialManager/UI Root/SkillAndItemDialog/Windows/BackGround/BackButton");
                    skillCloseBtn = tmp.GetComponent<UIButton>();
                    skillCloseBtn.enabled = false;

                    tm.PickUpGameObject("Item1", () =>
                    {
                        progress = 22;
                    });
                    tm.SetArrowTouch(-150.0f, -200.0f);
                    progress = 99;
                }
                break;

            case 22:
                tm.PickUpGameObject("Player1", () =>
                {
                    // The close button is restored only after the item has been applied, undoing
                    // the lock set in step 21.
                    skillCloseBtn.enabled = true;
                    tm.CommonHide();
                    progress = 23;
                });
                tm.SetArrow(new UnityEngine.Vector3(-240.0f, 10.0f, 0.0f));
                tm.SetTouchObj(new UnityEngine.Vector3(-240.0f, 60.0f, 0.0f));
                progress = 99;
                break;

            case 23:
                // Whatever the timer branch writes, progress ends this call at 99. The dialog
                // callback alone moves the script on, and it jumps to 25, so no step ever sets 24.
                time += 1.0f;
                if (time > 15.0f)
                {
                    time = 0.0f;
                    progress = 11;
                }
                tm.SetDialogMessage(textList[6], () =>
                {
                    progress = 25;
                    tm.SetArrow(new UnityEngine.Vector3(0.0f, -300.0f, 0.0f));
                    tm.SetTouchObj(new UnityEngine.Vector3(0.0f, -240.0f, 0.0f));
                }, new UnityEngine.Vector2(0.0f, 400.0f), DialogMessage.Size.Normal);
                progress = 99;
                break;

            case 24:
                break;

            // 攻撃ボタン待ち
            case 25:
                tm.PickUpGameObject("AttackButton", () =>
                {
                    progress = 26;
                });
                progress = 99;
                break;

            case 26:
                // The final attack callback restores free play and leaves progress at 99. No later
                // step runs, and the battle goes on without guidance until its result callback
                // fires.
                tm.PickUpGameObject("AttackButton", () =>
                {
                    tm.CommonHide();
                    tm.DialogEnable(false);
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                    tm.DialogEnable(false);
                    tm.SetUiRoot(false);

                    if (enemyBox1 != null)
                    {
                        enemyBox1.enabled = true;
                    }

                    if (enemyBox2 != null)
                    {
                        enemyBox2.enabled = true;
                    }

                    targetSlider.enabled = true;

                    progress = 99;
                });
                progress = 99;
                break;
        }
    }

    /// <summary>
    /// メニューボタンを非アクティブにする
    /// </summary>
    private void MenuButtonInactive()
    {
        // The button stops responding, and its sprite and label are tinted gray so the menu looks
        // unavailable. Clearing the material changes how the sprite is drawn.
        UIButton btn = tm.GetObjComponent<UIButton>("UI Root/Menu/imgBtn");
        btn.enabled = false;

        UISprite sprite = tm.GetObjComponent<UISprite>("UI Root/Menu/imgBtn");
        sprite.material = null;
        sprite.color = UnityEngine.Color.gray;

        UISprite sprite2 = tm.GetObjComponent<UISprite>("UI Root/Menu/imgBtn/imgLabel");
        sprite2.color = UnityEngine.Color.gray;
    }

    /// <summary>
    /// 結果情報作成
    /// </summary>
    public void CreateResultData()
    {
        // Builds a complete result locally instead of receiving one. Every list and sub-object is
        // created, even the empty ones, so the result screen never meets a null collection.
        RespBattleResult result = new RespBattleResult();

        result.battle_item_edit = new List<RespBattleItem>();

        result.drop_item = new List<RespResultDropItem>();

        result.event_progress_status = new RespEvent();

        result.trophy = new List<RespTrophy>();

        result.trust = new List<RespBattleTrustGet>();

        result.unit_status = new List<RespUnitStatus>();

        result.user_status = new RespUserStatus();

        // 物置画面へ行くと落ちるので、仮で報酬コレクションの情報を埋める

        result.trophy = new List<RespTrophy>();
        // Three placeholder trophies with negative ids -1 to -3; the second battle continues the
        // series with -4 to -6.
        RespTrophy tmp1 = new RespTrophy();
        tmp1.clear_type = 1;
        tmp1.mission_id = -1;
        tmp1.trophy_id = -1;

        result.trophy.Add(tmp1);

        tmp1 = new RespTrophy();
        tmp1.clear_type = 1;
        tmp1.mission_id = -2;
        tmp1.trophy_id = -2;

        result.trophy.Add(tmp1);

        tmp1 = new RespTrophy();
        tmp1.clear_type = 1;
        tmp1.mission_id = -3;
        tmp1.trophy_id = -3;

        result.trophy.Add(tmp1);

        // ゲーム内部で10レベルの状態から開始する為。いい感じの経験値になるようにしている。
        UnitData unitData = new UnitData();
        // Unit 11 starts at level 10. Its experience is set to the total needed for level 10, and
        // it gains 10 without changing level.
        unitData.ConstructSimpleData(11);
        int startEx = unitData.MathTotalExp(10);

        RespUnitStatus tmp = new RespUnitStatus();
        tmp.unique_unit_id = 1; // nullの対策
        tmp.unit_id = 11;
        tmp.from_level = 10;
        tmp.to_level = 10;
        tmp.from_experience = startEx;
        // The 10 gained here matches give_experience and is where the second battle's
        // from_experience for this unit resumes.
        tmp.to_experience = startEx + 10;

        result.unit_status.Add(tmp);

        tmp = new RespUnitStatus();
        // Units 121 and 151 start at level 1 with 0 experience and gain the same 10.
        tmp.unique_unit_id = 2; // nullの対策
        tmp.unit_id = 121;
        tmp.from_level = 1;
        tmp.to_level = 1;
        tmp.from_experience = 0;
        tmp.to_experience = 10;

        result.unit_status.Add(tmp);

        tmp = new RespUnitStatus();
        tmp.unique_unit_id = 3; // nullの対策
        tmp.unit_id = 151;
        tmp.from_level = 1;
        tmp.to_level = 1;
        tmp.from_experience = 0;
        tmp.to_experience = 10;

        result.unit_status.Add(tmp);

        result.give_gold = 14;
        result.give_experience = 10;

        result.user_status.from_level = 1;
        result.user_status.to_level = 1;
        // The value 14 is the base that the second battle doubles to 28, as its own comment notes.
        result.user_status.sz = 14;

        RespResultDropItem tmp2 = new RespResultDropItem();
        // Drop of two of item 6/1. The callback adds the same type, id and count to the item box,
        // so the result screen and the stored inventory agree.
        tmp2.unique_ids = "0"; // アイテムがユニークの場合 設定が必要。
        tmp2.item_type = 6;
        tmp2.item_id = 1;
        tmp2.item_count = 2;
        tmp2.is_new = 1;
        tmp2.is_unique = 0;

        result.drop_item.Add(tmp2);

        // Stored on the game data manager, where the result screen reads it.
        SingletonMonoBehaviour<GameDataManager>.Instance.battleResultData = result;
        BattleSceneManager.Instance.battleResultCallback = () =>
        {
            GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

            // Inventory is updated here, at the end of the battle, rather than when the drop is
            // built.
            gdm.itemBox.AddItem(6, 1, 2);

            gdm.itemFormation.UpdateFormationItemList();

            // Slot 0 is emptied in both the battle and the saved formation after the list is
            // refreshed, so the next screen starts with no item set in that slot.
            gdm.itemFormation.battleFormation[0].uniqueId = 0;
            gdm.itemFormation.battleFormation[0].itemId = 0;
            gdm.itemFormation.battleFormation[0].count = 0;

            gdm.itemFormation.formation[0].uniqueId = 0;
            gdm.itemFormation.formation[0].itemId = 0;
            gdm.itemFormation.formation[0].count = 0;

            SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialBattle1);
            // The tutorial stage is set before Save so that the saved data already points at the
            // formation step, and the result scene loads only after both.
            SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.Formation;
            SingletonMonoBehaviour<GameDataManager>.Instance.Save();

            tm.SetBattle1ClearData();
            SceneControl.Load(SceneType.BattleResult, true);
        };
    }

    /// <summary>
    /// Turning a button off tints its image to half brightness (0.5 on each color channel) and
    /// stops its color tween. Turning it on restores full color and the tween. The item and guard
    /// helpers below follow the same pattern.
    /// </summary>
    private void ActiveSkillBtn(bool flag)
    {
        UIButton btn = tm.GetObjComponent<UIButton>("SkillButton");
        btn.enabled = flag;

        UISprite sprite = tm.GetObjComponent<UISprite>("imgSkillBtn");
        float col = flag ? 1.0f : 0.5f;
        sprite.color = new UnityEngine.Color(col, col, col, 1.0f);

        TweenColor tween = tm.GetObjComponent<TweenColor>("imgSkillBtn");
        tween.enabled = flag;
    }

    private void ActiveItemBtn(bool flag)
    {
        UIButton btn = tm.GetObjComponent<UIButton>("ItemButton");
        btn.enabled = flag;

        UISprite sprite = tm.GetObjComponent<UISprite>("imgItemBtn");
        float col = flag ? 1.0f : 0.5f;
        sprite.color = new UnityEngine.Color(col, col, col, 1.0f);

        TweenColor tween = tm.GetObjComponent<TweenColor>("imgItemBtn");
        tween.enabled = flag;
    }

    private void ActiveGuardBtn(bool flag)
    {
        UIButton btn = tm.GetObjComponent<UIButton>("GuardButton");
        btn.enabled = flag;

        UISprite sprite = tm.GetObjComponent<UISprite>("imgGuardBtn");
        float col = flag ? 1.0f : 0.5f;
        sprite.color = new UnityEngine.Color(col, col, col, 1.0f);

        TweenColor tween = tm.GetObjComponent<TweenColor>("imgGuardBtn");
        tween.enabled = flag;
    }
}
