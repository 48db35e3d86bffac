using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The new player's tutorial (the title's default, not skipped) and the story player: the prologue
/// story, the tutorial battles and steps, the library's scenario viewer.
/// </summary>
public class TutorialTests : PlayerTest
{
	static StoryWindow Story() { return Object.FindObjectOfType<StoryWindow>(); }

	/// <summary>Taps the story's message area until the story has ended; its message log.</summary>
	static string PlayStory()
	{
		Assert.True(Engine.RunUntil(() => Story() != null && Story().isStart));
		UILabel log = Story().logDialog.lblLog;
		for (int i = 0; i < 20 && Story() != null && Story().isStart; i++) Tap("StoryWindow.OnButtomArea");
		return log.text;
	}

	/// <summary>A new player: start, terms, the tutorial starts with the prologue.</summary>
	static void StartTutorial()
	{
		GameDataManager.Instance.isTutorialSkip = false;
		Tap("OnStartButton");
		Assert.True(Engine.RunUntil(Shown<DialogTermsOfService>));
		Tap("DialogTermsOfService.OnOkButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Prologue));
	}

	[Fact]
	public void TheProloguePlaysToItsEndAndTheTutorialMovesOnToTheFirstBattle()
	{
		StartTutorial();
		Assert.Equal("語り手\n（プロローグの台詞 1）\n\n仲間\n（プロローグの台詞 2）", PlayStory());
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Battle));
		Assert.Equal(TutorialProgress.Battle1, GameDataManager.Instance.tutorialProgress);
	}

	[Fact]
	public void TheLibraryPlaysAnOpenStoryAndComesBack()
	{
		ReachHome();
		Tap("HeaderFooter.OnMenuButton");
		Tap("MenuSceneState.OnBtnLibraryScenario");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.LibraryScenario));
		Engine.Run(30);
		Object.FindObjectsOfType<ScenarioListItem>().Single(i => i.lblTitle.text == "プロローグ").OnButton();
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Story));
		Assert.EndsWith("（プロローグの台詞 2）", PlayStory());
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.LibraryScenario));
	}
}
