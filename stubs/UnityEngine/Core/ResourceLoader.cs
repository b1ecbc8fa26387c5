// Stand-in for Unity's asset deserialization (UnityEngine): builds prefabs and ScriptableObjects from the plain JSON files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;
namespace UnityEngine;
internal static class ResourceLoader
{
	internal static readonly Dictionary<string, Object> s_Placeholders = new();
	static readonly Dictionary<string, Type> s_Types = new();
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	class Ctx { public GameObject root; public string file; }
	internal static Type FindType(string name)
	{
		if (s_Types.TryGetValue(name, out var found)) return found;
		found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.OfType<Type>().ToArray(); } })
			.Where(t => t.FullName == name || t.Name == name && typeof(Object).IsAssignableFrom(t)).OrderBy(t => t.FullName == name ? 0 : t.Namespace == null ? 1 : 2).FirstOrDefault();
		return s_Types[name] = found ?? throw new TypeLoadException("Resources: no type named " + name);
	}
	internal static Object Load(string file, string path, Action<Object> register)
	{
		var root = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).RootElement;
		var ctx = new Ctx { file = path };
		if (!root.TryGetProperty("components", out _) && !root.TryGetProperty("children", out _))
		{
			var type = FindType(root.GetProperty("type").GetString());
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = Path.GetFileName(path);
			register(asset);
			SetFields(asset, root, ctx, true);
			if (asset is ScriptableObject) { Messages.Send(asset, "Awake"); Messages.Send(asset, "OnEnable"); }
			return asset;
		}
		var pending = new List<KeyValuePair<object, JsonElement>>();
		GameObject.s_Building++;
		try
		{
			ctx.root = Build(root, pending, Path.GetFileName(path));
			register(ctx.root);
			foreach (var p in pending) SetFields(p.Key, p.Value, ctx, true);
		}
		finally { GameObject.s_Building--; }
		return ctx.root;
	}
	static GameObject Build(JsonElement json, List<KeyValuePair<object, JsonElement>> pending, string defaultName)
	{
		JsonElement v;
		var go = new GameObject(json.TryGetProperty("name", out v) ? v.GetString() : defaultName);
		if (json.TryGetProperty("active", out v)) go.m_Active = v.GetBoolean();
		var claimed = new HashSet<Component>();
		if (json.TryGetProperty("components", out v))
			foreach (var c in v.EnumerateArray())
			{
				var type = FindType(c.GetProperty("type").GetString());
				var comp = go.m_Components.FirstOrDefault(x => type.IsInstanceOfType(x) && !claimed.Contains(x) && !(x is Transform)) ?? go.AddComponent(type);
				claimed.Add(comp);
				pending.Add(new KeyValuePair<object, JsonElement>(comp, c));
			}
		if (json.TryGetProperty("children", out v))
			foreach (var c in v.EnumerateArray()) Build(c, pending, "GameObject").transform.SetParent(go.transform, false);
		return go;
	}
	static void SetFields(object target, JsonElement json, Ctx ctx, bool top = false)
	{
		foreach (var p in json.EnumerateObject())
		{
			if (top && p.Name == "type") continue;
			FieldInfo f = null;
			for (var t = target.GetType(); f == null && t != null; t = t.BaseType)
				f = t.GetField(p.Name, All | BindingFlags.DeclaredOnly);
			if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.DeclaringType.Assembly == typeof(Object).Assembly))
				f.SetValue(target, Convert(p.Value, f.FieldType, ctx, f.GetValue(target)));
			else Debug.LogWarning("Resources/" + ctx.file + ": " + target.GetType().Name + " has no field " + p.Name);
		}
	}
	static object Convert(JsonElement v, Type t, Ctx ctx, object existing)
	{
		switch (v.ValueKind)
		{
			case JsonValueKind.Null: return null;
			case JsonValueKind.True: case JsonValueKind.False: return v.GetBoolean();
			case JsonValueKind.Number:
				if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
				return System.Convert.ChangeType(v.GetDouble(), t == typeof(object) ? typeof(double) : t, CultureInfo.InvariantCulture);
			case JsonValueKind.String: return FromString(v.GetString(), t, ctx);
			case JsonValueKind.Object:
				var obj = existing ?? (t.IsValueType ? Activator.CreateInstance(t) : t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t));
				SetFields(obj, v, ctx);
				return obj;
		}
		var items = v.EnumerateArray().ToArray();
		if (typeof(UnityEventBase).IsAssignableFrom(t))
		{
			var e = (UnityEventBase)(existing ?? Activator.CreateInstance(t, true));
			foreach (var call in items) AddCall(e, call.GetString(), ctx);
			return e;
		}
		if (t.IsArray)
		{
			var arr = Array.CreateInstance(t.GetElementType(), items.Length);
			for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i], t.GetElementType(), ctx, null), i);
			return arr;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
		{
			var list = (IList)Activator.CreateInstance(t);
			foreach (var x in items) list.Add(Convert(x, t.GetGenericArguments()[0], ctx, null));
			return list;
		}
		var ctor = t.GetConstructors().First(c => c.GetParameters().Length == items.Length && c.GetParameters().All(p => p.ParameterType.IsPrimitive));
		return ctor.Invoke(ctor.GetParameters().Select((p, i) => System.Convert.ChangeType(items[i].GetDouble(), p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
	}
	static object FromString(string s, Type t, Ctx ctx)
	{
		if (t == typeof(string) || t == typeof(object)) return s;
		if (s.StartsWith("res:")) return Res(s.Substring(4), t);
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (typeof(Object).IsAssignableFrom(t) || t.IsInterface) return Ref(s, t, ctx);
		return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}
	static object Res(string path, Type t)
	{
		var asset = Resources.Load(path, t);
		if (asset != null || typeof(GameObject) == t || typeof(Component).IsAssignableFrom(t) || typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract) return asset;
		Object o;
		// Where Resources.Load finds nothing for a concrete type other than GameObject, a
		// Component or a ScriptableObject, a new instance named after the path's last part is
		// returned. It is reused for the same path while its type still fits. Unity would leave
		// such a reference null.
		if (!s_Placeholders.TryGetValue(path, out o) || !t.IsInstanceOfType(o))
			s_Placeholders[path] = o = (Object)Activator.CreateInstance(t);
		o.name = Path.GetFileName(path);
		return o;
	}
	static object Ref(string path, Type t, Ctx ctx)
	{
		var go = ctx.root == null ? null : path == "." ? ctx.root : ctx.root.transform.Find(path)?.gameObject;
		if (go == null) { Debug.LogWarning("Resources/" + ctx.file + ": no object at path " + path); return null; }
		return t == typeof(GameObject) || t == typeof(Object) ? go : (object)go.GetComponent(t);
	}
	static bool Named(Type t, string name)
	{
		for (; t != null; t = t.BaseType) if (t.Name == name || t.FullName == name) return true;
		return false;
	}
	static void AddCall(UnityEventBase e, string spec, Ctx ctx)
	{
		int hash = spec.IndexOf('#');
		var rest = spec.Substring(hash + 1);
		string arg = null;
		int paren = rest.IndexOf('(');
		if (paren >= 0) { arg = rest.Substring(paren + 1, rest.LastIndexOf(')') - paren - 1); rest = rest.Substring(0, paren); }
		int dot = rest.LastIndexOf('.');
		string compName = rest.Substring(0, dot), methodName = rest.Substring(dot + 1);
		var go = (GameObject)Ref(spec.Substring(0, hash), typeof(GameObject), ctx);
		Object target = compName == "GameObject" ? go : (Object)go?.m_Components.FirstOrDefault(c => Named(c.GetType(), compName));
		if (target == null) { Debug.LogWarning("Resources/" + ctx.file + ": no target for " + spec); return; }
		var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == methodName).OrderBy(m => m.GetParameters().Length);
		foreach (var m in methods.Where(m => m.GetParameters().Length == (arg == null ? 0 : 1)).Concat(methods.Where(m => arg == null && m.GetParameters().Length == 1)))
		{
			if (arg == null) { e.AddPersistentCall(target, m, null); return; }
			try { e.AddPersistentCall(target, m, FromString(arg, m.GetParameters()[0].ParameterType, ctx)); return; }
			catch (Exception) { }
		}
		Debug.LogWarning("Resources/" + ctx.file + ": no method for " + spec);
	}
}
