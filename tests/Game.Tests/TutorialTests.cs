using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The new player's tutorial (the title's default, not skipped) and the story player: the prologue,
/// the tutorial battles and the steps after them, the naming window, the library's scenario viewer.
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

	/// <summary>A new player: start and terms; the tutorial starts with the prologue, or at the step the title's test field sets.</summary>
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

	/// <summary>Waits for the tutorial's message to show the n-th line of the step (typed out).</summary>
	static void Say(string step, int n)
	{
		DialogMessage m = TutorialManager.Instance.dialogMessage;
		Assert.True(Engine.RunUntil(() => m.gameObject.activeInHierarchy && m.isMessageEnd && m.lblMessage.text == "（" + step + "の説明 " + n + "）"), step + " " + n);
	}

	/// <summary>The tutorial's n-th line of the step, then a tap beside the message.</summary>
	static void Next(string step, int n)
	{
		Say(step, n);
		Engine.Run(15);
		Tap("DialogCloseOutFrame");
	}

	static bool Selecting()
	{
		BtlUnitControl unit = BattleUnitManager.Instance.selectUnit;
		return BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ActionSelect && unit != null && !unit.isActionSelected;
	}

	/// <summary>Attacks until the battle reaches the wave (0: its end), waiting there for the first command.</summary>
	static void FightTo(int wave)
	{
		for (int i = 0; i < 60 && SceneControl.NowScene == SceneType.Battle && !(BattleSceneManager.Instance.wave == wave && Selecting()); i++) {
			Engine.RunUntil(() => Selecting() || SceneControl.NowScene != SceneType.Battle);
			if (SceneControl.NowScene == SceneType.Battle && BattleSceneManager.Instance.wave != wave) Tap("AttackButton");
		}
	}

	/// <summary>The battle result's windows, each closed with its button.</summary>
	static void CloseResult()
	{
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.BattleResult));
		Engine.Run(60);
		Tap("BattleResultUserLvUpWindow.OnOkButton");
		Tap("BattleResultInfoWindow.OnOkButton");
		Tap("BattleResultUnitLvUpWindow.OnOkButton");
	}

	[Fact]
	public void ThePrologueThenTheFirstBattleTeachTargetsAttacksSkillsAndItemsUpToTheFriendStep()
	{
		StartTutorial();
		Assert.Equal("語り手\n（プロローグの台詞 1）\n\n仲間\n（プロローグの台詞 2）", PlayStory());
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Battle && Selecting()));
		Assert.Equal(TutorialProgress.Battle1, GameDataManager.Instance.tutorialProgress);
		Next("バトル1", 1);
		// The target: a tap on another enemy.
		Say("バトル1", 2);
		int target = BattleUnitManager.Instance.playerUnits[0].targetUnitIndex;
		Tap("EnemyUnit (2)");
		Assert.NotEqual(target, BattleUnitManager.Instance.playerUnits[0].targetUnitIndex);
		// Attacks, then the skill list in the second wave, the items in the third.
		Say("バトル1", 3);
		FightTo(2);
		Next("バトル1", 4);
		Tap("SkillButton");
		Assert.True(Engine.RunUntil(() => GameObject.Find("SkillButton1(Clone): 0x0") != null));
		Assert.Equal("スキル1", Object.FindObjectOfType<BtlUiSkillSelectItem>().lblSkillName.text);
		Tap("SkillButton1(Clone): 0x0");
		FightTo(3);
		Next("バトル1", 5);
		Next("バトル1", 6);
		Tap("ItemButton");
		Tap("Item1");
		Tap("Player1");
		Next("バトル1", 7);
		FightTo(0);
		CloseResult();
		Assert.Equal(TutorialProgress.Formation, GameDataManager.Instance.tutorialProgress);
		Assert.Equal(14, GameDataManager.Instance.user.data.gold);
		// The world: the friend step's first line, over the dungeon's quests.
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.World));
		Say("フレンド", 1);
		Assert.NotNull(GameObject.Find("quest1-2"));
	}

	[Fact]
	public void FromTheSecondBattleTheTutorialGoesThroughTheStoryHomeAndItemMenuToAlchemy()
	{
		StartTutorial(TutorialProgress.Battle2);
		// Taken up at the second battle, the first battle's results are there.
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Battle));
		Assert.Equal(14, GameDataManager.Instance.user.data.gold);
		Assert.Equal(0, GameDataManager.Instance.itemFormation.formation[0].itemId);
		Next("バトル2", 1);
		Next("バトル2", 2);
		FightTo(3);
		Next("バトル2", 3);
		Next("バトル2", 4);
		Next("バトル2", 5);
		FightTo(0);
		CloseResult();
		Assert.Equal(TutorialProgress.MyPage, GameDataManager.Instance.tutorialProgress);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Story));
		Assert.EndsWith("（プロローグ2の台詞 2）", PlayStory());
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage));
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
		Say("調合", 1);
	}

	[Fact]
	public void TheFriendStepChoosesAHelperAndABattleItemThenGoesToTheSecondBattle()
	{
		StartTutorial(TutorialProgress.Formation);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.World));
		// The first battle's results (its items used), as the tutorial sets them when taken up later.
		TutorialManager.Instance.TutorialBattle1();
		Next("フレンド", 1);
		Tap("quest1-2");
		// The helpers are the tutorial's own; one is chosen.
		Next("フレンド", 2);
		Assert.Equal("（助っ人）", Object.FindObjectOfType<BtlFriendListItem>().lblName.text);
		Tap("friendListItem(Clone)0");
		Assert.True(Engine.RunUntil(Shown<FormationWindow>));
		Assert.Equal(121, GameDataManager.Instance.battleFriend.unitId);
		Next("フレンド", 3);
		Next("フレンド", 4);
		// The first item slot takes the cure item, as many as it may hold.
		Tap("item (1)");
		Next("フレンド", 5);
		Tap("listItem(Clone): 0");
		Tap("OkButton");
		Assert.Equal(1, GameDataManager.Instance.itemFormation.formation[0].itemId);
		Next("フレンド", 6);
		Say("フレンド", 7);
		Tap("GoButton");
		Assert.Equal(TutorialProgress.Battle2, GameDataManager.Instance.tutorialProgress);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Battle && Selecting()));
		Assert.Equal(4, BattleUnitManager.Instance.playerUnits.Count(u => u.unitData != null));
	}

	[Fact]
	public void TheAlchemyStepCraftsACureAidAndGoesOnToTheUnitMenu()
	{
		StartTutorial(TutorialProgress.Alchemy);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Alchemy));
		Next("調合", 1);
		Next("調合", 2);
		// The recipe opens the crafting window; its OK makes the item (the tutorial's own craft).
		Tap("listItem(Clone): 0");
		Assert.Equal("キュアエイド", Object.FindObjectOfType<AlchemyResultWindow>().lblItemName.text);
		Tap("OkBtn(nomalButton)");
		Assert.True(Engine.RunUntil(Shown<AlchemyCompleteDialog>));
		Engine.Run(30);
		Tap("AlchemyCompleteDialog.OnOkButton");
		Next("調合", 3);
		Say("調合", 4);
		Tap("imgBtn");
		Assert.Equal(SceneType.Alchemy, SceneControl.NowScene);
		int cures = GameDataManager.Instance.itemBox.GetItemData(6, 1).count;
		Tap("button2");
		Assert.Equal(TutorialProgress.UnitUp, GameDataManager.Instance.tutorialProgress);
		Assert.Equal(cures + 1, GameDataManager.Instance.itemBox.GetItemData(6, 1).count);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Unit));
		Say("料理", 1);
	}

	[Fact]
	public void TheUnitStrengtheningStepFeedsAMaterialUnit()
	{
		StartTutorial(TutorialProgress.UnitUp);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Unit));
		Next("料理", 1);
		Tap("BtnUnitUpGrade");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.UnitStrengtheningSelect));
		Engine.Run(60);
		Tap("unitListItem(Clone): 0x0");
		Engine.Run(60);
		Tap("materialBtn1");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.UnitExpMaterialSelect));
		Engine.Run(60);
		Tap("unitListItem(Clone): 2x0");
		Tap("OkBtn(nomalButton)");
		Next("料理", 2);
		Next("料理", 3);
		Say("料理", 4);
		Tap("StrengthButton (1)");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.UnitStrengtheningResult));
		for (int i = 0; i < 5 && SceneControl.NowScene == SceneType.UnitStrengtheningResult; i++) { Engine.Run(300); Tap("OnTouchWindow"); }
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.UnitStrengthening));
		Next("料理", 5);
		Next("料理", 6);
		Tap("imgBtn");
		Assert.Equal(TutorialProgress.UnitEvo, GameDataManager.Instance.tutorialProgress);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Unit));
		// The leader is at its highest level; the material unit is gone.
		UnitData leader = GameDataManager.Instance.userUnit.GetUnitData(1);
		Assert.Equal(leader.maxLv, leader.lv);
		Assert.Null(GameDataManager.Instance.userUnit.GetUnitData(101));
	}

	[Fact]
	public void TheUnitEvolutionStepEvolvesTheLeader()
	{
		StartTutorial(TutorialProgress.UnitEvo);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Unit));
		Engine.Run(30);
		Tap("BtnUnitEvo");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.UnitEvolutionSelect));
		Engine.Run(60);
		Tap("unitListItem(Clone): 0x0");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.UnitEvolution));
		Next("錬成", 1);
		Say("錬成", 2);
		Tap("evoButton(nomalButton)");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.EvolutionEffect));
		Engine.Run(150);
		Tap("OnTapWindow");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.EvolutionResult));
		Next("錬成", 3);
		Next("錬成", 4);
		Assert.Equal(TutorialProgress.UnitGear, GameDataManager.Instance.tutorialProgress);
		Assert.Equal(12, GameDataManager.Instance.userUnit.GetUnitData(1).unitId);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Unit));
		Say("ジェム", 1);
	}

	[Fact]
	public void TheSkillBoardStepLearnsTheLeadersFirstCell()
	{
		StartTutorial(TutorialProgress.UnitGear);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Unit));
		Next("ジェム", 1);
		Next("ジェム", 2);
		Tap("btnUnit1");
		Next("ジェム", 3);
		Tap("BtnGear(nomalButton)");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.SkillBoard));
		Next("ジェム", 4);
		Tap("Sphere_1");
		Tap("LearningBtn (1)");
		Tap("OkBtn(nomalButton)");
		Next("ジェム", 5);
		Assert.Equal(TutorialProgress.Equip, GameDataManager.Instance.tutorialProgress);
		// The cell's core is spent.
		Assert.Null(GameDataManager.Instance.itemBox.GetItemData(8, 1));
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Unit));
		Say("装備", 1);
	}

	[Fact]
	public void TheEquipmentStepEquipsAnAccessoryAndASkillOnTheLeader()
	{
		StartTutorial(TutorialProgress.Equip);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Unit));
		Next("装備", 1);
		Tap("btnUnit1");
		Tap("BtnEquip(nomalButton)");
		Next("装備", 2);
		Tap("Equip");
		Engine.Run(30);
		Tap("acceListItem(Clone): 0x0");
		Tap("OkButton");
		Next("装備", 3);
		Next("装備", 4);
		Tap("EquipSkill (1)");
		Next("装備", 5);
		Tap("listItem (2)(Clone): 0x0");
		Tap("OkButton");
		Next("装備", 6);
		Next("装備", 7);
		Tap("imgBtn");
		Assert.Equal(TutorialProgress.Gacha, GameDataManager.Instance.tutorialProgress);
		UnitData leader = GameDataManager.Instance.userUnit.GetUnitData(1);
		Assert.Equal(1, leader.equipAcceId);
		Assert.Equal(1, leader.equipAbilityUniqueIds[0]);
		Say("ガチャ", 1);
	}

	[Fact]
	public void TheGachaStepDrawsTheTutorialsUnit()
	{
		StartTutorial(TutorialProgress.Gacha);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Unit));
		Next("ガチャ", 1);
		Tap("button4");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Gacha));
		Next("ガチャ", 2);
		Next("ガチャ", 3);
		Tap("imgSingleBtn");
		Tap("OkButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.GachaResultEffect));
		Tap("GachaResultEffectSceneState.OnSkipButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.GachaResult));
		Next("ガチャ", 4);
		Tap("imgBtn");
		Tap("button2");
		Assert.Equal(TutorialProgress.UnitFormation, GameDataManager.Instance.tutorialProgress);
		Assert.Contains(GameDataManager.Instance.userUnit.units, u => u.unitId == GameDataManager.Instance.TutorialGachaUnitId);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Unit));
		Say("編成", 1);
	}

	[Fact]
	public void TheFormationStepPutsTheDrawnUnitInThePartyAndOpensTheNamingWindow()
	{
		StartTutorial(TutorialProgress.UnitFormation);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Unit));
		Next("編成", 1);
		Tap("btnUnit3");
		Tap("BtnChange(nomalButton)");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.UnitFormationList));
		Engine.Run(60);
		Tap("unitListItem(Clone): 3x0");
		Next("編成", 2);
		Next("編成", 3);
		Assert.True(Engine.RunUntil(() => TutorialManager.Instance.NamingWindow.activeInHierarchy));
		Assert.Equal(SceneType.Unit, SceneControl.NowScene);
		Assert.Equal(GameDataManager.Instance.TutorialGachaUnitId, GameDataManager.Instance.userUnit.GetUnitData(GameDataManager.Instance.unitFormation.GetFormation()[2].unique_unit_id).unitId);
	}

	/// <summary>
	/// The accessory steps (taken up by the title's resume; the alchemy step goes on to the unit steps). The
	/// strengthening step runs to the strengthening screen's line; it then highlights materialBtn1 five frames
	/// after the list's tap, while the list still fades out, so that button is not yet there.
	/// </summary>
	[Fact]
	public void TheAccessoryStrengtheningStepOpensTheFirstAccessorysStrengthening()
	{
		StartTutorial(TutorialProgress.AcceUp);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ItemMenu));
		Say("魔石強化", 1);
		Tap("AcceMenuButton (2)");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.AccessoryStrengtheningSelect));
		Say("魔石強化", 2);
		Tap("acceListItem(Clone): 0x0");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.AccessoryStrengthening));
		Say("魔石強化", 3);
		Assert.Equal(1, GameDataManager.Instance.SelectAcce.uniqueId);
	}

	[Fact]
	public void TheAccessoryEvolutionStepEvolvesTheFirstAccessory()
	{
		StartTutorial(TutorialProgress.AcceEvo);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ItemMenu));
		Say("魔石進化", 1);
		Tap("AcceMenuButton (3)");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.AccessoryEvolutionSelect));
		Say("魔石進化", 2);
		Tap("acceListItem(Clone): 0x0");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.AccessoryEvolution));
		Next("魔石進化", 3);
		Say("魔石進化", 4);
		Tap("evoButton(nomalButton)");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.EvolutionEffect));
		Engine.Run(150);
		Tap("OnTapWindow");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.EvolutionResult));
		Next("魔石進化", 5);
		Assert.Equal(TutorialProgress.AcceGear, GameDataManager.Instance.tutorialProgress);
		Assert.True(GameDataManager.Instance.userAccessory.GetAccessoryData(1).isEvo);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ItemMenu));
	}

	[Fact]
	public void TheAccessorySkillBoardStepLearnsTheFirstAccessorysCell()
	{
		StartTutorial(TutorialProgress.AcceGear);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ItemMenu));
		Next("魔石獣の加護", 1);
		Next("魔石獣の加護", 2);
		Tap("AcceMenuButton (1)");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.AccessoryList));
		Next("魔石獣の加護", 3);
		Tap("acceListItem(Clone): 0x0");
		Next("魔石獣の加護", 4);
		Tap("btnGear(nomalButton)");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.AccessorySkillBoard));
		Next("魔石獣の加護", 5);
		Tap("Sphere_1");
		Tap("LearningBtn (1)");
		Next("魔石獣の加護", 6);
		Next("魔石獣の加護", 7);
		Assert.Equal(TutorialProgress.AcceAwake, GameDataManager.Instance.tutorialProgress);
		Assert.Null(GameDataManager.Instance.itemBox.GetItemData(9, 1));
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ItemMenu));
	}

	[Fact]
	public void TheAwakeningStepTalksThenGoesOnToTheUnitMenu()
	{
		StartTutorial(TutorialProgress.AcceAwake);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.ItemMenu));
		Next("覚醒", 1);
		Next("覚醒", 2);
		Next("覚醒", 3);
		Tap("button2");
		Assert.Equal(TutorialProgress.UnitUp, GameDataManager.Instance.tutorialProgress);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Unit));
		Say("料理", 1);
	}

	/// <summary>A server of its own whose scenario bundle Scenario/name holds the given rows (command, speaker, side, arg4, text).</summary>
	GameServer.Server ServerWithScenario(string name, params (string cmd, string who, string side, string arg4, string text)[] rows)
	{
		string data = DataWith(player => { });
		var tables = JObject.Parse(File.ReadAllText(Path.Combine(data, "scenario", "prologue_1.json")));
		tables["StoryScenario"]["param"] = new JArray(rows.Select(r => new JObject { ["command"] = r.cmd, ["arg1"] = r.who, ["arg2"] = r.who == "" ? "" : "通常", ["arg3"] = r.side,
			["arg4"] = r.arg4, ["arg5"] = "", ["arg6"] = "", ["text"] = r.text, ["voice"] = "" }));
		tables["StoryBg"]["param"] = JArray.Parse("[{\"name\": \"bg01\", \"bundleName\": \"Scenario/Bg/bg01\", \"fileName\": \"bg01\"}, {\"name\": \"bg02\", \"bundleName\": \"Scenario/Bg/bg02\", \"fileName\": \"bg02\"}]");
		File.WriteAllText(Path.Combine(data, "scenario", name + ".json"), tables.ToString());
		GameServer.Server s = GameServer.Server.Start(0, data);
		System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", s.Url);
		return s;
	}

	/// <summary>
	/// The story window: a line waits for taps (the first finishes its typing, the next goes on); a new
	/// speaker's bubble changes side and at most three bubbles stay; a dialog row waits for its OK, a wait
	/// row for its seconds; a background change shows the named background; the skip, once confirmed,
	/// ends the story and runs its end callback.
	/// </summary>
	[Fact]
	public void TheStoryWindowWaitsForTapsAlternatesBubblesHoldsDialogsAndWaitsAndSkips()
	{
		string longLine = new string('あ', 60);
		GameServer.Server s = ServerWithScenario("rules", ("", "語り手", "左", "", longLine), ("", "語り手", "", "", "a2"), ("", "仲間", "右", "", "b1"), ("", "通行人", "", "", "c1"),
			("ShowDialog", "", "", "", "お知らせ"), ("Wait", "", "", "2", ""), ("BgChange", "bg02", "", "", ""), ("", "語り手", "", "", "a3"), ("End", "", "", "", ""));
		try {
			ReachHome();
			bool ended = false;
			GameDataManager.Instance.scenarioName = "rules";
			GameDataManager.Instance.storyEndCallback = () => ended = true;
			SceneControl.Load(SceneType.Story);
			Assert.True(Engine.RunUntil(() => Story() != null && Story().windows.Count == 1));
			StoryWindow w = Story();
			Assert.False(w.mainWindow.isMessageEnd);
			Tap("StoryWindow.OnButtomArea");
			Assert.True(w.mainWindow.isMessageEnd);
			Assert.Single(w.windows);
			for (int i = 0; i < 3; i++) Tap("StoryWindow.OnButtomArea");
			Assert.Equal(new[] { "a2", "b1", "c1" }, w.windows.Select(b => b.lblMessage.text));
			Assert.Equal(new[] { "L", "R", "L" }, w.windows.Select(b => b.name.Substring(b.name.IndexOf("Irem") + 4, 1)));
			// The dialog row: the story waits for its OK, then for the wait row's second.
			Tap("StoryWindow.OnButtomArea");
			Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<Dialog>()?.lblMessage.text == "お知らせ"));
			Engine.Run(60);
			Assert.Equal(3, w.windows.Count);
			Tap("Dialog.OnOkButton");
			Assert.True(w.isWait);
			Assert.True(Engine.RunUntil(() => !w.isWait));
			Assert.Equal("bg02", w.texBg.mainTexture.name);
			Assert.True(Engine.RunUntil(() => w.windows.Last().lblMessage.text == "a3"));
			// The skip asks first; a confirmed skip ends the story before its last line is read.
			Tap("StoryWindow.OnSkipButton");
			Assert.False(ended);
			Engine.Run(15);
			Tap("Dialog.OnOkButton");
			Assert.True(Engine.RunUntil(() => ended));
		} finally {
			s.Stop();
		}
	}

	[Fact]
	public void TheLibraryPlaysAnOpenStoryAndComesBack()
	{
		ReachHome();
		Tap("HeaderFooter.OnMenuButton");
		Tap("MenuSceneState.OnBtnLibraryScenario");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.LibraryScenario));
		Engine.Run(30);
		Object.FindObjectsOfType<ScenarioListItem>().Single(i => i.lblTitle.text == "プロローグ").GetComponent<UIButton>().OnClick();
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Story));
		Assert.EndsWith("（プロローグの台詞 2）", PlayStory());
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.LibraryScenario));
	}

	/// <summary>
	/// The tutorial's naming window refuses an empty name, one over ten letters and one with an NG word;
	/// a good name is registered and the tutorial ends on the home screen.
	/// </summary>
	[Fact]
	public void TheNamingWindowRefusesBadNamesAndRegistersAGoodOneThenGoesHome()
	{
		StartTutorial(TutorialProgress.MyPage);
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage));
		TutorialManager.Instance.OpenNamingWindow();
		foreach (string bad in new[] { " ", "12345678901", "admin2" }) {
			Program.Type("TutorialManager.inputName", bad);
			Tap("TutorialManager.OnNameOkButton");
			Assert.Contains(Object.FindObjectOfType<Dialog>().lblMessage.text, new[] { GameUtility.voidNickNameMes, GameUtility.invalidMes, "10文字以上入力されています。20文字以下で入力してください。" });
			Tap("Dialog.OnOkButton");
			Assert.True(string.IsNullOrEmpty(GameDataManager.Instance.NickName));
		}
		Program.Type("TutorialManager.inputName", "Carol");
		Tap("TutorialManager.OnNameOkButton");
		Assert.Equal("Carol\nでよろしいですか?", Object.FindObjectOfType<Dialog>().lblMessage.text);
		Tap("Dialog.OnOkButton");
		// The opening movie plays while the game loads; the download's end is told.
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<Dialog>()?.lblMessage.text == "ダウンロードが完了しました。"));
		Engine.Run(15);
		Tap("Dialog.OnOkButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage && Label("lblUserName") == "Carol"));
		Assert.Equal(TutorialProgress.BasicTutorialEnd, GameDataManager.Instance.tutorialProgress);
		JObject user = (JObject)Post(server, "player/info/")["user"];
		Assert.Equal("Carol", (string)user["nickname"]);
		Assert.True((bool)user["tutorial_end"]);
	}
}
