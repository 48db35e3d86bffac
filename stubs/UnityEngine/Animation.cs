// Stand-in for Unity's Animation, Animator, AnimationClip, AnimationEvent, AnimationCurve and
// ParticleSystem (nothing is drawn). They hold their state and play on game time: a played clip runs
// for its length (a blank clip lasts DefaultLength seconds) and sends its AnimationEvents to the
// GameObject as it passes them, then stops, so code that waits for it goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	/// <summary>Engine components that the frame loop advances after Update.</summary>
	interface IFrameTicker { void Tick(float deltaTime); }

	public sealed class AnimationEvent
	{
		public string functionName = "";
		public float time;
	}

	public class AnimationClip : Object
	{
		/// <summary>How long a blank clip (one the editor would have made) plays, in seconds.</summary>
		public const float DefaultLength = 1f;
		readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
		public float length { get; set; } = DefaultLength;
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events { get { return eventList.ToArray(); } }
		public void AddEvent(AnimationEvent evt) { eventList.Add(evt); eventList.Sort((a, b) => a.time.CompareTo(b.time)); }

		/// <summary>Sends the events whose time lies between two clip times (in either direction).</summary>
		internal void SendEvents(GameObject target, float from, float to)
		{
			float lo = Math.Min(from, to), hi = Math.Max(from, to);
			foreach (AnimationEvent e in eventList.ToArray())
				if (e.time > lo && e.time <= hi || e.time == 0f && from == 0f && to > 0f) Send(target, e);
		}
		static void Send(GameObject target, AnimationEvent e)
		{
			foreach (Component c in target.components.ToArray()) {
				if (!(c is MonoBehaviour mb) || c.destroyed) continue;
				Type p = Engine.MessageParameter(mb, e.functionName);
				Engine.CallMessage(mb, e.functionName, p == typeof(AnimationEvent) ? e : p != null && p.IsValueType ? Activator.CreateInstance(p) : null, false);
			}
		}
	}

	public sealed class AnimationState
	{
		internal AnimationState(AnimationClip clip) { this.clip = clip; }
		public AnimationClip clip { get; }
		public string name { get { return clip.name; } }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip.length; } }
		public bool enabled { get; set; }

		internal void Advance(GameObject owner, float dt)
		{
			float before = time;
			time += dt * speed;
			bool looping = clip.wrapMode == WrapMode.Loop;
			if (!looping) time = Mathf.Clamp(time, 0f, length);
			clip.SendEvents(owner, before, time);
			if (looping && length > 0 && (time > length || time < 0)) { time = Mathf.Repeat(time, length); }
			else if (!looping && (speed >= 0 ? time >= length : time <= 0f)) { enabled = false; time = 0f; }
		}
	}

	/// <summary>The legacy Animation component: named states, one clip each.</summary>
	public class Animation : Behaviour, IEnumerable, IFrameTicker
	{
		[NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationClip defaultClip;
		[NonSerialized] bool autoPlayed;

		public bool playAutomatically { get; set; } = true;
		public AnimationClip clip
		{
			get { return defaultClip ?? (defaultClip = new AnimationClip { name = "Default" }); }
			set { defaultClip = value; }
		}

		/// <summary>The state of that name (one with a blank clip of that name if none was added).</summary>
		public AnimationState this[string name]
		{
			get {
				if (name == null) return null;
				if (!states.TryGetValue(name, out AnimationState s))
					states[name] = s = new AnimationState(name == clip.name ? clip : new AnimationClip { name = name });
				return s;
			}
		}
		public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }

		public bool isPlaying { get { return states.Values.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { return states.TryGetValue(name, out AnimationState s) && s.enabled; }

		public bool Play() { return Play(clip.name); }
		public bool Play(string animation)
		{
			autoPlayed = true;
			foreach (AnimationState other in states.Values) other.enabled = false;
			AnimationState s = this[animation];
			s.enabled = true;
			if (gameObject.activeInHierarchy && enabled) s.clip.SendEvents(gameObject, s.time, s.time);
			return true;
		}
		public void Stop() { autoPlayed = true; foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0f; } }
		public void Stop(string name) { autoPlayed = true; if (states.TryGetValue(name, out AnimationState s)) { s.enabled = false; s.time = 0f; } }

		void IFrameTicker.Tick(float dt)
		{
			if (!autoPlayed) { autoPlayed = true; if (playAutomatically) Play(); }
			foreach (AnimationState s in states.Values.ToArray()) if (s.enabled) s.Advance(gameObject, dt);
		}
	}

	/// <summary>The controller asset: its clips, and the state that a bool or trigger parameter enters when set.</summary>
	public class RuntimeAnimatorController : Object
	{
		public readonly List<AnimationClip> clips = new List<AnimationClip>();
		public readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
		public AnimationClip[] animationClips { get { return clips.ToArray(); } }
	}

	/// <summary>
	/// Holds its parameters and current state. A state plays the controller's clip of the same name (the
	/// blank controller has one clip, "Default", the state entered when the Animator starts), sending
	/// the clip's events as it passes them. States change by Play/CrossFade, and by a parameter that the
	/// controller's transitions name.
	/// </summary>
	public class Animator : Behaviour, IFrameTicker
	{
		[NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		RuntimeAnimatorController controller;
		[NonSerialized] string state;
		[NonSerialized] float elapsed;
		[NonSerialized] bool started, playedSinceTick;
		[NonSerialized] int lastTick = -10;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get {
				if (controller == null) { controller = new RuntimeAnimatorController(); controller.clips.Add(new AnimationClip { name = "Default" }); }
				return controller;
			}
			set { controller = value; }
		}
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }

		AnimationClip Clip(string name) { return runtimeAnimatorController.clips.FirstOrDefault(c => c.name == name); }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			started = playedSinceTick = true;
			state = stateName;
			AnimationClip c = Clip(stateName);
			elapsed = normalizedTime * (c?.length ?? AnimationClip.DefaultLength);
			c?.SendEvents(gameObject, elapsed, elapsed);
		}
		public void PlayInFixedTime(string stateName) { PlayInFixedTime(stateName, -1, 0f); }
		public void PlayInFixedTime(string stateName, int layer, float fixedTime)
		{
			AnimationClip c = Clip(stateName);
			Play(stateName, layer, fixedTime / (c?.length ?? AnimationClip.DefaultLength));
		}
		public void CrossFadeInFixedTime(string stateName, float transitionDuration) { Play(stateName); }

		public void SetTrigger(string name) { SetBool(name, true); }
		public void SetBool(string name, bool value)
		{
			parameters[name] = value;
			if (value && runtimeAnimatorController.transitions.TryGetValue(name, out string to)) Play(to);
		}
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetFloat(string name, float value) { parameters[name] = value; }

		void IFrameTicker.Tick(float dt)
		{
			// Enabled or activated again: back to the entry state, as Unity resets an Animator.
			if (!started || lastTick != Time.frameCount - 1 && !playedSinceTick) Play(runtimeAnimatorController.clips.FirstOrDefault()?.name ?? "Default");
			lastTick = Time.frameCount;
			playedSinceTick = false;
			AnimationClip c = Clip(state);
			float before = elapsed;
			elapsed += dt * speed;
			if (c == null) return;
			if (c.wrapMode == WrapMode.Loop && c.length > 0) {
				c.SendEvents(gameObject, before % c.length, Math.Min(c.length, before % c.length + dt * speed));
			} else if (before < c.length) c.SendEvents(gameObject, before, Math.Min(elapsed, c.length));
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		/// <summary>Hermite interpolation between the keys around the time; clamped outside them.</summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe a = keys[i - 1], b = keys[i];
			float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}

	/// <summary>Holds its settings (nothing is drawn).</summary>
	public class ParticleSystem : Component
	{
		public Color startColor { get; set; } = Color.white;
	}
}
