using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start: the title, a new player's registration, the load and the home screen.</summary>
public class StartTests : GameTest
{
	readonly GameServer.Server server;

	public StartTests()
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

	static string Label(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.name == name).Select(l => l.text).FirstOrDefault();
	}

	static bool Dialog<T>() where T : MonoBehaviour { return UnityEngine.Object.FindObjectOfType<T>() != null; }

	/// <summary>A tap as the player makes it: the handler, then the frames that follow.</summary>
	static void Tap(string handler)
	{
		Assert.StartsWith("tapped", Program.Tap(handler));
		Engine.Run(30);
	}

	void Register(string name)
	{
		Tap("OnStartButton");
		Assert.True(Engine.RunUntil(Dialog<DialogTermsOfService>));
		Tap("DialogTermsOfService.OnOkButton");
		Program.Type("TitleSceneState.inputName", name);
		Tap("TitleSceneState.OnNameOkButton");
	}

	[Fact]
	public void NewPlayerRegistersAndReachesHomeThenComesBackAsSavedPlayer()
	{
		Register("Alice");
		Tap("Dialog.OnOkButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage && Label("lblUserName") == "Alice"));
		Assert.Equal("10000", Label("lblZeny"));
		Assert.Equal("1", Label("lvValueLabels2"));
		uint id = GameDataManager.Instance.UserId;
		Assert.NotEqual(0u, id);

		Engine.Reset();
		Program.Start();
		Engine.Run(10);
		Assert.Equal("ID:" + id, Label("lblUserId"));
		Tap("OnStartButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage && Label("lblUserName") == "Alice"));
	}

	[Fact]
	public void AnEmptyNameIsRefused()
	{
		Register("   ");
		Assert.Equal(GameUtility.voidNickNameMes, Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		Assert.Equal(0u, GameDataManager.Instance.UserId);
		Assert.Equal(SceneType.Title, SceneControl.NowScene);
	}
}
