// Stand-in for the iTween tweening library (no engine here): each tween is an iTween component on the
// object it moves, run over frames on game time from the values of its hash table ("position",
// "path", "scale", "x"/"y"/"z", "amount", "from"/"to", "time", "delay", "islocal", "easetype",
// "looptype"; keys in any case), with its callbacks ("onstart", "onupdate", "oncomplete", their
// "...target" and "...params") sent to their targets by SendMessage.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType {
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack,
		easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
	}
	public enum LoopType { none, loop, pingPong }

	static readonly System.Random random = new System.Random();

	Hashtable args;
	string kind;
	float time, delay, elapsed;
	EaseType ease;
	LoopType loop;
	bool isLocal, started, reverse;
	Vector3 from, to;
	Vector3[] path;
	float valueFrom, valueTo;

	#region entry points
	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake"); }
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, "punch"); }

	/// <summary>Stops every tween running on the object, where it is.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) { t.enabled = false; Destroy(t); }
	}

	static void Launch(GameObject target, Hashtable args, string kind)
	{
		var h = new Hashtable();
		foreach (DictionaryEntry e in args) h[e.Key.ToString().ToLowerInvariant()] = e.Value;
		iTween t = target.AddComponent<iTween>();
		t.args = h;
		t.kind = kind;
		// Only "time" sets the length here and a "speed" key is not read, unlike iTween, which can
		// work the time out from a speed.
		t.time = Number(h, "time", 1f);
		t.delay = Number(h, "delay", 0f);
		t.ease = (EaseType)Option(h["easetype"], kind == "shake" || kind == "punch" ? EaseType.linear : EaseType.easeOutExpo);
		t.loop = (LoopType)Option(h["looptype"], LoopType.none);
		t.isLocal = h["islocal"] is bool b && b;
	}

	static float Number(Hashtable h, string key, float otherwise) { return h[key] == null ? otherwise : Convert.ToSingle(h[key]); }
	static object Option(object v, Enum otherwise) { return v is string s ? Enum.Parse(otherwise.GetType(), s, true) : v ?? otherwise; }
	#endregion

	#region running
	void Update()
	{
		if (!started) {
			if ((delay -= Time.deltaTime) > 1e-4f) return;
			started = true;
			Begin();
			Callback("onstart", args["onstartparams"]);
		}
		elapsed += Time.deltaTime;
		float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(reverse ? 1f - p : p);
		if (p < 1f) return;
		if (loop == LoopType.none) {
			enabled = false;
			Destroy(this);
			Callback("oncomplete", args["oncompleteparams"]);
			return;
		}
		elapsed = 0f;
		if (loop == LoopType.pingPong) reverse = !reverse;
	}

	/// <summary>Takes the start values when the tween starts (after its delay); a newer tween of the same kind replaces an older one.</summary>
	void Begin()
	{
		foreach (iTween t in GetComponents<iTween>())
			if (t != this && t.started && t.kind == kind && kind != "value") { t.enabled = false; Destroy(t); }
		switch (kind) {
		case "move":
			from = Position;
			to = Target(args["position"] is Transform tr ? (isLocal ? tr.localPosition : tr.position) : args["position"] as Vector3? ?? from);
			if (args["path"] is Vector3[] points && points.Length > 0) path = new[] { from }.Concat(points).ToArray();
			break;
		case "scale":
			from = transform.localScale;
			to = Target(args["scale"] is Transform ts ? ts.localScale : args["scale"] as Vector3? ?? from);
			break;
		case "value":
			valueFrom = Number(args, "from", 0f);
			valueTo = Number(args, "to", 0f);
			break;
		default:
			from = Position;
			to = Target(args["amount"] as Vector3? ?? Vector3.zero);
			break;
		}
	}

	Vector3 Position
	{
		get { return isLocal ? transform.localPosition : transform.position; }
		set { if (isLocal) transform.localPosition = value; else transform.position = value; }
	}

	/// <summary>"x", "y" and "z" replace that axis of the target.</summary>
	Vector3 Target(Vector3 v)
	{
		return new Vector3(Number(args, "x", v.x), Number(args, "y", v.y), Number(args, "z", v.z));
	}

	void Apply(float p)
	{
		float e = Ease(ease, p);
		switch (kind) {
		case "move": Position = path != null ? OnPath(e) : Vector3.LerpUnclamped(from, to, e); break;
		case "scale": transform.localScale = Vector3.LerpUnclamped(from, to, e); break;
		case "value":
			Callback("onupdate", valueFrom + (valueTo - valueFrom) * e);
			return;
		case "shake":
			Position = p >= 1f ? from : from + Vector3.Scale(to, new Vector3(Jitter(), Jitter(), Jitter())) * (1f - p);
			break;
		case "punch":
			Position = from + to * (Mathf.Sin(p * Mathf.PI * 4f) * (1f - p));
			break;
		}
		Callback("onupdate", args["onupdateparams"]);
	}

	static float Jitter() { return (float)(random.NextDouble() * 2.0 - 1.0); }

	/// <summary>The point at fraction e of the path's length, along its straight segments.</summary>
	Vector3 OnPath(float e)
	{
		// A path is followed here along straight segments, by length, unlike iTween, which moves
		// along a Catmull-Rom spline through the points.
		float total = 0f;
		for (int i = 1; i < path.Length; i++) total += Vector3.Distance(path[i - 1], path[i]);
		float left = Mathf.Clamp01(e) * total;
		for (int i = 1; i < path.Length; i++) {
			float d = Vector3.Distance(path[i - 1], path[i]);
			if (left <= d && d > 0f) return Vector3.Lerp(path[i - 1], path[i], left / d);
			left -= d;
		}
		return path[path.Length - 1];
	}

	void Callback(string name, object value)
	{
		if (!(args[name] is string method)) return;
		GameObject target = args[name + "target"] as GameObject ?? gameObject;
		if (target != null) target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}
	#endregion

	#region easing
	/// <summary>The eased fraction: each family's "in" curve f, "out" as 1 - f(1 - t), "in-out" as the two halves.</summary>
	static float Ease(EaseType type, float t)
	{
		string n = type.ToString();
		// The spring and punch ease types pass through here as linear, unlike iTween, which has
		// its own curves for both.
		if (!n.StartsWith("ease")) return t;
		string family = n.Replace("easeInOut", "").Replace("easeIn", "").Replace("easeOut", "");
		Func<float, float> f = x => In(family, x);
		if (n.StartsWith("easeInOut")) return t < 0.5f ? f(2f * t) / 2f : 1f - f(2f - 2f * t) / 2f;
		if (n.StartsWith("easeOut")) return 1f - f(1f - t);
		return f(t);
	}

	static float In(string family, float t)
	{
		switch (family) {
		case "Quad": return t * t;
		case "Cubic": return t * t * t;
		case "Quart": return t * t * t * t;
		case "Quint": return t * t * t * t * t;
		case "Sine": return 1f - Mathf.Cos(t * Mathf.PI / 2f);
		case "Expo": return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
		case "Circ": return 1f - Mathf.Sqrt(1f - t * t);
		case "Back": return t * t * (2.70158f * t - 1.70158f);
		case "Elastic": return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
		case "Bounce": return 1f - BounceOut(1f - t);
		default: return t;
		}
	}

	static float BounceOut(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
	#endregion
}
