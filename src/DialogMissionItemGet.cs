/*
 * Mission item-get dialog; pressing OK plays the confirm sound and destroys the dialog object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogMissionItemGet : MonoBehaviour
{
	public UILabel lblTitle;
	public UILabel lblGetName;
	public UISprite imgItem;
	
	void Start()
	{
	}
	
	void Update()
	{
	}

	public void Set()
	{
	}

	#region ボタンイベント

	public void OnOkButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ok");
		Destroy(this.gameObject);
	}

	#endregion
}
