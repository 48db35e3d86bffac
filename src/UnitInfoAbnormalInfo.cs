/*
 * Popup that explains one status ailment: Set takes a title, message and icon sprite from three
 * parallel six-entry tables and shows the popup, and the OK button plays a sound and hides it
 * again.
 */
using UnityEngine;

public class UnitInfoAbnormalInfo : MonoBehaviour
{
	public UILabel lblTitle;
	public UILabel lblMessage;
	public UISprite imgIcon;

	string[] titles = new string[6] { "毒", "まひ", "暗闇", "沈黙", "混乱", "睡眠" };
	string[] messages = new string[6] { "ターン毎に毒ダメージを受け、HPが減ってしまう。", "体がしびれて動けなくなり、行動が出来ない場合がある。", "暗闇に覆われて目が見えなくなり、物理攻撃が命中しにくくなってしまう。", "口を封じられて沈黙状態となり、アビリティが使えなくなってしまう。", "頭が混乱して敵味方がわからなくなり、操作不能となってしまう。", "深い眠りに落ちて、かかった直後に行動不能になってしまう。" };
	string[] icons = new string[6] { "33", "34", "35", "36", "37", "38" };

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// type indexes all three tables, so it must be 0 to 5.
	/// </summary>
	public void Set(int type) {
		lblTitle.text = this.titles[type];
		lblMessage.text = this.messages[type];
		imgIcon.spriteName = this.icons[type];
		this.gameObject.SetActive(true);
	}





	public void OnButtonOk() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ok");
		this.gameObject.SetActive(false);
	}
}
