/*
 * Runs the item menu's screens end to end against the seed player and checks each result three
 * ways: on screen through labels, in GameDataManager, and on the server through Server,
 * ServerCount and ServerAcce, which parse the player's records. Every scene change goes through
 * Reach, which waits for the scene and then runs a further second of frames so its lists exist
 * before TapCell looks for a cell. Gold starts at 10000, and each test's expected total is that
 * figure plus sales and minus costs.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The item menu's jobs: battle-item slots, the item and material lists and their sale, crafting,
/// and the accessories (strengthening, evolution, sale, lock, equipping, skill board). The seed
/// player holds battle items 1 (x5) and 2 (x4), herbs x5 and holy water x2, whetstones x3 and a
/// large one, evolution shards x2, exp crystals x10, records 1 (x3) and 2, ring 4 (equipped),
/// ring 30, bracelet 31 (level 10, its cap) and bracelet 32 (locked).
/// </summary>
public class ItemTests : PlayerTest
{
	#region helpers
	/// <summary>
	/// Every item test starts from home and opens the town menu.
	/// </summary>
	void OpenMenu()
	{
		ReachHome();
		Tap("OnTownButton");
		Assert.Equal(SceneType.ItemMenu, SceneControl.NowScene);
	}

	static void Open(string handler, SceneType scene)
	{
		Tap(handler);
		Reach(scene);
	}

	static void Reach(SceneType scene)
	{
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == scene));
		// 30 frames, one second, lets the new scene build its lists and windows before the next
		// tap.
		Engine.Run(30);
	}

	/// <summary>A tap on the active list cell that matches.</summary>
	static void TapCell<T>(Func<T, bool> match, Action<T> tap) where T : MonoBehaviour
	{
		// First throws when no active cell of that type matches, so a missing row fails the test
		// here.
		tap(UnityEngine.Object.FindObjectsOfType<T>().First(match));
		Engine.Run(30);
	}

	/// <summary>
	/// Accessories are picked by unique id: 4 is the equipped ring, 30 the free ring, 31 the capped
	/// bracelet and 32 the locked one.
	/// </summary>
	static void TapAcce(int uniqueId) { TapCell<AccessoryListItem>(c => c.acceListData.acceData.uniqueId == uniqueId, c => c.OnButton()); }

	static string[] Labels(string name) { return UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.name == name).Select(l => l.text).ToArray(); }

	/// <summary>What the server now holds for the player.</summary>
	JObject Server() { return Post(server, "player/info"); }

	long ServerGold() { return (long)Server()["user"]["gold"]; }

	/// <summary>The server's count of an item (0 when the record is gone).</summary>
	int ServerCount(int type, int id)
	{
		// The item box is '@'-separated records of five comma fields, with type in field 2, id in
		// 3 and count in 4; FirstOrDefault gives 0 once the record has gone.
		return ((string)Server()["item_box_info"]).Split('@').Select(r => r.Split(',')).Where(f => f.Length == 5 && f[2] == type.ToString() && f[3] == id.ToString())
			.Select(f => int.Parse(f[4])).FirstOrDefault();
	}

	/// <summary>The server's record of an accessory (unique id, user, id, level, exp, lock, trust, evolved, ...), null when gone.</summary>
	string[] ServerAcce(int uniqueId)
	{
		// Records are '@'-separated and comma-split; the match is on field 0, the unique id, and
		// FirstOrDefault gives null once the accessory is gone.
		return ((string)Server()["user_accessory"]).Split('@').Select(r => r.Split(',')).FirstOrDefault(f => f[0] == uniqueId.ToString());
	}
	#endregion

	#region jobs
	[Fact]
	public void ABattleItemSlotIsFilledAndTheServerKeepsIt()
	{
		OpenMenu();
		// Slot 1 is the second battle-item slot.
		UnityEngine.Object.FindObjectsOfType<ItemEquipInfo>().First(e => e.index == 1).OnButton();
		Reach(SceneType.ItemFormationList);
		TapCell<ItemListItem>(c => c.itemId == 2, c => c.OnButton());
		// Item 2 (x4 in the box) may be set at most 2 in this slot.
		Assert.Equal("最大設定可能数：2個", Label("lblMaxNumText"));
		Tap("DialogItemNumber.OnOkButton");
		Reach(SceneType.ItemMenu);
		Assert.Contains("2/2", Labels("lblCnt"));
		var slot = (JObject)Server()["battle_item"][1];
		Assert.Equal(2, (int)slot["item_id"]);
		Assert.Equal(2, (int)slot["item_count"]);
		// Setting 2 in the slot leaves 2 of the 4 in the box.
		Assert.Equal(2, ServerCount(6, 2));
	}

	[Fact]
	public void ItemsAreSoldForGold()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnItemButton", SceneType.ItemList);
		Open("ItemListSceneState.OnSaleButton", SceneType.ItemSale);
		TapCell<ItemListItem>(c => c.itemType == 5, c => c.OnButton());
		// 10 exp crystals (type 5) at 50 each total 500, which takes gold from 10000 to 10500.
		Assert.Contains("500", Labels("lblTotalZeny"));
		Tap("ItemSaleDetailWindow.OnOkButton");
		Tap("ItemSaleSceneState.OnSaleButton");
		Tap("Dialog.OnOkButton");
		Assert.Equal("売却しました。", Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		Assert.Equal("10500", Label("lblZeny"));
		Open("ItemSaleSceneState.BackButton", SceneType.ItemList);
		Assert.Equal(0, ServerCount(5, 1));
		Assert.Equal(10500, ServerGold());
	}

	[Fact]
	public void MaterialsAreSoldForGold()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnMaterialButton", SceneType.PreparationMaterialList);
		Open("PreparationMaterialListSceneState.OnSaleButton", SceneType.PreparationMaterialSale);
		TapCell<ItemListItem>(c => c.itemType == 7 && c.itemId == 2, c => c.OnButton());
		// One tap left lowers the sale from the 2 held holy waters to 1, sold for 20.
		Tap("ItemSaleDetailWindow.OnBtnLeft");
		Assert.Contains("20", Labels("lblTotalZeny"));
		Tap("ItemSaleDetailWindow.OnOkButton");
		Tap("PreparationMaterialSaleSceneState.OnSaleButton");
		Tap("Dialog.OnOkButton");
		Tap("Dialog.OnOkButton");
		Open("PreparationMaterialSaleSceneState.BackButton", SceneType.PreparationMaterialList);
		Assert.Equal(1, ServerCount(7, 2));
		Assert.Equal(10020, ServerGold());
	}

	[Fact]
	public void AlchemySpendsMaterialsAndGoldForTheProduct()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnAlchemyButton", SceneType.Alchemy);
		TapCell<AlchemyListItem>(c => c.recipe.id == 1, c => c.OnListBtn());
		// Recipe 1 can be made at most twice: holy water (7/2) runs out after two.
		Assert.Equal("2", Label("lblMaxCreateCnt"));
		Tap("AlchemyResultWindow.OnRightButton");
		// Two crafts cost 600, 300 each, so gold falls from 10000 to 9400.
		Assert.Equal("600 SZ", Label("lblNeedMoney"));
		Tap("AlchemyResultWindow.OnAlchemy");
		Assert.True(Engine.RunUntil(Shown<AlchemyCompleteDialog>));
		Assert.Equal("2", Label("lblCreateCount"));
		Assert.Equal("7", Label("lblHaveCount"));
		Assert.Equal("9400", Label("lblZeny"));
		Engine.Run(30);
		Tap("AlchemyCompleteDialog.OnOkButton");
		Assert.Contains("7", Labels("lblPossessionCnt"));
		// Herbs go from 5 to 1 and holy water from 2 to 0, while battle item 1 goes from 5 to 7.
		Assert.Equal(1, ServerCount(7, 1));
		Assert.Equal(0, ServerCount(7, 2));
		Assert.Equal(7, ServerCount(6, 1));
		Assert.Equal(9400, ServerGold());
	}

	[Fact]
	public void AnAccessoryIsStrengthenedWithAnAccessoryAndAWhetstone()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnAccessoryStUpButton", SceneType.AccessoryStrengtheningSelect);
		TapAcce(4);
		Reach(SceneType.AccessoryStrengthening);
		Open("AccessoryStrengtheningSceneState.OnMaterialBtn", SceneType.AccessoryExpMaterialSelect);
		TapAcce(30);
		Tap("AccessoryExpMaterialSelectSceneState.OnChangeTab");
		TapCell<UnitExpMaterialItemListItem>(c => c.itemData.itemId == 1, c => c.OnButton());
		Open("AccessoryExpMaterialSelectSceneState.OnSelectOk", SceneType.AccessoryStrengthening);
		// The ring 30 and whetstone 1 together give 400 experience for 200 gold, taking ring 4
		// from level 1 to 5.
		Assert.Equal("400", Label("lblGetExp"));
		Assert.Contains("200", Labels("lblGold"));
		Assert.Equal("[77FFBBFF]5[-]/10", Label("lblLv"));
		Tap("AccessoryStrengtheningSceneState.OnPowUpButton");
		Tap("Dialog.OnOkButton");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.StrengtheningEffect));
		Tap("StrengtheningEffectSceneState.OnTapWindow");
		Assert.True(Engine.RunUntil(() => SceneControl.NowScene == SceneType.AccessoryStrengtheningResult));
		Tap("AccessoryStrengtheningResultSceneState.OnTouchWindow");
		Assert.Equal("5", Label("lblLv"));
		Assert.Equal(9800, GameDataManager.Instance.user.data.gold);
		string[] a = ServerAcce(4);
		// Fields 3, 4 and 6 are level 5, experience 400 and trust 5; ring 30 is used up and
		// whetstones drop from 3 to 2.
		Assert.Equal(new[] { "5", "400", "5" }, new[] { a[3], a[4], a[6] });
		Assert.Null(ServerAcce(30));
		Assert.Equal(2, ServerCount(17, 1));
		Assert.Equal(9800, ServerGold());
	}

	[Fact]
	public void AnAccessoryAtItsCapEvolves()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnAccessoryEvoButton", SceneType.AccessoryEvolutionSelect);
		Assert.Contains("進化可能", Labels("lblEvolution"));
		TapAcce(31);
		Reach(SceneType.AccessoryEvolution);
		// Evolving the bracelet at its cap of 10 raises the cap to 30.
		Assert.Equal("レベル上限 30", Label("lblAfterMaxLv"));
		Tap("AccessoryEvolutionSceneState.OnEvolution");
		Tap("Dialog.OnOkButton");
		Reach(SceneType.EvolutionEffect);
		Open("EvolutionEffectSceneState.OnTapWindow", SceneType.EvolutionResult);
		Assert.Equal("/30", Label("lblMaxLv"));
		Open("EvolutionResultSceneState.OnTouchWindow", SceneType.AccessoryEvolutionSelect);
		Assert.True(GameDataManager.Instance.userAccessory.GetAccessoryData(31).isEvo);
		Assert.Equal("True", ServerAcce(31)[7]);
		Assert.Null(ServerAcce(30));
		Assert.Equal(0, ServerCount(4, 1));
		// Evolution uses up ring 30 and both evolution shards, and costs 1000 gold.
		Assert.Equal(9000, ServerGold());
	}

	[Fact]
	public void AccessoriesAreSoldButNotLockedOrEquippedOnes()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnAccessoryButton", SceneType.AccessoryList);
		Open("AccessoryListSceneState.OnSaleButton", SceneType.AccessorySale);
		TapAcce(31);
		TapAcce(32);
		TapAcce(4);
		// Taps on the locked bracelet 32 and the equipped ring 4 select nothing, so only 31 is
		// counted, at 250 x 10 = 2500.
		Assert.Equal("1", Label("lblSelectCnt"));
		Assert.Equal("2500", Label("lblTotalZeny"));
		Tap("AccessorySaleSceneState.OnSaleButton");
		Tap("Dialog.OnOkButton");
		Tap("Dialog.OnOkButton");
		Open("AccessorySaleSceneState.BackButton", SceneType.AccessoryList);
		Assert.Null(ServerAcce(31));
		Assert.NotNull(ServerAcce(32));
		Assert.NotNull(ServerAcce(4));
		Assert.Equal(12500, ServerGold());
	}

	[Fact]
	public void AnAccessorySaleSentByALongTapIsNotSentAgainOnLeaving()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnAccessoryButton", SceneType.AccessoryList);
		Open("AccessoryListSceneState.OnSaleButton", SceneType.AccessorySale);
		TapAcce(31);
		Tap("AccessorySaleSceneState.OnSaleButton");
		Tap("Dialog.OnOkButton");
		Tap("Dialog.OnOkButton");
		// After the sale, a long tap on ring 30 and leaving for home must not send the finished
		// sale again, so gold stays at 12500.
		TapCell<AccessoryListItem>(c => c.acceListData.acceData.uniqueId == 30, c => c.OnLongTap());
		Engine.Run(30);
		Assert.Null(ServerAcce(31));
		Open("HeaderFooter.OnHomeButton", SceneType.MyPage);
		Assert.Equal(12500, ServerGold());
	}

	[Fact]
	public void AnAccessoryIsLockedFromItsInfoWindow()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnAccessoryButton", SceneType.AccessoryList);
		TapAcce(30);
		Assert.True(Engine.RunUntil(Shown<AccessoryInfo>));
		Tap("AccessoryInfo.OnBtnTrustIcon");
		Tap("AccessoryInfo.OnLockBtn");
		Tap("AccessoryInfo.BackButton");
		Open("AccessoryListSceneState.OnBackButton", SceneType.ItemMenu);
		// Field 5 of the record is the lock flag, now "1".
		Assert.Equal("1", ServerAcce(30)[5]);
		Assert.True(GameDataManager.Instance.userAccessory.GetAccessoryData(30).isLock);
	}

	[Fact]
	public void AnAccessorysSkillBoardCellsAreLearnedWithRecords()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnAccessoryButton", SceneType.AccessoryList);
		TapAcce(31);
		Assert.True(Engine.RunUntil(Shown<AccessoryInfo>));
		Open("AccessoryInfo.OnGearBtn", SceneType.AccessorySkillBoard);
		Assert.Equal("51", Label("lblHp"));
		// The cell after the evolution stays shut; cell 2 is learned with cell 1 before it, for 1 + 2 records.
		TapCell<Sphere>(x => x.name == "Sphere_3", x => x.OnButton());
		Assert.True(string.IsNullOrEmpty(Label("lblTitle")));
		TapCell<Sphere>(x => x.name == "Sphere_2", x => x.OnButton());
		// Learning cell 2 also learns cell 1 before it, for 1 + 2 = 3 records, all of record 1, so
		// its count goes to 0.
		Assert.Equal("x3", Label("lblNeedCnt0"));
		Engine.Run(30);
		Tap("SphereLearnWindow.OnLearnButton");
		Assert.Equal("2個の能力を習得します", Label("lblLearnDesc"));
		Tap("SphereLearnResultWindow.OnLearn");
		// The learned cells raise the bracelet's HP from 51 to 61.
		Assert.Equal("61", Label("lblHp"));
		Assert.Equal("18", Label("lblPow"));
		Open("AccessorySkillBoardSceneState.BackButton", SceneType.AccessoryList);
		JObject info = Server();
		// The server lists the learned cells as 2 then 1.
		Assert.Equal(new[] { 2, 1 }, info["accessory_sphere_progress_values"][0]["honeycomb_ids"].Select(t => (int)t));
		Assert.Equal(0, ServerCount(9, 1));
		Assert.Equal(61, GameDataManager.Instance.userAccessory.GetAccessoryData(31).Hp);
	}

	[Fact]
	public void AnAccessoryIsEquippedOnAUnitFromItsInfoWindow()
	{
		ReachHome();
		Tap("OnUnitButton");
		Open("OnUnitListButton", SceneType.UnitList);
		TapCell<UnitListItem>(c => c.unitUniqueId == 2, c => c.OnButton());
		Assert.Equal("100", Label("lblHp"));
		Tap("UnitInfoWindow.OnEquipButton");
		Engine.Run(30);
		TapAcce(30);
		Tap("EquipChangeWindow.OnOkButton");
		// Equipping ring 30 on unit 2 raises the unit's HP from 100 to 110.
		Assert.Equal("110", Label("lblHp"));
		Assert.Equal(2, GameDataManager.Instance.userAccessory.GetAccessoryData(30).equipUnitId);
		Tap("UnitInfoWindow.BackButton");
		Open("HeaderFooter.OnHomeButton", SceneType.MyPage);
		JObject info = Server();
		// Equipped accessories are kept per unit in two parallel arrays, so the unit's index in
		// the keys picks its entry in the values.
		int at = info["setting_accessory_keys"].Select(t => (int)t).ToList().IndexOf(2);
		Assert.Equal(30, (int)info["setting_accessory_values"][at]["unique_accessory_ids"][0]);
	}
	#endregion

	#region rules
	[Fact]
	public void BattleItemSlotsKeepOneStackOfAnItemReturnItemsAndRefillToTheLimit()
	{
		OpenMenu();
		// Item 1 is in slot 0: for slot 1 it is masked and cannot be picked.
		UnityEngine.Object.FindObjectsOfType<ItemEquipInfo>().First(e => e.index == 1).OnButton();
		Reach(SceneType.ItemFormationList);
		TapCell<ItemListItem>(c => c.itemId == 1, c => c.OnButton());
		Assert.False(Shown<DialogItemNumber>());
		Open("ItemFormationListSceneState.BackButton", SceneType.ItemMenu);
		// The recommended fill tops slot 0 up from 1 to its limit of 3 out of the box.
		Tap("ItemMenuSceneState.OnAddButton");
		// The recommended fill takes 2 more from the box, which goes from 5 to 3 as the slot goes
		// from 1 to 3.
		Assert.Contains("3/3", Labels("lblCnt"));
		Assert.Equal(3, GameDataManager.Instance.itemBox.GetBattleItemData(1).count);
		// Slot 0's list starts with the remove row, which puts its items back in the box.
		UnityEngine.Object.FindObjectsOfType<ItemEquipInfo>().First(e => e.index == 0).OnButton();
		Reach(SceneType.ItemFormationList);
		TapCell<ItemListItem>(c => c.itemListData.isRemove, c => c.OnButton());
		Reach(SceneType.ItemMenu);
		// The remove row returns the slot's 3 to the box, giving 6, and the server shows slot 0
		// empty.
		Assert.Equal(6, GameDataManager.Instance.itemBox.GetBattleItemData(1).count);
		Open("HeaderFooter.OnHomeButton", SceneType.MyPage);
		Assert.Equal(0, (int)Server()["battle_item"][0]["item_id"]);
		Assert.Equal(6, ServerCount(6, 1));
	}

	[Fact]
	public void SalePricesFollowTypeRarityLevelAndEvolution()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnItemButton", SceneType.ItemList);
		Open("ItemListSceneState.OnSaleButton", SceneType.ItemSale);
		foreach (int type in new[] { 6, 5 }) {
			TapCell<ItemListItem>(c => c.itemType == type && c.itemId == (type == 6 ? 2 : 1), c => c.OnButton());
			Tap("ItemSaleDetailWindow.OnOkButton");
		}
		// 4 x 30 for the battle items, 10 x 50 for the crystals; a 3-star item asks again.
		Assert.Equal("620", Label("lblTotalZeny"));
		Tap("ItemSaleSceneState.OnSaleButton");
		// The crystals are 3-star, so the sale asks for confirmation, and the cancel leaves gold
		// at 10000.
		Assert.Equal("星3以上のアイテムが\n選択されています。\n売却してもよろしいですか?", Label("lblMessage"));
		Tap("Dialog.OnCancelButton");
		Open("ItemSaleSceneState.BackButton", SceneType.ItemList);
		Assert.Equal(10000, ServerGold());
		// Accessories sell at rarity price x level: 100 x 1 and 250 x 10.
		Open("HeaderFooter.OnTownButton", SceneType.ItemMenu);
		Open("ItemMenuSceneState.OnAccessoryButton", SceneType.AccessoryList);
		Open("AccessoryListSceneState.OnSaleButton", SceneType.AccessorySale);
		TapAcce(30);
		TapAcce(31);
		// Ring 30 sells for 100 x 1 and bracelet 31 for 250 x 10, 2600 in all.
		Assert.Equal("2600", Label("lblTotalZeny"));
		// Evolved, the bracelet sells at 1.5 times: 250 x 10 x 1.5.
		Open("AccessorySaleSceneState.BackButton", SceneType.AccessoryList);
		Open("AccessoryListSceneState.OnBackButton", SceneType.ItemMenu);
		Open("ItemMenuSceneState.OnAccessoryEvoButton", SceneType.AccessoryEvolutionSelect);
		TapAcce(31);
		Reach(SceneType.AccessoryEvolution);
		Tap("AccessoryEvolutionSceneState.OnEvolution");
		Tap("Dialog.OnOkButton");
		Reach(SceneType.EvolutionEffect);
		Open("EvolutionEffectSceneState.OnTapWindow", SceneType.EvolutionResult);
		Open("EvolutionResultSceneState.OnTouchWindow", SceneType.AccessoryEvolutionSelect);
		Open("AccessoryEvolutionSelectSceneState.OnBackButton", SceneType.ItemMenu);
		Open("ItemMenuSceneState.OnAccessoryButton", SceneType.AccessoryList);
		Open("AccessoryListSceneState.OnSaleButton", SceneType.AccessorySale);
		TapAcce(31);
		Assert.Equal("3750", Label("lblTotalZeny"));
		Tap("AccessorySaleSceneState.OnSaleButton");
		Assert.StartsWith("進化済みの魔具が", Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		Tap("Dialog.OnOkButton");
		Open("AccessorySaleSceneState.BackButton", SceneType.AccessoryList);
		// The evolution cost 1000, leaving 9000, and the evolved bracelet sold for 3750.
		Assert.Equal(9000 + 3750, ServerGold());
	}

	[Fact]
	public void AccessoryLevelsStopAtTheCap()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnAccessoryStUpButton", SceneType.AccessoryStrengtheningSelect);
		// At its cap the bracelet takes no whetstones (nor locked or equipped accessories).
		TapAcce(31);
		Reach(SceneType.AccessoryStrengthening);
		Open("AccessoryStrengtheningSceneState.OnMaterialBtn", SceneType.AccessoryExpMaterialSelect);
		TapAcce(32);
		TapAcce(4);
		Tap("AccessoryExpMaterialSelectSceneState.OnChangeTab");
		// With the bracelet at its cap, tapping the locked and equipped accessories and a
		// whetstone still leaves the material list empty.
		TapCell<UnitExpMaterialItemListItem>(c => true, c => c.OnButton());
		Open("AccessoryExpMaterialSelectSceneState.OnSelectOk", SceneType.AccessoryStrengthening);
		Assert.Empty(GameDataManager.Instance.upgradeMaterials);
		Tap("AccessoryStrengtheningSceneState.OnPowUpButton");
		Assert.Equal("素材が選択されていません。", Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		// A ring at level 1 given 3000 experience stops at level 10 and its total experience.
		Open("AccessoryStrengtheningSceneState.BackButton", SceneType.AccessoryStrengtheningSelect);
		TapAcce(4);
		Reach(SceneType.AccessoryStrengthening);
		Open("AccessoryStrengtheningSceneState.OnMaterialBtn", SceneType.AccessoryExpMaterialSelect);
		Tap("AccessoryExpMaterialSelectSceneState.OnChangeTab");
		// The large whetstone gives 3000 experience; the level stops at 10 and the experience at
		// 2031, for 100 gold.
		TapCell<UnitExpMaterialItemListItem>(c => c.itemData.itemId == 2, c => c.OnButton());
		Open("AccessoryExpMaterialSelectSceneState.OnSelectOk", SceneType.AccessoryStrengthening);
		Assert.Equal("[77FFBBFF]10[-]/10", Label("lblLv"));
		Assert.Equal("---", Label("lblExp"));
		Tap("AccessoryStrengtheningSceneState.OnPowUpButton");
		Tap("Dialog.OnOkButton");
		Reach(SceneType.StrengtheningEffect);
		string[] a = ServerAcce(4);
		// The server keeps level 10 and experience 2031, not the full 3000.
		Assert.Equal(new[] { "10", "2031" }, new[] { a[3], a[4] });
		Assert.Equal(9900, ServerGold());
	}

	[Fact]
	public void AlchemyIsRefusedWhenMaterialsOrGoldAreShort()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnAlchemyButton", SceneType.Alchemy);
		TapCell<AlchemyListItem>(c => c.recipe.id == 2, c => c.OnListBtn());
		// Recipe 2 is refused for want of gold, and its craft button is disabled.
		Assert.Equal("スカイゼニーが足りないため錬金できません", Label("lblDescription"));
		AlchemyResultWindow window = UnityEngine.Object.FindObjectOfType<AlchemyResultWindow>();
		Assert.False(window.alchemyButton.GetComponent<UIButton>().enabled);
		Tap("AlchemyResultWindow.OnCancel");
		TapCell<AlchemyListItem>(c => c.recipe.id == 1, c => c.OnListBtn());
		// Three taps right still stop at 2, the most the materials allow.
		foreach (int n in new[] { 1, 2, 3 }) Tap("AlchemyResultWindow.OnRightButton");
		Assert.Equal("2", Label("lblCreateCnt"));
		Tap("AlchemyResultWindow.OnAlchemy");
		Assert.True(Engine.RunUntil(Shown<AlchemyCompleteDialog>));
		Engine.Run(30);
		Tap("AlchemyCompleteDialog.OnOkButton");
		TapCell<AlchemyListItem>(c => c.recipe.id == 1, c => c.OnListBtn());
		Assert.Equal("素材が足りないため錬金できません", Label("lblDescription"));
		// After crafting twice, the materials are gone, so the most that can be made is 0 and the
		// button is disabled again.
		Assert.Equal("0", Label("lblMaxCreateCnt"));
		Assert.False(window.alchemyButton.GetComponent<UIButton>().enabled);
	}

	[Fact]
	public void TheAccessoryListIsSortedAndFilteredFromItsDialogs()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnAccessoryButton", SceneType.AccessoryList);
		var grid = UnityEngine.Object.FindObjectOfType<AccessoryListSceneState>().grid;
		// Reads the grid's data in order, by unique id, so the list's order can be compared as a
		// string.
		Func<string> order = () => string.Join(",", Enumerable.Range(0, grid.MaxCellData).Select(i => ((AcceListData)grid.GetCellData(i)).acceData.uniqueId));
		// The list opens in unique-id order.
		Assert.Equal("4,30,31,32", order());
		Tap("AccessoryListSceneState.OnSortButton");
		AllSortDialog sort = UnityEngine.Object.FindObjectsOfType<AllSortDialog>().Last();
		sort.OnButton(sort.btns[(int)SortType.Lv].GetComponent<BtnLevelInfo>());
		sort.OnBtnDescending();
		Tap("AllSortDialog.OnBtnOk");
		// Sorting by level, descending, puts the bracelets first.
		Assert.Equal("31,32,30,4", order());
		Assert.Equal("Lv", Label("lblSort"));
		Tap("AccessoryListSceneState.OnFilterButton");
		AllFilterDialog filter = UnityEngine.Object.FindObjectsOfType<AllFilterDialog>().Last();
		filter.OnFilterWithRare(filter.imgRares[1].GetComponent<BtnLevelInfo>());
		Tap("AllFilterDialog.OnOkButton");
		// The rarity filter at index 1 leaves the two bracelets.
		Assert.Equal("31,32", order());
		Assert.Equal("2/50", Label("lblCnt"));
	}

	[Fact]
	public void AnAccessoryBelowItsCapCannotEvolve()
	{
		OpenMenu();
		Open("ItemMenuSceneState.OnAccessoryEvoButton", SceneType.AccessoryEvolutionSelect);
		// Only bracelet 31, at its cap, is marked as able to evolve.
		Assert.Single(Labels("lblEvolution"), t => t == "進化可能");
		TapAcce(32);
		Reach(SceneType.AccessoryEvolution);
		Tap("AccessoryEvolutionSceneState.OnEvolution");
		Assert.Equal("レベルが足りません。", Label("lblMessage"));
		Tap("Dialog.OnOkButton");
		// The refused evolution leaves 32 unevolved on the server and gold at 10000.
		Assert.Equal("False", ServerAcce(32)[7]);
		Assert.Equal(10000, ServerGold());
	}
	#endregion
}
