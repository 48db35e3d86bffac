/*
 * Text information page. Set uses the InfoType value as an index into two parallel arrays to pick
 * the title sprite and title text, then shows the given message. OnBackButton plays a sound, runs
 * the optional callback and destroys the page.
 */
using UnityEngine;

/// <summary>
/// コピーライト・資金決済法・プライバシーポリシー・特定商取引法・利用規約
/// </summary>
public class InfomationDialog : MonoBehaviour 
{
	public UISprite imgTitle;
	public UILabel lblTitle;
	public UILabel lblMessage;

	private System.Action callback;

	private string[] titles = { 
		"コピーライト", 
		"プライバシーポリシー", 
		"資金決済法", 
		"特定商取引法", 
		"利用規約",
		"召喚排出割合",
		"ヘルプ",
		"クレジット_",
		"ライセンス_",
		"お知らせ",
		"イベント",
		"お知らせ",
		"お詫び",
		"重要",
		"アップデート",
	};

	private string[] spriteNames = { 
		"ttl_txt_copyright", 
		"ttl_txt_privacy", 
		"ttl_txt_settlement", 
		"ttl_txt_commercials", 
		"ttl_txt_terms",
		"ttl_txt_copyright",
		"ttl_txt_copyright"
	};
	
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void Set(InfoType _type, string _message, System.Action _callback = null)
	{
		callback = _callback;
		// The enum's integer value must be a valid index into both arrays; spriteNames has seven
		// entries and titles has fifteen.
		imgTitle.spriteName = spriteNames[(int)_type];
		lblTitle.text = titles[(int)_type];
		lblMessage.text = _message;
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
