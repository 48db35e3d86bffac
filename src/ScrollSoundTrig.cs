using UnityEngine;

/// <summary>
/// スクロール音: plays a sound each time the scroll view has moved by interval (while enabled).
/// </summary>
public class ScrollSoundTrig : MonoBehaviour
{
	public UIScrollView scrollView;
	public string seName = "scroll";
	public float interval = 80f;

	Vector3 lastPos;

	void OnEnable()
	{
		if (scrollView != null) { lastPos = scrollView.transform.localPosition; }
	}

	void Update()
	{
		if (scrollView == null) { return; }
		Vector3 pos = scrollView.transform.localPosition;
		if (Vector3.Distance(pos, lastPos) >= interval) {
			lastPos = pos;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(seName);
		}
	}
}
