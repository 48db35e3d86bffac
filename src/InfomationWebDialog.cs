/*
 * Web version of the information page. Set shows a title chosen by InfoType index. It loads the
 * URL into a fresh copy of webViewOrigin placed under this object, destroying any copy from a
 * previous Set. OnBackButton plays a sound, runs the callback and destroys the dialog.
 */
using UnityEngine;

public class InfomationWebDialog : MonoBehaviour 
{
	public UILabel lblTitle;
	private System.Action callback;

	public GameObject webViewOrigin;
	private GameObject webViewObject;

	private string[] titles = { 
		"コピーライト_", 
		"プライバシーポリシー_", 
		"資金決済法_", 
		"特定商取引法_", 
		"利用規約_",
		"召喚排出割合_",
		"ヘルプ_",
		"クレジット_",
		"ライセンス_",
		"お知らせ_",
		"イベント_",
		"お知らせ_",
		"お詫び_",
		"重要_",
		"アップデート_",
	};

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void Set(InfoType _type, string _url, System.Action _callback = null)
	{
		callback = _callback;
		// Titles are indexed by the enum's integer value, so the InfoType order must line up with
		// this array's fifteen entries.
		lblTitle.text = titles[(int)_type];

		// コンポーネント消す
		if(webViewObject != null)
		{
			Destroy(webViewObject);
		}

		webViewObject = Instantiate(webViewOrigin, Vector3.zero, Quaternion.identity) as GameObject;

		webViewObject.transform.SetParent(this.transform);
		webViewObject.transform.localPosition = Vector3.zero;
		webViewObject.transform.localScale = Vector3.one;
		webViewObject.SetActive(true);

		WebView wv = webViewObject.GetComponent<WebView>();
		// Unlike InfoOriginalWebDialog, this leaves the view type at the WebView's default.
		wv.Url = _url;
	}

	public void OnBackButton()
	{
		SoundManager.Instance.PlaySE("button_back");

		if(callback != null)
		{
			callback();
		}

		Destroy(this.gameObject);
	}

}
