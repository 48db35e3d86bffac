/*
 * Confirmation for giving up a mission. Give up plays a sound, destroys this dialog and opens the
 * follow-up dialog; cancel only plays a sound and closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogMissionGiveUp : MonoBehaviour
{
	public UILabel lblTitle;
	public UILabel lblCompleteCnt;
	public UILabel lblPercentage;
	public UISprite imgGauge;
	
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

	public void OnGiveUpButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ok");

		Destroy(this.gameObject);

		SingletonMonoBehaviour<DialogManager>.Instance.OpenMissionGiveUpEnd();
	}

	public void OnCancelButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ng");
		Destroy(this.gameObject);
	}


	#endregion
}
