using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scene table that Unity's build settings and scene files would hold: each scene name of
/// SceneControl.sceneName and the root components that the code implies for it.
/// </summary>
public static class Scenes
{
	static readonly Dictionary<string, Type[]> special = new Dictionary<string, Type[]> {
		// The first scene holds the objects that live for the whole run.
		{ "SplashScene", new[] { typeof(SmartBeat.SmartBeatBehaviour), typeof(UrlReceiver), typeof(SchemeController), typeof(OuterFrame), typeof(GameDataManager), typeof(TutorialManager) } },
		// The arena's scene state, with its top controller under it.
		{ "ArenaTop", new[] { typeof(ArenaSceneState) } },
		// Home, with the tutorial manager that shows the co-op and arena guides.
		{ "MyPage", new[] { typeof(TutorialManager), typeof(MyPageSceneState) } },
		{ "MultiTop", new[] { typeof(MultiTopController) } },
		{ "MultiMatching", new[] { typeof(MultiMatchingCtrl) } },
		{ "Battle", new[] { typeof(BattleSceneManager), typeof(BattleUnitManager), typeof(BattleUIManager), typeof(BattleCameraManager), typeof(BattleSkillManager), typeof(BattleDropItemManager), typeof(BattleLoadManager) } },
		// The story scenes: the story window and the state that loads its scenario.
		{ "PrologueScene", new[] { typeof(StoryWindow), typeof(StorySceneState) } },
		{ "Story", new[] { typeof(StoryWindow), typeof(StorySceneState) } },
		// The footer's shop: the stone packages and the box extension window.
		{ "Shop", new[] { typeof(ShopPurchaseSceneState), typeof(ShopAddFrameWindow) } },
		{ "Option", new[] { typeof(OptionSceneState), typeof(SoundSettingGroup) } },
		{ "UnitStrengthening", new[] { typeof(StrengtheningSceneState) } },
	};

