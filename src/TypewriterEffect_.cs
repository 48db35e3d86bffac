using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タイプライター: shows the text of the label on this object a few characters at a time. A new
/// text set on the label starts over; onFinished runs once the whole text shows.
/// </summary>
public class TypewriterEffect_ : MonoBehaviour
{
	public int charsPerSecond = 20;
	/// <summary>
	/// 点滅する末尾 (FlashingTailText)
	/// </summary>
	public string tailText = "▼";
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	UILabel label;
	string fullText = string.Empty;
	string shownText;
	float shownChars;
	bool isFinished = true;

	UILabel Label {
		get {
			if (label == null) { label = GetComponent<UILabel>(); }
			return label;
		}
	}

	void Update()
	{
		if (Label == null) { return; }
		if (Label.text != shownText) {
			// The game set a new text: type it from the start.
			fullText = Label.text;
			shownChars = 0f;
			isFinished = false;
			Show(string.Empty);
		}
		if (isFinished) { return; }
		shownChars += charsPerSecond * Time.deltaTime;
		if (shownChars >= fullText.Length) {
			Finish();
		} else {
			Show(fullText.Substring(0, (int)shownChars));
		}
	}

	/// <summary>
	/// 初めから (the next text types from the start)
	/// </summary>
	public void Reset()
	{
		StopAllCoroutines();
		isFinished = true;
		shownText = null;
	}

	/// <summary>
	/// 全文を表示
	/// </summary>
	public void Finish()
	{
		if (isFinished) { return; }
		isFinished = true;
		Show(fullText);
		EventDelegate.Execute(onFinished);
	}

	/// <summary>
	/// 全文の末尾を点滅 (until Reset)
	/// </summary>
	public IEnumerator FlashingTailText()
	{
		bool isTail = false;
		while (isFinished && shownText != null) {
			isTail = !isTail;
			Show(isTail ? fullText + tailText : fullText);
			yield return new WaitForSeconds(0.5f);
		}
	}

	void Show(string _text)
	{
		shownText = _text;
		Label.text = _text;
	}
}
