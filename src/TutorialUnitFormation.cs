/*
 * Steps the unit-formation tutorial through six stages, one call to Processing at a time, with
 * progress as the state and WaitCase, which matches no case, holding it until a dialog or tap
 * callback advances it. Touch input is turned off from the first stage and restored at the last,
 * where the mask, pointers and dialog are cleared and the naming window is opened. There is no
 * transition gate here; the starting wait alone delays the first stage.
 */
using System.Collections.Generic;

public class TutorialUnitFormation {
	// 待ち
	private const int WaitCase = 99;

	// チュートリアルマネージャー
	private TutorialManager tm;

	// チュートリアルテキストデータ
	private List<TutorialText.Param> textList;

	// 進捗状況
	private int progress;
	
	// レスポンスデータ
	private ResGachaExecute res;

	// ウェイト
	private float wait  = 30f;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TutorialUnitFormation() {
		tm = SingletonMonoBehaviour<TutorialManager>.Instance;
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TutorialUnitFormation(List<TutorialText.Param> _list) {
		tm = SingletonMonoBehaviour<TutorialManager>.Instance;
		textList = _list;

		// セリフを消しておく
		tm.DialogEnable(false);
	}

	/// <summary>
	/// 編成の処理
	/// </summary>
	public void Processing() {
		switch(progress) {
			case 0:
				if(Wait()) {
					return;
				}
				// タップ判定を取らないように
				TouchUtil.isTouchOff = true;

				// セリフ
				tm.SetDialogMessage(textList[0], () => {
					// 背景を暗転しておく
					tm.ChangeMaskColor(TutorialManager.MaskType.Black);
					// 指していくオブジェクトを指定
					tm.PickUpGameObject("Member1-3", null, true);
					// Member1-3 is only highlighted; the tap on btnUnit3 is what moves to step 1.
					tm.PickUpGameObject("btnUnit3", () => {
						tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
						// 非表示
						tm.CommonHide();
						tm.DialogEnable(false);

						progress = 1;
						wait = 10f;
					});
					tm.SetArrow(new UnityEngine.Vector3(185f, 280f, 0f));
					tm.SetTouchObj(new UnityEngine.Vector3(185f, 340f, 0f));
				}, new UnityEngine.Vector2(0f,-200f), DialogMessage.Size.Normal);

				progress = WaitCase;
				break;
			
			// 変更ボタン タッチ
			case 1:
				if(Wait()) {
					return;
				}
				// 背景を暗転しておく
				tm.ChangeMaskColor(TutorialManager.MaskType.Black);
				// 指していくオブジェクトを指定
				tm.PickUpGameObject("BtnChange(nomalButton)", () => {
					tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
					// 非表示
					tm.CommonHide();
					tm.DialogEnable(false);

					progress = 2;
					wait = 40f;
				});
				tm.SetArrowTouch(-240f, -34f);

				progress = WaitCase;
				break;

			case 2:
				if(Wait()) {
					return;
				}
				// 背景を暗転しておく
				tm.ChangeMaskColor(TutorialManager.MaskType.Black);
				// 指していくオブジェクトを指定
				tm.PickUpGameObject("unitListItem(Clone): 3x0", () => {
					tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
					// 非表示
					tm.CommonHide();
					tm.DialogEnable(false);

					progress = 3;
					wait = 10f;
				});
				tm.SetArrowTouch(108f, 300f);

				progress = WaitCase;
				break;

			case 3:
				if(Wait()) {
					return;
				}
				// セリフ
				tm.SetDialogMessage(textList[1], () => {
					progress = 4;
					wait = 10f;
				}, new UnityEngine.Vector2(0f,-200f), DialogMessage.Size.Normal);

				progress = WaitCase;
				break;

			case 4:
				// セリフ
				tm.SetDialogMessage(textList[2], () => {
					progress = 5;
				}, new UnityEngine.Vector2(0f,400f), DialogMessage.Size.Normal);

				progress = WaitCase;
				break;

			// Final step: progress is left at WaitCase, so no further step runs in this class
			// after the naming window opens.
			case 5:
				// 背景を透明に戻す
				tm.ChangeMaskColor(TutorialManager.MaskType.Clear);
				tm.MaskEnable(false);

				// 指している情報を全て非表示
				tm.CommonHide();

				// セリフを消す
				tm.DialogEnable(false);

				// タップを再開する
				TouchUtil.isTouchOff = false;

				SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialFormation);

				// 新ユニット入手演出開始
				tm.OpenNamingWindow();
				progress = WaitCase;
				break;

		}
		
	}
	/// <summary>
	/// ディレイ処理
	/// </summary>
	private bool Wait() {
		// A wait of 10 makes 9 calls return true and lets the 10th go on.
		wait--;
		return wait > 0f;
	}
}
