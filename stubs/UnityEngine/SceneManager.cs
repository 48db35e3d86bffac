// Stand-in for Unity's UnityEngine.SceneManagement (no engine here): a scene load happens at the end
// of the frame, from the scene table that the host hands to Engine.
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		readonly string sceneName;
		internal Scene(string name) { sceneName = name; }
		public string name { get { return sceneName; } }
		public bool IsValid() { return !string.IsNullOrEmpty(sceneName); }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		internal static void RaiseLoaded(Scene s) { sceneLoaded?.Invoke(s, LoadSceneMode.Single); }
		public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName, null); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			Engine.RequestScene(sceneName, op);
			return op;
		}
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(sceneName); }
	}
}
