// Stand-in for Unity's Resources and TextAsset (UnityEngine): loads prefabs and assets from Resources/<path>.json in the output folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
namespace UnityEngine;
public class TextAsset : Object
{
	byte[] m_Bytes;
	public TextAsset() => m_Bytes = new byte[0];
	internal TextAsset(byte[] bytes) => m_Bytes = bytes;
	public string text => Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF');
	public byte[] bytes => m_Bytes;
}
public static class Resources
{
	static readonly Dictionary<string, Object> s_Cache = new();
	internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
	internal static void Clear() { s_Cache.Clear(); ResourceLoader.s_Placeholders.Clear(); }
	public static Object Load(string path) => Load(path, typeof(Object));
	public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
	public static Object Load(string path, Type systemTypeInstance)
	{
		var asset = systemTypeInstance == typeof(TextAsset) ? LoadText(path) : LoadAsset(path);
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
	static string FindFile(string path)
	{
		var full = Path.Combine(Root, path);
		var dir = Path.GetDirectoryName(full);
		if (!Directory.Exists(dir)) return null;
		return Directory.GetFiles(dir, Path.GetFileName(full) + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)).OrderBy(f => f).FirstOrDefault();
	}
	static Object LoadText(string path)
	{
		return Cached("text:" + path, () => { var f = FindFile(path); return f == null ? null : new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) }; });
	}
	internal static Object LoadAsset(string path)
	{
		return Cached(path, () =>
		{
			var json = Path.Combine(Root, path + ".json");
			if (File.Exists(json)) return ResourceLoader.Load(json, path, o => s_Cache[path] = o);
			return LoadText(path);
		});
	}
	public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
}
