// Stand-in for Unity's Debug, Time and the inspector attributes (no engine here). Debug lines go to
// Debug.Sink (the console unless a host replaces it); isDebugBuild is false, as in a release build.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static Action<string> Sink = Console.WriteLine;
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Sink?.Invoke(message?.ToString() ?? "Null"); }
		/// <summary>
		/// The context is dropped in this stub, while Unity uses it to select the object in the
		/// Editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Log("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception e) { Log("Exception: " + e); }
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float unscaledDeltaTime { get; internal set; } = Engine.FrameStep;
		/// <summary>
		/// In this stub it stays the scaled frame step even inside FixedUpdate, where Unity's
		/// deltaTime gives fixedDeltaTime.
		/// </summary>
		public static float deltaTime { get { return unscaledDeltaTime * timeScale; } }
		internal static double clock, unscaledClock;
		public static float time { get { return (float)clock; } }
		public static float unscaledTime { get { return (float)unscaledClock; } }
		/// <summary>
		/// In this stub it grows by one frame step per frame rather than with the real clock,
		/// unlike Unity's.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - Engine.levelLoadTime; } }
		public static int frameCount { get; internal set; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
}
