using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The quest: home → world map → quest list → battle → result → world, and the retire.</summary>
public class QuestTests : PlayerTest
{
	/// <summary>Home to the first quest's battle (what is done in its formation first), waiting for the first command.</summary>
	static void EnterFirstQuest(System.Action inFormation = null)
	{
		ReachHome();
		Engine.Run(30);
		Tap("MyPageSceneState.OnQuestButton");
		Assert.True(Engine.RunUntil(Shown<DungeonButton>));
		Tap("DungeonButton.OnButton");
		Tap("quest1-1");
		// No helper (the server lists none): on to the formation.
		Tap("FriendBattleSelectWindow.OnButton");
		inFormation?.Invoke();
		Tap("GoButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.Battle && BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ActionSelect));
	}

	/// <summary>The first quest entered and fought with one command until the party falls; the continue dialog.</summary>
	static BtlContinueDialog LoseFirstQuest(string command)
	{
		EnterFirstQuest();
		for (int i = 0; i < 300 && !Shown<BtlContinueDialog>(); i++) Tap(command);
		Assert.True(Engine.RunUntil(Shown<BtlContinueDialog>));
		return Object.FindObjectOfType<BtlContinueDialog>();
	}

	/// <summary>What the server holds for the player (its player/info answer).</summary>
	JObject ServerPlayer(GameServer.Server at = null) { return Post(at ?? server, "player/info/"); }

	/// <summary>A server of its own whose first quest has these waves (and whose units are at that level).</summary>
	GameServer.Server FirstQuestWith(string waves, int level = 1)
	{
		string data = DataWith(player => { foreach (JToken u in player["info"]["user_unit"]) u["level"] = level; });
		var quests = JObject.Parse(File.ReadAllText(Path.Combine(data, "quests.json")));
		quests["quests"][0]["waves"] = JArray.Parse(waves);
		File.WriteAllText(Path.Combine(data, "quests.json"), quests.ToString());
		GameServer.Server own = GameServer.Server.Start(0, data);
		System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", own.Url);
		return own;
	}

	[Fact]
	public void ClearingTheFirstQuestGivesItsRewardsAndDropAndOpensTheNext()
	{
		EnterFirstQuest();
		for (int i = 0; i < 200 && SceneControl.NowScene == SceneType.Battle; i++) Tap("BattleUIManager.OnAttackButton");
		Assert.True(Engine.RunUntil(() => Label("lblGetSz") == "150" && Label("lblGetExp") == "30"));
		// No helper: no friend window.
		Assert.False(Shown<BattleResultFriendWindow>());
		// The second wave's Garum (3 of its group's 5 stars) drops itself.
		Assert.Equal(new[] { "chr_rarity_star", "chr_rarity_star", "chr_rarity_star", "chr_rarity_star_back", "chr_rarity_star_back" },
			Object.FindObjectsOfType<BtlResultDropBox>().SelectMany(b => b.unitRareStars).Where(x => x.activeSelf).Select(x => x.GetComponent<UISprite>().spriteName).Where(n => n != null && n != ""));

		Tap("BattleResultUserLvUpWindow.OnOkButton");
		Tap("BattleResultInfoWindow.OnOkButton");
		Tap("BattleResultUnitLvUpWindow.OnOkButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.World && Label("quest1-2") != null));
		Assert.Equal("10150", Label("lblZeny"));
		Assert.Equal(6, GameDataManager.Instance.itemBox.GetItemData(6, 1).count);

		JObject player = ServerPlayer(), user = (JObject)player["user"];
		Assert.Equal(10150, (int)user["gold"]);
		Assert.Equal(2, (int)user["level"]);
		Assert.Equal(30, (int)user["experience"]);
		Assert.InRange((int)user["current_lp"], 15, 16);
		Assert.Equal("1\t1\t1\t1\t1\t1", (string)player["user_quest"]);
		Assert.EndsWith(",6,1,6", (string)player["item_box_info"]);
		Assert.Equal(2, GameDataManager.Instance.userUnit.units.Count(u => u.unitId == 151));
		Assert.Equal(2, ((string)player["user_unit"]).Split('@').Count(u => u.Split(',')[2] == "151"));
	}

	[Fact]
	public void AWaveOfFourFoesBringsTheFourthInWhenOneFallsAndIsCleared()
	{
		string foe = "{\"unit_id\": 151, \"level\": 1, \"give_exp\": 5, \"give_sz\": 10}";
		GameServer.Server own = FirstQuestWith("[[" + string.Join(",", foe, foe, foe, foe) + "]]", 20);
		try {
			EnterFirstQuest();
			Assert.Equal(3, BattleUnitManager.Instance.GetNoDeadEnemies().Count);
			for (int i = 0; i < 200 && SceneControl.NowScene == SceneType.Battle; i++) Tap("BattleUIManager.OnAttackButton");
			Assert.True(Engine.RunUntil(() => Label("lblGetSz") == "40" && Label("lblGetExp") == "20"));
		} finally {
			own.Stop();
		}
	}

	[Fact]
	public void TheMapsNextButtonAtTheLastStepLeavesTheMapsButtonsWorking()
	{
		GameServer.Server own = GameServer.Server.Start(0, DataWith(player => { player["progress_id"] = 3; player["info"]["user"]["tutorial_status"] = 3; }));
		System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", own.Url);
		ReachHome();
		Tap("MyPageSceneState.OnQuestButton");
		Assert.True(Engine.RunUntil(Shown<DungeonButton>));
		Tap("WorldSceneState.OnNextProgress");
		Tap("WorldSceneState.OnBackButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.MyPage));
		own.Stop();
	}

	[Fact]
	public void RetiringFromTheMenuSpendsTheStaminaAndGivesNothing()
	{
		// A member tapped twice in the formation: its info, then its full info window, closed again.
		EnterFirstQuest(() => {
			Tap("FormationWindow.OnUnit2");
			Tap("FormationWindow.OnUnit2");
			Assert.Equal("水の術を使う少女。", Label("lblDescription"));
			Tap("UnitInfoWindow.BackButton");
			Assert.True(Engine.RunUntil(() => !Shown<UnitInfoWindow>() && Shown<FormationWindow>()));
		});
		Tap("BattleUIManager.OnMenuButton");
		Tap("BtlUiMenuDialog.OnBtnRetire");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.World && Label("quest1-1") != null));
		// The map's list holds only what the player has reached.
		Assert.Null(Label("quest1-2"));
		Assert.Equal("10000", Label("lblZeny"));

		JObject player = ServerPlayer();
		Assert.Equal(10000, (int)player["user"]["gold"]);
		Assert.InRange((int)player["user"]["current_lp"], 15, 16);
		Assert.Equal("1\t1\t1\t1\t1\t0", (string)player["user_quest"]);
	}

	[Fact]
	public void ALostBattleOffersTheContinueAndItsRetireLeavesTheQuestUncleared()
	{
		// A server of its own whose first quest holds a foe far above the new party.
		GameServer.Server strong = FirstQuestWith("[[{\"unit_id\": 12, \"level\": 40}]]");
		try {
			BtlContinueDialog dialog = LoseFirstQuest("BattleUIManager.OnAttackButton");
			Assert.Equal(BattleTypes.ProgressType.GameOver, BattleProgressManager.Instance.Progress);
			Assert.True(BattleUnitManager.Instance.CheckPlayerGroupDeath());

			// The retire button of the dialog, then its confirmation.
			dialog.ToRetireConfirmation();
			dialog.RetireAction();
			Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.World && Label("quest1-1") != null));
			Assert.Equal("1\t1\t1\t1\t1\t0", (string)ServerPlayer(strong)["user_quest"]);
		} finally {
			strong.Stop();
		}
	}

	[Fact]
	public void TheSkillSpendsItsSpAndTheFormationsBattleItemIsUsedAndCountedDown()
	{
		EnterFirstQuest();
		BtlUnitControl alto = BattleUnitManager.Instance.playerUnits[0];
		int sp = alto.status.now.sp;
		Assert.True(Engine.RunUntil(() => BattleUnitManager.Instance.selectUnit == alto));
		Tap("SkillButton");
		Assert.True(Engine.RunUntil(() => GameObject.Find("SkillButton1(Clone): 0x0") != null));
		Tap("SkillButton1(Clone): 0x0");
		// The next unit takes the formation's cure aid (one of it); the third attacks.
		Tap("ItemButton");
		Assert.Equal("キュアエイド", Label("lblName"));
		Assert.Equal("x1", Label("lblItemCount"));
		Tap("Item1");
		Tap("AttackButton");
		Assert.True(Engine.RunUntil(() => BattleSceneManager.Instance.turnCnt == 1 && BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ActionSelect));
		Assert.Equal(sp - 5, alto.status.now.sp);
		Assert.Equal(0, GameDataManager.Instance.itemFormation.battleFormation[0].count);

		for (int i = 0; i < 200 && SceneControl.NowScene == SceneType.Battle; i++) Tap("BattleUIManager.OnAttackButton");
		// The result hands the server's count back to the formation.
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.BattleResult && GameDataManager.Instance.itemFormation.formation[0].count == 0));
		Assert.Equal(0, (int)ServerPlayer()["battle_item"][0]["item_count"]);
	}

	[Fact]
	public void ALostBattleIsContinuedWithStonesAndFoughtOnToItsResult()
	{
		GameServer.Server own = FirstQuestWith("[[{\"unit_id\": 12, \"level\": 2}]]");
		try {
			// Only guarding, the party falls. The continue, its confirmation: 100 of the 150 free stones; the party stands again.
			BtlContinueDialog dialog = LoseFirstQuest("BattleUIManager.OnGuardButton");
			dialog.ToRecoveryConfirmation();
			dialog.ContinueActionUserProcessing();
			Assert.True(Engine.RunUntil(() => BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ActionSelect));
			Assert.False(BattleUnitManager.Instance.CheckPlayerGroupDeathOne());
			Assert.Equal(50, (int)ServerPlayer(own)["user"]["free_stone_count"]);

			for (int i = 0; i < 200 && SceneControl.NowScene == SceneType.Battle; i++) Tap("BattleUIManager.OnAttackButton");
			Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.BattleResult));
			Assert.Equal("1\t1\t1\t1\t1\t1", (string)ServerPlayer(own)["user_quest"]);
		} finally {
			own.Stop();
		}
	}

	/// <summary>
	/// A normal attack of 100 power on no defence deals 100 (±5%); a guard halves it, a weakness of -50
	/// raises it by half, a critical hit multiplies it by 2.5 (the unit's critical magnification).
	/// </summary>
	[Fact]
	public void ANormalAttackIsHalvedByGuardRaisedByWeaknessAndMultipliedByACritical()
	{
		EnterFirstQuest();
		BtlUnitControl a = BattleUnitManager.Instance.playerUnits[0], t = BattleUnitManager.Instance.enemyUnits[0];
		int Hit(System.Action<BtlUnitStatusData, BtlUnitStatusData> set)
		{
			a.status.UpdateCalcStatus();
			t.status.UpdateCalcStatus();
			BtlUnitStatusData ac = a.status.calc, tc = t.status.calc;
			ac.power = 100; ac.accuracy = 1000; ac.critical = -1000;
			tc.defense = 0; tc.hp = tc.maxHp = 100000; tc.isGuard = false;
			set(ac, tc);
			a.targetCtrl = t;
			a.actionData = new BtlActionData();
			a.action.ResultNormalAttack();
			return a.actionData.dicValueData["0_0"][0].valueHp;
		}
		Assert.Equal("アルト", a.unitData.name);
		Assert.InRange(Hit((x, y) => { }), 95, 105);
		Assert.InRange(Hit((x, y) => y.isGuard = true), 47, 53);
		Assert.InRange(Hit((x, y) => y.fireResist = -50), 142, 158);
		Assert.InRange(Hit((x, y) => x.critical = 1000), 237, 263);
	}
}
