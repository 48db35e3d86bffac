using System;
using System.Collections.Generic;
using System.Linq;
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
		{ "ArenaTop", new[] { typeof(ArenaTopController) } },
		{ "MultiTop", new[] { typeof(MultiTopController) } },
		{ "MultiMatching", new[] { typeof(MultiMatchingCtrl) } },
		{ "Battle", new[] { typeof(BattleSceneManager), typeof(BattleUnitManager) } },
		{ "PrologueScene", new[] { typeof(StoryWindow) } },
		{ "Story", new[] { typeof(StoryWindow) } },
		{ "UnitStrengthening", new[] { typeof(StrengtheningSceneState) } },
	};

	/// <summary>Values that a scene file holds for its root components (scene name → setter).</summary>
	static readonly Dictionary<string, Action<Component>> inspector = new Dictionary<string, Action<Component>> {
		// The unit screens: the list cell and unit info window prefabs, a star for each of the five rarities, six status labels, five material slots.
		{ "Unit", c => { if (c is UnitSceneState s) { s.unitInfo.lblStatus = Slots<UILabel>(s.unitInfo, "lblStatus", 6); s.unitInfo.imgRaritys = Slots<GameObject>(s.unitInfo, "Star", 5); } } },
		{ "UnitList", c => { if (c is UnitListSceneState s) UnitList(s.grid, out s.unitInfoWindow, out s.prefabUnitSortDialog, out s.prefabUnitFilterDialog); } },
		{ "UnitStrengtheningSelect", c => { if (c is UnitStrengtheningSelectSceneState s) UnitList(s.grid, out s.unitInfoWindow, out s.prefabUnitSortDialog, out s.prefabUnitFilterDialog); } },
		{ "UnitExpMaterialSelect", c => { if (c is UnitExpMaterialSelectSceneState s) {
			UnitList(s.grid, out s.unitInfoWindow, out s.prefabUnitSortDialog, out s.prefabUnitFilterDialog);
			s.itemGrid.listItem = Prefab<UnitExpMaterialItemListItem>("itemListItem").gameObject;
		} } },
		{ "UnitEvolutionSelect", c => { if (c is UnitEvolutionSelectSceneState s) UnitList(s.grid, out s.unitInfoWindow, out s.prefabUnitSortDialog, out s.prefabUnitFilterDialog); } },
		{ "UnitSell", c => { if (c is UnitSellSceneState s) UnitList(s.grid, out s.unitInfoWindow, out s.prefabUnitSortDialog, out s.prefabUnitFilterDialog); } },
		{ "UnitFormationList", c => { if (c is UnitFormationListSceneState s) UnitList(s.grid, out s.unitInfoWindow, out s.prefabUnitSortDialog, out s.prefabUnitFilterDialog); } },
		{ "UnitStrengthening", c => { if (c is StrengtheningSceneState s) {
			s.unitInfo.rareStars = Slots<GameObject>(s.unitInfo, "Star", 5);
			s.materials = Slots<StrengtheningMaterialItem>(s, "Material", 5);
			foreach (StrengtheningMaterialItem m in s.materials) m.rareStars = Slots<GameObject>(m, "Star", 5).ToList();
		} } },
		{ "UnitStrengtheningResult", c => { if (c is UnitStrengtheningResultSceneState s) s.rareStars = Slots<GameObject>(s, "Star", 5).ToList(); } },
		{ "UnitEvolution", c => { if (c is UnitEvolutionSceneState s) { s.beforeRares = Slots<GameObject>(s, "Star", 5).ToList(); s.afterRares = Slots<GameObject>(s, "Star", 5).ToList(); } } },
		{ "EvolutionResult", c => { if (c is EvolutionResultSceneState s) s.rareStars = Slots<GameObject>(s, "Star", 5).ToList(); } },
	};

	/// <summary>
	/// A unit list's prefabs: the cell (a star for each rarity), the unit info window (four skill
	/// slots, the stars, three forms in the evolution tree), the sort dialog (a button for each sort
	/// type, numbered as SortType) and the filter dialog (a button for each rarity and element).
	/// </summary>
	static void UnitList(FreeScrollGrid grid, out GameObject infoWindow, out GameObject sortDialog, out GameObject filterDialog)
	{
		grid.listItem = Prefab<UnitListItem>("unitListItem", c => c.imgRankStars = Slots<GameObject>(c, "Star", 5)).gameObject;
		infoWindow = Prefab<UnitInfoWindow>("UnitInfoWindow", w => {
			w.stars = Slots<GameObject>(w, "Star", 5).ToList();
			w.imgTrustStars = Slots<UISprite>(w, "TrustStar", 5);
			w.equipSkill = Slots<UnitEquipSkillItem>(w, "EquipSkill", 4);
			w.longTapEquipSkills = w.equipSkill.Select(e => e.GetComponent<UIButtonLongTapComponent>()).ToList();
			foreach (UnitEvoRootItem r in w.detail.rootUnits) r.stars = Slots<GameObject>(r, "Star", 5);
		}).gameObject;
		sortDialog = Prefab<AllSortDialog>("UnitSortDialog", d => d.btns = Numbered(Slots<GameObject>(d, "btnSort", 16)).ToList()).gameObject;
		filterDialog = Prefab<AllFilterDialog>("UnitFilterDialog", d => {
			d.imgRares = Numbered(Slots<UISprite>(d, "imgRare", 6));
			d.imgElements = Numbered(Slots<UISprite>(d, "imgElement", 6));
		}).gameObject;
	}

	/// <summary>Buttons numbered in order (the BtnLevelInfo each hands to its handler).</summary>
	static T[] Numbered<T>(T[] buttons) where T : UnityEngine.Object
	{
		for (int i = 0; i < buttons.Length; i++) ((buttons[i] as GameObject) ?? ((Component)(object)buttons[i]).gameObject).GetComponent<BtnLevelInfo>().levelNo = i;
		return buttons;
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
