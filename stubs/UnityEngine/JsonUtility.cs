// Stand-in for Unity's JsonUtility, handed on to Newtonsoft.Json with Unity's rules: public fields and
// [SerializeField] non-public ones (no properties, statics, readonly or [NonSerialized] fields); nested
// classes only if [Serializable]; arrays and List<T>; enums as numbers; no dictionaries or engine
// object references. Missing keys and null values keep the field initializers; a nested
// [Serializable] class is never null after reading; null strings, lists and classes are written as
// "", [] and {}.
#pragma warning disable SYSLIB0050 // Unity's serialization rules read the [Serializable]/[NonSerialized] marks
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
			ContractResolver = new UnityContractResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
			NullValueHandling = NullValueHandling.Ignore,
		};

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			Type t = obj.GetType();
			if (t.IsPrimitive || obj is string || obj is IEnumerable) return "{}";
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object obj = Activator.CreateInstance(type, true);
			FromJsonOverwrite(json, obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
			if (string.IsNullOrEmpty(json)) return;
			try {
				if (!json.TrimStart().StartsWith("{")) throw new ArgumentException("JSON must represent an object type.");
				JsonSerializer.Create(settings).Populate(new StringReader(json), objectToOverwrite);
			} catch (JsonException e) {
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
			FillClasses(objectToOverwrite, 0);
		}

		/// <summary>Unity keeps no null for a nested [Serializable] class: each gets a blank instance.</summary>
		static void FillClasses(object obj, int depth)
		{
			if (obj == null || depth > 10) return;
			foreach (FieldInfo f in UnityContractResolver.Fields(obj.GetType())) {
				Type ft = f.FieldType;
				object v = f.GetValue(obj);
				if (UnityContractResolver.IsPlainClass(ft)) {
					if (v == null && !UnityContractResolver.IsRecursive(ft)) { v = Activator.CreateInstance(ft, true); f.SetValue(obj, v); }
					FillClasses(v, depth + 1);
				} else if (v is IList list && UnityContractResolver.IsPlainClass(UnityContractResolver.ElementType(ft))) {
					foreach (object e in list) FillClasses(e, depth + 1);
				} else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.Assembly != typeof(Object).Assembly) {
					FillClasses(v, depth + 1);
					f.SetValue(obj, v);
				}
			}
		}
	}

	/// <summary>Unity's serialization rules as a Newtonsoft contract resolver.</summary>
	class UnityContractResolver : DefaultContractResolver
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> recursive = new Dictionary<Type, bool>();

		public UnityContractResolver() { IgnoreSerializableInterface = true; IgnoreSerializableAttribute = true; }

		internal static FieldInfo[] Fields(Type type)
		{
			lock (fieldCache) {
				if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
				var chain = new List<Type>();
				for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType) chain.Insert(0, t);
				if (type.Assembly == typeof(Object).Assembly && type.IsValueType) chain.Add(type);
				FieldInfo[] fields = chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					.Where(f => IsSerializedField(f) && IsSerializable(f.FieldType, false))
					.ToArray();
				return fieldCache[type] = fields;
			}
		}

		internal static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		/// <summary>Unity's rule for a field it saves: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
			return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
		}

		static bool Marked(Type t) { return (t.Attributes & TypeAttributes.Serializable) != 0; }

		/// <summary>A [Serializable] class of the game's own (not a collection, engine object or system type).</summary>
		internal static bool IsPlainClass(Type t)
		{
			return t != null && t.IsClass && !t.IsAbstract && Marked(t) && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t)
				&& !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && ElementType(t) == null
				&& !typeof(IEnumerable).IsAssignableFrom(t);
		}

		/// <summary>A type Unity saves (engine object references only where they are kept, as in Instantiate).</summary>
		internal static bool IsSerializable(Type t, bool objectReferences)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (typeof(Object).IsAssignableFrom(t)) return objectReferences;
			Type e = ElementType(t);
			if (e != null) return ElementType(e) == null && IsSerializable(e, objectReferences);
			if (t.IsValueType) return Marked(t) && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
			return IsPlainClass(t);
		}

		internal static bool IsRecursive(Type t)
		{
			lock (recursive) {
				if (!recursive.TryGetValue(t, out bool r)) recursive[t] = r = Reaches(t, t, new HashSet<Type>());
				return r;
			}
		}
		static bool Reaches(Type from, Type target, HashSet<Type> seen)
		{
			if (!seen.Add(from)) return false;
			foreach (FieldInfo f in Fields(from)) {
				Type ft = ElementType(f.FieldType) ?? f.FieldType;
				if (ft == target || IsPlainClass(ft) && Reaches(ft, target, seen)) return true;
			}
			return false;
		}

		protected override List<MemberInfo> GetSerializableMembers(Type objectType) { return Fields(objectType).Cast<MemberInfo>().ToList(); }

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty p = base.CreateProperty(member, memberSerialization);
			p.Readable = p.Writable = true;
			p.ValueProvider = new BlankForNull(p.ValueProvider, ((FieldInfo)member).FieldType);
			return p;
		}

		protected override JsonContract CreateContract(Type objectType)
		{
			if (IsPlainClass(objectType) || objectType.IsValueType && !objectType.IsPrimitive && !objectType.IsEnum && Nullable.GetUnderlyingType(objectType) == null
				|| typeof(Object).IsAssignableFrom(objectType))
				return CreateObjectContract(objectType);
			return base.CreateContract(objectType);
		}

		/// <summary>Writes null strings, lists and classes as "", [] and {}, as Unity does.</summary>
		class BlankForNull : IValueProvider
		{
			readonly IValueProvider inner;
			readonly Type type;
			public BlankForNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
			public void SetValue(object target, object value) { inner.SetValue(target, value); }
			public object GetValue(object target)
			{
				object v = inner.GetValue(target);
				if (v != null) return v;
				if (type == typeof(string)) return "";
				if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
				if (ElementType(type) != null) return Activator.CreateInstance(type);
				if (IsPlainClass(type) && !IsRecursive(type)) return Activator.CreateInstance(type, true);
				return null;
			}
		}
	}
}
