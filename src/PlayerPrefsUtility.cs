/*
 * Stores lists and dictionaries in PlayerPrefs as Base64 text of their BinaryFormatter bytes, and
 * reads them back the same way, so element types must be serializable.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class PlayerPrefsUtility
{
	public static void SaveList<T>(string key, List<T> value)
	{
		string json = Serialize(value);
		PlayerPrefs.SetString(key, json);
	}

	public static void SaveDict<Key, Value>(string key, Dictionary<Key, Value> value)
	{
		string json = Serialize(value);
		PlayerPrefs.SetString(key, json);
	}

	/// <summary>
	/// A missing key yields a new empty list rather than null; the stored value must have been
	/// saved as the same list type.
	/// </summary>
	public static List<T> LoadList<T>(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			string json = PlayerPrefs.GetString(key);
			return Deserialize<List<T>>(json);
		}
		return new List<T>();
	}

	public static Dictionary<Key, Value> LoadDict<Key, Value>(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			string json = PlayerPrefs.GetString(key);
			return Deserialize<Dictionary<Key, Value>>(json);
		}
		return new Dictionary<Key, Value>();
	}

	/// <summary>
	/// The string returned is Base64 of binary bytes, not JSON text.
	/// </summary>
	private static string Serialize<T>(T obj)
	{
		BinaryFormatter formatter = new BinaryFormatter();
		MemoryStream stream = new MemoryStream();
		formatter.Serialize(stream, obj);
		return System.Convert.ToBase64String(stream.GetBuffer());
	}

	private static T Deserialize<T>(string str)
	{
		BinaryFormatter formatter = new BinaryFormatter();
		MemoryStream stream = new MemoryStream(System.Convert.FromBase64String(str));
		return (T)formatter.Deserialize(stream);
	}
}
