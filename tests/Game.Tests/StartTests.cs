using UnityEngine;
using Xunit;

/// <summary>The start: the title, a new player's registration, the load and the home screen.</summary>
public class StartTests : PlayerTest
{
	[Fact]
	public void NewPlayerRegistersAndReachesHomeThenComesBackAsSavedPlayer()
	{
		ReachHome("Alice");
		Assert.Equal("10000", Label("lblZeny"));
		Assert.Equal("1", Label("lvValueLabels2"));
		uint id = GameDataManager.Instance.UserId;
		Assert.NotEqual(0u, id);

		Restart();
		Assert.Equal("ID:" + id, Label("lblUserId"));
		Tap("OnStartButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage && Label("lblUserName") == "Alice"));

		// The title's user data clear, kept when the game quits: the next start is a new player's.
		Restart();
		Tap("TitleSceneState.OnUserDataClearButton");
		Tap("Dialog.OnOkButton");
		Engine.Quit();
		Restart();
		Assert.NotEqual("ID:" + id, Label("lblUserId"));
		Tap("OnStartButton");
		Assert.True(Engine.RunUntil(Shown<DialogTermsOfService>));
	}

	static void Restart()
	{
		Engine.Reset();
		Program.Start();
		Engine.Run(10);
	}

	[Fact]
	public void AnEmptyNameIsRefused()
	{
		EnterName("   ");
		Assert.Equal(GameUtility.voidNickNameMes, Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		Assert.Equal(0u, GameDataManager.Instance.UserId);
		Assert.Equal(SceneType.Title, SceneControl.NowScene);
	}
}
