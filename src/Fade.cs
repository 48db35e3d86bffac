using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 画面フェード: a full-screen widget in front of the scene. FadeOut covers the screen (alpha
/// to 1) and FadeIn uncovers it (alpha to 0), over the given seconds; the callbacks run when the
/// fade has ended.
/// </summary>
public class Fade : MonoBehaviour
{
	UIWidget widget;
	Coroutine running;

	UIWidget Widget {
		get {
			if (widget == null) { widget = GetComponent<UIWidget>(); }
			if (widget == null) { widget = gameObject.AddComponent<UISprite>(); }
			return widget;
		}
	}

	public void FadeOut(float _duration, Action _callback = null)
	{
		Play(1f, _duration, _callback);
	}

	public void FadeIn(float _duration, Action _callback = null)
	{
		Play(0f, _duration, _callback);
	}

	/// <summary>
	/// 暗転して_callback、明転して_fadeInCallback
	/// </summary>
	public void FadeOutIn(float _duration, Action _callback, Action _fadeInCallback = null)
	{
		Play(1f, _duration, () => {
			if (_callback != null) { _callback(); }
			Play(0f, _duration, _fadeInCallback);
		});
	}

	public void SetFadeAlpha(float _alpha)
	{
		Stop();
		SetAlpha(_alpha);
	}

	/// <summary>
	/// フェード色 (the alpha stays)
	/// </summary>
	public void SetFadeColor(Color _color)
	{
		_color.a = Widget.alpha;
		Widget.color = _color;
	}

	void Play(float _to, float _time, Action _callback)
	{
		Stop();
		running = StartCoroutine(IE_Fade(_to, _time, _callback));
	}

	void Stop()
	{
		if (running != null) { StopCoroutine(running); running = null; }
	}

	IEnumerator IE_Fade(float _to, float _time, Action _callback)
	{
		float from = Widget.alpha;
		for (float t = 0f; t < _time; t += Time.deltaTime) {
			SetAlpha(Mathf.Lerp(from, _to, t / _time));
			yield return null;
		}
		SetAlpha(_to);
		running = null;
		if (_callback != null) { _callback(); }
	}

	void SetAlpha(float _alpha)
	{
		Widget.alpha = _alpha;
		// Only a visible fade stops taps to the screen behind it.
		Widget.enabled = _alpha > 0f;
	}
}
