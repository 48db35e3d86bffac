/*
 * Displays the stored code. Show opens the panel with the same scale-up tween as the entry dialog,
 * then reads the code and limit that AuthenticateEntryWindow saved in PlayerPrefs and shows them
 * with the user ID. The limit is parsed as a Unix time and shown as year.month.day hour:minute
 * followed by まで. Cancel shrinks the panel to zero height and deactivates it when the tween ends.
 */
using UnityEngine;
using System;

public class AuthenticateShowWindow : MonoBehaviour {

	public GameObject dialogObj;

	public UILabel lblUserId;
	public UILabel lblCode;
	public UILabel lblLimitTime;

	private bool isBtn = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Show() {
		isBtn = false;

		gameObject.SetActive(true);

		dialogObj.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
		EventDelegate.Set(ts.onFinished, () => {
			Destroy(ts);
		});

		var gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		string code = PlayerPrefs.GetString("AuthenticateChangeCode");
		string limit_at = PlayerPrefs.GetString("AuthenticateChangeLimit");

		lblUserId.text = gdm.UserId.ToString();
		lblCode.text = code;

		var gtm = SingletonMonoBehaviour<GameTimeManager>.Instance;
		// limit_at must hold a decimal integer string for Int64.Parse to succeed.
		DateTime dt = gtm.UnixTimeToDateTime(Int64.Parse(limit_at));
		lblLimitTime.text = dt.ToString("yyyy.MM.dd HH:mm") + " まで";
	}

	public void OnBtnCancel()
	{
		if (isBtn)
			return;

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, new Vector3(1.0f, 0.0f, 1.0f));
		EventDelegate.Set(ts.onFinished, () => {
			gameObject.SetActive(false);
		});
	}
}
