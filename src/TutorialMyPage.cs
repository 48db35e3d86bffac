/*
 * Runs the my-page part of the tutorial as a short step machine advanced by repeated Processing
 * calls. The first dialog's callback jumps straight to step 2. Step 2 shows a second dialog and
 * highlights button3 at the same time, and the button3 callback saves TutorialProgress.ItemMenu.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialMyPage {
    private TutorialManager tm;
    private List<TutorialText.Param> textList;
    private int progress;

    public TutorialMyPage() {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
    }

    /// <summary>
    /// テキスト読み込みのコンストラクタ
    /// </summary>
    /// <param name="_list">List list.</param>
    public TutorialMyPage(List<TutorialText.Param> _list) {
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
            //steep22
            tm.SetDialogMessage(
                textList[0],
                () => {
                    // Skips case 1, which does nothing.
                    progress = 2;
                }, new Vector2(0, 400), DialogMessage.Size.Normal
            );
            // Parked at 99 so the dialog is set up only once.
            progress = 99;
            break;

        case 1:
            //steep22.5
            break;

        case 2:
            tm.ChangeMaskColor(TutorialManager.MaskType.Black);
            // Empty callback: this dialog does not drive the flow, and only the button3 highlight
            // registered below moves the tutorial on.
            tm.SetDialogMessage(
                textList[1],
                () => {
                }, new Vector2(0, 400), DialogMessage.Size.Normal
            );
            //steep23
            tm.PickUpGameObject(
                "button3",
                () => {
                    tm.ChangeMaskColor(TutorialManager.MaskType.Clear);

                    SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialMypage);
                    SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.ItemMenu;
                    SingletonMonoBehaviour<GameDataManager>.Instance.Save();
                    tm.DialogEnable(false);
                    tm.CommonHide();
                    tm.SetUiRoot(true);
                },
                false);
            tm.SetArrow(new Vector3(-54, -433, 0));
            tm.SetTouchObj(new Vector3(-52, -378, 0));
            progress = 99;
            break;

        case 99:
            break;
        }
    }
}
