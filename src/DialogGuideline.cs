/*
 * Age-selection dialog. Set stores the OK and cancel callbacks and makes an outside tap act as
 * cancel. Each of the three age buttons plays the OK sound, runs the OK callback and closes the
 * dialog. Only the third also stores SelectAge20 as 1. Cancel leaves isBtn set, while the age
 * buttons clear it right after the sound.
 */
using UnityEngine;

public class DialogGuideline : DialogCommon 
{
	// ---- コールバック -----
	private System.Action cancelCallback;
	private System.Action okBtnCallback;

	// ボタンホールド
	private bool isBtn = false;

	// Use this for initialization
	private void Start()
	{
		// Replays the base opening tween; Open does not use the callback it is given.
		base.Open(() =>{});
	}
	
	// Update is called once per frame
	private void Update()
	{
		
	}

	public void Set(System.Action _okCallback, System.Action _cancelCallback)
	{
		okBtnCallback = _okCallback;
		cancelCallback = _cancelCallback;
		outFrameMethod = OnCancelButton;
	}

	public void OnCancelButton()
	{
		if(isBtn){return;}
		isBtn = true;
		SoundManager.Instance.PlaySE("dialog_ng");
		if(cancelCallback != null)
		{
			cancelCallback();
		}
		End();
	}

	public void OnBtnAgePtr1()
	{
		if(isBtn){return;}
		isBtn = true;
		SoundManager.Instance.PlaySE("dialog_ok");
		isBtn = false;
		if(okBtnCallback != null)
		{
			okBtnCallback();
		}
		End();
	}

	public void OnBtnAgePtr2()
	{
		if(isBtn){return;}
		isBtn = true;
		SoundManager.Instance.PlaySE("dialog_ok");
		isBtn = false;
		if(okBtnCallback != null)
		{
			okBtnCallback();
		}
		End();
	}

	public void OnBtnAgePtr3()
	{
		if(isBtn){return;}
		isBtn = true;
		SoundManager.Instance.PlaySE("dialog_ok");
		isBtn = false;
		if(okBtnCallback != null)
		{
			okBtnCallback();
		}
		End();

		// 20歳以上
		PlayerPrefs.SetInt("SelectAge20" , 1);
		// Save writes the preference at once rather than waiting for the application to quit.
		PlayerPrefs.Save();

	}
}
