/*
 * Runs the accessory evolution tutorial as a step machine that advances through repeated calls to
 * Processing. Nothing happens until the cut-in's end callback sets isPlay. Each step shows a text
 * from textList, highlights one UI object and parks progress on WaitCase. The tap or dialog
 * callback then picks the next step and a call-count wait. An evolution response is built locally
 * at construction and handed to the evolution scene on the evolve tap. Once the result scene is
 * current, accessory 1 is marked evolved and the next tutorial stage is saved.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialAcceEvolution
{
    /// <summary>
    /// Parking value for progress: no case matches 99, so Processing does nothing until a dialog or
    /// tap callback assigns the next step.
    /// </summary>
    private const int WaitCase = 99;

    /// <summary>TutorialManagerX.</summary>
    private TutorialManager tm;

    /// <summary>
    /// Dialog texts by step; indices 0 to 4 are read, so the list needs at least five entries.
    /// </summary>
    private List<TutorialText.Param> textList;

    private int progress = 0;

    /// <summary>
    /// Number of Processing calls to skip before a step runs: a value of 10 makes the step return
    /// ten times and run on the eleventh call.
    /// </summary>
    private int wait;

    /// <summary>
    /// Evolution response built by CreateResEvoAcceData and handed to the scene state in
    /// SetEvolutionButton.
    /// </summary>
    private ResEvoAcce res;

    /// <summary>
    /// Set only by the cut-in end callback, so no step starts while the cut-in is playing.
    /// </summary>
    private bool isPlay;

    /// <summary>
    /// Only fetches the manager; textList, res and the cut-in callback stay unset, so isPlay never
    /// becomes true through this constructor.
    /// </summary>
    public TutorialAcceEvolution()
    {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
    }

    /// <summary>
    /// 演出カットイン終了時処理 
    /// </summary>
    public TutorialAcceEvolution( List<TutorialText.Param> _list )
    {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
        textList = _list;

        //「リィンフォース・あい」を選択時状態を作成
        CreateResEvoAcceData();

        //カットインをバトルプレイ用に書き換え
        //　※MissionのtutorialParamは再生後は使わない（戻す処理が無いので）
        CRTControll crt = tm.GetObjComponent<CRTControll>("CRTRoot");
        // Assigning endCallback replaces any callback the cut-in already had; the tutorial starts
        // only once it fires.
        crt.endCallback = () =>
        {
            isPlay = true;
        };
    }

    public void Processing()
    {
        if(!isPlay)
        {
            return;
        }

        switch(progress)
        {
        case 0:
            tm.DialogEnable(false);
            //黒い壁（メッセージが全部表示される）
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);

            // The dialog's own callback is empty; this step advances only through the tap on the
            // highlighted menu button.
            tm.SetDialogMessage(textList[0], ()=>
            {
                //何もしない
            }, new Vector2(0.0f, 300.0f), DialogMessage.Size.Normal);

            System.Action act = () =>
            {
                tm.CommonHide();
                tm.DialogEnable(false);
                progress = 1;
                wait = 10;
            };
            // The tap hides the highlight and schedules step 1 behind a ten-call wait, so that
            // step runs on the eleventh later call.
            tm.PickUpGameObject("AcceMenuButton (3)", act);

            tm.SetArrow(new Vector3(-156.0f, -268.0f, 0.0f));
            tm.SetTouchObj(new Vector3(-156.0f, -214.0f, 0.0f));
            // Parked after wiring the callbacks so this step is not set up again on the next call.
            progress = WaitCase;
            break;
        case 1:
            if(wait > 0)
            {
                wait--;
                return;
            }
            //黒い壁（メッセージが全部表示される）
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);

            tm.SetDialogMessage(textList[1], ()=>
            {
                //何もしない
            }, new Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);

            act = () =>
            {
                tm.CommonHide();
                progress = 2;
                wait = 5;
            };
            tm.PickUpGameObject("acceListItem(Clone): 0x0", act);

            tm.SetArrow(new Vector3(-254.0f, 278.0f, 0.0f));
            tm.SetTouchObj(new Vector3(-246.0f, 330.0f, 0.0f));
            progress = WaitCase;
            break;
        case 2:
            if(wait > 0)
            {
                wait--;
                return;
            }
            //黒い壁（メッセージが全部表示される）
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);

            tm.SetDialogMessage(textList[2], ()=>
            {
                tm.CommonHide();
                progress = 3;
            }, new Vector2(0.0f, 400.0f), DialogMessage.Size.Normal);
            // The material button is highlighted with no tap action; here it is the dialog's
            // callback that moves on to step 3.
            tm.PickUpGameObject("materialBtn1", null, true);
            progress = WaitCase;
            break;
        case 3:
            tm.SetDialogMessage(textList[3], ()=>
            {
                //何もしない
            }, new Vector2(0.0f, 400.0f), DialogMessage.Size.Normal);

            act = () =>
            {
                tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                tm.DialogEnable(false);
                tm.CommonHide();
                // The effect scene is loaded from SetEvolutionButton only after the mask is
                // cleared and the dialog and highlight are hidden.
                SetEvolutionButton();
                progress = 4;
            };
            tm.PickUpGameObject("evoButton(nomalButton)", act, true);

            tm.SetArrow(new Vector3(0.0f, -260.0f, 0.0f));
            tm.SetTouchObj(new Vector3(0.0f, -200.0f, 0.0f));
            progress = WaitCase;
            break;
        case 4:
            // Polls on each call until the evolution result scene is current; the effect scene
            // shown in between is left alone.
            if(SceneControl.NowScene != SceneType.EvolutionResult)
            {
                return;
            }
            tm.SetUiRoot(true);
            ResultEvoAcceData();
            tm.MaskEnable(true);
            // Gives the result scene ten calls before the closing dialog appears in step 5.
            wait = 10;
            progress = 5;
            break;
        case 5:
            if(wait > 0)
            {
                wait--;
                return;
            }
            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);

            tm.SetDialogMessage(textList[4], ()=>
            {
                // The next tutorial stage is saved before the item menu loads, recording this
                // tutorial as done.
                SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.AcceGear;
                SingletonMonoBehaviour<GameDataManager>.Instance.Save();
                tm.CommonHide();
                tm.DialogEnable(false);
                tm.SetUiRoot(true);
                SceneControl.Load(SceneType.ItemMenu, true);
            }, new Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
            progress = WaitCase;
            break;
        }
    }

    /// <summary>
    /// リィンフォース・あい選択時の状態を作る
    /// </summary>
    private void CreateResEvoAcceData() 
    {
        // Builds a successful evolution response with fixed values: accessory id 1 at level 1 with
        // evolution_flag 1 and zeroed experience, cost and times. No request is made here.
        res = new ResEvoAcce();
        res.status = 0;
        res.error = new MsgError();
        res.accessory = new ResEvoAcce.ResAcce();
        res.accessory.id                 = 1;
        res.accessory.accessory_id       = 1;
        res.accessory.user_id            = 123456;
        res.accessory.level              = 1;
        res.accessory.experience         = 0;
        res.accessory.evolution_flag     = 1;
        res.accessory.current_trust_cost = 0.0f;
        res.accessory.lock_flag          = 0;
        res.accessory.create_time        = 0;
        res.accessory.update_time        = 0;
    }

    /// <summary>
    /// 進化結果データの整理
    /// </summary>
    private void ResultEvoAcceData()
    {
        // Updates accessory 1 in the shared user data to match the response: its max level becomes
        // 10 and it is flagged as evolved.
        AccessoryData acce = SingletonMonoBehaviour<GameDataManager>.Instance.userAccessory.GetAccessoryData(1);
        acce.maxLv = 10;
        acce.isEvo = true;
    }

    /// <summary>
    /// 進化ボタンの設定
    /// </summary>
    private void SetEvolutionButton()
    {
        // Passes the prepared response to the scene's accessory, calls AddDataEvolution(1) on the
        // sphere data, selects evolution type 1 and loads the effect scene with the mask off. Step
        // 4 then waits for the result scene.
        AccessoryEvolutionSceneState ss = tm.GetObjComponent<AccessoryEvolutionSceneState>("SceneState");
        ss.acce.Evolution(res.accessory);
        //進化素材アイテムの購入数は増やす
        SingletonMonoBehaviour<GameDataManager>.Instance.accessorySphereData.AddDataEvolution(1);
        SingletonMonoBehaviour<GameDataManager>.Instance.selectEvolutionType = 1;
        tm.MaskEnable(false);
        SceneControl.Load(SceneType.EvolutionEffect, true);
    }
}
