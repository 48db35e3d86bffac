using System;
using System.Collections;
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
		{ "ArenaTop", new[] { typeof(ArenaTopController) } },
		{ "MultiTop", new[] { typeof(MultiTopController) } },
		{ "MultiMatching", new[] { typeof(MultiMatchingCtrl) } },
		{ "Battle", new[] { typeof(BattleSceneManager), typeof(BattleUnitManager), typeof(BattleUIManager), typeof(BattleCameraManager), typeof(BattleSkillManager), typeof(BattleDropItemManager), typeof(BattleLoadManager) } },
		{ "PrologueScene", new[] { typeof(StoryWindow) } },
		{ "Story", new[] { typeof(StoryWindow) } },
		// The footer's shop: the stone packages and the box extension window.
		{ "Shop", new[] { typeof(ShopPurchaseSceneState), typeof(ShopAddFrameWindow) } },
	};

	/// <summary>Values that a scene file holds for its root components (scene name → setter).</summary>
	static readonly Dictionary<string, Action<Component>> inspector = new Dictionary<string, Action<Component>> {
		// The battle: four player slots (the party and a friend) and three enemy slots; the continue dialog
		// hidden until a defeat; the scene manager's PhotonView for the multi and arena RPCs.
		{ "Battle", c => {
			if (c is BattleUnitManager m) { m.playerUnits = Units(m, true, 4); m.enemyUnits = Units(m, false, 3); }
			if (c is BattleUIManager ui) ui.continueDialog.gameObject.SetActive(false);
			if (c is BattleSceneManager) c.gameObject.AddComponent<PhotonView>();
		} },
		// The gacha reveal, result cards and unit window: five rarity stars, four skill slots.
		{ "GachaResultEffect", c => { if (c is GachaResultEffectSceneState s) s.imgStars = StarObjects(s); } },
		{ "GachaResult", c => {
			if (!(c is GachaResultSceneState s)) return;
			var u = s.unitOrigin.GetComponent<GachaResultUnit>();
			u.stars = StarObjects(u);
			var w = s.unitInfoWindow.GetComponent<UnitInfoWindow>();
			w.stars = StarObjects(w);
			w.longTapEquipSkills = Parts<UIButtonLongTapComponent>(w, "skill", 4);
			foreach (UnitEvoRootItem r in w.detail.rootUnits) r.stars = StarObjects(r).ToArray();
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
	};

	/// <summary>How many objects the lists of a scene's components hold (Type.field → count), filled where empty.</summary>
	static readonly Dictionary<string, int> lists = new Dictionary<string, int> {
		// The world map: a dungeon layer and an era mark for each of the five ages.
		{ "WorldSceneState.worldDungeons", 5 }, { "WorldSceneState.ageEraList", 5 },
		// The battle HUD: a status window for each unit slot; ten status effect icons and a target mark for
		// each player slot on every status; an up and a down arrow on every status effect icon.
		{ "BattleUIManager.playerWindows", 4 }, { "BattleUIManager.enemyStatus", 3 },
		{ "BtlUiPlayerStatusWindow.statusEffectIcons", 10 }, { "BtlUiEnemyStatus.statusEffectIcons", 10 }, { "BtlUiBossStatus.statusEffectIcons", 10 },
		{ "BtlUiEnemyStatus.attackTargetIcons", 4 }, { "BtlUiBossStatus.targetIcons", 4 },
		{ "BtlUiStatusEffect.upArrows", 2 }, { "BtlUiStatusEffect.downArrows", 2 },
		// The battle result: a unit's and an accessory's group for each unit slot, with a unit's five stars, its
		// five status values and their rises (and the sixth value, speed).
		{ "BattleResultUnitLvUpWindow.unitGroups", 4 }, { "BattleResultAcceLvUpWindow.acceGroups", 4 },
		{ "BtlResultUnitGroup.stars", 5 }, { "BtlResultUnitGroup.lblValues", 6 }, { "BtlResultUnitGroup.objUpGroups", 6 }, { "BtlResultUnitGroup.lblUpValues", 6 },
	};

	/// <summary>The component that the objects of a list of GameObjects carry (Type.field → type).</summary>
	static readonly Dictionary<string, Type> carried = new Dictionary<string, Type> {
		{ "BattleResultUnitLvUpWindow.unitGroups", typeof(BtlResultUnitGroup) }, { "BattleResultAcceLvUpWindow.acceGroups", typeof(BtlResultAcceGroup) },
	};

	static List<BtlUnitControl> Units(Component root, bool isPlayer, int count)
	{
		var units = new List<BtlUnitControl>();
		for (int i = 0; i < count; i++) {
			BtlUnitControl u = Blank(root, (isPlayer ? "PlayerUnit" : "EnemyUnit") + i).GetComponent<BtlUnitControl>();
			u.isPlayer = isPlayer;
			u.groupType = isPlayer ? BattleTypes.GroupType.Player : BattleTypes.GroupType.Enemy;
			u.index = i;
			units.Add(u);
		}
		return units;
	}

	/// <summary>A blank prefab placed in the scene under a component.</summary>
	static GameObject Blank(Component parent, string name)
	{
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(name), parent.transform);
		go.name = name;
		return go;
	}

	/// <summary>Fills the empty lists of the table on the components of root and below.</summary>
	static void FillLists(Component root)
	{
		foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
			foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (lists.TryGetValue(mb.GetType().Name + "." + f.Name, out int n) && f.GetValue(mb) is IList l && l.Count == 0) {
					Type t = f.FieldType.GetGenericArguments()[0];
					carried.TryGetValue(mb.GetType().Name + "." + f.Name, out Type on);
					for (int i = 0; i < n; i++) {
						GameObject go = Blank(mb, f.Name + i);
						Component e = go.GetComponent(on ?? t);
						l.Add(t == typeof(GameObject) ? go : e);
						FillLists(go.transform);
					}
				}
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

	/// <summary>Fills the engine's scene table; a scene whose controller src lacks is empty.</summary>
	public static void Register()
	{
		Engine.Inspector = (scene, c) => { if (inspector.TryGetValue(scene, out Action<Component> set)) set(c); FillLists(c); };
		foreach (string name in SceneControl.sceneName) {
			Type state = typeof(SceneControl).Assembly.GetType(name + "SceneState");
			Engine.Scenes[name] = special.TryGetValue(name, out Type[] roots) ? roots : state != null ? new[] { state } : new Type[0];
		}
	}
}
