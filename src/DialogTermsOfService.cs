/*
 * Terms-of-service consent dialog. It scales in on start and links to the terms and privacy pages.
 * On OK or cancel it runs the matching callback, then flattens its frame and destroys itself.
 */
using UnityEngine;

public class DialogTermsOfService : MonoBehaviour
{
	public GameObject dialogObj;
	public UILabel lblAppName;

	public System.Action okCallback;
	public System.Action cancelCallback;
	
	void Start()
	{
		lblAppName.text = Application.productName;

		TweenScale ts =TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
		EventDelegate.Set(ts.onFinished, () =>
		{
			Destroy(ts);
		}); 
	}

	void Update()
	{
	}

	/// <summary>
	/// Call before any button is pressed; either callback may be null and is then skipped.
	/// </summary>
	public void Set(System.Action _okCallback, System.Action _cancelCallback)
	{
		this.okCallback =_okCallback;
		this.cancelCallback = _cancelCallback;
	}

	#region ボタンイベント

	public void OnTermsOfService()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// 利用規約ページを開く.
		SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb(InfoType.TermsOfService, "http://games.example/info/terms", ()=>{});
	}

	public void OnPrivacyPorisy()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// プライバシーポリシーページを開く.
		SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb(InfoType.PrivacyPolicy, "http://games.example/info/privacy", ()=>{});
	}

	public void OnOkButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ok");
		if (okCallback != null)
		{
			okCallback();
		}
		End();
	}

	public void OnCancelButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ng");
		if (cancelCallback != null)
		{
			cancelCallback();
		}
		End();
	}
	
	#endregion

	void End()
	{
		// Shrinks the frame's y scale to zero over 0.1 seconds and destroys the whole dialog only
		// when the tween finishes, after the caller's callback has already run.
		TweenScale ts =TweenScale.Begin(dialogObj, 0.1f, new Vector3(1, 0, 1));
		EventDelegate.Set(ts.onFinished, () =>
		{
			Destroy(this.gameObject);
		}); 
	}
}
