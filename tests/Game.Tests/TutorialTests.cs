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

	/// <summary>A new player: start, terms, the tutorial starts with the prologue (or at the step the title's test field sets).</summary>
	static void StartTutorial(TutorialProgress step = TutorialProgress.Prologue)
	{
		GameDataManager.Instance.isTutorialSkip = false;
		TitleSceneState title = Object.FindObjectOfType<TitleSceneState>();
		title.progress.text = ((int)step).ToString();
		title.SetProgress();
		Tap("OnStartButton");
		Assert.True(Engine.RunUntil(Shown<DialogTermsOfService>));
		Tap("DialogTermsOfService.OnOkButton");
		Assert.Equal(step, GameDataManager.Instance.tutorialProgress);
	}

	[Fact]
	public void TheProloguePlaysToItsEndAndTheTutorialMovesOnToTheFirstBattle()
	{
		StartTutorial();
		Assert.Equal("語り手\n（プロローグの台詞 1）\n\n仲間\n（プロローグの台詞 2）", PlayStory());
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Battle));
		Assert.Equal(TutorialProgress.Battle1, GameDataManager.Instance.tutorialProgress);
	}

	/// <summary>The tutorial's message (its n-th line of the step), once typed: a tap beside it.</summary>
	static void Next(string step, int n)
	{
		Say(step, n);
		Engine.Run(15);
		Tap("DialogCloseOutFrame");
	}

	/// <summary>Waits for the tutorial's message to show the n-th line of the step.</summary>
	static void Say(string step, int n)
	{
		DialogMessage m = TutorialManager.Instance.dialogMessage;
		Assert.True(Engine.RunUntil(() => m.gameObject.activeInHierarchy && m.isMessageEnd && m.lblMessage.text == "（" + step + "の説明 " + n + "）"), step + " " + n);
	}

	static bool Selecting() { return BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ActionSelect && BattleUnitManager.Instance.selectUnit != null && !BattleUnitManager.Instance.selectUnit.isActionSelected; }

	/// <summary>Attacks (the tutorial's own steps first) until the wave is reached, waiting at its first command.</summary>
	static void FightTo(int wave)
	{
		for (int i = 0; i < 100 && !(BattleSceneManager.Instance.wave == wave && Selecting()); i++) {
			Assert.True(Engine.RunUntil(Selecting));
			if (BattleSceneManager.Instance.wave != wave) Tap("AttackButton");
		}
	}

	[Fact]
	public void TheFirstTutorialBattleTeachesTargetsAttacksSkillsAndItems()
	{
		StartTutorial();
		PlayStory();
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Battle && Selecting()));
		System.IO.File.WriteAllText("/tmp/tut-log1.txt", "");
		Debug.Sink = l => System.IO.File.AppendAllText("/tmp/tut-log1.txt", l + "\n");
		Next("バトル1", 1);
		// The target: a tap on another enemy.
		Say("バトル1", 2);
		int target = BattleUnitManager.Instance.playerUnits[0].targetUnitIndex;
		Engine.Run(20);
		Tap("EnemyUnit (2)");
		Assert.NotEqual(target, BattleUnitManager.Instance.playerUnits[0].targetUnitIndex);
		Say("バトル1", 3);
		for (int i = 0; i < 3; i++) Tap("AttackButton");
		FightTo(2);
		Next("バトル1", 4);
		Tap("SkillButton");
		Assert.True(Engine.RunUntil(() => GameObject.Find("SkillButton1(Clone): 0x0") != null));
		Tap("SkillButton1(Clone): 0x0");
		FightTo(3);
		Next("バトル1", 5);
		Next("バトル1", 6);
		Tap("ItemButton");
		Engine.Run(30);
		Tap("Item1");
		Tap("Player1");
		Next("バトル1", 7);
		for (int i = 0; i < 30 && SceneControl.NowScene == SceneType.Battle; i++) {
			Engine.RunUntil(() => Selecting() || SceneControl.NowScene != SceneType.Battle);
			if (SceneControl.NowScene == SceneType.Battle) Tap("AttackButton");
		}
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.BattleResult));
		Assert.Equal(TutorialProgress.Formation, GameDataManager.Instance.tutorialProgress);
		Engine.Run(60);
		Tap("BattleResultUserLvUpWindow.OnOkButton");
		Tap("BattleResultInfoWindow.OnOkButton");
		Tap("BattleResultUnitLvUpWindow.OnOkButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.World));
		Say("フレンド", 1);
	}

	[Fact]
	public void TheSecondTutorialBattleThenThePrologueGoOnToTheHomeScreensTutorial()
	{
		StartTutorial(TutorialProgress.Battle2);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Battle));
		Next("バトル2", 1);
		Next("バトル2", 2);
		System.IO.File.WriteAllText("/tmp/tut-log.txt", "");
		Debug.Sink = l => System.IO.File.AppendAllText("/tmp/tut-log.txt", l + "\n");
		FightTo(3);
		Next("バトル2", 3);
		Next("バトル2", 4);
		Next("バトル2", 5);
		for (int i = 0; i < 30 && SceneControl.NowScene == SceneType.Battle; i++) {
			Engine.RunUntil(() => Selecting() || SceneControl.NowScene != SceneType.Battle);
			if (SceneControl.NowScene == SceneType.Battle) Tap("AttackButton");
		}
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.BattleResult));
		Assert.Equal(TutorialProgress.MyPage, GameDataManager.Instance.tutorialProgress);
		Engine.Run(60);
		Tap("BattleResultUserLvUpWindow.OnOkButton");
		Tap("BattleResultInfoWindow.OnOkButton");
		Tap("BattleResultUnitLvUpWindow.OnOkButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Story));
		Assert.EndsWith("（プロローグ2の台詞 2）", PlayStory());
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage));
		System.IO.File.WriteAllText("/tmp/tut-log.txt", "");
		Debug.Sink = l => System.IO.File.AppendAllText("/tmp/tut-log.txt", l + "\n");
		Next("マイページ", 1);
		Say("マイページ", 2);
		Tap("button3");
		Assert.Equal(TutorialProgress.ItemMenu, GameDataManager.Instance.tutorialProgress);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ItemMenu));
		Next("アイテム", 1);
		Next("アイテム", 2);
		Next("アイテム", 3);
		Tap("ItemMenuButton (4)");
		Assert.Equal(TutorialProgress.Alchemy, GameDataManager.Instance.tutorialProgress);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Alchemy));
		Engine.Run(60);
		foreach (string l in Program.Screen()) System.Console.WriteLine("SCREEN " + l);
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
