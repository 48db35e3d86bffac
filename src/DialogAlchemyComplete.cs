/*
 * Opens the dialog on start and assigns OnOkButton to outFrameMethod; OnOkButton plays the
 * dialog_ok sound effect, then calls End.
 */
using UnityEngine;

public class DialogAlchemyComplete : DialogCommon
{
	public UISprite imgItem;
	public UILabel lblName;
	public UILabel lblCreateCnt;
	public UILabel lblPossessionCnt;

	void Start ()
	{
		Open(() => {});
		outFrameMethod = OnOkButton;
	}

	void Update ()
	{
	}

    public void Set()
    {
    }

	public void OnOkButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ok");
		End();
	}
}
