// Stand-in for Unity's GameObject (UnityEngine): component list, activation with messages, Find by name/path.
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine;
public sealed class GameObject : Object
{
	static readonly List<GameObject> s_Live = new();
	internal static int s_Building;
	internal readonly List<Component> m_Components = new();
	internal bool m_Active = true, m_Asset, m_DontDestroy;
	/// <summary>
	/// Any string is stored as the tag here, whereas Unity throws when a tag that is not defined in
	/// the project's tag list is assigned.
	/// </summary>
	public string tag = "Untagged";
	/// <summary>
	/// Any int is kept as the layer here, whereas Unity rejects values outside 0 to 31 with an
	/// error.
	/// </summary>
	public int layer;
	public GameObject(string name)
	{
		m_Name = name;
		m_Components.Add(new Transform { m_GameObject = this });
		m_Asset = s_Building > 0;
		if (!m_Asset) s_Live.Add(this);
	}
	public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
	internal static GameObject[] Live() => s_Live.ToArray();
	internal void MakeLive() { m_Asset = false; s_Live.Add(this); }
	internal static void Unlist(GameObject go) => s_Live.Remove(go);
	public Transform transform => (Transform)m_Components[0];
	public GameObject gameObject => this;
	public bool activeSelf => m_Active;
	public bool activeInHierarchy { get { var p = transform.parent; return m_Active && (p is null || p.gameObject.activeInHierarchy); } }
	public void SetActive(bool value)
	{
		if (value == m_Active) return;
		bool before = activeInHierarchy;
		m_Active = value;
		if (!m_Asset && before != activeInHierarchy) Messages.TreeActivated(this, !before);
	}
	public Component AddComponent(Type type)
	{
		if (typeof(Transform).IsAssignableFrom(type))
		{
			if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
			return transform;
		}
		foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
		var c = (Component)Activator.CreateInstance(type, true);
		c.m_GameObject = this;
		m_Components.Add(c);
		if (!m_Asset && activeInHierarchy) Messages.Awaken(c);
		return c;
	}
	public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
	public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
	public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
	public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
	internal IEnumerable<GameObject> Tree(bool includeInactive)
	{
		if (!includeInactive && !activeInHierarchy) yield break;
		yield return this;
		foreach (var ch in transform.m_Children.ToArray())
			foreach (var g in ch.gameObject.Tree(includeInactive)) yield return g;
	}
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
	public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
	public static GameObject Find(string name)
	{
		bool rooted = name.StartsWith("/");
		var segs = name.Trim('/').Split('/');
		return s_Live.FirstOrDefault(g => g.activeInHierarchy && PathMatch(g.transform, segs, rooted));
	}
	static bool PathMatch(Transform t, string[] segs, bool rooted)
	{
		for (int i = segs.Length - 1; i >= 0; i--, t = t.parent)
			if (t is null || t.name != segs[i]) return false;
		return !rooted || t is null;
	}
}
public class Component : Object
{
	internal GameObject m_GameObject;
	internal bool m_Awoken, m_Started;
	public GameObject gameObject => m_GameObject;
	public Transform transform => m_GameObject?.transform;
	public string tag => m_GameObject.tag;
	public T GetComponent<T>() => m_GameObject.GetComponent<T>();
	public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
	public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
}
public class Behaviour : Component
{
	internal bool m_Enabled = true;
	public bool enabled
	{
		get { return m_Enabled; }
		set
		{
			if (m_Enabled == value) return;
			m_Enabled = value;
			if (m_Awoken && !m_GameObject.m_Asset && m_GameObject.activeInHierarchy) Messages.Send(this, value ? "OnEnable" : "OnDisable");
		}
	}
	public bool isActiveAndEnabled => m_Enabled && m_GameObject is not null && m_GameObject.activeInHierarchy;
}
