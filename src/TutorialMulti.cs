/*
 * Introduces the multiplayer button in two dialogs and keeps the button's collider off until the
 * second one is done. Case 0 highlights ButtonMulti and disables it through DisableBtn. Case 1's
 * dialog callback reports the multi status to TutorialManager. That call's completion callback
 * restores the highlight and the button, then either starts the Arena stage or destroys the
 * tutorial manager, depending on arena state.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialMulti : MonoBehaviour {
    private TutorialManager tm;
    private List<TutorialText.Param> textList;
    private int progress;
    /// <summary>
    /// Found in case 0 and reused by ActiveBtn in case 1, so step 0 has to run first.
    /// </summary>
    UIButton targetBtn;
    List<EventDelegate> btnAction;

    public TutorialMulti() {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
    }

    /// <summary>
    /// テキスト読み込みのコンストラクタ
    /// </summary>
    /// <param name="_list">List list.</param>
    public TutorialMulti(List<TutorialText.Param> _list) {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
        textList = _list;
    }

    /// <summary>
    /// チュートリアル処理
    /// </summary>
    public void Processing() {
        if (textList == null) {
            return;
        }

        switch (progress) {
        case 0:
            tm.DialogEnable(false);
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            //steep30
            tm.SetDialogMessage(
                textList[0],
                () => {
                    progress = 1;
                }, new Vector2(0, 400), DialogMessage.Size.Normal
            );
            tm.PickUpGameObject(
                "ButtonMulti",
                null,
                false
            );
            GameObject tapO = GameObject.Find("ButtonMulti");
            targetBtn = tapO.GetComponent<UIButton>();
            DisableBtn();
            // There is no case 99 here, so the switch does nothing until the dialog callback sets
            // step 1.
            progress = 99;
            break;

        case 1:
            tm.SetDialogMessage(
                textList[1],
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
                    tm.ConnectTutorialStatus(TutorialStatusType.multi, () => {
                        tm.ReturnPickUpGameObject();
                        ActiveBtn();
                        //------分岐update------
                        if (!SingletonMonoBehaviour<GameDataManager>.Instance.isArenaOpen && SingletonMonoBehaviour<MasterDataManager>.Instance.IsArenaRelease()) {
                            SingletonMonoBehaviour<TutorialManager>.Instance.Initialize(TutorialProgress.Arena);
                        }
                        else {
                            SingletonMonoBehaviour<TutorialManager>.Instance.Destroy();
                        }
                    });
                }, new Vector2(0, 400), DialogMessage.Size.Normal
            );
            progress = 99;
            break;
        }
    }

    /// <summary>
    /// Resets the visual state to Normal first, then disables the collider so the button takes no
    /// touch.
    /// </summary>
    private void DisableBtn() {
        //ボタン状態を戻してから制限
        targetBtn.state = UIButtonColor.State.Normal;
        BoxCollider bcol = targetBtn.gameObject.GetComponent<BoxCollider>();
        bcol.enabled = false;
    }

    /// <summary>
    /// Reverses DisableBtn: the collider is turned back on, then the state is reset to Normal.
    /// </summary>
    private void ActiveBtn() {
        BoxCollider bcol = targetBtn.gameObject.GetComponent<BoxCollider>();
        bcol.enabled = true;
        targetBtn.state = UIButtonColor.State.Normal;
    }
}