	/// <summary>Values that a scene file holds for its root components (scene name → setter).</summary>
	static readonly Dictionary<string, Action<Component>> inspector = new Dictionary<string, Action<Component>> {
		// The battle: four player slots (the party and a friend) and three enemy slots, a status for each (ten
		// status effect icons with their up and down arrows, a target mark for each player slot); the continue
		// dialog hidden until a defeat; the scene manager's PhotonView for the multi and arena RPCs. The skill
		// behaviour's caster and target are set when a skill runs: none in the scene (it ends when it has no child).
		{ "Battle", c => {
			if (c is BattleUnitManager m) { m.playerUnits = Units(m, true, 4); m.enemyUnits = Units(m, false, 3); }
			if (c is BattleSceneManager) c.gameObject.AddComponent<PhotonView>();
			if (c is BattleSkillManager sk) {
				UnityEngine.Object.Destroy(sk.sb.invoker.gameObject);
				UnityEngine.Object.Destroy(sk.sb.target.gameObject);
				sk.sb.invoker = sk.sb.target = null;
			}
			if (!(c is BattleUIManager ui)) return;
			ui.continueDialog.gameObject.SetActive(false);
			ui.playerWindows = Slots<BtlUiPlayerStatusWindow>(ui, "playerWindow", 4).ToList();
			foreach (BtlUiPlayerStatusWindow w in ui.playerWindows) w.statusEffectIcons = EffectIcons(w);
			ui.enemyStatus = Slots<BtlUiEnemyStatus>(ui, "enemyStatus", 3).ToList();
			foreach (BtlUiEnemyStatus e in ui.enemyStatus) { e.statusEffectIcons = EffectIcons(e); e.attackTargetIcons = Slots<BtlUiAttackTargetIcon>(e, "targetIcon", 4).ToList(); }
			ui.bossStatus.statusEffectIcons = EffectIcons(ui.bossStatus);
			ui.bossStatus.targetIcons = Slots<BtlUiAttackTargetIcon>(ui.bossStatus, "targetIcon", 4).ToList();
			Commands(ui);
		} },
		// The battle result: the drop box (five rarity stars for an item, five for a unit), a unit's group (five
		// stars, six status values and their rises) and an accessory's group for each unit slot; a mission row
		// and its star for each of the quest's three missions; the friend window (hidden until it has partners) and its
		// three partner groups (five stars, their four request buttons off until one is shown).
		{ "BattleResult", c => {
			if (!(c is BattleResultSceneState s)) return;
			var box = s.infoWindow.rewardItemOrigin.GetComponent<BtlResultDropBox>();
			box.rareStars = StarObjects(box).ToArray();
			box.unitRareStars = StarObjects(box).ToArray();
			s.unitLvUpWindow.unitGroups = Slots<BtlResultUnitGroup>(s.unitLvUpWindow, "unitGroup", 4).Select(g => {
				g.stars = StarObjects(g);
				g.lblValues = Slots<UILabel>(g, "lblValue", 6).ToList();
				g.objUpGroups = Slots<GameObject>(g, "objUpGroup", 6).ToList();
				g.lblUpValues = Slots<UILabel>(g, "lblUpValue", 6).ToList();
				return g.gameObject;
			}).ToList();
			s.acceLvUpWindow.acceGroups = Slots<BtlResultAcceGroup>(s.acceLvUpWindow, "acceGroup", 4).Select(g => g.gameObject).ToList();
			s.infoWindow.trophyItems = Slots<GameObject>(s.infoWindow, "trophyItem", 3).ToList();
			s.infoWindow.trophyStars = Slots<SwitchTabSetting>(s.infoWindow, "trophyStar", 3).ToList();
			s.friendWindow.gameObject.SetActive(false);
			s.friendWindow.friendGroup = Slots<BtlResultFriendGroup>(s.friendWindow, "friendGroup", 3).ToList();
			foreach (BtlResultFriendGroup g in s.friendWindow.friendGroup) {
				g.stars = StarObjects(g);
				foreach (GameObject b in new[] { g.btnFriendRegist, g.btnFriendCancel, g.btnFriendApproval, g.btnFriend }) b.SetActive(false);
			}
		} },
		// The world map: a dungeon layer and an era mark for each of the five ages; the quest list's friend
		// selection (its row friendListItem, five rarity stars, tapped to choose; its sort dialog; the unit info window) and
		// formation window: five parties (and a mark for each) of four members (the party and a friend), the member info and
		// the full unit info window,
		// the four battle-item slots item (1)..(4) (each tapped to choose its item from the list, then its count
		// dialog's OkButton), the GoButton to the quest.
		{ "World", c => {
			if (!(c is WorldSceneState w)) return;
			w.worldDungeons = Slots<WorldDungeon>(w, "WorldDungeon", 5).ToList();
			w.ageEraList = Slots<GameObject>(w, "ageEra", 5).ToList();
			GameObject friends = Prefab<FriendBattleSelectWindow>("FriendBattleSelectWindow", f => {
				f.listItemOrigin = Prefab<BtlFriendListItem>("friendListItem", i => {
					i.rankStars = StarObjects(i).ToArray();
					i.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(i, "OnButton"));
				}).gameObject;
				f.multiSettingPanel.SetActive(false);
				f.prefabDialogFriendSort = SortDialog("FriendSortDialog");
				f.unitInfoWindow = InfoWindow();
			}).gameObject;
			w.questWindowOrigin = Prefab<QuestList>("QuestList", q => {
				q.friendBattleSelectWindowOrigin = friends;
				q.formationWindowOrigin = Prefab<FormationWindow>("FormationWindow", f => {
					f.friendBattleSelectWindow = friends;
					f.partys = Slots<PartyGroup>(f, "party", 5);
					foreach (PartyGroup p in f.partys) p.members = Slots<MemberInfo>(p, "member", 4);
					f.imgIndexs = Slots<UISprite>(f, "imgIndex", 5);
					SettingInfo(f.unitInfo);
					f.unitInfoWindow = InfoWindow();
					SingleSetupItem items = f.setupItemWindow;
					items.itemEquips = Slots<ItemEquipInfo>(items, "item", 4);
					for (int i = 0; i < 4; i++) {
						items.itemEquips[i].name = "item (" + (i + 1) + ")";
						items.itemEquips[i].index = i;
						items.itemEquips[i].gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(items.itemEquips[i], "OnButton"));
					}
					items.grid.listItem = Resources.Load<GameObject>("listItem");
					ListCell<ItemListItem>(items.grid);
					items.selectNumWindow = Prefab<DialogItemNumber>("DialogItemNumber", d => Child(d.transform, "OkButton", typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(d, "OnOkButton"))).gameObject;
					Child(f.transform, "GoButton", typeof(UIButton));
					f.multiSettingPanel.SetActive(false);
				}).gameObject;
			}).gameObject;
			// The quest window's prefab is kept across loads of the map: its GoButton calls the map of this load.
			Transform go = w.questWindowOrigin.GetComponent<QuestList>().formationWindowOrigin.transform.Find("GoButton");
			EventDelegate.Set(go.GetComponent<UIButton>().onClick, w.OnChallengeQuest);
		} },
		// The gacha: its state object (SceneState), the view (a hidden template) with its single draw button
		// imgSingleBtn (a trigger beside it) and its confirmation (a hidden template) with its OkButton.
		{ "Gacha", c => {
			if (!(c is GachaSceneState s)) return;
			s.name = "SceneState";
			s.gachaViewOrigin.SetActive(false);
			GachaView v = s.gachaViewOrigin.GetComponent<GachaView>();
			v.imgBtnSingleBtn.name = "imgSingleBtn";
			v.imgBtnSingleBtn.gameObject.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(v, "SingleButton"));
			v.confirmationDialog.SetActive(false);
			GachaConfirmation ok = v.confirmationDialog.GetComponent<GachaConfirmation>();
			Child(ok.transform, "OkButton", typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(ok, "OnOkButton"));
		} },
		// The gacha reveal, result cards and unit window: five rarity stars, the unit info window.
		{ "GachaResultEffect", c => { if (c is GachaResultEffectSceneState s) s.imgStars = StarObjects(s); } },
		{ "GachaResult", c => {
			if (!(c is GachaResultSceneState s)) return;
			var u = s.unitOrigin.GetComponent<GachaResultUnit>();
			u.stars = StarObjects(u);
			s.unitInfoWindow = InfoWindow();
			s.unitOrigin.SetActive(false);
		} },
		// The shop's box extension buttons open the window for units or accessories; it starts closed, its slider sets the count.
		{ "Shop", c => {
			if (!(c is ShopAddFrameWindow w)) return;
			EventDelegate.Set(w.slider.onChange, w.OnSlider);
			foreach (ShopAddFrameWindow.Type t in new[] { ShopAddFrameWindow.Type.Unit, ShopAddFrameWindow.Type.Acce })
				EventDelegate.Set(new GameObject("btnExtend" + t, typeof(UIButton)).GetComponent<UIButton>().onClick, () => w.Set(t));
			w.gameObject.SetActive(false);
		} },
		// The first scene: the tutorial's texts, the header and footer, the library popup's five rarity stars.
		{ "SplashScene", c => { if (c is TutorialManager t) {
			TutorialTexts(t);
			Prefab<HeaderFooter>("HeaderFooter/HeaderFooter", Footer);
			Prefab<DialogLibraryPopup>("Dialog/DialogLibraryPopup", d => d.stars = StarObjects(d));
		} } },
		// The story scenes: the story window's speech bubbles.
		{ "PrologueScene", c => { if (c is StoryWindow w) Bubbles(w); } },
		{ "Story", c => { if (c is StoryWindow w) Bubbles(w); } },
		// The home screen's state object, found by its name when a BP comes back; its tutorial manager.
		{ "MyPage", c => { if (c is MyPageSceneState) c.name = "SceneState"; if (c is TutorialManager t) TutorialTexts(t); } },
		// The arena: five parties and their index marks, five BP icons, a rank label for each of the five
		// classes, the member info and the full unit info window; the BP refill window and the matching view start hidden.
		{ "ArenaTop", c => {
			if (!(c is ArenaSceneState s)) return;
			s.name = "SceneState";
			s.partys = Grow(s.partys, 5);
			s.imgIndex = Grow(s.imgIndex, 5);
			s.bpIcons = Grow(s.bpIcons, 5);
			s.lblRanks = Parts<UILabel>(s, "lblRank", 5);
			SettingInfo(s.unitInfo);
			s.unitInfoWindow = InfoWindow();
			s.recoveryBpWindow.gameObject.SetActive(false);
			foreach (string f in new[] { "MatchingSceneView", "MatchingSceneLabel", "MatchingCancelBtn" })
				((GameObject)typeof(ArenaTopController).GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(s.atc)).SetActive(false);
		} },
		// The co-op top: a room's cell, whose tap joins the room.
		{ "MultiTop", c => { if (c is MultiTopController m) m.grid.listItem = Prefab<MultiQuestButton>("MultiQuestButton", b => b.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(b, "SelectQuest"))).gameObject; } },
		// The arena result: its win, lose and draw banners hidden until the result shows one; the reward dialog's five
		// item slots and their detail rows (a name and a count label each); the ranking page's row (hidden template).
		{ "BattleResultArena", c => { if (c is BattleResultArenaSceneState s) {
			BattleResultArenaFastPage f = s.fastPage;
			foreach (GameObject g in new[] { f.objWin, f.objLose, f.objDraw }) g.SetActive(false);
			f.rewardItems = Slots<ArenaRewardListItem>(f.rewardItemsObj.transform, "rewardItem", 5).Select(i => i.gameObject).ToList();
			f.rewardDetails = Slots<GameObject>(f.rewardDetailsObj.transform, "rewardDetail", 5).Select(d => { Parts<UILabel>(d.transform, "lblReward", 2); return d; }).ToList();
			s.rankingPage.topGrid.listItem.GetComponent<RankingListItem>();
			s.rankingPage.topGrid.listItem.SetActive(false);
		} } },
		// Options: an off (0) and an on (1) button for each channel, each tap handing its level to the group.
		{ "Option", c => { if (c is SoundSettingGroup g) { g.seBtns = LevelButtons(g, "se", 2, g.OnBtnSelectSe); g.bgmBtns = LevelButtons(g, "bgm", 2, g.OnBtnSelectBgm); g.voiceBtns = LevelButtons(g, "voice", 2, g.OnBtnSelectVoice); } } },
		// Contact: a mail button for each subject (0-6); account records: a label for each of the 31 records.
		{ "MenuContact", c => { if (c is MenuContactSceneState s) LevelButtons(s, "btnContact", 7, s.OnBtnContact); } },
		{ "Administration", c => { if (c is AdministrationSceneState s) s.lblValues = Parts<UILabel>(s, "lblValue", 31).ToArray(); } },
		// The menu's transfer-code windows and the title's code input start closed.
		{ "Menu", c => { if (c is MenuSceneState s) { s.authEntryWindow.gameObject.SetActive(false); s.authShowWindow.gameObject.SetActive(false); } } },
		{ "Title", c => { if (c is TitleSceneState s) s.authInputWindow.gameObject.SetActive(false); } },
		// Player info: a rank label for each arena class, five rarity stars, the closed edit dialogs and their buttons.
		{ "MenuPlayerInfo", c => {
			if (!(c is MenuPlayerInfoSceneState s)) return;
			s.lblRanks = Parts<UILabel>(s, "lblRank", 5);
			s.stars = StarObjects(s).ToArray();
			s.dialogChgName.SetActive(false);
			s.dialogChgComment.SetActive(false);
			Button(s.transform, "btnName", s.OpenDialogName);
			Button(s.transform, "btnComment", s.OpenDialogCommnet);
			Button(s.dialogChgName.transform, "btnNameOk", s.ChgName);
			Button(s.dialogChgName.transform, "btnNameClose", s.CloseDialogName);
			Button(s.dialogChgComment.transform, "btnCommentOk", s.ChgCommnet);
			Button(s.dialogChgComment.transform, "btnCommentClose", s.CloseDialogCommnet);
		} },
		// The notice and mission lists: each grid in its tab's group, with its cell prefab.
		{ "Information", c => { if (c is InformationSceneState s) { CellPrefab<InformationListItem>(s.grid, s.infoGroup); CellPrefab<InformationListItem>(s.oldGrid, s.oldInfoGroup); CellPrefab<InformationListItem>(s.eventGrid, s.eventInfoGroup); } } },
		// Friends: the detail window's five rarity stars, four skill slots and unit info window, the sort dialog; the friend, approval
		// and applying lists each in its group, their rows (five rarity stars) tapped to open the detail; the search group's
		// component with its ID input (inputUserId) and its search button btnSearch.
		{ "FriendList", c => {
			if (!(c is FriendListSceneState s)) return;
			s.prefabDialogFriendSort = SortDialog("FriendSortDialog");
			foreach (var (grid, group) in new[] { (s.grid, s.listGroup), (s.approvalGrid, s.approvalListGroup), (s.applyingGrid, s.applyingListGroup) }) {
				CellPrefab<FriendListItem>(grid, group);
				grid.listItem.GetComponent<FriendListItem>().rankStars = Grow(grid.listItem.GetComponent<FriendListItem>().rankStars, 5);
			}
			var d = s.detailOrigin.GetComponent<FriendDetail>();
			d.rankStars = StarObjects(d).ToArray();
			d.imgSkills = Parts<UISprite>(d, "imgSkill", 4).ToArray();
			d.imgLocks = Parts<UISprite>(d, "imgLock", 4).ToArray();
			d.unitInfoWindow = InfoWindow();
			var search = s.SearchGroup.GetComponent<FriendSearchGroup>();
			Button(search.transform, "btnSearch", search.OnSearchButton);
		} },
		// The library's story and movie lists: their rows scenarioListItem and movieListItem.
		{ "LibraryScenario", c => { if (c is LibraryScenarioSceneState s) Row<ScenarioListItem>(s.listItemOrigin, "scenarioListItem"); } },
		{ "LibraryMovie", c => { if (c is LibraryMovieSceneState s) Row<MovieListItem>(s.listItemOrigin, "movieListItem"); } },
		{ "Mission", c => { if (c is MissionSceneState s) { CellPrefab<MissionListItem>(s.challengeGrid, s.challengeGroup); CellPrefab<MissionListItem>(s.completeGrid, s.completeGroup); } } },
		// The present box: its rows (five rarity stars), the dialog of what was received with its hidden row and the
		// label shown when nothing was left to receive.
		{ "Present", c => {
			if (!(c is PresentSceneState s)) return;
			CellPrefab<PresentListItem>(s.grid, s.gameObject);
			var row = s.grid.listItem.GetComponent<PresentListItem>();
			row.imgRankStars = Grow(row.imgRankStars, 5);
			s.prefabDialogPresentAllGet = Prefab<DialogPresentAllGet>("DialogPresentAllGet", d => {
				d.listItemOrigin.name = "presentGetListItem";
				d.listItemOrigin.SetActive(false);
				d.lblNonGetItem.text = "受け取れるプレゼントはありません。";
			}).gameObject;
		} },
		// The four battle-item slots of the item menu, each with its index and its button; its alchemy menu button
		// (ItemMenuButton (4)), the accessory list, strengthening and evolution buttons AcceMenuButton (1)-(3)
		// (triggers) and the noise effect CRTRoot that plays as the screen opens.
		{ "ItemMenu", c => {
			if (!(c is ItemMenuSceneState m)) return;
			Child(m.transform, "ItemMenuButton (4)", typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(m.OnAlchemyButton));
			EventDelegate.Callback[] acce = { m.OnAccessoryButton, m.OnAccessoryStUpButton, m.OnAccessoryEvoButton };
			for (int i = 0; i < acce.Length; i++) Trigger(m.transform, "AcceMenuButton (" + (i + 1) + ")", acce[i]);
			Child(m.transform, "CRTRoot", typeof(CRTControll));
			m.itemEquips = Grow(m.itemEquips, 4);
			for (int i = 0; i < 4; i++) {
				m.itemEquips[i].index = i;
				m.itemEquips[i].gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(m.itemEquips[i], "OnButton"));
			}
		} },
		// The item and accessory lists: their grids' cell prefabs (each cell has five rarity stars), their sort and filter dialogs.
		{ "ItemFormationList", c => { if (c is ItemFormationListSceneState s) Sorted<ItemListItem>(s.grid, "Item", out s.prefabDialogSortItem, out s.prefabDialogFilterItem); } },
		{ "ItemList", c => { if (c is ItemListSceneState s) Sorted<ItemListItem>(s.grid, "Item", out s.prefabDialogSortItem, out s.prefabDialogFilterItem); } },
		{ "ItemSale", c => { if (c is ItemSaleSceneState s) Sorted<ItemListItem>(s.grid, "Item", out s.prefabDialogSortItem, out s.prefabDialogFilterItem); } },
		{ "PreparationMaterialList", c => { if (c is PreparationMaterialListSceneState s) Sorted<ItemListItem>(s.grid, "Item", out s.prefabDialogSortItem, out s.prefabDialogFilterItem); } },
		{ "PreparationMaterialSale", c => { if (c is PreparationMaterialSaleSceneState s) Sorted<ItemListItem>(s.grid, "Item", out s.prefabDialogSortItem, out s.prefabDialogFilterItem); } },
		// Alchemy: its state object (found by name), the recipe cell, the crafting window's count arrows and OK
		// (LeftBtn/RightBtn/OkBtn(nomalButton)), the scene's back button imgBtn.
		{ "Alchemy", c => {
			if (!(c is AlchemySceneState s)) return;
			s.name = "SceneState";
			ListCell<AlchemyListItem>(s.grid);
			AlchemyResultWindow r = s.resultWindow;
			foreach (var (go, name, handler) in new[] { (r.addLeftButton, "LeftBtn", "OnLeftButton"), (r.addRightButton, "RightBtn", "OnRightButton"), (r.alchemyButton, "OkBtn", "OnAlchemy") }) {
				go.name = name + "(nomalButton)";
				go.GetComponent<UIButton>().onClick.Add(new EventDelegate(r, handler));
			}
			Button(s.transform, "imgBtn", s.BackButton);
		} },
		// The accessory lists (see AcceList).
		{ "AccessoryList", c => { if (c is AccessoryListSceneState s) AcceList(s.grid, out s.prefabAcceSortDialog, out s.prefabAcceFilterDialog, out s.accessoryInfoWindow); } },
		{ "AccessorySale", c => { if (c is AccessorySaleSceneState s) AcceList(s.grid, out s.prefabAcceSortDialog, out s.prefabAcceFilterDialog, out s.accessoryInfoWindow); } },
		{ "AccessoryStrengtheningSelect", c => { if (c is AccessoryStrengtheningSelectSceneState s) AcceList(s.grid, out s.prefabAcceSortDialog, out s.prefabAcceFilterDialog, out s.accessoryInfoWindow); } },
		{ "AccessoryEvolutionSelect", c => { if (c is AccessoryEvolutionSelectSceneState s) AcceList(s.grid, out s.prefabAcceSortDialog, out s.prefabAcceFilterDialog, out s.accessoryInfoWindow); } },
		// The strengthening screen: five material slots (each with its button materialBtn1-5, a trigger opening the
		// material selection), the power-up button StrengthButton(nomalButton); the preview and each slot show up
		// to five stars. The material selection's state object (SceneState) and OK (a trigger).
		{ "AccessoryStrengthening", c => {
			if (!(c is AccessoryStrengtheningSceneState s)) return;
			s.materials = Slots<StrengtheningMaterialItem>(s, "Material", 5);
			for (int i = 0; i < 5; i++) {
				s.materials[i].rareStars = StarObjects(s.materials[i]);
				Trigger(s.materials[i].transform, "materialBtn" + (i + 1), s.OnMaterialBtn);
			}
			s.acceInfo.rareStars = StarObjects(s.acceInfo).ToArray();
			Button(s.transform, "StrengthButton(nomalButton)", s.OnPowUpButton);
		} },
		{ "AccessoryStrengtheningResult", c => { if (c is AccessoryStrengtheningResultSceneState s) s.rareStars = StarObjects(s); } },
		// Accessory evolution: its state object (SceneState), its first material's button materialBtn1 and the
		// evolution button evoButton(nomalButton).
		{ "AccessoryEvolution", c => { if (c is AccessoryEvolutionSceneState s) {
			s.name = "SceneState";
			s.rareStars = StarObjects(s);
			Child(s.transform, "materialBtn1", typeof(UIButton));
			Button(s.transform, "evoButton(nomalButton)", s.OnEvolution);
		} } },
		// The skill boards (accessory and unit): seven cells Sphere_1..7 side by side (each tapped by a trigger
		// beside its button), each with a line to every other (unlinked until the board is set up), the learn
		// window's five material slots, the info window's two-state status and skill tab buttons and, for a unit,
		// its five rarity stars; their state objects (SceneState), the learn button LearningBtn (1) (a trigger) and
		// the unit learn result's OkBtn(nomalButton).
		{ "AccessorySkillBoard", c => { if (c is AccessorySkillBoardSceneState s) {
			s.name = "SceneState";
			s.spheres = Board(s, s.learnWindow, s.unitWindow);
			Trigger(s.learnWindow.transform, "LearningBtn (1)", s.learnWindow.OnLearnButton);
		} } },
		{ "SkillBoard", c => { if (c is SkillBoardSceneState s) {
			s.name = "SceneState";
			s.spheres = Board(s, s.learnWindow, s.unitWindow);
			s.unitWindow.rareStars = StarObjects(s.unitWindow).ToArray();
			Trigger(s.learnWindow.transform, "LearningBtn (1)", s.learnWindow.OnLearnButton);
			Button(s.learnResultWindow.transform, "OkBtn(nomalButton)", s.learnResultWindow.OnLearn);
		} } },
		{ "AccessoryExpMaterialSelect", c => { if (c is AccessoryExpMaterialSelectSceneState s) {
			s.name = "SceneState";
			AcceList(s.grid, out s.prefabAcceSortDialog, out s.prefabAcceFilterDialog, out s.accessoryInfoWindow);
			ListCell<UnitExpMaterialItemListItem>(s.itemGrid);
			Trigger(s.transform, "OkBtn(nomalButton)", s.OnSelectOk);
		} } },
		// The unit screens: the list cell and unit info window prefabs, a star for each of the five rarities, six status labels, five material slots.
		// The unit menu: its state object (SceneState), its noise effect CRTRoot and the buttons the tutorial finds
		// by name (each tap a trigger beside its button): the party members btnUnit1-5, strengthening, evolution,
		// and the unit window's skill board, equipment and member change buttons.
		{ "Unit", c => {
			if (!(c is UnitSceneState s)) return;
			SettingInfo(s.unitInfo);
			s.name = "SceneState";
			Child(s.transform, "CRTRoot", typeof(CRTControll));
			Trigger(s.unitInfo.transform, "BtnGear(nomalButton)", s.unitInfo.OnUnitGearBtn);
			Trigger(s.unitInfo.transform, "BtnEquip(nomalButton)", s.unitInfo.OnUnitEquipBtn);
			Trigger(s.unitInfo.transform, "BtnChange(nomalButton)", s.unitInfo.OnUnitChangeBtn);
			EventDelegate.Callback[] members = { s.OnUnit1, s.OnUnit2, s.OnUnit3, s.OnUnit4, s.OnUnit5 };
			for (int i = 0; i < members.Length; i++) Trigger(s.transform, "btnUnit" + (i + 1), members[i]);
			Trigger(s.transform, "BtnUnitUpGrade", s.OnUnitUpGradeButton);
			Trigger(s.transform, "BtnUnitEvo", s.OnUnitEvoButton);
		} },
		{ "UnitList", c => { if (c is UnitListSceneState s) UnitList(s.grid, out s.unitInfoWindow, out s.prefabUnitSortDialog, out s.prefabUnitFilterDialog); } },
		// The unit selections' state objects are found by name (SceneState); the list's slide in ends with the
		// end of the opening (OnInitShowEnd); the material selection's crystal cells and OK are tapped by triggers beside their buttons.
		{ "UnitStrengtheningSelect", c => { if (c is UnitStrengtheningSelectSceneState s) {
			s.name = "SceneState";
			s.tpListGroup.onFinished.Add(new EventDelegate(s, "OnInitShowEnd"));
			UnitList(s.grid, out s.unitInfoWindow, out s.prefabUnitSortDialog, out s.prefabUnitFilterDialog);
		} } },
		{ "UnitExpMaterialSelect", c => { if (c is UnitExpMaterialSelectSceneState s) {
			s.name = "SceneState";
			s.tpListGroup.onFinished.Add(new EventDelegate(s, "OnInitShowEnd"));
			UnitList(s.grid, out s.unitInfoWindow, out s.prefabUnitSortDialog, out s.prefabUnitFilterDialog);
			ListCell<UnitExpMaterialItemListItem>(s.itemGrid);
			Trigger(s.transform, "OkBtn(nomalButton)", s.OnSelectOk);
		} } },
		{ "UnitEvolutionSelect", c => { if (c is UnitEvolutionSelectSceneState s) {
			s.name = "SceneState";
			s.tpListGroup.onFinished.Add(new EventDelegate(s, "OnInitShowEnd"));
			UnitList(s.grid, out s.unitInfoWindow, out s.prefabUnitSortDialog, out s.prefabUnitFilterDialog);
		} } },
		{ "UnitSell", c => { if (c is UnitSellSceneState s) UnitList(s.grid, out s.unitInfoWindow, out s.prefabUnitSortDialog, out s.prefabUnitFilterDialog); } },
		{ "UnitFormationList", c => { if (c is UnitFormationListSceneState s) UnitList(s.grid, out s.unitInfoWindow, out s.prefabUnitSortDialog, out s.prefabUnitFilterDialog); } },
		// Strengthening: each material slot's button materialBtn1-5 (a trigger beside it) opens the material
		// selection; the power-up button StrengthButton (1) and the back button imgBtn.
		{ "UnitStrengthening", c => { if (c is StrengtheningSceneState s) {
			s.unitInfo.rareStars = StarObjects(s.unitInfo).ToArray();
			s.materials = Slots<StrengtheningMaterialItem>(s, "Material", 5);
			for (int i = 0; i < 5; i++) {
				s.materials[i].rareStars = StarObjects(s.materials[i]);
				Trigger(s.materials[i].transform, "materialBtn" + (i + 1), s.OnMaterialBtn);
			}
			Button(s.transform, "StrengthButton (1)", s.OnPowUpButton);
			Button(s.transform, "imgBtn", s.BackButton);
		} } },
		// The ability list: its cells, its sort and filter dialogs.
		{ "AbilityList", c => { if (c is AbilityListSceneState s) Sorted<UnitSkillListItem>(s.grid, "Skill", out s.prefabDialogSkillSort, out s.prefabDialogSkillFilter); } },
		// The strengthening effect: an image and an animation for each of the five materials.
		{ "StrengtheningEffect", c => { if (c is StrengtheningEffectSceneState s) { s.textures = Grow(s.textures, 5); s.materials = Grow(s.materials, 5); } } },
		{ "UnitStrengtheningResult", c => { if (c is UnitStrengtheningResultSceneState s) s.rareStars = StarObjects(s); } },
		// Evolution: the material slots' buttons materialBtn1-3 and the evolution button evoButton(nomalButton).
		{ "UnitEvolution", c => { if (c is UnitEvolutionSceneState s) {
			s.beforeRares = StarObjects(s);
			s.afterRares = StarObjects(s);
			for (int i = 0; i < s.materials.Length; i++) Child(s.materials[i].transform, "materialBtn" + (i + 1), typeof(UIButton));
			Button(s.transform, "evoButton(nomalButton)", s.OnEvolutionBtn);
		} } },
		{ "EvolutionResult", c => { if (c is EvolutionResultSceneState s) s.rareStars = StarObjects(s); } },
		// The library's list: each section's cell (five rarity stars, its tap the cell's OnButton); the hidden details a
		// tapped entry opens (five stars each, the three forms of a unit's evolution tree, in the unit detail and its unit part).
		{ "LibraryList", c => {
			if (!(c is LibraryListSceneState s)) return;
			ListCell<LibraryUnitListItem>(s.unitView.grid);
			ListCell<LibraryMonsterListItem>(s.monsterView.grid);
			ListCell<LibraryAcceListItem>(s.acceView.grid);
			ListCell<LibraryItemListItem>(s.itemView.grid);
			ListCell<LibrarySkillListItem>(s.skillGrid);
			foreach (FreeScrollViewCell cell in new FreeScrollGrid[] { s.unitView.grid, s.monsterView.grid, s.acceView.grid, s.itemView.grid, s.skillGrid }.Select(g => g.listItem.GetComponent<FreeScrollViewCell>()))
				cell.GetType().GetField("imgRankStars").SetValue(cell, StarObjects(cell).ToArray());
			var unit = s.unitDetailOrigin.GetComponent<LibraryUnitDetail>();
			unit.stars = StarObjects(unit).ToArray();
			unit.imgTrustStars = StarObjects(unit).ToArray();
			var monster = s.monsterDetailOrigin.GetComponent<LibraryMonsterDetail>();
			monster.stars = StarObjects(monster).ToArray();
			foreach (UnitEvoRootItem r in unit.rootUnits.Concat(monster.rootUnits).Concat(unit.detail.rootUnits)) r.stars = StarObjects(r).ToArray();
			var item = s.itemDetailOrigin.GetComponent<LibraryItemDetail>();
			item.stars = StarObjects(item).ToArray();
			var skill = s.skillDetailOrigin.GetComponent<LibrarySkillDetail>();
			skill.stars = StarObjects(skill).ToArray();
			foreach (GameObject origin in new[] { s.unitDetailOrigin, s.monsterDetailOrigin, s.itemDetailOrigin, s.skillDetailOrigin }) origin.SetActive(false);
		} },
		// The arena's ranking rows and class reward rows (hidden templates); a reward row's received mark.
		{ "ArenaRanking", c => { if (c is ArenaRankingSceneState s) { s.grid.listItem.GetComponent<RankingListItem>(); s.grid.listItem.SetActive(false); } } },
		{ "ArenaClassReward", c => {
			if (!(c is ArenaClassRewardSceneState s)) return;
			Child(s.listItemOrigin.transform, "imgReceived", typeof(UISprite)).GetComponent<UISprite>().spriteName = "received";
			s.listItemOrigin.SetActive(false);
		} },
	};

	/// <summary>
	/// The tutorial's lines (its text asset: the steps' lines, and the guides shown at home when co-op
	/// and the arena open), in a message hidden until a step shows it; a tap beside the message goes on.
	/// Its UI Root holds what a step picks up.
	/// </summary>
	static void TutorialTexts(TutorialManager t)
	{
		t.uiRoot.name = "UI Root";
		t.dialogMessage.gameObject.SetActive(false);
		new GameObject("DialogCloseOutFrame", typeof(DialogCloseOutFrame)).transform.SetParent(t.dialogMessage.transform, false);
		t.tutorialText = Resources.Load<TutorialText>("TutorialData/tutorial_text");
	}

	/// <summary>The story window's speech bubble templates (left, right), hidden, each with its speaking tween.</summary>
	static void Bubbles(StoryWindow w)
	{
		foreach (GameObject side in new[] { w.messageWindowIremL, w.messageWindowIremR }) {
			side.GetComponent<StoryMessageWindowItem>().speakAnim = side.AddComponent<TweenScale>();
			side.SetActive(false);
		}
	}

	/// <summary>The header and footer prefab: the footer's buttons button1-6 (home, units, items, gacha, shop, friends), in the order of FooterType, each tapped by a trigger beside it.</summary>
	static void Footer(HeaderFooter h)
	{
		EventDelegate.Callback[] taps = { h.OnHomeButton, h.OnUnitButton, h.OnTownButton, h.OnGachaButton, h.OnShopButton, h.OnFriendButton };
		for (int i = 0; i < taps.Length; i++) Trigger(h.footerGroup.transform, "button" + (i + 1), h, taps[i].Method.Name);
	}

	/// <summary>The unit slots PlayerUnit (1).. and EnemyUnit (1)..; a tap on an enemy changes the selected unit's target.</summary>
	static List<BtlUnitControl> Units(Component root, bool isPlayer, int count)
	{
		List<BtlUnitControl> units = Slots<BtlUnitControl>(root, isPlayer ? "PlayerUnit" : "EnemyUnit", count).ToList();
		for (int i = 0; i < count; i++) {
			units[i].name = (isPlayer ? "PlayerUnit (" : "EnemyUnit (") + (i + 1) + ")";
			units[i].isPlayer = isPlayer;
			units[i].groupType = isPlayer ? BattleTypes.GroupType.Player : BattleTypes.GroupType.Enemy;
			units[i].index = i;
			if (!isPlayer) units[i].gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => BattleUIManager.Instance.OnTargetChange()));
		}
		return units;
	}

	/// <summary>
	/// The battle's commands, as the tutorial finds them by name: the attack, skill, item and guard buttons (each with
	/// its image; its tap, a trigger beside the button, calls the manager's handler), the target slider, the menu button
	/// (UI Root/Menu/imgBtn), and the skill and item dialog (the skill list of two columns whose cell is SkillButton1,
	/// the items Item1-4, the target Player1 and its back button).
	/// </summary>
	static void Commands(BattleUIManager ui)
	{
		foreach (var (name, handler) in new (string, EventDelegate.Callback)[] { ("Attack", ui.OnAttackButton), ("Skill", ui.OnSkillButton), ("Item", ui.OnItemButton), ("Guard", ui.OnGuardButton) }) {
			GameObject btn = Child(ui.transform, name + "Button", typeof(UIButton));
			btn.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(handler));
			Child(btn.transform, "img" + name + "Btn", typeof(UISprite), typeof(TweenColor));
		}
		Child(ui.transform, "TargetSlider", typeof(BoxCollider), typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(ui.OnTargetChange));
		GameObject menu = Child(Child(Child(ui.transform, "UI Root").transform, "Menu").transform, "imgBtn", typeof(UIButton), typeof(UISprite));
		menu.GetComponent<UIButton>().onClick.Add(new EventDelegate(ui.OnMenuButton));
		Child(menu.transform, "imgLabel", typeof(UISprite));
		Transform dialog = Child(ui.transform, "SkillAndItemDialog").transform;
		ui.skillSelectView.transform.SetParent(dialog, false);
		ui.itemSelectView.transform.SetParent(dialog, false);
		FreeScrollGrid grid = ui.skillSelectView.grid;
		grid.m_Column = 2;
		grid.listItem.name = "SkillButton1";
		ListCell<BtlUiSkillSelectItem>(grid);
		ui.itemSelectView.items = Slots<BtlUiItemSelectItem>(ui.itemSelectView, "Item", 4).Select((item, i) => {
			item.name = "Item" + (i + 1);
			item.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(item.OnSelectedItem));
			return item;
		}).ToList();
		Child(dialog, "Player1", typeof(UIButton));
		GameObject back = Child(Child(Child(dialog, "Windows").transform, "BackGround").transform, "BackButton", typeof(UIButton));
		back.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => { ui.skillSelectView.Hide(); ui.itemSelectView.Hide(); }));
		ui.skillSelectView.Hide();
		ui.itemSelectView.Hide();
	}

	static GameObject Child(Transform under, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(under, false);
		return go;
	}

	/// <summary>Ten status effect icons, each with an up and a down arrow for the two strengths.</summary>
	static List<BtlUiStatusEffect> EffectIcons(Component owner)
	{
		return Slots<BtlUiStatusEffect>(owner, "statusEffectIcon", 10).Select(i => {
			i.upArrows = Slots<GameObject>(i, "upArrow", 2).ToList();
			i.downArrows = Slots<GameObject>(i, "downArrow", 2).ToList();
			return i;
		}).ToList();
	}

	/// <summary>Objects with a T placed under a component's object, as its prefab holds them.</summary>
	static List<T> Parts<T>(Component under, string name, int count) where T : Component
	{
		return Enumerable.Range(1, count).Select(i => {
			var go = new GameObject(name + i, typeof(T));
			go.transform.SetParent(under.transform, false);
			return go.GetComponent<T>();
		}).ToList();
	}

	static List<GameObject> StarObjects(Component under) { return Parts<UISprite>(under, "star", 5).Select(x => x.gameObject).ToList(); }

	/// <summary>Buttons 0..count-1: a sprite with its BtnLevelInfo, whose tap calls the handler with it.</summary>
	static List<UISprite> LevelButtons(Component under, string name, int count, Action<BtnLevelInfo> handler)
	{
		return Parts<UISprite>(under, name, count).Select((s, i) => {
			s.name = name + i;
			BtnLevelInfo info = s.gameObject.AddComponent<BtnLevelInfo>();
			info.levelNo = i;
			s.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => handler(info)));
			return s;
		}).ToList();
	}

	/// <summary>A button under a scene object whose tap calls the handler.</summary>
	static void Button(Transform under, string name, EventDelegate.Callback call)
	{
		var go = new GameObject(name, typeof(UIButton));
		go.transform.SetParent(under, false);
		go.GetComponent<UIButton>().onClick.Add(new EventDelegate(call));
	}

	/// <summary>A button under a scene object whose tap, a trigger beside it, calls the handler (the tutorial takes over its click list).</summary>
	static void Trigger(Transform under, string name, EventDelegate.Callback call)
	{
		Child(under, name, typeof(UIButton), typeof(UIEventTrigger)).GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(call));
	}

	/// <summary>The same in a prefab: the trigger names its target's method, so that a copy calls its own.</summary>
	static void Trigger(Transform under, string name, MonoBehaviour target, string method)
	{
		Child(under, name, typeof(UIButton), typeof(UIEventTrigger)).GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(target, method));
	}

	/// <summary>A grid placed in its group, and the cell component on its (hidden) cell prefab, whose tap is the cell's OnButton.</summary>
	static void CellPrefab<T>(FreeScrollGrid grid, GameObject group) where T : FreeScrollViewCell
	{
		grid.transform.SetParent(group.transform, false);
		T cell = grid.listItem.GetComponent<T>();
		grid.listItem.AddComponent<UIButton>().onClick.Add(new EventDelegate(cell, "OnButton"));
		grid.listItem.SetActive(false);
	}

	/// <summary>A list's row template, hidden in the scene, with the row component T, whose button's tap is the row's OnButton.</summary>
	static void Row<T>(GameObject origin, string name) where T : MonoBehaviour
	{
		origin.name = name;
		origin.AddComponent<UIButton>().onClick.Add(new EventDelegate(origin.GetComponent<T>(), "OnButton"));
		origin.SetActive(false);
	}

	/// <summary>
	/// The cell component on a grid's cell prefab, kept inactive in the scene; its button (whose click list the
	/// tutorial takes over) and beside it the trigger that taps the cell. Accessory cells are acceListItem, five
	/// to a row; experience crystal cells itemListItem.
	/// </summary>
	static void ListCell<T>(FreeScrollGrid grid) where T : FreeScrollViewCell
	{
		if (grid == null) return;
		T cell = grid.listItem.GetComponent<T>();
		grid.listItem.AddComponent<UIButton>();
		grid.listItem.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(cell, cell is AlchemyListItem ? "OnListBtn" : cell is BtlUiSkillSelectItem ? "OnTapItem" : "OnButton"));
		grid.listItem.SetActive(false);
		if (cell is ItemListItem i) i.stars = Grow(i.stars, 5);
		if (cell is AlchemyListItem a) a.stars = Grow(a.stars, 5);
		if (cell is AccessoryListItem acc) { acc.imgStars = Grow(acc.imgStars, 5); grid.listItem.name = "acceListItem"; grid.m_Column = 5; }
		if (cell is UnitExpMaterialItemListItem u) { u.stars = Grow(u.stars, 5); grid.listItem.name = "itemListItem"; }
	}

	/// <summary>A window's animator controller: closed at entry; the Open parameter plays the open clip, which ends with the event.</summary>
	static RuntimeAnimatorController Opening(string endEvent)
	{
		var open = new AnimationClip { name = "Open" };
		open.AddEvent(new AnimationEvent { functionName = endEvent, time = open.length });
		var controller = new RuntimeAnimatorController();
		controller.clips.Add(new AnimationClip { name = "Closed" });
		controller.clips.Add(open);
		controller.transitions["Open"] = "Open";
		return controller;
	}

	/// <summary>A scene array of n objects, those past the placeholders copied from the first one (named name + index).</summary>
	static T[] Grow<T>(T[] a, int n) where T : UnityEngine.Object
	{
		var grown = new T[n];
		Transform parent = ((a[0] as Component)?.transform ?? (a[0] as GameObject).transform).parent;
		for (int i = 0; i < n; i++) grown[i] = i < a.Length ? a[i] : UnityEngine.Object.Instantiate(a[0], parent);
		for (int i = a.Length; i < n; i++) grown[i].name = a[0].name.TrimEnd('0') + i;
		return grown;
	}

	/// <summary>
	/// A unit list of five columns and its prefabs: the cell (a star for each rarity, its tap a trigger beside its button calling the cell's OnButton), the unit info window (four skill
	/// slots, the stars, three forms in the evolution tree, its accessory list), the sort and filter dialogs.
	/// </summary>
	static void UnitList(FreeScrollGrid grid, out GameObject infoWindow, out GameObject sortDialog, out GameObject filterDialog)
	{
		grid.m_Column = 5;
		grid.listItem = Prefab<UnitListItem>("unitListItem", c => {
			c.imgRankStars = StarObjects(c).ToArray();
			c.gameObject.AddComponent<UIButton>();
			c.gameObject.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(c, "OnButton"));
		}).gameObject;
		infoWindow = InfoWindow();
		Dialogs("Unit", out sortDialog, out filterDialog);
	}

	/// <summary>
	/// The unit info window prefab: five stars and trust stars, its four skill slots EquipSkill (1)-(4) (each tapped
	/// by a trigger beside its button), its six ailment icons (each tapped to explain its ailment), three forms in the
	/// evolution tree, the accessory button Equip (a trigger) and list, the skill list, the back button
	/// BottomGroup/BackButton/imgBtn.
	/// </summary>
	static GameObject InfoWindow()
	{
		return Prefab<UnitInfoWindow>("UnitInfoWindow", w => {
			w.stars = StarObjects(w);
			w.imgTrustStars = Slots<UISprite>(w, "TrustStar", 5);
			w.equipSkill = Slots<UnitEquipSkillItem>(w, "EquipSkill", 4);
			for (int i = 0; i < 4; i++) {
				w.equipSkill[i].name = "EquipSkill (" + (i + 1) + ")";
				w.equipSkill[i].index = i;
				w.equipSkill[i].GetComponent<UIButton>();
				w.equipSkill[i].gameObject.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(w.equipSkill[i], "OnButton"));
			}
			w.longTapEquipSkills = w.equipSkill.Select(e => e.GetComponent<UIButtonLongTapComponent>()).ToList();
			Numbered(new[] { w.imgPoison, w.imgParalyze, w.imgDarkness, w.imgSilence, w.imgFog, w.imgSleep }, w, "OnBtnAbnormalIcon");
			foreach (UnitEvoRootItem r in w.detail.rootUnits) r.stars = StarObjects(r).ToArray();
			Trigger(w.transform, "Equip", w, "OnEquipButton");
			w.accessoryEquipList = Prefab<AcceEquipListWindow>("AcceEquipListWindow", AcceEquipList).gameObject;
			w.skillEquipList = Prefab<AbilityEquipListWindow>("AbilityEquipListWindow", a => {
				a.grid.listItem = Resources.Load<GameObject>("listItem (2)");
				a.grid.m_Column = 5;
				Sorted<UnitSkillListItem>(a.grid, "Skill", out a.prefabDialogSkillSort, out a.prefabDialogSkillFilter);
				Trigger(a.skillChangeWindow.transform, "OkButton", a.skillChangeWindow, "OnOkButton");
			}).gameObject;
			Transform back = Child(Child(w.transform, "BottomGroup").transform, "BackButton").transform;
			Child(back, "imgBtn", typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(w, "BackButton"));
		}).gameObject;
	}

	/// <summary>
	/// An accessory list: its cells, sort and filter dialogs and the accessory info window prefab (its skill board button
	/// btnGear(nomalButton), a trigger, and its six ailment icons, each tapped to explain its ailment).
	/// </summary>
	static void AcceList(FreeScrollGrid grid, out GameObject sortDialog, out GameObject filterDialog, out GameObject infoWindow)
	{
		Sorted<AccessoryListItem>(grid, "Acce", out sortDialog, out filterDialog);
		infoWindow = Prefab<AccessoryInfo>("AccessoryInfoWindow", i => {
			Trigger(i.btnGear.transform, "btnGear(nomalButton)", i, "OnGearBtn");
			Numbered(new[] { i.imgPoison, i.imgParalyze, i.imgDarkness, i.imgSilence, i.imgFog, i.imgSleep }, i, "OnBtnAbnormalIcon");
		}).gameObject;
	}

	/// <summary>A party member's info (unit menu, quest formation): six status labels, five stars, the unit info window.</summary>
	static void SettingInfo(UnitSettingInfoWindow i)
	{
		i.lblStatus = Slots<UILabel>(i, "lblStatus", 6);
		i.imgRaritys = StarObjects(i).ToArray();
		i.unitInfoWindow = InfoWindow();
	}

	/// <summary>The accessory list of the unit window: its cell, the change window's stars, six status rows and OkButton (a trigger).</summary>
	static void AcceEquipList(AcceEquipListWindow e)
	{
		AcceList(e.grid, out e.prefabAcceSortDialog, out e.prefabAcceFilterDialog, out e.accessoryInfoWindow);
		EquipChangeWindow c = e.changeWindow;
		c.nowRares = StarObjects(c);
		c.newRares = StarObjects(c);
		c.imgStUpList = Grow(c.imgStUpList, 6);
		c.lblChangeParamList = Grow(c.lblChangeParamList, 6);
		Trigger(c.transform, "OkButton", c, "OnOkButton");
	}

	/// <summary>A skill board's cells, their lines, and its windows' slots (see the skill board scenes).</summary>
	static List<Sphere> Board(Component s, SphereLearnWindow w, SphereUnitInfoWindow info)
	{
		var board = new GameObject("board");
		board.transform.SetParent(s.transform, false);
		List<Sphere> spheres = Enumerable.Range(1, 7).Select(i => {
			GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Sphere"), board.transform);
			go.name = "Sphere_" + i;
			Sphere sphere = go.GetComponent<Sphere>();
			go.GetComponent<UIButton>();
			go.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(sphere, "OnButton"));
			// Links are made when the board is set up: none in the scene.
			UnityEngine.Object.Destroy(sphere.parentSphere.gameObject);
			UnityEngine.Object.Destroy(sphere.myLine.gameObject);
			sphere.parentSphere = null;
			sphere.myLine = null;
			return sphere;
		}).ToList();
		foreach (Sphere a in spheres)
			foreach (Sphere b in spheres.Where(b => b != a))
				UnityEngine.Object.Instantiate(Resources.Load<GameObject>("lineEletric"), a.linkLineParent).name = "lineEletric" + a.name.Substring(7) + "_" + b.name.Substring(7);
		w.anim = w.GetComponent<Animator>();
		w.anim.runtimeAnimatorController = Opening("OpenEnd");
		w.needItem = Grow(w.needItem, 5);
		w.imgItem = Grow(w.imgItem, 5);
		w.lblNeedCnt = Grow(w.lblNeedCnt, 5);
		w.lblHasCnt = Grow(w.lblHasCnt, 5);
		w.lblItemRank = Grow(w.lblItemRank, 5);
		info.btnStatus = Parts<UISprite>(info, "btnStatus", 2).Select(x => x.gameObject).ToList();
		info.btnSkill = Parts<UISprite>(info, "btnSkill", 2).Select(x => x.gameObject).ToList();
		return spheres;
	}

	/// <summary>Buttons numbered in order, each tap handing its BtnLevelInfo to the target's handler (named, so that a copy calls its own).</summary>
	static T[] Numbered<T>(T[] buttons, MonoBehaviour target, string handler) where T : UnityEngine.Object
	{
		for (int i = 0; i < buttons.Length; i++) {
			GameObject go = (buttons[i] as GameObject) ?? ((Component)(object)buttons[i]).gameObject;
			BtnLevelInfo info = go.GetComponent<BtnLevelInfo>();
			info.levelNo = i;
			go.GetComponent<UIButton>().onClick.Add(new EventDelegate(target, handler) { parameters = new[] { new EventDelegate.Parameter(info) } });
		}
		return buttons;
	}

	/// <summary>A list with its cell prefab (see ListCell) and its sort and filter dialogs.</summary>
	static void Sorted<T>(FreeScrollGrid grid, string kind, out GameObject sortDialog, out GameObject filterDialog) where T : FreeScrollViewCell
	{
		ListCell<T>(grid);
		Dialogs(kind, out sortDialog, out filterDialog);
	}

	/// <summary>A list's sort dialog (kind + SortDialog: a button btnSort0-15 for each SortType, tapped to choose it) and filter dialog.</summary>
	static void Dialogs(string kind, out GameObject sortDialog, out GameObject filterDialog)
	{
		sortDialog = SortDialog(kind + "SortDialog");
		filterDialog = Prefab<AllFilterDialog>(kind + "FilterDialog", d => {
			// A button for each flag of each group (imgRare0-5, imgType0-2, imgElement0-5, ...), tapped to turn it on or off.
			foreach (var (group, count) in new[] { ("Rare", 6), ("Type", 3), ("Element", 6), ("Brood", 8), ("ResistEle", 6), ("Resist", 10), ("Trust", 2), ("Equip", 2), ("SkillEquip", 4), ("ItemType", 4), ("MaterialType", 5), ("SkillType", 6) })
				typeof(AllFilterDialog).GetField("img" + group + "s").SetValue(d, Numbered(Slots<UISprite>(d, "img" + group, count), d, "OnFilterWith" + group));
		}).gameObject;
	}

	static GameObject SortDialog(string name)
	{
		return Prefab<AllSortDialog>(name, d => d.btns = Numbered(Slots<GameObject>(d, "btnSort", 16), d, "OnButton").ToList()).gameObject;
	}

	/// <summary>A prefab asset with its component T, set up the first time it is loaded.</summary>
	static T Prefab<T>(string name, Action<T> setup = null) where T : Component
	{
		GameObject go = Resources.Load<GameObject>(name);
		T c = go.GetComponents<T>().FirstOrDefault();
		if (c == null) { c = go.GetComponent<T>(); setup?.Invoke(c); }
		return c;
	}

	/// <summary>Objects placed under a component, as its prefab holds them (a GameObject or a component of each).</summary>
	static T[] Slots<T>(Component owner, string name, int count) where T : UnityEngine.Object
	{
		return Enumerable.Range(0, count).Select(i => {
			var go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(name), owner.transform);
			go.name = name + i;
			return (T)(typeof(T) == typeof(GameObject) ? go : (UnityEngine.Object)go.GetComponent(typeof(T)));
		}).ToArray();
	}

	/// <summary>Fills the engine's scene table; a scene whose controller src lacks is empty.</summary>
	public static void Register()
	{
		Engine.Inspector = (scene, c) => { if (inspector.TryGetValue(scene, out Action<Component> set)) set(c); };
		foreach (string name in SceneControl.sceneName) {
			Type state = typeof(SceneControl).Assembly.GetType(name + "SceneState");
			Engine.Scenes[name] = special.TryGetValue(name, out Type[] roots) ? roots : state != null ? new[] { state } : new Type[0];
		}
	}
}
