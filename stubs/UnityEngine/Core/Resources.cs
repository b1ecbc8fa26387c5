// Stand-in for Unity's Resources (UnityEngine): loads prefabs and assets from Resources/<path>.json in the output folder.
using System;
using System.Collections.Generic;
using System.IO;
namespace UnityEngine;
public static class Resources
{
	static readonly Dictionary<string, Object> s_Cache = new();
	internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
	internal static void Clear() { s_Cache.Clear(); ResourceLoader.s_Placeholders.Clear(); }
	public static Object Load(string path) => Load(path, typeof(Object));
	public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
	public static Object Load(string path, Type systemTypeInstance)
	{
		var asset = LoadAsset(path);
		if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
		return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
	}
	static Object Cached(string key, Func<Object> make)
	{
		Object o;
		if (s_Cache.TryGetValue(key, out o) && o) return o;
		o = make();
		if (o != null) s_Cache[key] = o;
		return o;
	}
	internal static Object LoadAsset(string path)
	{
		return Cached(path, () =>
		{
			var json = Path.Combine(Root, path + ".json");
			return File.Exists(json) ? ResourceLoader.Load(json, path, o => s_Cache[path] = o) : null;
		});
	}
	/// <summary>
	/// Unloads nothing and hands back an operation already done; Unity frees unused assets over
	/// later frames.
	/// </summary>
	public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
}
