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
		// The footer's shop: the stone packages and the box extension window.
		{ "Shop", new[] { typeof(ShopPurchaseSceneState), typeof(ShopAddFrameWindow) } },
	};

	/// <summary>Values that a scene file holds for its root components (scene name → setter).</summary>
	static readonly Dictionary<string, Action<Component>> inspector = new Dictionary<string, Action<Component>> {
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
		Engine.Inspector = (scene, c) => { if (inspector.TryGetValue(scene, out Action<Component> set)) set(c); };
		foreach (string name in SceneControl.sceneName) {
			Type state = typeof(SceneControl).Assembly.GetType(name + "SceneState");
			Engine.Scenes[name] = special.TryGetValue(name, out Type[] roots) ? roots : state != null ? new[] { state } : new Type[0];
		}
	}
}
