/*
 * Yes/no or single-button message dialog built on DialogCommon. Set or SetSingle fills the label
 * and callbacks, then starts a coroutine that blocks both buttons for a short count of frames. The
 * first accepted press plays a sound, runs its callback and calls End, which closes and destroys
 * the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Dialog : DialogCommon 
{
	[Header("----- 各ラベル -----")]
	public UILabel lblMessage;

	[Header("----- 各ボタン -----")]
	public GameObject okButton;
	public GameObject cancelButton;

	// ---- コールバック -----
	private Action cancelCallback;
	private Action okBtnCallback;

	private int wait = 0;
	private bool isBtn = false;

	public void Set(string _mes, Action _okCallback, Action _cancelCallback)
	{
		lblMessage.text = _mes;
		okBtnCallback = _okCallback;
		cancelCallback = _cancelCallback;
		// The count is in frames: IE_Wait yields once per decrement, so 15 means presses are
		// ignored for 15 frames.
		StartCoroutine(IE_Wait(15));
	}

	// 2択じゃないパターン
	public void SetSingle(string _mes, Action _callback)
	{
		lblMessage.text = _mes;
		// Centres the lone OK button. Only this variant routes an outside tap to OnOkButton.
		okButton.transform.localPosition = new Vector3(0.0f, -70.0f, 0.0f);
		cancelButton.SetActive(false);
		okBtnCallback = _callback;
		outFrameMethod = OnOkButton;
		StartCoroutine(IE_Wait(15));
	}

	private IEnumerator IE_Wait(int _wait)
	{
		wait = _wait;
		while(wait > 0)
		{
			wait--;
			yield return null;
		}
	}

	// End -----
	public void OnOkButton()
	{
		if(wait > 0){return;}
		// isBtn is never cleared, so only the first accepted OK or Cancel press takes effect.
		if(isBtn){return;}
		isBtn = true;
		SoundManager.Instance.PlaySE("dialog_ok");
		if(okBtnCallback != null)
		{
			okBtnCallback();
		}

		End();
	}

	public void OnCancelButton()
	{
		if(wait > 0){return;}
		if(isBtn){return;}
		isBtn = true;
		SoundManager.Instance.PlaySE("dialog_ng");
		if(cancelCallback != null)
		{
			cancelCallback();
		}

		End();
	}
}
