using System;
using System.Linq;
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
