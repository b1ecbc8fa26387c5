// Stand-in for Unity's object cloning behind Object.Instantiate (UnityEngine): copies a tree, remapping references inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
namespace UnityEngine;
internal static class Cloner
{
	static readonly Type[] s_Core = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(object) };
	static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new();
	static List<FieldInfo> Fields(Type type)
	{
		if (s_Fields.TryGetValue(type, out var list)) return list;
		list = new List<FieldInfo>();
		for (var t = type; t != null && Array.IndexOf(s_Core, t) < 0; t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
					list.Add(f);
		return s_Fields[type] = list;
	}
	static void CopyFields(object src, object dst, Dictionary<object, object> map)
	{
		foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map));
	}
	static object Copy(object v, Dictionary<object, object> map)
	{
		if (v == null) return null;
		object done;
		if (v is Object o) return map.TryGetValue(o, out done) ? done : o;
		var t = v.GetType();
		if (t.IsValueType || v is string) return v;
		// Shared or cyclic references inside the tree map to one copy, whereas Unity serializes
		// plain classes by value and so duplicates shared ones.
		if (map.TryGetValue(v, out done)) return done;
		if (v is Array a)
		{
			var r = Array.CreateInstance(t.GetElementType(), a.Length);
			map[v] = r;
			for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map), i);
			return r;
		}
		if (v is UnityEventBase e)
		{
			var r = (UnityEventBase)Activator.CreateInstance(t, true);
			r.CopyPersistent(e, x => Copy(x, map));
			return r;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
		{
			var r = (IList)Activator.CreateInstance(t);
			map[v] = r;
			foreach (var x in (IList)v) r.Add(Copy(x, map));
			return r;
		}
		if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
		{
			var r = RuntimeHelpers.GetUninitializedObject(t);
			map[v] = r;
			CopyFields(v, r, map);
			return r;
		}
		// Other reference types, such as dictionaries, are shared with the original, whereas Unity
		// does not copy them at all.
		return v;
	}
	static GameObject Build(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
	{
		var g = new GameObject(src.m_Name) { tag = src.tag, layer = src.layer };
		g.m_Active = src.m_Active;
		map[src] = g;
		var st = src.transform;
		if (st is RectTransform) g.transform.ReplaceWith(new RectTransform());
		var gt = g.transform;
		gt.m_LocalPosition = st.m_LocalPosition; gt.m_LocalRotation = st.m_LocalRotation; gt.m_LocalScale = st.m_LocalScale;
		map[st] = gt;
		pairs.Add(new KeyValuePair<Component, Component>(st, gt));
		for (int i = 1; i < src.m_Components.Count; i++)
		{
			var c = src.m_Components[i];
			var d = (Component)Activator.CreateInstance(c.GetType(), true);
			d.m_GameObject = g;
			g.m_Components.Add(d);
			map[c] = d;
			pairs.Add(new KeyValuePair<Component, Component>(c, d));
		}
		foreach (var ch in st.m_Children)
		{
			var ct = Build(ch.gameObject, map, pairs).transform;
			ct.m_Parent = gt;
			gt.m_Children.Add(ct);
		}
		return g;
	}
	internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot)
	{
		var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		var srcGo = original as GameObject ?? (original as Component)?.gameObject;
		if (srcGo == null)
		{
			var type = original.GetType();
			var r = (Object)(type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type));
			map[original] = r;
			CopyFields(original, r, map);
			r.m_Name = original.m_Name + "(Clone)";
			return r;
		}
		var pairs = new List<KeyValuePair<Component, Component>>();
		GameObject root;
		GameObject.s_Building++;
		try { root = Build(srcGo, map, pairs); }
		finally { GameObject.s_Building--; }
		foreach (var p in pairs)
		{
			CopyFields(p.Key, p.Value, map);
			if (p.Key is Behaviour b) ((Behaviour)p.Value).m_Enabled = b.m_Enabled;
		}
		root.m_Name = srcGo.m_Name + "(Clone)";
		var rt = root.transform;
		rt.position = pos ?? srcGo.transform.position; rt.rotation = rot ?? srcGo.transform.rotation;
		foreach (var g in root.Tree(true)) g.MakeLive();
		if (root.activeInHierarchy) Messages.TreeActivated(root, true);
		return (Object)map[original];
	}
}
