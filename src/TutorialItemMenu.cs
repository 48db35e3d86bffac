/*
 * Presents the item-menu part of the tutorial as a three-dialog step machine advanced by repeated
 * Processing calls. It stays idle until textList is set and the CRTRoot end callback has set
 * isPlay. After that, each dialog's callback moves progress on, with WaitNum parking it in
 * between. The final highlight of the item menu button saves TutorialProgress.Alchemy.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialItemMenu {
    private TutorialManager tm;
    /// <summary>
    /// Dialog texts; entries 0 through 2 are read.
    /// </summary>
    private List<TutorialText.Param> textList;
    private int progress;
    /// <summary>
    /// Parking step; case 99 does nothing.
    /// </summary>
    private const int WaitNum = 99;
    private bool isPlay;

    public TutorialItemMenu() {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
    }

    /// <summary>
    /// テキスト読み込みのコンストラクタ
    /// </summary>
    /// <param name="_list">List list.</param>
    public TutorialItemMenu(List<TutorialText.Param> _list) {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
        textList = _list;
        CRTControll buff = tm.GetObjComponent<CRTControll>("CRTRoot");
        buff.endCallback = () => {
            isPlay = true;
        };
    }

    /// <summary>
    /// チュートリアル処理
    /// </summary>
    public void Processing() {
        // The parameterless constructor leaves textList null, so an instance built with it never
        // runs a step.
        if (textList == null) {
            return;
        }
        if (!isPlay) {
            return;
        }

        switch (progress) {
        case 0:
            //steep26
            tm.DialogEnable(false);
            tm.SetDialogMessage(
                textList[0],
                () => {
                    progress = 1;
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitNum;
            break;

        case 1:
            tm.SetDialogMessage(
                textList[1],
                () => {
                    progress = 2;
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitNum;
            break;

        case 2:
            //steep27
            tm.SetDialogMessage(
                textList[2],
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                    tm.PickUpGameObject(
                        "ItemMenuButton (4)",
                        () => {
                            tm.ChangeMaskColor(TutorialManager.MaskType.Clear);

                            // Alchemy is set and saved inside the button callback, and no later
                            // step follows because progress stays at WaitNum.
                            SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialItemMenu);
                            SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.Alchemy;
                            SingletonMonoBehaviour<GameDataManager>.Instance.Save();
                            tm.DialogEnable(false);
                            tm.CommonHide();
                            tm.SetUiRoot(true);
                        },
                    false);
                    tm.SetArrow(new Vector3(156, -42, 0));
                    tm.SetTouchObj(new Vector3(156, 7, 0));
                }, new Vector2(0, -400), DialogMessage.Size.Normal
            );
            progress = WaitNum;
            break;

        case 99:
            break;
        }
    }
}
