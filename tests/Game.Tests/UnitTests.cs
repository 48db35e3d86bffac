/*
 * Tests of the unit menu reached from the home screen. Each test drives the player program through
 * taps and then checks the result twice: in the client's game data and labels, and in the server's
 * record fetched with a post to player/info. The constructor seeds a server with extra units and
 * an item stack and points GAME_SERVER_URL at it before the program starts. The helpers turn the
 * server's packed unit and party strings into numbers, and they find list cells in screen order.
 * Every test begins at Home and moves on with To, which waits for a scene and then lets it settle
 * for 30 frames.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The unit jobs from the home screen: strengthening, evolution, selling, locks and the party.</summary>
public class UnitTests : PlayerTest
{
	/// <summary>
	/// xUnit builds a new instance of this class for each test, so each test gets a freshly seeded
	/// server of its own.
	/// </summary>
	readonly GameServer.Server seeded;

	/// <summary>
	/// The seed player (with its unit 9 at its max level and its evolution stones) with more units
	/// (materials of the base's own and other groups) and experience crystals, on a server of its own.
	/// </summary>
	public UnitTests()
	{
		// The lambda edits the seed player's JSON before the server is started with it.
		string data = DataWith(player => {
			JToken info = player["info"];
			// Each array holds a unique id, a unit id, a level and an experience value. Units 6, 7
			// and 8 are added to whatever the seed already holds.
			foreach (int[] u in new[] { new[] { 6, 11, 1, 0 }, new[] { 7, 121, 5, 300 }, new[] { 8, 151, 1, 0 } })
				((JArray)info["user_unit"]).Add(new JObject { ["unique_id"] = u[0], ["unit_id"] = u[1], ["level"] = u[2], ["experience"] = u[3], ["abilityFrameCnt"] = 1 });
			((JArray)info["item_box_info"]).Add(new JObject { ["id"] = 11, ["item_type"] = 5, ["item_id"] = 1, ["count"] = 3 });
			// The next unique id is set above every unique id the tests use.
			player["next_unique_id"] = 20;
		});
		seeded = GameServer.Server.Start(0, data);
		// This must be set before ReachHome starts the program, so that the client talks to this
		// server.
		System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", seeded.Url);
	}

	/// <summary>
	/// The base class is disposed first, while the server is still running; the server is stopped
	/// afterwards.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		seeded.Stop();
	}

	/// <summary>The player as the server holds it now.</summary>
	JObject ServerPlayer() { return Post(seeded, "player/info"); }

	/// <summary>The server's units: unique id → (unit id, level, experience, lock flag).</summary>
	Dictionary<int, int[]> ServerUnits()
	{
		// The server returns units as a single string: entries are separated by '@' and fields by
		// ','. Field 0 is the unique id, and fields 2 to 5 become the array; field 1 is skipped.
		// For example, an entry "1,x,11,9,1900,0" maps to 1 → {11, 9, 1900, 0}. A repeated unique
		// id makes ToDictionary throw.
		return ((string)ServerPlayer()["user_unit"]).Split('@').Select(u => u.Split(',')).ToDictionary(f => int.Parse(f[0]), f => new[] { int.Parse(f[2]), int.Parse(f[3]), int.Parse(f[4]), int.Parse(f[5]) });
	}

	long ServerGold() { return (long)ServerPlayer()["user"]["gold"]; }

	/// <summary>The unit held in the server's main party slot no.</summary>
	int ServerPartySlot(int no)
	{
		// Group 1 with edit type 1 is the party that these tests read. First throws if the slot
		// has no record.
		return (int)ServerPlayer()["edit_group"].First(g => (int)g["edit_type"] == 1 && (int)g["group_id"] == 1 && (int)g["no"] == no)["unique_unit_id"];
	}

	static GameDataManager Gdm { get { return GameDataManager.Instance; } }

	/// <summary>The active cells of the current list, in list order.</summary>
	static T[] Cells<T>() where T : FreeScrollViewCell
	{
		// Only "(Clone)" objects count, which leaves out the template cell. The key y × −1000 + x
		// sorts rows from top to bottom and then left to right. For example, cells at (0,0),
		// (100,0) and (0,−150) get the keys 0, 100 and 150000.
		return Object.FindObjectsOfType<T>().Where(c => c.name.Contains("(Clone)")).OrderBy(c => c.transform.localPosition.y * -1000 + c.transform.localPosition.x).ToArray();
	}

	/// <summary>
	/// This throws if no cell of that unique id is on screen.
	/// </summary>
	static UnitListItem Cell(int uniqueId) { return Cells<UnitListItem>().First(c => c.unitUniqueId == uniqueId); }

	static int[] Shown() { return Cells<UnitListItem>().Select(c => c.unitUniqueId).ToArray(); }

	/// <summary>
	/// The cell's handler is called directly, and then 30 frames let the screen react.
	/// </summary>
	static void TapCell(int uniqueId) { Cell(uniqueId).OnButton(); Engine.Run(30); }

	static void Home() { ReachHome(); Tap("OnUnitButton"); Assert.True(Engine.RunUntil(Shown<UnitSceneState>)); }

	/// <summary>
	/// The extra 30 frames let the new scene finish building before a test reads its labels.
	/// </summary>
	static void To(SceneType scene) { Assert.True(Engine.RunUntil(() => SceneControl.NowScene == scene), "not at " + scene); Engine.Run(30); }

	/// <summary>Five materials (two units, three experience crystals tapped in their tab) strengthen the base unit to the result screen.</summary>
	[Fact]
	public void StrengtheningFeedsMaterialsToTheBaseUnit()
	{
		Home();
		Tap("OnUnitUpGradeButton");
		To(SceneType.UnitStrengtheningSelect);
		// Unit 1 is the base; units 6 and 7 and three items picked by index are the five
		// materials.
		TapCell(1);
		To(SceneType.UnitStrengthening);
		Tap("OnMaterialBtn");
		To(SceneType.UnitExpMaterialSelect);
		TapCell(6);
		TapCell(7);
		Tap("OnChangeTab");
		for (int i = 0; i < 3; i++) Tap("itemListItem(Clone): " + i);
		Tap("OnSelectOk");
		To(SceneType.UnitStrengthening);
		Tap("OnPowUpButton");
		Tap("Dialog.OnOkButton");
		To(SceneType.UnitStrengtheningResult);
		// 600 frames let the result animation finish before the labels are read.
		Engine.Run(600);
		Assert.Equal("9", Label("lblLv"));
		Assert.Equal("131", Label("lblExp"));
		Assert.Equal("5.0%", Label("lblTrust"));
		Assert.Equal(9, Gdm.userUnit.GetUnitData(1).lv);
		Assert.Null(Gdm.userUnit.GetUnitData(6));
		// The gold drops from 10000 to 9500, a cost of 500.
		Assert.Equal(9500, Gdm.user.data.gold);
		var units = ServerUnits();
		// On the server, unit 1 keeps unit id 11, reaches level 9 with 1900 experience and stays
		// unlocked.
		Assert.Equal(new[] { 11, 9, 1900, 0 }, units[1]);
		Assert.False(units.ContainsKey(6) || units.ContainsKey(7));
		Assert.Equal(9500, ServerGold());
		Assert.Contains("25,100001,5,1,7", ((string)ServerPlayer()["item_box_info"]).Split('@'));
		Tap("OnTouchWindow");
		To(SceneType.UnitStrengthening);
	}

	[Fact]
	public void EvolutionTurnsAMaxLevelUnitIntoItsNextFormUsingItsMaterials()
	{
		Home();
		Tap("OnUnitEvoButton");
		To(SceneType.UnitEvolutionSelect);
		TapCell(9);
		To(SceneType.UnitEvolution);
		// Evolution needs 3000 gold, so the gold after it is 10000 − 3000 = 7000.
		Assert.Equal("3000", Label("lblNeedZeny"));
		Tap("OnEvolutionBtn");
		Tap("Dialog.OnOkButton");
		To(SceneType.EvolutionEffect);
		Engine.Run(150);
		Tap("OnTapWindow");
		To(SceneType.EvolutionResult);
		Assert.Equal("No.006", Label("lblNo"));
		Assert.Equal("/60", Label("lblMaxLv"));
		UnitData unit = Gdm.userUnit.GetUnitData(9);
		Assert.Equal(122, unit.unitId);
		Assert.Equal(1, unit.lv);
		// Unit 8 is used up as the material.
		Assert.Null(Gdm.userUnit.GetUnitData(8));
		Assert.Equal(1, Gdm.itemBox.GetEvoMaterial(3, 1).count);
		Assert.Equal(7000, Gdm.user.data.gold);
		var units = ServerUnits();
		Assert.Equal(new[] { 122, 1, 0, 0 }, units[9]);
		Assert.False(units.ContainsKey(8));
		Assert.Equal(7000, ServerGold());
		Assert.Contains("1\t122\t1", ((string)ServerPlayer()["unit_guide"]).Split('\u0001'));
	}

	[Fact]
	public void SellingTurnsUnitsIntoGoldWhenLeavingTheScreen()
	{
		Home();
		Tap("OnUnitSellButton");
		To(SceneType.UnitSell);
		TapCell(6);
		TapCell(7);
		// For units 6 and 7 together the price is 1800. Unit 7 alone sells for 1500, so unit 6
		// brings 300.
		Assert.Equal("1800", Label("lblSellGold"));
		Tap("OnSaleOkBtn");
		Tap("Dialog.OnOkButton");
		Tap("Dialog.OnOkButton");
		// The client's gold changes at once, but the server is checked only after leaving the
		// screen.
		Assert.Equal(11800, Gdm.user.data.gold);
		Tap("UnitSellSceneState.BackButton");
		To(SceneType.Unit);
		Assert.Null(Gdm.userUnit.GetUnitData(6));
		var units = ServerUnits();
		Assert.False(units.ContainsKey(6) || units.ContainsKey(7));
		Assert.Equal(11800, ServerGold());
	}

	[Fact]
	public void ASaleSentByALongTapIsNotSentAgainOnLeaving()
	{
		Home();
		Tap("OnUnitSellButton");
		To(SceneType.UnitSell);
		TapCell(6);
		Tap("OnSaleOkBtn");
		Tap("Dialog.OnOkButton");
		Tap("Dialog.OnOkButton");
		// The long tap is what sends the sale: unit 6 is already gone on the server before the
		// screen is left.
		Cell(8).OnLongTap();
		Engine.Run(60);
		Assert.False(ServerUnits().ContainsKey(6));
		Tap("HeaderFooter.OnHomeButton");
		To(SceneType.MyPage);
		// After leaving, the server's gold still matches the client's, so the sale was not counted
		// twice.
		Assert.Equal(Gdm.user.data.gold, ServerGold());
	}

	[Fact]
	public void TheInfoWindowShowsAUnitAndALockedUnitCannotBeSold()
	{
		Home();
		Tap("OnUnitListButton");
		To(SceneType.UnitList);
		TapCell(7);
		Assert.Equal("ミズハ", Label("lblName"));
		Assert.Equal("162", Label("lblExp"));
		Tap("UnitInfoWindow.OnBtnTrustIcon");
		Tap("UnitInfoWindow.OnLockButton");
		Tap("UnitInfoWindow.BackButton");
		Tap("UnitListSceneState.OnSellButton");
		To(SceneType.UnitSell);
		// The lock has reached the server by the time the sell screen opens, because field 3 is
		// the lock flag.
		Assert.Equal(1, ServerUnits()[7][3]);
		// Neither the locked unit 7 nor unit 1 gets selected, so OK reports that no unit is
		// selected and the gold stays at 10000.
		TapCell(7);
		TapCell(1);
		Tap("OnSaleOkBtn");
		Assert.Equal("売却する魔者が選択されていません。", Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		Assert.Equal(10000, Gdm.user.data.gold);
	}

	[Fact]
	public void APartyMemberIsChangedFromTheUnitMenuAndSentOnLeaving()
	{
		Home();
		Tap("OnUnit3");
		Tap("UnitSettingInfoWindow.OnUnitChangeBtn");
		To(SceneType.UnitFormationList);
		TapCell(6);
		To(SceneType.Unit);
		Assert.Equal("アルト", Label("lblMembers2"));
		// The server still holds unit 3 in slot 3 until the player leaves the unit menu.
		Assert.Equal(3, ServerPartySlot(3));
		Tap("HeaderFooter.OnHomeButton");
		To(SceneType.MyPage);
		Assert.Equal(6, ServerPartySlot(3));
	}

	[Fact]
	public void TheUnitListSortsByLevelAndFiltersByElementAndKeepsBothOnTheNextVisit()
	{
		Home();
		Tap("OnUnitListButton");
		To(SceneType.UnitList);
		// This is the default order before any sort.
		Assert.Equal(new[] { 1, 6, 2, 7, 9, 3, 8 }, Shown());
		Tap("UnitListSceneState.OnSortButton");
		var sort = Object.FindObjectOfType<AllSortDialog>();
		// The dialog's handler for the level key is called directly, with its button found by the
		// SortType index.
		sort.OnButton(sort.btns[(int)SortType.Lv].GetComponent<BtnLevelInfo>());
		sort.OnBtnDescending();
		sort.OnBtnOk();
		Engine.Run(30);
		Assert.Equal("Lv", Label("lblSort"));
		// Unit 9, the one at its max level, comes first in descending level order.
		Assert.Equal(new[] { 9, 7, 8, 3, 2, 6, 1 }, Shown());
		Tap("UnitListSceneState.OnFilterButton");
		// Filtering by element leaves units 9, 7 and 2, still in level order.
		Tap("imgElement1");
		Tap("AllFilterDialog.OnOkButton");
		Assert.Equal(new[] { 9, 7, 2 }, Shown());
		Assert.Equal("3/50", Label("lblUnitCnt"));

		Tap("UnitListSceneState.OnBackButton");
		To(SceneType.Unit);
		Tap("OnUnitListButton");
		To(SceneType.UnitList);
		// The sort and the filter are both still applied after leaving the list and coming back.
		Assert.Equal(new[] { 9, 7, 2 }, Shown());
	}

	/// <summary>
	/// Every list's sort dialog, from the screens as the player reaches them: a key's button, descending and OK reorder
	/// the list and change its sort label (a list with nothing to order only its label).
	/// </summary>
	[Fact]
	public void EveryListIsReorderedByTheKeyTappedInItsSortDialog()
	{
		Home();
		// Each entry holds the handlers tapped to reach a list, separated by spaces, plus the
		// screen's type name and the sort key to tap. Each entry starts from wherever the previous
		// one left off.
		var lists = new (string taps, string screen, SortType key)[] {
			("UnitSceneState.OnUnitListButton", "UnitListSceneState", SortType.Lv),
			("HeaderFooter.OnUnitButton UnitSceneState.OnUnitUpGradeButton", "UnitStrengtheningSelectSceneState", SortType.Hp),
			("HeaderFooter.OnUnitButton UnitSceneState.OnUnitEvoButton", "UnitEvolutionSelectSceneState", SortType.Lv),
			("HeaderFooter.OnUnitButton UnitSceneState.OnUnitSellButton", "UnitSellSceneState", SortType.Hp),
			("HeaderFooter.OnUnitButton UnitSceneState.OnUnitFormationButton", "UnitFormationListSceneState", SortType.Lv),
			("UnitFormationListSceneState.OnBackButton UnitSceneState.OnUnitUpGradeButton unitListItem(Clone):_0x0 OnMaterialBtn", "UnitExpMaterialSelectSceneState", SortType.Hp),
			("HeaderFooter.OnFriendButton", "FriendListSceneState", SortType.LoginTime),
			("HeaderFooter.OnTownButton ItemMenuSceneState.OnItemButton", "ItemListSceneState", SortType.Name),
			("ItemListSceneState.OnSaleButton", "ItemSaleSceneState", SortType.Name),
			("HeaderFooter.OnTownButton ItemMenuSceneState.OnMaterialButton", "PreparationMaterialListSceneState", SortType.Rare),
			("PreparationMaterialListSceneState.OnSaleButton", "PreparationMaterialSaleSceneState", SortType.Name),
			("HeaderFooter.OnTownButton ItemMenuSceneState.OnSkillButton", "AbilityListSceneState", SortType.Rare),
			("HeaderFooter.OnTownButton ItemEquipInfo.OnButton", "ItemFormationListSceneState", SortType.Name),
			("ItemFormationListSceneState.BackButton ItemMenuSceneState.OnAccessoryButton", "AccessoryListSceneState", SortType.Lv),
			("AccessoryListSceneState.OnSaleButton", "AccessorySaleSceneState", SortType.Hp),
			("HeaderFooter.OnTownButton ItemMenuSceneState.OnAccessoryEvoButton", "AccessoryEvolutionSelectSceneState", SortType.Lv),
			("HeaderFooter.OnTownButton ItemMenuSceneState.OnAccessoryStUpButton", "AccessoryStrengtheningSelectSceneState", SortType.Hp),
			("acceListItem(Clone):_0x0 materialBtn1", "AccessoryExpMaterialSelectSceneState", SortType.Lv),
			("HeaderFooter.OnUnitButton UnitSceneState.OnUnit1 UnitSettingInfoWindow.OnUnitEquipBtn Equip", "AcceEquipListWindow", SortType.Hp),
			("AcceEquipListWindow.OnBackButton EquipSkill_(1)", "AbilityEquipListWindow", SortType.Name),
			("UnitInfoWindow.BackButton HeaderFooter.OnHomeButton MyPageSceneState.OnQuestButton DungeonButton.OnButton quest1-1", "FriendBattleSelectWindow", SortType.UserLv),
		};
		foreach (var (taps, screen, key) in lists) {
			// Underscores stand for spaces inside a single name, such as "unitListItem(Clone):
			// 0x0".
			foreach (string tap in taps.Split(' ')) Tap(tap.Replace('_', ' '));
			Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<MonoBehaviour>().Any(m => m.GetType().Name == screen)), screen);
			Engine.Run(30);
			// Last picks one screen if several objects share the type name.
			MonoBehaviour list = Object.FindObjectsOfType<MonoBehaviour>().Last(m => m.GetType().Name == screen);
			// Lists name their sort label either lblSort or lblSortType. If neither field exists,
			// this throws.
			UILabel label = (UILabel)(list.GetType().GetField("lblSort") ?? list.GetType().GetField("lblSortType")).GetValue(list);
			// A screen without a public grid field gives null here. Order then returns "", and
			// only the label is checked.
			var grid = list.GetType().GetField("grid")?.GetValue(list) as FreeScrollGrid;
			string before = label.text, order = Order(grid);
			Tap(screen + ".OnSortButton");
			// The key's button is found by the SortType value, for example btnSort plus the number
			// of SortType.Lv.
			Tap("btnSort" + (int)key);
			Tap("AllSortDialog.OnBtnDescending");
			Tap("AllSortDialog.OnBtnOk");
			Assert.True(before != label.text, screen);
			// The order must change unless the list has no grid or fewer than two entries to
			// reorder.
			Assert.True(grid == null || grid.MaxCellData < 2 || order != Order(grid), screen + ": " + order);
		}
	}

	/// <summary>The unique ids (and item ids) of a list's entries (units, items, accessories or abilities), in list order.</summary>
	static string Order(FreeScrollGrid grid)
	{
		// For each cell, the first public field whose value has a uniqueId field is taken. It is
		// written as "uniqueId/itemId", with nothing after the slash when there is no itemId;
		// units therefore give strings such as "9/,7/".
		return grid == null ? "" : string.Join(",", Enumerable.Range(0, grid.MaxCellData).Select(i => {
			object cell = grid.GetCellData(i);
			object data = cell.GetType().GetFields().Select(f => f.GetValue(cell)).First(v => v?.GetType().GetField("uniqueId") != null);
			return data.GetType().GetField("uniqueId").GetValue(data) + "/" + data.GetType().GetField("itemId")?.GetValue(data);
		}));
	}

	[Fact]
	public void SkillBoardCellsAreLearnedWithCoresForTheUnitsStatusAndSkillFrame()
	{
		Home();
		Tap("OnUnit1");
		Tap("UnitSettingInfoWindow.OnUnitGearBtn");
		To(SceneType.SkillBoard);
		// HP starts at 130. Learning cell 1 (HP+10) below brings it to 140.
		Assert.Equal("130", Label("lblHp"));
		// Cell 3 opens only after an evolution; cell 2 (a skill frame) is learned with cell 1 (HP+10) before it.
		Object.FindObjectsOfType<Sphere>().First(x => x.name == "Sphere_3").OnButton();
		// Tapping the locked cell 3 opens no learn window, so no title is shown.
		Assert.True(string.IsNullOrEmpty(Label("lblTitle")));
		Object.FindObjectsOfType<Sphere>().First(x => x.name == "Sphere_2").OnButton();
		Engine.Run(30);
		Assert.Equal(new[] { "x2", "x1" }, new[] { Label("lblNeedCnt0"), Label("lblNeedCnt1") });
		Tap("SphereLearnWindow.OnLearnButton");
		Assert.Equal("2個の能力を習得します", Label("lblLearnDesc"));
		Tap("SphereLearnResultWindow.OnLearn");
		Assert.Equal("140", Label("lblHp"));
		Assert.Equal(140, Gdm.userUnit.GetUnitData(1).Hp);
		// Cell 2 raises the skill frame count from 1 to 2. The server keeps this count in field 7
		// of the unit entry.
		Assert.Equal(2, Gdm.userUnit.GetUnitData(1).abilityFrameCnt);
		Tap("SkillBoardSceneState.BackButton");
		To(SceneType.Unit);
		JObject info = ServerPlayer();
		// The server lists the learned cells as 2 then 1, and it records ability 201 for this
		// unit.
		Assert.Equal(new[] { 2, 1 }, info["sphere_progress_values"][0]["honeycomb_ids"].Select(t => (int)t));
		Assert.Equal(new[] { 201 }, info["learn_skill_values"][0]["ability_ids"].Select(t => (int)t));
		Assert.Equal("2", ((string)info["user_unit"]).Split('@').Select(u => u.Split(',')).First(f => f[0] == "1")[7]);
		Assert.Contains("29,100001,8,1,1", (string)info["item_box_info"]);
		// No item-box entry with 8 and 2 as its middle fields remains.
		Assert.DoesNotContain(",8,2,", (string)info["item_box_info"]);
	}

	[Fact]
	public void SkillBoardCellsLearnedWithStonesStillSpendTheCoresOfACellThatCostsNoStones()
	{
		Home();
		Tap("OnUnit1");
		Tap("UnitSettingInfoWindow.OnUnitGearBtn");
		To(SceneType.SkillBoard);
		Object.FindObjectsOfType<Sphere>().First(x => x.name == "Sphere_2").OnButton();
		Engine.Run(30);
		Tap("SphereLearnWindow.OnGoldLearnButton");
		Tap("SphereLearnResultWindow.OnLearn");
		// Learning with gold still leaves 2 of item (8, 1), and the server's entry agrees.
		Assert.Equal(2, Gdm.itemBox.GetItemData(8, 1).count);
		Tap("SkillBoardSceneState.BackButton");
		To(SceneType.Unit);
		Assert.Contains("29,100001,8,1,2", (string)ServerPlayer()["item_box_info"]);
	}

	// The rules the jobs rest on.

	[Fact]
	public void StrengtheningMaterialsAddUpTheirExperienceAndCostAndAtMostFiveAreTaken()
	{
		Home();
		Tap("OnUnitUpGradeButton");
		To(SceneType.UnitStrengtheningSelect);
		TapCell(1);
		To(SceneType.UnitStrengthening);
		Tap("OnMaterialBtn");
		To(SceneType.UnitExpMaterialSelect);
		// Unit 2 is not taken as a material: the experience stays at 0.
		TapCell(2);
		Assert.Equal("0", Label("lblExp"));
		foreach (int id in new[] { 6, 7, 8, 9 }) TapCell(id);
		Tap("OnChangeTab");
		foreach (var item in Cells<UnitExpMaterialItemListItem>().Take(2)) { item.OnButton(); Engine.Run(5); }
		// There are six taps (four units and two items), but only five materials are kept.
		Assert.Equal(5, Gdm.upgradeMaterials.Count);
		Assert.Equal("2100", Label("lblExp"));
		Assert.Equal("500", Object.FindObjectOfType<UnitExpMaterialSelectSceneState>().lblGold.text);
		Tap("OnSelectOk");
		To(SceneType.UnitStrengthening);
		Assert.Equal("2100", Label("lblGetExp"));
		// The preview level comes with color markup around the level number.
		Assert.Equal("[77FFBBFF]10[-]", Label("lblLv"));
	}

	[Fact]
	public void SellingPricesByRarityAndLevelAndLeavesOutPartyMembers()
	{
		Home();
		Tap("OnUnitSellButton");
		To(SceneType.UnitSell);
		// Unit 1 is not counted, so only unit 9 is selected, for 12000. Tapping 9 again deselects
		// it.
		TapCell(1);
		TapCell(9);
		Assert.Equal("1", Label("lblCnt"));
		Assert.Equal("12000", Label("lblSellGold"));
		TapCell(9);
		TapCell(7);
		Assert.Equal("1500", Label("lblSellGold"));
		Tap("OnSaleOkBtn");
		// Unit 7 brings up the warning that a unit of three stars or more is in the sale.
		Assert.Equal("星3以上の魔者が\n選択されています。\n\n売却してもよろしいですか?", Label("lblMessage"));
	}

	[Fact]
	public void EvolutionIsRefusedBelowMaxLevelAndWithoutAFreeMaterialUnit()
	{
		Home();
		Tap("OnUnitEvoButton");
		To(SceneType.UnitEvolutionSelect);
		TapCell(1);
		To(SceneType.UnitEvolution);
		Tap("OnEvolutionBtn");
		// Unit 1 is below its max level, so evolution is refused before any material check.
		Assert.Equal("レベルが足りません。", Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		Tap("UnitEvolutionSceneState.BackButton");
		To(SceneType.UnitEvolutionSelect);
		// Locking unit 8 leaves unit 9 with no free material unit, so the screen shows none held.
		Cell(8).OnLongTap();
		Engine.Run(30);
		Tap("UnitInfoWindow.OnLockButton");
		Tap("UnitInfoWindow.BackButton");
		TapCell(9);
		To(SceneType.UnitEvolution);
		Assert.Equal("0個所持", Label("lblPosiNum"));
		Tap("OnEvolutionBtn");
		Assert.Equal("進化素材が足りません。", Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		// After the refusal, the server still holds unit 9 at unit id 121.
		Assert.Equal(121, ServerUnits()[9][0]);
	}

	[Fact]
	public void APartyMemberSwapsPlacesWithTheLeaderAndOnlyANonLeaderSlotCanBeEmptied()
	{
		Home();
		Tap("OnUnit1");
		Tap("UnitSettingInfoWindow.OnUnitChangeBtn");
		To(SceneType.UnitFormationList);
		// The leader's list offers no removal entry.
		Assert.DoesNotContain(Cells<UnitListItem>(), c => c.unitListData.isRemove);
		Tap("OnBackButton");
		To(SceneType.Unit);
		Tap("OnUnit3");
		Tap("UnitSettingInfoWindow.OnUnitChangeBtn");
		To(SceneType.UnitFormationList);
		// For a non-leader slot, the first cell is the removal entry.
		Assert.True(Cells<UnitListItem>()[0].unitListData.isRemove);
		// Putting the leader into slot 3 swaps the two: slot 1 gets unit 3 and slot 3 gets unit 1.
		TapCell(1);
		To(SceneType.Unit);
		Assert.Equal(new[] { "ガルム", "ミズハ", "アルト" }, new[] { Label("lblMembers0"), Label("lblMembers1"), Label("lblMembers2") });
		Tap("OnUnit2");
		Tap("UnitSettingInfoWindow.OnUnitChangeBtn");
		To(SceneType.UnitFormationList);
		// The removal entry empties slot 2, which the server stores as 0.
		Cells<UnitListItem>()[0].OnButton();
		To(SceneType.Unit);
		Tap("HeaderFooter.OnHomeButton");
		To(SceneType.MyPage);
		Assert.Equal(new[] { 3, 0, 1 }, new[] { ServerPartySlot(1), ServerPartySlot(2), ServerPartySlot(3) });
	}
}
