using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the tests that drive the game as the player does: a server stand-in of its own, the first
/// scene loaded, taps on handlers, labels read off the screen.
/// </summary>
public abstract class PlayerTest : GameTest
{
	protected readonly GameServer.Server server;

	protected PlayerTest()
	{
		server = GameServer.Server.Start(0, GameServer.Server.FindDataDir());
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		Program.Start();
		Engine.Run(10);
	}

	public override void Dispose()
	{
		base.Dispose();
		server.Stop();
	}

	/// <summary>A server's answer to a path posted as the game posts it, with the player's token (by default the game's).</summary>
	protected static JObject Post(GameServer.Server at, string path, string body = "{}", string token = null)
	{
		using var http = new HttpClient();
		http.DefaultRequestHeaders.Add("X-Fenvebex-Authorization", token ?? GameDataManager.Instance.Token);
		return JObject.Parse(http.PostAsync(at.Url + "/api/v1/" + path, new StringContent(body, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
	}

	/// <summary>A copy of data/ in the test's folder, its seed player changed by edit; its path.</summary>
	protected string DataWith(Action<JObject> edit)
	{
		string data = Path.Combine(dataPath, "data");
		foreach (string f in Directory.GetFiles(server.DataDir, "*", SearchOption.AllDirectories)) {
			string to = Path.Combine(data, Path.GetRelativePath(server.DataDir, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		var player = JObject.Parse(File.ReadAllText(Path.Combine(data, "player.json")));
		edit(player);
		File.WriteAllText(Path.Combine(data, "player.json"), player.ToString());
		return data;
	}

	/// <summary>The text of the active label of that name.</summary>
	protected static string Label(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.name == name).Select(l => l.text).FirstOrDefault();
	}

	protected static bool Shown<T>() where T : MonoBehaviour { return UnityEngine.Object.FindObjectOfType<T>() != null; }

	/// <summary>A tap as the player makes it: the handler, then the frames that follow.</summary>
	protected static void Tap(string handler)
	{
		Assert.StartsWith("tapped", Program.Tap(handler));
		Engine.Run(30);
	}

	/// <summary>Title: Start, terms, the name typed and confirmed.</summary>
	protected static void EnterName(string name)
	{
		Tap("OnStartButton");
		Assert.True(Engine.RunUntil(Shown<DialogTermsOfService>));
		Tap("DialogTermsOfService.OnOkButton");
		Program.Type("TitleSceneState.inputName", name);
		Tap("TitleSceneState.OnNameOkButton");
	}

	/// <summary>A new player registered and on the home screen.</summary>
	protected static void ReachHome(string name = "Alice")
	{
		EnterName(name);
		Tap("Dialog.OnOkButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage && Label("lblUserName") == name));
		Engine.Run(30);
	}
}
