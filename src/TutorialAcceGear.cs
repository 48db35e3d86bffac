/*
 * Runs the accessory gear tutorial as a step machine advanced by repeated Processing calls once
 * the cut-in end callback sets isPlay. Most steps show a dialog and only set up the mask and
 * highlight once it is dismissed; the highlighted object's tap then picks the next step and a
 * call-count wait. Touch input is switched off through TouchUtil for the whole run and restored at
 * the end. At the last dialog it applies a fixed sphere-learning result to GameDataManager, saves
 * the next tutorial stage and loads the item menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialAcceGear
{
    /// <summary>待機案件.</summary>
    private const int WaitCase = 99; 

    /// <summary>チュートリアル管理.</summary>
    private TutorialManager tm;

    /// <summary>チュートリアル文.</summary>
    private List<TutorialText.Param> textList;

    /// <summary>進捗.</summary>
    private int progress = 0;

    /// <summary>ウエイト.</summary>
    private float wait = 0f;

    /// <summary>
    /// Set only by the cut-in end callback; until then Processing returns at once.
    /// </summary>
    private bool isPlay;

    /// <summary>初期化.</summary>
    public TutorialAcceGear()
    {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
    }

    /// <summary>初期化.</summary>
    public TutorialAcceGear( List<TutorialText.Param> _list )
    {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
        textList = _list;

        //カットインをバトルプレイ用に書き換え
        //　※MissionのtutorialParamは再生後は使わない（戻す処理が無いので）
        CRTControll crt = tm.GetObjComponent<CRTControll>("CRTRoot");
        // Assigning endCallback replaces the cut-in's existing callback, so this tutorial starts
        // only after the cut-in finishes.
        crt.endCallback = () =>
        {
            isPlay = true;
        };
    }

    /// <summary>進行.</summary>
    public void Processing()
    {
        if(!isPlay)
        {
            return;
        }

        switch(progress)
        {
        case 0:
            // Stays on until the final dialog in step 6 is dismissed.
            TouchUtil.isTouchOff = true;
            tm.DialogEnable(false);
            tm.SetDialogMessage(textList[0], ()=>
            {
                progress = 1;
            }, new Vector2(0.0f, 300.0f), DialogMessage.Size.Normal);
            progress = WaitCase;
            break;
        case 1:
            tm.SetDialogMessage(textList[1], ()=>
            {
                // The highlight is created inside the dialog callback, so the menu button becomes
                // the target only after the text is dismissed.
                tm.ChangeMaskColor(TutorialManager.MaskType.Black);

                System.Action act = () =>
                {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                    tm.CommonHide();
                    tm.DialogEnable(false);
                    progress = 2;
                    // Counted down by Wait, which lets step 2 through on the tenth call after the
                    // tap.
                    wait = 10.0f;
                };
                tm.PickUpGameObject("AcceMenuButton (1)", act);
                tm.SetArrowTouch(-156.0f, -170.0f);   
            }, new Vector2(0.0f, 300.0f), DialogMessage.Size.Normal);
            progress = WaitCase;
            break;
        case 2:
            if(Wait())
            {
                return;
            }
            tm.SetDialogMessage(textList[2], ()=>
            {
                tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                System.Action act = () =>
                {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                    tm.CommonHide();
                    progress = 3;
                    wait = 5.0f;
                };
                tm.PickUpGameObject("acceListItem(Clone): 0x0", act);
                tm.SetArrow(new Vector3(-254.0f, 278.0f, 0.0f));
                tm.SetTouchObj(new Vector3(-246.0f, 330.0f, 0.0f));
            }, new Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
            progress = WaitCase;
            break;
        case 3:
            if(Wait())
            {
                return;
            }
            tm.SetDialogMessage(textList[3], ()=>
            {
                tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                System.Action act = () =>
                {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                    tm.DialogEnable(false);
                    tm.CommonHide();
                    progress = 4;
                    wait = 5.0f;
                };
                tm.PickUpGameObject("btnGear(nomalButton)", act);
                tm.SetArrow(new Vector3(179.0f, 94.0f, 0.0f));
                tm.SetTouchObj(new Vector3(179.0f, 154.0f, 0.0f));
            }, new Vector2(0.0f, 400.0f), DialogMessage.Size.Normal);
            progress = WaitCase;
            break;
        case 4:
            // The scene check comes before Wait, so the five-call wait left by step 3 is only
            // spent once the skill board scene is current.
            if(SceneControl.NowScene != SceneType.AccessorySkillBoard)
            {
                return;
            }
            if(Wait())
            {
                return;
            }
            AccessorySkillBoardSceneState accessoryScene = tm.GetObjComponent<AccessorySkillBoardSceneState>( "SceneState" );
            // Camera movement on the skill board is turned off here, and nothing in this class
            // turns it back on.
            accessoryScene.isInvalidCamMove = true;

            tm.SetDialogMessage(textList[4], ()=>
            {
                tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                System.Action act = () =>
                {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                    // Tapping Sphere_1 only arms the learn window's callback; progress stays
                    // parked until that window's learn button is tapped.
                    GetSphereLearnWindow();
                    tm.DialogEnable(false);
                    tm.CommonHide();
                };
                tm.PickUpGameObject("Sphere_1", act);
                tm.SetArrow(new Vector3(0.0f, 80.0f, 0.0f));
                tm.SetTouchObj(new Vector3(0.0f, 140.0f, 0.0f));
            }, new Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
            progress = WaitCase;
            break;
        // Reached from the learn button tap set up in GetSphereLearnWindow.
        case 5:
            tm.SetDialogMessage(textList[5], ()=>
            {
                progress = 6;
            }, new Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
            progress = WaitCase;
            break;
        case 6:
            tm.SetDialogMessage(textList[6], ()=>
            {
                tm.CommonHide();
                tm.DialogEnable(false);

                // The fixed result is applied to the shared data before Save and the scene load.
                CrateResultData();
                wait = 5.0f;
                // No case handles 7, so Processing stays idle from here while the item menu loads.
                progress = 7;
                TouchUtil.isTouchOff = false;
                SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.AcceAwake;
                SingletonMonoBehaviour<GameDataManager>.Instance.Save();
                SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(false, false);
                SceneControl.callback = null;
                tm.SetUiRoot( true );
                SceneControl.Load(SceneType.ItemMenu, true);
            }, new Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
            progress = WaitCase;
            break;
        }
    }

    /// <summary>待機.</summary>
    private bool Wait()
    {
        // Decrements first, then reports whether to keep waiting. With wait 5 it returns true four
        // times and false on the fifth call; at zero or below it keeps returning false.
        wait--;
        return wait > 0.0f ;
    }

    /// <summary>習得ウインドウ.</summary>
    private void GetSphereLearnWindow()
    {
        // Sets the learn window's inCallback. When that callback runs, the mask darkens and the
        // learn button is highlighted; tapping it sets step 5.
        AccessorySkillBoardSceneState accessoryScene = tm.GetObjComponent<AccessorySkillBoardSceneState>("SceneState");
        accessoryScene.learnWindow.inCallback = () =>
        {
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            System.Action act = () =>
            {
                tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                tm.DialogEnable(false);
                tm.CommonHide();
                progress = 5;
            };
            tm.PickUpGameObject("LearningBtn (1)", act);
            tm.SetArrow(new Vector3(-170.0f, -428.0f, 0.0f));
            tm.SetTouchObj(new Vector3(-170.0f, -378.0f, 0.0f));
        };
    }

    private void CrateResultData()
    {
        // Builds a sphere-learning response from fixed comma-separated strings and applies it to
        // the shared data. The sphere string goes to the sphere data, the ability string to the
        // mastered skills, and DecreaseItem(9, 1, 1) is called on the item box.
        ResSphereAcce res = new ResSphereAcce();
        res.status = 0;
        res.item_box = "9,3074009847,9,1,0";
        res.learn_accessory_ability = "1,1,3,11";
        res.sphere = "1,3074009847,1,1,10,1,265";

        SingletonMonoBehaviour<GameDataManager>.Instance.accessorySphereData.UpdateSphereData(res.sphere);
        SingletonMonoBehaviour<GameDataManager>.Instance.masteredAcceSkill.AddData(res.learn_accessory_ability);
        SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.DecreaseItem(9, 1, 1);
    }
}
