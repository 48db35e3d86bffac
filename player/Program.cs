using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does Unity's part and no more. Starts the server stand-in (unless a server is given),
/// loads the first scene, runs frames, and turns typed lines into taps.
/// Usage: dotnet run --project player [-- --server URL] [--tutorial] [--open URL]
/// </summary>
public static class Program
{
	const int FramesPerCommand = 30;

	/// <summary>A new player plays the tutorial (the data manager's own default) instead of skipping it.</summary>
	public static bool Tutorial;
	/// <summary>The URL the app is started with (the OS hands it to the first scene's URL receiver).</summary>
	public static string OpenUrl;

	public static int Main(string[] args)
	{
		string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--server") server = args[i + 1];
		Tutorial = args.Contains("--tutorial");
		for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--open") OpenUrl = args[i + 1];
		if (string.IsNullOrEmpty(server)) {
			Directory.CreateDirectory(Application.persistentDataPath);
			string state = Path.Combine(Application.persistentDataPath, "server-state.json");
			server = GameServer.Server.Start(0, GameServer.Server.FindDataDir(), state).Url;
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
		Console.WriteLine("server: " + server);
		// Photon's rooms: the room service of this server, unless the setting names another.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PHOTON_SERVER_URL"))) Environment.SetEnvironmentVariable("PHOTON_SERVER_URL", server);

		Start();
		Engine.Run(FramesPerCommand);
		Console.WriteLine("commands: tap <object or handler>, type <input> <text>, open <url>, run <frames>, screen, scene, quit");
		for (string line; !Application.QuitRequested && (line = Console.ReadLine()) != null;) {
			if (!Command(line.Trim())) break;
		}
		// Quit, or the end of the typed lines, ends the app as Unity's quit does (PlayerPrefs written).
		Engine.Quit();
		return 0;
	}

	/// <summary>Builds the scene table and loads the first scene, then the title.</summary>
	public static void Start()
	{
		Scenes.Register();
		SceneManager.LoadScene("SplashScene");
		Engine.Step();
		if (!string.IsNullOrEmpty(OpenUrl)) Open(OpenUrl);
		// The title scene's data manager is set, as in its scene, to let a new player skip the
		// tutorial and choose a name; with --tutorial it keeps its default and the tutorial plays.
		GameDataManager.Instance.isTutorialSkip = !Tutorial;
		SceneManager.LoadScene("Title");
		Engine.Step();
	}

	static bool Command(string line)
	{
		string[] w = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		switch (w[0]) {
		case "quit": return false;
		case "run": Engine.Run(w.Length > 1 ? int.Parse(w[1]) : FramesPerCommand); return true;
		case "scene": Console.WriteLine("scene: " + SceneManager.GetActiveScene().name + " (" + SceneControl.NowScene + ")"); return true;
		case "screen": foreach (string s in Screen()) Console.WriteLine(s); return true;
		case "tap": if (w.Length > 1) Console.WriteLine(Tap(line.Substring(4).Trim())); break;
		case "type": if (w.Length > 1) Console.WriteLine(Type(w[1], w.Length > 2 ? w[2] : "")); break;
		case "open": if (w.Length > 1) Open(w[1]); break;
		default: Console.WriteLine("unknown command: " + w[0]); return true;
		}
		Engine.Run(FramesPerCommand);
		return true;
	}

	/// <summary>The OS's part for a URL opened with the app: it goes to the URL receiver.</summary>
	static void Open(string url) { GameObject.Find("UrlReceiver").SendMessage("OnOpenUrl", url); }

	/// <summary>Taps an active object by name (its OnClick), else calls a handler (a public method) of the screen.</summary>
	public static string Tap(string name)
	{
		GameObject go = Live().FirstOrDefault(g => g.name == name && g.GetComponents<MonoBehaviour>().Length > 0);
		if (go != null) { go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); return "tapped " + name; }
		string[] parts = name.Split('.');
		Assembly game = typeof(SceneControl).Assembly;
		foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(x => x.GetType().Assembly == game).Reverse()) {
			if (parts.Length == 2 && mb.GetType().Name != parts[0]) continue;
			MethodInfo m = mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault(x => x.Name == parts[parts.Length - 1] && x.GetParameters().Length == 0 && x.DeclaringType.Assembly == mb.GetType().Assembly);
			if (m == null) continue;
			m.Invoke(mb, null);
			return "tapped " + mb.GetType().Name + "." + m.Name;
		}
		return "nothing to tap: " + name;
	}

	/// <summary>Types text into the active input of that name (or Screen.field).</summary>
	public static string Type(string name, string text)
	{
		UIInput input = Field(name) as UIInput ?? Live().Where(g => g.name == name).Select(g => g.GetComponent<UIInput>()).FirstOrDefault(i => i != null);
		if (input == null) return "no input " + name;
		input.value = text;
		return "typed into " + name;
	}

	/// <summary>The screen: the active labels and sprites, and the handlers that a tap can reach.</summary>
	public static List<string> Screen()
	{
		var lines = new List<string>();
		foreach (UILabel l in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (!string.IsNullOrEmpty(l.text)) lines.Add("label " + l.name + ": " + l.text.Replace("\n", " "));
		foreach (UISprite s in UnityEngine.Object.FindObjectsOfType<UISprite>())
			if (!string.IsNullOrEmpty(s.spriteName)) lines.Add("sprite " + s.name + ": " + s.spriteName);
		foreach (MonoBehaviour mb in Handlers())
			lines.Add("handlers " + mb.GetType().Name + ": " + string.Join(", ", HandlerMethods(mb).Select(m => m.Name)));
		return lines;
	}

	/// <summary>The object held in a field of an active screen component, named Screen.field.</summary>
	static object Field(string name)
	{
		string[] parts = name.Split('.');
		if (parts.Length != 2) return null;
		MonoBehaviour mb = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().LastOrDefault(m => m.GetType().Name == parts[0]);
		return mb?.GetType().GetField(parts[1], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(mb);
	}

	static IEnumerable<GameObject> Live()
	{
		return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject);
	}

	/// <summary>The game's own active components that have handlers: screens and dialogs.</summary>
	static IEnumerable<MonoBehaviour> Handlers()
	{
		Assembly game = typeof(SceneControl).Assembly;
		return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(mb => mb.GetType().Assembly == game && HandlerMethods(mb).Any());
	}

	static IEnumerable<MethodInfo> HandlerMethods(MonoBehaviour mb)
	{
		return mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
			.Where(m => m.ReturnType == typeof(void) && m.GetParameters().Length == 0 && m.DeclaringType.Assembly == mb.GetType().Assembly
				&& (m.Name.StartsWith("On") || m.Name.Contains("Button") || m.Name.Contains("Btn")));
	}
}
