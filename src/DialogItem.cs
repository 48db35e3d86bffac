/*
 * Single-button item notice built on DialogCommon. Start replays the opening tween. Set fills the
 * title, message and button text and makes an outside tap act like the button. The first press
 * plays a sound, runs the callback once and closes the dialog.
 */
using UnityEngine;
using System;

public class DialogItem : DialogCommon 
{
	[Header("----- ItemImage -----")]
	public UISprite imgItem;

	[Header("----- 各ラベル -----")]
	public UILabel lblTitle;
	public UILabel lblMessage;
	public UILabel lblBtn;

	// ---- コールバック -----
	private System.Action callback;
	
	private bool isBtn = false;

	// Use this for initialization
	private void Start()
	{
		Open(() => {});
	}
	
	// Update is called once per frame
	private void Update()
	{
		
	}

	public void Set(string _title, string _mes, string _btn, System.Action _callback)
	{
		lblTitle.text = _title;
		lblMessage.text = _mes;
		lblBtn.text = _btn;
		callback = _callback;
		outFrameMethod = OnButton;
	}

	// End -----
	public void OnButton()
	{
		if(isBtn){return;}
		isBtn = true;
		SoundManager.Instance.PlaySE("dialog_ok");
		if(callback != null)
		{
			callback();
		}
		End();
	}


}
