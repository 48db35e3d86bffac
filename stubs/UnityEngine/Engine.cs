// The frame loop of the Unity stand-in (Unity itself is not here). A host (the player or a test)
// hands in the scene table, loads the first scene and steps frames: (waiting for web requests in
// flight up to a frame's length) Start, FixedUpdate, Update, Invoke, coroutines, animations,
// LateUpdate, end of frame, destroys, OnApplicationQuit after Application.Quit (or at the host's end,
// Quit), then a pending scene load. A scene is built from its table entry (one root object for each
// component type), with a blank placeholder for every serialized reference that the editor would have wired.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameStep = 1f / 30f;
		/// <summary>Scene name → the component types of its root objects, one root for each.</summary>
		public static Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>();
		/// <summary>The values a scene file would give a root component, set by the host after wiring, before Awake.</summary>
		public static Action<string, Component> Inspector;
		/// <summary>How deep placeholders of the game's own components get placeholders of their own.</summary>
		public static int PlaceholderDepth = 3;
		/// <summary>How many blank elements a serialized array of references gets.</summary>
		public static int PlaceholderArrayLength = 3;

		internal static readonly List<GameObject> Live = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Component> tickers = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
		static string pendingScene;
		static List<AsyncOperation> pendingOps = new List<AsyncOperation>();
		internal static float levelLoadTime;
		static float fixedTime;
		static bool quitSent;
		internal static string activeScene = "";
		public static event Action EndOfFrame;

		class InvokeEntry { public MonoBehaviour owner; public string method; public float at, repeat; }

		/// <summary>Destroys every object and clears the clock, as a fresh start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Live.ToArray()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			Live.Clear(); behaviours.Clear(); tickers.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			pendingScene = null; pendingOps.Clear(); activeScene = "";
			Time.clock = 0; Time.unscaledClock = 0; Time.frameCount = 0; Time.timeScale = 1f; levelLoadTime = 0;
			Resources.Clear(); Application.Reset(); PlayerPrefs.Reset(); Input.Reset(); fixedTime = 0; quitSent = false;
		}

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

		/// <summary>Runs frames until the condition holds, at most maxFrames; says whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Step(); }
			return condition();
		}

		public static void Step()
		{
			WWW.WaitForResponses(TimeSpan.FromSeconds(FrameStep));
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameStep;
			Time.unscaledClock += 1.0 / 30;
			Time.clock += 1.0 / 30 * Time.timeScale;

			RunStarts();
			for (; Time.fixedDeltaTime > 0f && fixedTime + Time.fixedDeltaTime <= Time.time + 1e-4f; fixedTime += Time.fixedDeltaTime)
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (mb.started && mb.isActiveAndEnabled) Call(mb, "FixedUpdate");
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.isActiveAndEnabled) Call(mb, "Update");
			RunInvokes();
			RunCoroutines(false);
			foreach (Component c in tickers.ToArray())
				if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) ((IFrameTicker)c).Tick(Time.deltaTime);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
			RunCoroutines(true);
			EndOfFrame?.Invoke();
			RunDestroys();
			if (Application.QuitRequested) Quit();
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; BuildScene(s); }
		}

		/// <summary>The app's end (Application.Quit, or the host's own end): OnApplicationQuit to every behaviour and PlayerPrefs written, once, as Unity does.</summary>
		public static void Quit()
		{
			if (quitSent) return;
			quitSent = true;
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (!mb.destroyed) Call(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		#region objects
		internal static void Register(GameObject go) { Live.Add(go); }

		internal static void ComponentAdded(Component c)
		{
			if (c is IFrameTicker) tickers.Add(c);
			if (c is MonoBehaviour mb) {
				behaviours.Add(mb);
				if (mb.gameObject.activeInHierarchy) Wake(mb);
			}
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && !mb.enableSent && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.enableSent = true; Call(mb, "OnEnable"); }
		}

		static void Sleep(MonoBehaviour mb)
		{
			if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
		}

		internal static void ActiveChanged(GameObject go, bool before)
		{
			bool now = go.activeInHierarchy;
			if (before == now) return;
			foreach (GameObject g in Subtree(go)) {
				if (now && !g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray()) {
					if (!(c is MonoBehaviour mb) || c.destroyed) continue;
					if (now) Wake(mb);
					else { Sleep(mb); coroutines.RemoveAll(co => co.owner == mb); }
				}
			}
		}

		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform t in go.transform.children.ToArray())
				foreach (GameObject g in Subtree(t.gameObject)) yield return g;
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled) Wake(mb); else Sleep(mb);
		}

		internal static void QueueDestroy(Object obj, float t) { destroyQueue.Add((obj, Time.time + t)); }

		static void RunDestroys()
		{
			var due = destroyQueue.Where(d => d.at <= Time.time + 1e-4f).ToList();
			destroyQueue.RemoveAll(d => due.Contains(d));
			foreach (var d in due) if (Object.IsAlive(d.obj)) DestroyNow(d.obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go) {
				foreach (GameObject g in Subtree(go).Reverse().ToArray()) {
					foreach (Component c in g.components.ToArray()) DestroyComponent(c);
					g.destroyed = true;
					Live.Remove(g);
				}
				go.transform.Detach();
			} else if (obj is Transform tr) {
				DestroyNow(tr.gameObject);
			} else if (obj is Component c) {
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			} else {
				obj.destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			tickers.Remove(c);
			if (c is MonoBehaviour mb) {
				if (mb.gameObject.activeInHierarchy) Sleep(mb);
				c.destroyed = true;
				coroutines.RemoveAll(co => co.owner == mb);
				invokes.RemoveAll(i => i.owner == mb);
				behaviours.Remove(mb);
				if (mb.awoken) Call(mb, "OnDestroy");
			}
			c.destroyed = true;
		}
		#endregion

		#region messages
		static void RunStarts()
		{
			for (bool any = true; any;) {
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray()) {
					if (mb.started || !mb.isActiveAndEnabled) continue;
					mb.started = true; any = true;
					object r = Call(mb, "Start");
					if (r is IEnumerator e) StartCoroutine(mb, e);
				}
			}
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				if (m != null) break;
			}
			methodCache[(type, name)] = m;
			return m;
		}

		/// <summary>Sends a message with no argument; an exception is logged, as Unity logs it, and the frame goes on.</summary>
		internal static object Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null || m.GetParameters().Length != 0) return null;
			try { return m.Invoke(mb, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static object CallMethod(MonoBehaviour mb, string name, object arg, out bool found)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			found = m != null;
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		/// <summary>The parameter type of the message method of that name (null: none or no parameter).</summary>
		internal static Type MessageParameter(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			return m == null || m.GetParameters().Length == 0 ? null : m.GetParameters()[0].ParameterType;
		}

		internal static bool CallMessage(MonoBehaviour mb, string name, object arg, bool _)
		{
			object r = CallMethod(mb, name, arg, out bool found);
			if (r is IEnumerator e) StartCoroutine(mb, e);
			return found;
		}
		#endregion

		#region coroutines and invokes
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner && match(c)).ToList()) { co.done = true; coroutines.Remove(co); }
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) {
				co.done = true; coroutines.Remove(co);
				foreach (Coroutine parent in coroutines.Where(p => p.waitingOn == co).ToArray()) Advance(parent);
				return;
			}
			co.yieldFrame = Time.frameCount;
			object y = co.routine.Current;
			if (y is IEnumerator nested && !(y is CustomYieldInstruction)) y = StartCoroutine(co.owner, nested);
			co.waitingOn = y;
			if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object y = co.waitingOn;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (y is Coroutine c) return c.done;
			if (Time.frameCount <= co.yieldFrame) return false;
			if (y is WaitForSeconds) return Time.time >= co.resumeAt - 1e-4f;
			if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
			if (y is AsyncOperation op) return op.isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && coroutines.Contains(co) && Ready(co, endOfFrame)) Advance(co);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method) { invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method)); }
		internal static bool IsInvoking(MonoBehaviour owner, string method) { return invokes.Any(i => i.owner == owner && (method == null || i.method == method)); }

		static void RunInvokes()
		{
			foreach (InvokeEntry i in invokes.ToArray()) {
				if (i.at > Time.time + 1e-4f || !invokes.Contains(i)) continue;
				if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
				if (Object.IsAlive(i.owner)) CallMethod(i.owner, i.method, null, out _);
			}
		}
		#endregion

		#region scenes
		internal static void RequestScene(string name, AsyncOperation op)
		{
			if (!Scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it is not in the scene table.");
			pendingScene = name;
			if (op != null) pendingOps.Add(op);
		}

		static void BuildScene(string name)
		{
			foreach (GameObject go in Live.ToArray())
				if (go.transform.parent == null && !go.dontDestroyOnLoad && !go.destroyed) DestroyNow(go);
			activeScene = name;
			levelLoadTime = Time.time;
			foreach (Type t in Scenes[name]) {
				var go = new GameObject(t.Name);
				go.AddComponent(t, c => { Wire(c, 0); Inspector?.Invoke(name, c); });
			}
			foreach (AsyncOperation op in pendingOps) op.Complete();
			pendingOps.Clear();
			SceneManager.RaiseLoaded(new Scene(name));
		}

		static readonly Assembly engineAssembly = typeof(Engine).Assembly;

		/// <summary>Gives each serialized reference of c that is still empty a blank placeholder of its type.</summary>
		internal static void Wire(Component c, int depth)
		{
			if (c.GetType().Assembly == engineAssembly || depth > PlaceholderDepth) return;
			for (Type t = c.GetType(); t != null && t.Assembly != engineAssembly; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!UnityContractResolver.IsSerializedField(f) || f.GetValue(c) is object v && !(v is Object o && !Object.IsAlive(o))) continue;
					object p = Placeholder(f.FieldType, f.Name, c.transform, depth + 1);
					if (p != null) f.SetValue(c, p);
				}
			}
		}

		static object Placeholder(Type type, string name, Transform parent, int depth)
		{
			if (type == typeof(GameObject)) return NewPlaceholder(name, parent, depth);
			if (typeof(Component).IsAssignableFrom(type)) {
				// A reference back to a component that an enclosing object holds is that one, as in the scene.
				for (Transform t = parent.parent; t != null; t = t.parent)
					foreach (Component held in t.gameObject.GetComponents<Component>()) if (type.IsInstanceOfType(held)) return held;
				if (type.IsAbstract) return null;
				// A reference to one of the scene's own root components (its controller) is that root, not a copy.
				if (Scenes.TryGetValue(activeScene, out Type[] roots) && Array.IndexOf(roots, type) >= 0
					&& Live.FirstOrDefault(g => g.transform.parent == null && !g.isPlaceholder && g.name == type.Name)?.GetComponent(type) is Component root) return root;
				GameObject go = NewPlaceholder(name, parent, depth);
				return type == typeof(Transform) ? go.transform : go.AddComponent(type, c => Wire(c, depth));
			}
			if (typeof(Object).IsAssignableFrom(type)) return Assets.Art(type, name);
			if (type.IsArray && IsReference(type.GetElementType())) {
				Array a = Array.CreateInstance(type.GetElementType(), PlaceholderArrayLength);
				for (int i = 0; i < a.Length; i++) a.SetValue(Placeholder(type.GetElementType(), name + i, parent, depth), i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && IsReference(type.GetGenericArguments()[0]))
				return Activator.CreateInstance(type);
			return null;
		}

		static bool IsReference(Type t) { return t == typeof(GameObject) || typeof(Object).IsAssignableFrom(t); }

		internal static GameObject NewPlaceholder(string name, Transform parent, int depth)
		{
			var go = new GameObject(name) { isPlaceholder = true, placeholderDepth = depth };
			go.transform.SetParent(parent, false);
			return go;
		}

		/// <summary>A blank prefab asset: outside the scene; GetComponent&lt;T&gt;() adds a blank T, its copies are placeholders.</summary>
		internal static GameObject NewAsset(string name)
		{
			var go = new GameObject(name) { isPlaceholder = true, isAsset = true, placeholderDepth = 1 };
			Live.Remove(go);
			return go;
		}

		/// <summary>GetComponent on a placeholder: the blank component that the editor would have put there.</summary>
		internal static Component AddBlank(GameObject go, Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
			return go.AddComponent(type, c => Wire(c, go.placeholderDepth));
		}
		#endregion
	}
}
