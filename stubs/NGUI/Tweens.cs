// Stands in for NGUI's tweens: UITweener and TweenPosition, TweenScale, TweenRotation, TweenAlpha,
// TweenColor, TweenFill. A tween is a component that runs while enabled: after its delay it moves its
// factor from 0 to 1 (or back) over its duration, in unscaled game time, applies the value lerped
// between from and to, and at the end of a Once run disables itself and runs onFinished. A blank one
// standing where the editor would have wired a tween waits to be played, as such tweens are set up.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	/// <summary>Kept as the inspector sets it; the tween runs linearly.</summary>
	public AnimationCurve animationCurve;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float factor;
	float direction = 1f;
	bool started;
	float startTime;

	float amountPerDelta { get { return duration > 0f ? direction / duration : direction * 1000f; } }

	void Awake() { if (gameObject.isPlaceholder) enabled = false; }

	void Update()
	{
		float now = Time.unscaledTime;
		if (!started) { started = true; startTime = now + delay; }
		if (now < startTime - 1e-4f) return;

		factor += amountPerDelta * Time.unscaledDeltaTime;
		if (style == Style.Loop) {
			if (factor > 1f) factor -= Mathf.Floor(factor);
			else if (factor < 0f) factor += Mathf.Ceil(-factor);
		} else if (style == Style.PingPong) {
			if (factor > 1f) { factor = 1f - (factor - Mathf.Floor(factor)); direction = -direction; }
			else if (factor < 0f) { factor = -factor - Mathf.Floor(-factor); direction = -direction; }
		}
		if (style == Style.Once && (duration <= 0f || factor >= 1f || factor <= 0f)) {
			factor = Mathf.Clamp01(factor);
			OnUpdate(factor);
			enabled = false;
			// The calls held at the end run; one set by them waits for the next end (a list they emptied to null stays so).
			EventDelegate[] ended = onFinished?.ToArray() ?? new EventDelegate[0];
			EventDelegate.Execute(new List<EventDelegate>(ended));
			foreach (EventDelegate d in ended) if (d != null && d.oneShot) onFinished?.Remove(d);
		} else {
			OnUpdate(factor);
		}
	}

	/// <summary>Applies the value at factor f (0 = from, 1 = to).</summary>
	protected abstract void OnUpdate(float f);

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }
	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Turns the direction round (forward if it is at the start) and plays.</summary>
	public void Toggle() { Play(factor > 0f ? direction < 0f : true); }

	/// <summary>Goes back to the start of the current direction (and waits out the delay again).</summary>
	public void ResetToBeginning()
	{
		started = false;
		factor = direction < 0f ? 1f : 0f;
		OnUpdate(factor);
	}

	/// <summary>The tween of type T on go (added if none), set to run Once forward over duration from now, its onFinished emptied.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T[] found = go.GetComponents<T>();
		T comp = found.Length > 0 ? found[0] : go.AddComponent<T>();
		comp.started = false;
		comp.duration = duration;
		comp.factor = 0f;
		comp.direction = 1f;
		comp.style = Style.Once;
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}

	/// <summary>Begin's ending for a tween of no duration: it is at its end at once.</summary>
	protected static T Finish<T>(T comp, float duration) where T : UITweener
	{
		if (duration <= 0f) { comp.factor = 1f; comp.OnUpdate(1f); comp.enabled = false; }
		return comp;
	}

	/// <summary>The widget or panel of go or, if it has none, of its first child that has one.</summary>
	protected T Rect<T>() where T : UIRect
	{
		T[] own = GetComponents<T>();
		if (own.Length > 0) return own[0];
		T[] under = GetComponentsInChildren<T>(true);
		return under.Length > 0 ? under[0] : null;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float f) { transform.localPosition = Vector3.LerpUnclamped(from, to, f); }
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition t = Begin<TweenPosition>(go, duration);
		t.from = go.transform.localPosition;
		t.to = pos;
		return Finish(t, duration);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void OnUpdate(float f) { transform.localScale = Vector3.LerpUnclamped(from, to, f); }
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale t = Begin<TweenScale>(go, duration);
		t.from = go.transform.localScale;
		t.to = scale;
		return Finish(t, duration);
	}
}

/// <summary>Turns through the Euler angles between from and to (so 0 to 359.9 is a whole turn).</summary>
public class TweenRotation : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float f) { transform.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(from, to, f)); }
	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation t = Begin<TweenRotation>(go, duration);
		t.from = go.transform.localEulerAngles;
		t.to = rot.eulerAngles;
		return Finish(t, duration);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	protected override void OnUpdate(float f)
	{
		UIRect r = Rect<UIRect>();
		if (r != null) r.alpha = Mathf.Lerp(from, to, f);
	}
	public static TweenAlpha Begin(GameObject go, float duration, float alpha) { return Begin(go, duration, alpha, 0f); }
	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay)
	{
		TweenAlpha t = Begin<TweenAlpha>(go, duration);
		UIRect r = t.Rect<UIRect>();
		t.from = r != null ? r.alpha : 1f;
		t.to = alpha;
		t.delay = delay;
		return delay > 0f ? t : Finish(t, duration);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;
	protected override void OnUpdate(float f)
	{
		UIWidget w = Rect<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, f);
	}
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor t = Begin<TweenColor>(go, duration);
		UIWidget w = t.Rect<UIWidget>();
		t.from = w != null ? w.color : Color.white;
		t.to = color;
		return Finish(t, duration);
	}
}

public class TweenFill : UITweener
{
	public float from = 1f, to = 1f;
	protected override void OnUpdate(float f)
	{
		UIBasicSprite s = Rect<UIBasicSprite>();
		if (s != null) s.fillAmount = Mathf.Lerp(from, to, f);
	}
}
