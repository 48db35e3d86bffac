// Stand-in for Unity's Resources, TextAsset, AssetBundle and Caching (no engine and no art here).
// Resources.Load reads <output folder>/Resources/<path>.json or .txt; an asset bundle is a JSON document
// {"assets": {"<name>": <value>}}. From that data a ScriptableObject is read by JsonUtility's rules and a
// TextAsset takes the text; art (prefabs, textures, sprites, sounds, materials) is a blank placeholder, a
// prefab with the children and components its value names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset() : this("") { }
		public TextAsset(string text) { content = text ?? ""; }
		public string text { get { return content; } }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(content); } }
		public override string ToString() { return content; }
	}

	/// <summary>Makes an asset of a type from its data as text (null: no data, only art answers).</summary>
	static class Assets
	{
		internal static Object Make(Type type, string name, string text)
		{
			Object o;
			if (typeof(ScriptableObject).IsAssignableFrom(type)) {
				if (text == null || type.IsAbstract || !text.TrimStart().StartsWith("{")) return null;
				var so = ScriptableObject.CreateInstance(type);
				JsonUtility.FromJsonOverwrite(text, so);
				o = so;
			} else if (type == typeof(TextAsset) || type == typeof(Object) && text != null) {
				if (text == null) return null;
				o = new TextAsset(text);
			} else {
				o = Art(type, name);
				// A prefab's value names its children and their components: {"<child>": ["<component type>", ...]}.
				if (o is GameObject prefab && text != null && text.TrimStart().StartsWith("{"))
					foreach (JProperty child in JObject.Parse(text).Properties())
						foreach (JToken t in child.Value) prefab.transform.Find(child.Name).gameObject.GetComponent(typeof(GameObject).Assembly.GetType("UnityEngine." + t));
				return o;
			}
			o.name = name;
			return o;
		}

		/// <summary>A blank placeholder: a prefab answers GetComponent&lt;T&gt;() with a blank T.</summary>
		internal static Object Art(Type type, string name)
		{
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
				GameObject prefab = Engine.NewAsset(name);
				return type == typeof(GameObject) || type == typeof(Object) ? prefab : prefab.GetComponent(type);
			}
			if (type == typeof(Texture)) type = typeof(Texture2D);
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		internal static void Clear() { loaded.Clear(); }

		static string ReadText(string path)
		{
			foreach (string ext in new[] { ".json", ".txt" }) {
				string file = Path.Combine(Root, path + ext);
				if (File.Exists(file)) return File.ReadAllText(file);
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			string text = ReadText(path);
			// With no type named, data is a TextAsset; art under a texture folder is a texture, other art a prefab.
			if (type == typeof(Object))
				type = text != null ? typeof(TextAsset) : path.Split('/').Any(s => s.StartsWith("Texture", StringComparison.OrdinalIgnoreCase)) ? typeof(Texture2D) : typeof(GameObject);
			if (loaded.TryGetValue((path, type), out Object o) && Object.IsAlive(o)) return o;
			o = Assets.Make(type, Path.GetFileName(path), text);
			if (o != null) loaded[(path, type)] = o;
			return o;
		}

		/// <summary>Every asset of the type in the folder and below (one for each data file there).</summary>
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type type)
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
				.Select(f => Path.GetRelativePath(Root, Path.ChangeExtension(f, null)).Replace('\\', '/'))
				.Distinct().OrderBy(p => p, StringComparer.Ordinal)
				.Select(p => Load(p, type)).Where(o => o != null).ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}

	public class AssetBundle : Object
	{
		Dictionary<string, JToken> assets;
		readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

		/// <summary>Reads a bundle document {"assets": {"name": value}}; null (and an error logged) if it is not one.</summary>
		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			try {
				var root = JObject.Parse(Encoding.UTF8.GetString(binary ?? new byte[0]));
				if (root["assets"] is JObject list) {
					var dict = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
					foreach (JProperty p in list.Properties()) dict[p.Name] = p.Value;
					return new AssetBundle { assets = dict };
				}
			} catch (JsonException) { }
			Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
			return null;
		}

		string Key(string name)
		{
			if (assets == null || name == null) return null;
			if (assets.ContainsKey(name)) return assets.Keys.First(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
			return assets.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase));
		}

		public bool Contains(string name) { return Key(name) != null; }
		public string[] GetAllAssetNames() { return assets == null ? new string[0] : assets.Keys.ToArray(); }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			string key = Key(name);
			if (key == null) return null;
			if (loaded.TryGetValue((key, type), out Object o) && IsAlive(o)) return o;
			JToken v = assets[key];
			string text = v.Type == JTokenType.Null ? null : v.Type == JTokenType.String ? (string)v : v.ToString(Formatting.None);
			o = Assets.Make(type, Path.GetFileNameWithoutExtension(key), text);
			if (o != null) loaded[(key, type)] = o;
			return o;
		}

		public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
		public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
		public Object[] LoadAllAssets(Type type) { return GetAllAssetNames().Select(n => LoadAsset(n, type)).Where(o => o != null).ToArray(); }

		/// <summary>Frees the bundle; with true, the assets loaded from it are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in loaded.Values) if (IsAlive(o)) DestroyImmediate(o);
			loaded.Clear();
			assets = null;
		}
	}

	public static class Caching
	{
		public static bool CleanCache() { return true; }
	}
}
