// Instantiate for the Unity stand-in: copies a GameObject hierarchy with its components, the
// serialized fields copied and references inside the copied hierarchy pointed at the copies, as
// Unity's Instantiate does; then the copies wake as new objects.
#pragma warning disable SYSLIB0050 // Unity's serialization rules read the [Serializable]/[NonSerialized] marks
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, new Dictionary<Object, Object>(), true);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		internal static GameObject CloneGameObject(GameObject original, Transform parent, bool worldPositionStays)
		{
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component from, Component to)>();
			GameObject copy = Shell(original, map, pairs);
			copy.name = original.name + "(Clone)";
			if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
			foreach (var p in pairs) CopyFields(p.from, p.to, map, p.from.GetType().Assembly == typeof(Cloner).Assembly);
			bool wasActive = original.activeSelf;
			copy.SetActive(false);
			foreach (var p in pairs) Engine.ComponentAdded(p.to);
			copy.SetActive(wasActive);
			return copy;
		}

		static GameObject Shell(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, isPlaceholder = src.isPlaceholder, placeholderDepth = src.placeholderDepth };
			go.SetActive(false);
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.Attach(go);
				go.components.Add(n);
				if (c is Behaviour b) ((Behaviour)n).SetEnabledSilently(b.enabled);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in src.transform.children) {
				GameObject cc = Shell(child.gameObject, map, pairs);
				cc.transform.SetParent(go.transform, false);
				cc.SetActiveSilently(child.gameObject.activeSelf);
			}
			go.SetActiveSilently(src.activeSelf);
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool allFields)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(Fields)) {
					if (f.IsStatic || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly && !allFields) continue;
					if (!allFields && !(UnityContractResolver.IsSerializedField(f) && UnityContractResolver.IsSerializable(f.FieldType, true))) continue;
					f.SetValue(to, Copy(f.GetValue(from), map, 0));
				}
			}
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			// A null field of a plain serializable class stays null here, while Unity's serializer
			// gives the clone a new instance of that class.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || depth > 8) return v;
			if (v is Array a) {
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null) {
				var n = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in d) n[e.Key] = Copy(e.Value, map, depth + 1);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(Copy(e, map, depth + 1));
				return n;
			}
			if (UnityContractResolver.IsPlainClass(t)) {
				object n = Activator.CreateInstance(t, true);
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (FieldInfo f in b.GetFields(Fields)) if (!f.IsStatic) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
				return n;
			}
			return v;
		}
	}
}
