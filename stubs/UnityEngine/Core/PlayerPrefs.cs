// Stand-in for Unity's PlayerPrefs (UnityEngine): values kept in playerprefs.json in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
namespace UnityEngine;
public static class PlayerPrefs
{
	static Dictionary<string, Dictionary<string, JsonElement>> s_Values;
	static readonly string[] s_Kinds = { "int", "float", "string" };
	static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
	static Dictionary<string, Dictionary<string, JsonElement>> Values
	{
		get
		{
			if (s_Values != null) return s_Values;
			s_Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(File.ReadAllText(FilePath)) : new Dictionary<string, Dictionary<string, JsonElement>>();
			foreach (var k in s_Kinds) if (!s_Values.ContainsKey(k)) s_Values[k] = new Dictionary<string, JsonElement>();
			return s_Values;
		}
	}
	static void Set(string kind, string key, object value) { DeleteKey(key); Values[kind][key] = JsonSerializer.SerializeToElement(value); }
	static bool Get(string kind, string key, out JsonElement v) => Values[kind].TryGetValue(key, out v);
	public static void SetInt(string key, int value) => Set("int", key, value);
	public static void SetFloat(string key, float value) => Set("float", key, value);
	public static void SetString(string key, string value) => Set("string", key, value);
	public static int GetInt(string key, int defaultValue = 0) { JsonElement v; return Get("int", key, out v) ? v.GetInt32() : defaultValue; }
	public static float GetFloat(string key, float defaultValue = 0f) { JsonElement v; return Get("float", key, out v) ? v.GetSingle() : defaultValue; }
	public static string GetString(string key, string defaultValue = "") { JsonElement v; return Get("string", key, out v) ? v.GetString() : defaultValue; }
	public static void DeleteKey(string key) { foreach (var k in s_Kinds) Values[k].Remove(key); }
	public static void Save() { if (s_Values != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values)); }
	internal static void Clear() => s_Values = null;
}
