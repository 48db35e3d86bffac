/*
 * Plays a three-message tutorial script, advanced one step whenever Processing is polled. Polling
 * does nothing until the CRTRoot object's end callback sets isPlay. Each step shows one message
 * and then parks progress at WaitCase until that message's close callback picks the next step. The
 * last step dims the screen and highlights button2. Tapping it saves progress as UnitUp and hands
 * the UI back to the home screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialAcceAwakening
{

	/// <summary>
	/// A no-op case number used while a dialog is open. It must differ from every step number so
	/// that polling cannot show a message twice.
	/// </summary>
	private const int WaitCase = 99;

	private TutorialManager tm;
	private List<TutorialText.Param> textList;

	private int progress;
	private bool isPlay;

	public TutorialAcceAwakening()
	{
		this.tm = SingletonMonoBehaviour<TutorialManager>.Instance;


	}

	public TutorialAcceAwakening(List<TutorialText.Param> _list)
	{
		this.tm = SingletonMonoBehaviour<TutorialManager>.Instance;
		this.textList = _list;

		CRTControll crt = this.tm.GetObjComponent<CRTControll>("CRTRoot");
		crt.endCallback = () =>
		{
			this.isPlay = true;
		};
	}

	public void Processing()
	{
		if(!this.isPlay)
		{
			return;
		}

		switch (this.progress)
		{
		// ダイアログTEXT：ルナ「ルゥ、捨てちゃだめだよ。」
		case 0:
			this.tm.DialogEnable(false);

            this.tm.SetDialogMessage(this.textList[0], () => { this.progress = 1; },
				new Vector2(0, 300), DialogMessage.Size.Normal);
			this.progress = WaitCase;
			break;

		// ダイアログTEXT：ルナ「捨てるんじゃなくて、別の剣にくっつけるんだよ。」
		case 1:
            this.tm.SetDialogMessage(this.textList[1], () => { this.progress = 2; },
				new Vector2(0, 300), DialogMessage.Size.Normal);
			this.progress = WaitCase;
			break;

		// ダイアログTEXT：ルナ「で、一応聞くけど、アリザクに出来ると報告したのは何故？」
		case 2:
            this.tm.SetDialogMessage(this.textList[2], () => 
			{

				this.tm.ChangeMaskColor(TutorialManager.MaskType.Black);
                this.tm.PickUpGameObject("button2", () => 
				{ 
					this.tm.ChangeMaskColor(TutorialManager.MaskType.Clear); 
					// Progress is set and saved before the UI is handed back.
					SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.UnitUp;


					SingletonMonoBehaviour<GameDataManager>.Instance.Save();

					this.tm.DialogEnable(false);
					//コモン非表示状態.
					this.tm.CommonHide();
					//ホーム参照.
					this.tm.SetUiRoot(true);
				}, false);
				this.tm.SetArrow(new Vector3(-160,-430,0));
				this.tm.SetTouchObj(new Vector3(-160,-370,0));
			}, new Vector2(0, 300), DialogMessage.Size.Normal);
			
			this.progress = WaitCase;
			break;

		case 99:
			break;
		}
	}

}
