/*
 * Runs the arena introduction. Two dialogs are shown over a black mask while the arena button is
 * highlighted with its collider off, so it cannot be pressed. After the second dialog the mask is
 * cleared and the arena tutorial status is sent through the manager. Once that completes, the
 * highlighted object is returned, the button is enabled again and the tutorial manager is
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialArena : MonoBehaviour
{
    /// <summary>チュートリアル管理.</summary>
    private TutorialManager tm;

    /// <summary>チュートリアル文.</summary>
    private List<TutorialText.Param> textList;

    /// <summary>進捗.</summary>
    private int progress = 0;

    //解除が必要なボタンステータス処理（本来は全てのタイプに対応させないといけない
    private UIButton targetBtn;
    private List<EventDelegate> btnAction;

    /// <summary>初期化.</summary>
    public TutorialArena()
    {
        // Leaves textList null, so Processing returns at once.
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
    }

    /// <summary>初期化.</summary>
    public TutorialArena(List<TutorialText.Param> _list )
    {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
        textList = _list;
    }

    /// <summary>進行.</summary>
    public void Processing()
    {
        if(textList == null)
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
                    progress = 1;
                }, new Vector2(0.0f, 400.0f), DialogMessage.Size.Normal);

                // Highlighted with no tap action; only the dialog callback advances to step 1.
                tm.PickUpGameObject("ButtonArena");

                // Looked up by name after the highlight; its collider is then disabled so the
                // button cannot be pressed during the dialogs.
                GameObject arenaBtn = GameObject.Find("ButtonArena");
                targetBtn = arenaBtn.GetComponent<UIButton>();

                DisableBtn();
                progress = 99;
                break;
            case 1:
                tm.SetDialogMessage(textList[1], ()=>
                {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);

                    // Runs only after the status call completes. It returns the picked-up object,
                    // restores the button and finally destroys the manager, ending the tutorial.
                    tm.ConnectTutorialStatus(TutorialStatusType.arena, ()=>{
                        tm.ReturnPickUpGameObject();
                        ActiveBtn();
                        SingletonMonoBehaviour<TutorialManager>.Instance.Destroy();
                    } );
                }, new Vector2(0.0f, 400.0f), DialogMessage.Size.Normal);
                progress = 99;
                break;
        }
    }

    /// <summary>ボタン無効処理</summary>
    private void DisableBtn()
    {
        // Resets the visual state to Normal and turns the collider off, so the button neither
        // looks pressed nor receives touches.
        targetBtn.state = UIButtonColor.State.Normal;
        BoxCollider collider = targetBtn.gameObject.GetComponent<BoxCollider>();
        collider.enabled = false;
    }

    /// <summary>ボタン有効処理</summary>
    private void ActiveBtn()
    {
        // Turns the collider back on first, then resets the state to Normal so the button does not
        // keep a stale look.
        BoxCollider collider = targetBtn.gameObject.GetComponent<BoxCollider>();
        collider.enabled = true;

        targetBtn.state = UIButtonColor.State.Normal;
    }
}
