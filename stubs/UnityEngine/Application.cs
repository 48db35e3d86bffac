// Stand-in for Unity's Application, PlayerPrefs, Input, Random, Screen and SystemInfo (no device here).
// persistentDataPath is the setting GAME_DATA_PATH (default ~/.game-data); PlayerPrefs live in
// PlayerPrefs.json there, written by Save and when the app ends (Engine.Quit), and read again whenever
// that folder changes. OpenURL only records the address and Quit only raises a flag, both for the host to
// read; no touches unless the host sets them.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		/// <summary>The addresses OpenURL was asked to open (nothing is opened).</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		/// <summary>Set by Quit, for the host to read.</summary>
		public static bool QuitRequested { get; internal set; }

		public static string version { get { return "1.0.0"; } }
		public static string productName { get { return "Game"; } }

		static string madePath;
		public static string persistentDataPath
		{
			get {
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				if (path != madePath) { Directory.CreateDirectory(path); madePath = path; }
				return path;
			}
		}
		/// <summary>The application's own data folder: Data under persistentDataPath (made on first use).</summary>
		public static string dataPath { get { return Directory.CreateDirectory(Path.Combine(persistentDataPath, "Data")).FullName; } }

		public static void OpenURL(string url) { OpenedURLs.Add(url); }
		public static void Quit() { QuitRequested = true; }

		internal static void Reset() { OpenedURLs.Clear(); QuitRequested = false; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		/// <summary>The values of the current data folder, read from its file when the folder changed.</summary>
		static Dictionary<string, object> Values
		{
			get {
				string file = FilePath;
				if (file == loadedFrom) return values;
				values = new Dictionary<string, object>();
				loadedFrom = file;
				if (File.Exists(file))
					foreach (JProperty p in JObject.Parse(File.ReadAllText(file)).Properties())
						values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
				return values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		/// <summary>A fresh start: values not saved are dropped and the file is read again.</summary>
		internal static void Reset() { loadedFrom = null; }

		public static void Save()
		{
			var o = new JObject();
			foreach (var kv in Values) o[kv.Key] = JToken.FromObject(kv.Value);
			File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		static Touch[] current = new Touch[0];
		static int mouseDownFrame = -1, mouseUpFrame = -1;

		/// <summary>Host hook: the touches of the coming frames (none by default).</summary>
		public static void SetTouches(params Touch[] touches) { current = touches ?? new Touch[0]; }
		/// <summary>Host hook: a click of the left mouse button at a screen point: down in the next frame, up in the one after.</summary>
		public static void Click(Vector3 position) { mousePosition = position; mouseDownFrame = Time.frameCount + 1; mouseUpFrame = mouseDownFrame + 1; }

		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static Touch GetTouch(int index) { return current[index]; }
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == mouseDownFrame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Time.frameCount == mouseUpFrame; }
		public static bool GetMouseButton(int button) { return button == 0 && Time.frameCount == mouseDownFrame; }

		internal static void Reset() { current = new Touch[0]; mouseDownFrame = mouseUpFrame = -1; mousePosition = Vector3.zero; }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		/// <summary>From min up to but not including max (min when max is not above it).</summary>
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		/// <summary>From min to max, both included.</summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static float value { get { return (float)rng.NextDouble(); } }
	}

	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Device"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	/// <summary>No Java here (not Android): calls do nothing.</summary>
	public class AndroidJavaClass : IDisposable
	{
		public AndroidJavaClass(string className) { }
		public void CallStatic(string methodName, params object[] args) { Debug.LogWarning("AndroidJavaClass: no Java on this platform (" + methodName + ")"); }
		public void Dispose() { }
	}
}
