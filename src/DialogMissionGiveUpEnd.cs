/*
 * Dialog shown after giving up a mission; OK plays a sound and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogMissionGiveUpEnd : MonoBehaviour
{
	public UILabel lblTitle;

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
