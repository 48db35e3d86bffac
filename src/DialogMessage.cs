/*
 * Message window, built on DialogCommon, that types text out through a typewriter effect before
 * running a callback. Each Set overload fills the label, stores the callback, positions the
 * window, assigns outFrameMethod, then activates and opens. The typewriter's finished event,
 * hooked in Start, sets isMessageEnd. Until that happens, outFrameMethod only completes the text.
 * After it, outFrameMethod runs the callback and ends the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ----------------------------------------------
/// マジのメッセージウィンドウ
/// ----------------------------------------------
/// </summary>	
public class DialogMessage : DialogCommon
{
	public enum Pos
	{
		Up = 0,
		Center,
		Bottom
	}

    public enum Size
    {
        Small = 0,
        Normal,
        Big
    }

	
	[Header("----- 各ラベル -----")]
	public UILabel 		lblMessage;
    public UITexture 	imgChibinasu;

	
	[Header("----- 各ボタン -----")]
	public GameObject	okButton;

	public UIWidget DialogFrame;

	readonly float Center = 0f;

	
	readonly float Small = 240;
	readonly float Normal = 480;
	readonly float Big = 720;
	/// <summary>
	/// Vertical offsets used by the Pos overload of Set for Up and Bottom; Center is zero.
	/// </summary>
	readonly float Up = 240;
	readonly float Bottom = -240;

    public TypewriterEffect_ typewriter;
    
    /// <summary>
    /// Set by the typewriter's finished event; decides whether outFrameMethod ends the dialog or
    /// completes the typing.
    /// </summary>
    public bool isMessageEnd;

	System.Action okBtnCallback;
    public Coroutine flashingTailCoroutine;

	void Start()
	{
		StartCoroutine(IE_Wait());

		// When typing ends, marks the message as done and plays the end sound. The flashing tail
		// coroutine starts only while the object is active, since Unity cannot start a coroutine
		// on an inactive object.
		EventDelegate.Add(typewriter.onFinished, () => {
            isMessageEnd = true;
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("tutorial_tibi_end");
            if (this.gameObject.activeSelf)
            {
                flashingTailCoroutine = StartCoroutine(typewriter.FlashingTailText());
            }
        });
	}

    readonly string red = "[RED]";
    readonly string redCode = "[FF0808]";

	// ダイアログが表示されるまで少しだけウエイト.
	IEnumerator IE_Wait()
	{
		yield return new WaitForSeconds(0.5f);
		isShow = true;


	}

    bool isBtn = false;

    /// <summary>
    /// Replaces every [RED] tag with the colour code [FF0808], so "[RED]Hi" becomes "[FF0808]Hi".
    /// </summary>
    void ChkColor(ref string mes)
    {
        if (mes.Contains(red))
        {
            mes = mes.Replace(red, redCode);
        }
    }

    /// <summary>
    /// Shows a plain string at a preset Pos; a value outside the three cases leaves the position
    /// unchanged.
    /// </summary>
    public void Set(string _mes, System.Action _okCallback, Pos pos, Size size)
	{
        ChkColor(ref _mes);
		lblMessage.text 	= _mes;
		okBtnCallback 		= _okCallback;
			
		
		
		switch (pos)
		{
			case Pos.Up:
				this.gameObject.transform.localPosition = new Vector2(0, Up);
				break;
			case Pos.Center:
				this.gameObject.transform.localPosition = new Vector2(0,Center);
				break;
			case Pos.Bottom:
				this.gameObject.transform.localPosition = new Vector2(0,Bottom);
				break;
		}
        
        // Unlike the tutorial overload, this one plays no sound, keeps the callback after calling
        // it, and always ends once the text is done.
        outFrameMethod = () =>
        {
            if (isMessageEnd )
            {
                if (okBtnCallback != null) okBtnCallback();

                End();
            }
            else
            {
                TextFinish();
            }
        };

        this.gameObject.SetActive(true);
		Open();
	}

    /// <summary>
    /// Shows a tutorial line at a given position. The character texture is loaded from an asset
    /// bundle only when char_pattern is set, and the voice plays only when voice is set.
    /// </summary>
    public void Set(TutorialText.Param _textParam, System.Action _okCallback, Vector2 pos, Size size, bool _isDestroy = true)
    {
        lblMessage.text = _textParam.text;
        if (!string.IsNullOrEmpty(_textParam.char_pattern))
        {
            TutorialCharaImageParam p = TutorialCharaImage.GetCharaImageData(_textParam.char_pattern);
            imgChibinasu.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(p.bundleName, p.fileName);
        }
        if (!string.IsNullOrEmpty(_textParam.voice))
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayStoryVoice("チビナス", _textParam.voice);
        }
        okBtnCallback = _okCallback;

        this.gameObject.transform.localPosition = pos;

        outFrameMethod = () =>
        {
            if (isMessageEnd)
            {
                if (okBtnCallback != null)
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("decision");
                    okBtnCallback();
                    Debug.Log("okBtnCallback");
                    // Cleared so that a later outFrameMethod call cannot run the callback a second
                    // time.
                    okBtnCallback = null;
                }

                // With _isDestroy false, the dialog stays open after the callback.
                if (_isDestroy)
                {
                    End();
                }

            }
            else
            {
                TextFinish();
            }
        };
        this.gameObject.SetActive(true);
        Open();
    }

    /// <summary>
    /// Closes through DialogCommon, resets the typewriter, then calls the optional _callback.
    /// </summary>
    public void CloseWindow(System.Action _callback = null)
    {
        Close(() =>
            {
                typewriter.Reset();

                if (_callback != null)
                {
                    _callback();
                }
            });
    }

    public void EndDialog()
    {
        End();
    }

    /// <summary>
    /// Called by outFrameMethod while the text is still typing.
    /// </summary>
    public void TextFinish()
    {
        typewriter.Finish();
    }



}
