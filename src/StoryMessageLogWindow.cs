using System.Text;
using UnityEngine;

/// <summary>
/// ストーリーのメッセージログ: every message of the story so far, speaker and line.
/// </summary>
public class StoryMessageLogWindow : MonoBehaviour
{
	public UILabel lblLog;
	public UIScrollView scrollView;

	StringBuilder log = new StringBuilder();

	public void AddLog(StoryScenario.Param _record)
	{
		string name = _record.arg1 == "ShowText" ? _record.arg2 : _record.arg1;
		if (log.Length > 0) { log.Append("\n\n"); }
		log.Append(name).Append("\n").Append(_record.text);
		lblLog.text = log.ToString();
	}

	public void DispLog(bool _isDisp)
	{
		gameObject.SetActive(_isDisp);
	}

	public void ResetPosition()
	{
		scrollView.ResetPosition();
	}
}
