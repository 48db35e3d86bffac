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
	};

	/// <summary>Values that a scene file holds for its root components (scene name → setter).</summary>
	static readonly Dictionary<string, Action<Component>> inspector = new Dictionary<string, Action<Component>> {
		// The world map: one dungeon layer and one era mark for each of the five ages.
		{ "World", c => { if (c is WorldSceneState w) { w.worldDungeons = Blanks<WorldDungeon>(w, "WorldDungeon", 5); w.ageEraList = Blanks<Transform>(w, "AgeEra", 5).Select(t => t.gameObject).ToList(); } } },
	};

	/// <summary>Objects that the scene file holds under a root: blank prefabs placed in the scene.</summary>
	static List<T> Blanks<T>(Component root, string name, int count) where T : Component
	{
		return Enumerable.Range(1, count).Select(i => {
			var go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(name), root.transform);
			go.name = name + i;
			return go.GetComponent<T>();
		}).ToList();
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
