using UnityEngine;

/// <summary>
/// ストーリーの吹き出し: the speaker's name, icon and line of one message; the line types out,
/// then the end arrow shows.
/// </summary>
public class StoryMessageWindowItem : MonoBehaviour
{
	public UILabel lblName;
	public UILabel lblMessage;
	public TypewriterEffect_ typewriter;
	public UISprite imgIcon;
	public GameObject endArrow;
	/// <summary>
	/// 話している間のアニメ
	/// </summary>
	public UITweener speakAnim;

	/// <summary>
	/// 全文を表示し終えた
	/// </summary>
	public bool isMessageEnd;

	/// <summary>
	/// _record: the message row (arg1 the speaker, or arg2 after "ShowText"); _imgData: the
	/// speaker's picture (null: none)
	/// </summary>
	public void Set(StoryScenario.Param _record, StoryImage.Param _imgData, UIAtlas _atlas)
	{
		isMessageEnd = false;
		lblName.text = _record.arg1 == "ShowText" ? _record.arg2 : _record.arg1;
		imgIcon.gameObject.SetActive(_imgData != null);
		if (_imgData != null) {
			imgIcon.atlas = _atlas;
			imgIcon.spriteName = _imgData.fileName;
		}
		endArrow.SetActive(false);
		EventDelegate.Set(typewriter.onFinished, () => {
			isMessageEnd = true;
			endArrow.SetActive(true);
		});
		typewriter.Reset();
		lblMessage.text = _record.text;
		speakAnim.enabled = true;
		speakAnim.PlayForward();
	}

	public void HideIcon()
	{
		imgIcon.gameObject.SetActive(false);
	}

	public void StopAnimEndArrow()
	{
		endArrow.SetActive(false);
	}

	public void StopSpeakAnim()
	{
		speakAnim.enabled = false;
	}

	/// <summary>
	/// 全文を表示
	/// </summary>
	public void TextFinish()
	{
		typewriter.Finish();
	}
}
