/*
 * Runs the alchemy tutorial as a step machine advanced by repeated Processing calls. Unlike the
 * cut-in based tutorials, it starts at once when a text list is given. Steps show dialogs,
 * highlight a list item and buttons, and count waits in calls. After the OK tap it closes the
 * alchemy result window, runs the scene state's tutorial alchemy and shows a completion dialog
 * built from a prefab; that dialog's callback resumes the flow. The final tap records an adjust
 * event, sets the next tutorial stage, adds an item and saves.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialAlchemy
{
    /// <summary>待機案件.</summary>
    private const int WaitNum = 99; 

    /// <summary>チュートリアル管理.</summary>
    private TutorialManager tm;

    /// <summary>チュートリアル文.</summary>
    private List<TutorialText.Param> textList;

    /// <summary>進捗.</summary>
    private int progress = 0;

    /// <summary>ウエイト.</summary>
    private int wait = 0;

    /// <summary>初期化.</summary>
    public TutorialAlchemy()
    {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
    }

    /// <summary>初期化.</summary>
    public TutorialAlchemy( List<TutorialText.Param> _list )
    {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
        textList = _list;
    }

    /// <summary>進行.</summary>
    public void Processing()
    {
        // Returns when the list is null, as it is after the parameterless constructor.
        if(textList == null)
        {
            return;
        }
        switch(progress)
        {
        case 0:
            tm.SetDialogMessage(textList[0], ()=>
            {
                progress = 1;
            }, new Vector2(0.0f, 0.0f), DialogMessage.Size.Normal);
            progress = WaitNum;
            break;
        case 1:
            tm.SetDialogMessage(textList[1], ()=>
            {
                tm.DialogEnable(false);
                progress = 2;
            }, new Vector2(0.0f, 0.0f), DialogMessage.Size.Normal);
            progress = WaitNum;
            break;
        case 2:
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            tm.SetArrowTouch(0.0f, 300.0f);
            // Drag scrolling on the first list item is turned off before that item is highlighted.
            FreeDragScrollView tr = tm.GetObjComponent<FreeDragScrollView>("listItem(Clone): 0");
            tr.enabled = false;
            System.Action act = () =>
            {
                tm.CommonHide();
                // Goes straight to step 4 with a 20-call wait.
                progress = 4;
                wait = 20;
            };
            tm.PickUpGameObject("listItem(Clone): 0", act);
            progress = WaitNum;
            break;
        case 3:
            wait--;
            if(wait > 0)
            {
                break;
            }
            act = () =>
            {
                tm.CommonHide();
                progress = 4;
            };
            tm.PickUpGameObject("RightBtn(nomalButton)", act);
            tm.SetArrowTouch(206f, -210f);
            progress = WaitNum;
            break;
        case 4:
            // The decrement comes before the check: with wait 20, the step breaks on nineteen
            // calls and continues on the twentieth.
            wait--;
            if(wait > 0)
            {
                break;
            }
            System.Action okBtn = () =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
                tm.CommonHide();
                progress = 5;


				// The result window is closed after progress is set to 5, so AlchemyExec runs on
				// the next call.
				AlchemySceneState aScene = tm.GetObjComponent<AlchemySceneState>( "SceneState" );
				aScene.CloseAlchemyResultWindow();
            };
            tm.PickUpGameObject("OkBtn(nomalButton)", okBtn, true);
            tm.SetArrowTouch(108f, -374f);
            progress = WaitNum;
            break;
        case 5:
            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
            tm.DialogEnable(false);
            // Parked here; only the completion dialog's callback moves progress on to 6.
            AlchemyExec();
            progress = WaitNum;
            break;
        case 6:
            tm.SetDialogMessage(textList[2], ()=>
            {
                progress = 7;
            }, new Vector2(0.0f, 0.0f), DialogMessage.Size.Normal);
            progress = WaitNum;
            break;
        case 7:
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            tm.SetDialogMessage(textList[3], ()=>
            {
                //何もしない
            }, new Vector2(0.0f, 0.0f), DialogMessage.Size.Normal);
            System.Action act2 = () =>
            {
                tm.DialogEnable(false);
                tm.CommonHide();
                progress = 8;
                wait = 10;
            };
            tm.PickUpGameObject("imgBtn", act2);

            tm.SetArrowTouchLeft(-175, -447);
            progress = WaitNum;
            break;
        case 8:
            // With wait 10, this sets step 9 on the tenth call, and step 9 runs on the following
            // call.
            wait--;
            if(wait <= 0)
            {
                progress = 9;
            }
            break;
        case 9:
            //チュートリアル終了
            tm.PickUpGameObject("button2", ()=>
            {
                tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                // The handler records the adjust token, moves the stage to UnitUp, adds an item
                // and saves. No scene is loaded here.
                SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialAlchemy);
                SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.UnitUp;

                //以前は必ず1体の耐久回復出来るアイテムを配布していたけど初回のみに
                SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.AddItem(6, 1, 1);

                SingletonMonoBehaviour<GameDataManager>.Instance.Save();
                tm.DialogEnable(false);
                tm.CommonHide();
                tm.SetUiRoot(true);
            }, false);
            tm.SetArrowTouch(-160f, -425f);
            progress = WaitNum;
            break;
        }
    }

    private void AlchemyExec()
    {
        // Has the scene state run its tutorial alchemy, then builds the item data for type 6, id
        // 1, which the completion dialog shows.
        AlchemySceneState aScene = tm.GetObjComponent<AlchemySceneState>( "SceneState" );
        aScene.AlchemyTutorial();

        int alchemyType = 6;
        int itemId = 1;
        int count = 1;
        AlchemyItemData alchemyItem = new AlchemyItemData();
        alchemyItem.name = "キュアエイド";
        alchemyItem.item_id = itemId;
        alchemyItem.item_type = alchemyType;

        Debug.Log("-- AlchemyExec");
        // Loads and instantiates the completion dialog prefab from Resources; the as cast yields
        // null if the loaded object is not a GameObject.
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("Dialog/DialogAlchemyComplete"), Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;
        var alchemyCompleteDialog = obj.GetComponent<AlchemyCompleteDialog>();
        // This callback is the only route from step 5 to step 6.
        alchemyCompleteDialog.callback = () =>
        {
            Debug.Log("+++ to 6");
            progress = 6;
        };

        // The dialog gets its item and count before it is activated.
        alchemyCompleteDialog.Set(alchemyItem, count);
        obj.SetActive(true);
    }
}
