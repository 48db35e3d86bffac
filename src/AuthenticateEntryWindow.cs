/*
 * Shows a confirmation dialog that asks the server for a code. Show pops the panel open and fills
 * it with the player's ID, level, nickname and total stone count from GameDataManager. Pressing
 * entry posts the user ID to authenticate/change/show/, keeps the returned code and limit_at in
 * fields, writes both to the PlayerPrefs keys that AuthenticateShowWindow reads, and then runs
 * entry_callback. isBtn blocks further presses until Show runs again or the request fails.
 */
using UnityEngine;
using System;

public class AuthenticateEntryWindow : MonoBehaviour {

	public GameObject dialogObj;

	public UILabel lblUserId;
	public UILabel lblUserLevel;
	public UILabel lblUserName;
	public UILabel lblHaveSg;

    /// <summary>
    /// Runs only after the code has been saved; a null value is skipped.
    /// </summary>
    public Action entry_callback;

	/// <summary>
	/// Double-press guard shared by entry and cancel; Show clears it.
	/// </summary>
	private bool isBtn = false;

	private string code = string.Empty;
	private string limit_at = string.Empty;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Show() {
		isBtn = false;

		gameObject.SetActive(true);

		// The panel starts at zero height so the 0.1 s tween grows it to full size; the finished
		// handler then removes the tween component.
		dialogObj.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
		EventDelegate.Set(ts.onFinished, () => {
			Destroy(ts);
		});

		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		lblUserId.text = gdm.UserId.ToString();
		lblUserLevel.text = "Lv" + gdm.user.data.level;
		lblUserName.text = gdm.user.data.nickname;
		// The label shows paid plus free stones, e.g. 30 + 5 shows 35.
		int sg = gdm.user.data.stone_count + gdm.user.data.free_stone_count;
		lblHaveSg.text = sg.ToString();
	}

	public void OnBtnEntry()
	{
		if (isBtn)
			return;

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        // This lambda runs from the success handler, so PlayerPrefs is written only after a
        // response arrives.
        AuthenticateChangeShow(() =>
        {
            PlayerPrefs.SetString("AuthenticateChangeCode", code);
            PlayerPrefs.SetString("AuthenticateChangeLimit", limit_at);
            PlayerPrefs.Save();

			if (entry_callback != null)
				entry_callback();
		});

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

	public class ReqAuthenticateChangeShow
	{
		public uint user_id;
	}

	public class ResAuthenticateChangeShow
	{
		public int status;
		public string code;
		public string limit_at;
	}

	private void AuthenticateChangeShow(Action callback = null)
	{
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResAuthenticateChangeShow>("authenticate/change/show/", 
			() => {
				return JsonUtility.ToJson(new ReqAuthenticateChangeShow { user_id = gdm.UserId });
			},
			(ResAuthenticateChangeShow res) => {   
				Debug.Log("limit_at " + res.limit_at);

                code = res.code;
				limit_at = res.limit_at;
                callback();
			}, (ResStatus _error) =>
			{
				// On error the guard reopens so the player can press entry again.
				isBtn = false;
			}, () =>
			{
                // The last handler sends the same request again with the same callback.
                AuthenticateChangeShow(callback);
			}
		);
	}
}
