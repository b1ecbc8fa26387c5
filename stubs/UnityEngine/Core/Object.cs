// Stand-in for Unity's Object and ScriptableObject (UnityEngine): names, Unity null semantics, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine;
public class Object
{
	static int s_NextId;
	internal string m_Name = "";
	internal bool m_Destroyed;
	readonly int m_Id = ++s_NextId;
	public string name
	{
		get { var c = this as Component; return c != null && c.m_GameObject is not null ? c.m_GameObject.m_Name : m_Name; }
		set { var c = this as Component; if (c != null && c.m_GameObject is not null) c.m_GameObject.m_Name = value; else m_Name = value; }
	}
	public override string ToString() => name + " (" + GetType().FullName + ")";
	public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
	public override int GetHashCode() => m_Id;
	static bool Alive(Object o) => o is not null && !o.m_Destroyed;
	public static bool operator ==(Object a, Object b)
	{
		bool la = Alive(a), lb = Alive(b);
		return la && lb ? ReferenceEquals(a, b) : la == lb;
	}
	public static bool operator !=(Object a, Object b) => !(a == b);
	public static implicit operator bool(Object o) => Alive(o);
	public static void Destroy(Object obj) => Destroy(obj, 0f);
	public static void Destroy(Object obj, float t) { if (Alive(obj)) EngineLoop.ScheduleDestroy(obj, Time.time + t); }
	public static void DontDestroyOnLoad(Object target)
	{
		var go = target as GameObject ?? (target as Component)?.gameObject;
		if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
	}
	public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, null);
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, position, rotation);
	public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
	public static Object[] FindObjectsOfType(Type type)
	{
		// Asking for Object gives only the active GameObjects here, whereas Unity's
		// FindObjectsOfType(typeof(Object)) also returns their components and other loaded
		// objects.
		if (type == typeof(GameObject) || type == typeof(Object)) return GameObject.Live().Where(g => g.activeInHierarchy).Cast<Object>().ToArray();
		return GameObject.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components).Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToArray();
	}
	public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
	public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
}
public class ScriptableObject : Object
{
	public static ScriptableObject CreateInstance(Type type)
	{
		var so = (ScriptableObject)Activator.CreateInstance(type, true);
		Messages.Send(so, "Awake"); Messages.Send(so, "OnEnable");
		return so;
	}
	public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
}
