using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// アルファフェード: fades the widget or panel on this object in (alpha to 1) or out (alpha to 0)
/// over the given seconds, then calls back.
/// </summary>
public class AlphaFadeUtillity : MonoBehaviour
{
	Coroutine running;

	public void FadeIn(float _time, Action _callback)
	{
		Play(1f, _time, _callback);
	}

	public void FadeOut(float _time, Action _callback)
	{
		Play(0f, _time, _callback);
	}

	void Play(float _to, float _time, Action _callback)
	{
		if (running != null) { StopCoroutine(running); }
		running = StartCoroutine(IE_Fade(_to, _time, _callback));
	}

	IEnumerator IE_Fade(float _to, float _time, Action _callback)
	{
		UIRect rect = GetComponent<UIWidget>();
		if (rect == null) { rect = GetComponent<UIPanel>(); }
		if (rect == null) { rect = gameObject.AddComponent<UIWidget>(); }
		float from = rect.alpha;
		for (float t = 0f; t < _time; t += Time.deltaTime) {
			rect.alpha = Mathf.Lerp(from, _to, t / _time);
			yield return null;
		}
		rect.alpha = _to;
		running = null;
		if (_callback != null) { _callback(); }
	}
}
