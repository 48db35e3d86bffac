/*
 * Runs the accessory strengthening tutorial as a step machine advanced by repeated Processing
 * calls. It starts once a text list exists and the cut-in end callback sets isPlay. Steps
 * highlight the menu, an accessory, a material and the OK and strengthen buttons, and count waits
 * in calls. The strengthen tap builds a level 1 to 5 upgrade log for the selected accessory and
 * loads the effect scene. After the strengthening scene returns, accessory 2 is removed and
 * accessory 1 is set to level 5. Tapping back then saves the next tutorial stage and loads the
 * item menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialAcceStrength
{
    /// <summary>待機案件.</summary>
    private const int WaitNum = 99; 

    /// <summary>
    /// Cached GameDataManager, read for the selected accessory and written with the upgrade
    /// response.
    /// </summary>
    private GameDataManager gdm;

    /// <summary>TutorialManagerX.</summary>
    private TutorialManager tm;

    private List<TutorialText.Param> textList;

    private int progress = 0;

    /// <summary>
    /// Calls to skip in a waiting step: wait 10 returns ten times and lets the step run on the
    /// eleventh call.
    /// </summary>
    private int wait;

    private bool isPlay;

    /// <summary>
    /// Leaves textList null, so Processing returns at its first check.
    /// </summary>
    public TutorialAcceStrength()
    {
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
    }

    /// <summary>
    /// 演出カットイン終了時処理 
    /// </summary>
    public TutorialAcceStrength( List<TutorialText.Param> _list )
    {
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
        textList = _list;

        //カットインをバトルプレイ用に書き換え
        //　※MissionのtutorialParamは再生後は使わない（戻す処理が無いので）
        CRTControll crt = tm.GetObjComponent<CRTControll>("CRTRoot");
        crt.endCallback = () =>
        {
            isPlay = true;
        };
    }

    public void Processing()
    {
        // Returns before anything else when the list is null, as it is after the parameterless
        // constructor.
        if(textList == null)
        {
            return;
        }

        if(!isPlay)
        {
            return;
        }

        switch(progress)
        {
        case 0:
            tm.DialogEnable(false);
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);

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
            // The tap hides the highlight and schedules step 1 after a ten-call wait.
            tm.PickUpGameObject("AcceMenuButton (2)", act);
            tm.SetArrow(new Vector3(156.0f, -172.0f, 0.0f));
            tm.SetTouchObj(new Vector3(156.0f, -118.0f, 0.0f));
            progress = WaitNum;
            break;
        case 1:
            if(wait > 0)
            {
                wait--;
                return;
            }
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
            progress = WaitNum;
            break;
        case 2:
            if(wait > 0)
            {
                wait--;
                return;
            }
            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);

            tm.SetDialogMessage(textList[2], ()=>
            {
                //何もしない
            }, new Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
            
            act = () =>
            {
                tm.CommonHide();
                progress = 3;
                wait = 10;
            };
            // Tapping the material button moves to step 3 after a ten-call wait.
            tm.PickUpGameObject("materialBtn1", act);

            tm.SetArrow(new Vector3(-254.0f, -20.0f, 0.0f));
            tm.SetTouchObj(new Vector3(-250.0f, 36.0f, 0.0f));
            progress = WaitNum;
            break;
        case 3:
            if(wait > 0)
            {
                wait--;
                return;
            }
            AccessoryExpMaterialSelectSceneState scene = tm.GetObjComponent<AccessoryExpMaterialSelectSceneState>("SceneState");
            // isNoUpdateCell is set on the material select scene state before the first list item
            // is highlighted again.
            scene.isNoUpdateCell = true;

            tm.ChangeMaskColor(TutorialManager.MaskType.Black);

            tm.SetDialogMessage(textList[3], ()=>
            {
                //何もしない
            }, new Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);

            act = () =>
            {
                tm.CommonHide();
                tm.DialogEnable(false);
                progress = 4;
            };
            tm.PickUpGameObject("acceListItem(Clone): 0x0", act);

            tm.SetArrow(new Vector3(-254.0f, 278.0f, 0.0f));
            tm.SetTouchObj(new Vector3(-246.0f, 330.0f, 0.0f));
            progress = WaitNum;
            break;
        case 4:
            // No dialog at this step; only the highlight and the arrow and touch marker at (247,
            // -262) point at the OK button.
            tm.PickUpGameObject("OkBtn(nomalButton)", ()=>
            {
                tm.CommonHide();
                progress = 5;
                wait = 5;
            }, false);
            tm.SetArrowTouch(247.0f, -262.0f);
            progress = WaitNum;
            break;
        case 5:
            if(wait > 0)
            {
                wait--;
                return;
            }
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);

            tm.SetDialogMessage(textList[4], ()=>
            {
                //何もしない
            }, new Vector2(0.0f, 300.0f), DialogMessage.Size.Normal);

            act = () =>
            {
                tm.CommonHide();
                tm.DialogEnable(false);
                progress = 6;
            };
            tm.PickUpGameObject("StrengthButton(nomalButton)", act, true);
            tm.SetArrow(new Vector3(115.0f, -256.0f, 0.0f));
            tm.SetTouchObj(new Vector3(115.0f, -198.0f, 0.0f));
            progress = WaitNum;
            break;
        // Does not park progress: AcceStrengthExec sets progress 7 and a ten-call wait during this
        // same call.
        case 6:
            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
            AcceStrengthExec();
            break;
        case 7:
            if(wait > 0)
            {
                wait--;
                return;
            }
            // The wait is spent first; after it, the step keeps returning until the strengthening
            // scene is current again.
            if(SceneControl.NowScene != SceneType.AccessoryStrengthening)
            {
                return;
            }
            ResulStrAcceData();
            tm.SetUiRoot(true);

            // Waits ten more calls before the result dialog in step 8.
            wait = 10;
            progress = 8;
            break;
        case 8:
            //強化結果に戻った後再生開始
            if(wait > 0)
            {
                wait--;
                return;
            }
            tm.MaskEnable(true);
            //結果
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            tm.SetDialogMessage(textList[5], ()=>
            {
                //何もしない
            }, new Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
            tm.PickUpGameObject("backButton", ()=>
            {
                tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                // The next tutorial stage is saved before the item menu loads.
                SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.AcceEvo;
                SingletonMonoBehaviour<GameDataManager>.Instance.Save();
                tm.CommonHide();
                tm.DialogEnable(false);
                tm.SetUiRoot( true );
                SceneControl.Load(SceneType.ItemMenu, true);
            }, true);
            tm.SetArrowTouchLeft(-162f, 344f);
            progress = WaitNum;
            break;
        }
    }

    /// <summary>アクセ強化実行処理.</summary>
    void AcceStrengthExec()
    {
        // Builds an upgrade log for the selected accessory: level 1 to 5, a 3.0 bonus scale,
        // experience from MathTotalExp(5) and trust from 0 to 5. It stores the log as the upgrade
        // response, selects strengthen type 1 and loads the effect scene; no request is made here.
        AccessoryData acce = gdm.SelectAcce;
        ResUpgradeAccessory res = new ResUpgradeAccessory();
        res.log = new ResUpgradeAccessory.Log();

        //ログ情報
        res.log.unique_accessory_id = acce.uniqueId;
        res.log.accessory_id        = acce.accessoryId;
        res.log.from_level          = 1;
        res.log.to_level            = 5;
        res.log.bonus_scale         = 3.0f;
        res.log.to_experience       = acce.MathTotalExp(5);
        res.log.to_trust_per        = 5.0f;
        res.log.from_trust_per      = 0.0f;

        gdm.upgradeAcceResponse = res;

        gdm.selectStrengthType = 1;
        
        // Step 7 then waits ten calls and for the strengthening scene before continuing.
        SceneControl.Load(SceneType.StrengtheningEffect, true);
        tm.MaskEnable(false);
        wait = 10;
        progress = 7;
    }

    /// <summary>レベルアップ強化体の状態を整理.</summary>
    void ResulStrAcceData()
    {
        //リィンフォース・あいの方に強化をこなったことにする
        gdm.userAccessory.RemoveData(2);

        // After accessory 2 is removed from the user list, accessory 1 becomes the selection. It
        // is set to level 5 with MathTotalExp(5) and trust 5.0, the same values as the log from
        // AcceStrengthExec.
        gdm.SelectAcce = gdm.userAccessory.GetAccessoryData(1);
        gdm.SelectAcce.UpdateStatus(5, gdm.SelectAcce.MathTotalExp(5), 5.0f);
    }
}
