// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions (UnityEngine), with the message dispatch by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine;
public class MonoBehaviour : Behaviour
{
	/// <summary>
	/// The routine is started and takes its first step even when this object's GameObject is
	/// inactive, and is marked done at its next Ready check, whereas Unity logs an error and does
	/// not start a coroutine on an inactive GameObject.
	/// </summary>
	public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);
	public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_Done = true; }
	public void StopAllCoroutines() { foreach (var c in Coroutine.s_All.Where(c => c.m_Owner == this)) c.m_Done = true; }
}
public class YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction
{
	internal float m_Seconds;
	public WaitForSeconds(float seconds) => m_Seconds = seconds;
}
public sealed class WaitForEndOfFrame : YieldInstruction { }
public abstract class CustomYieldInstruction : IEnumerator
{
	public abstract bool keepWaiting { get; }
	public object Current => null;
	public bool MoveNext() => keepWaiting;
	public virtual void Reset() { }
}
public class AsyncOperation : YieldInstruction
{
	internal bool m_Done;
	public bool isDone => m_Done;
}
public sealed class Coroutine : YieldInstruction
{
	internal static readonly List<Coroutine> s_All = new();
	internal MonoBehaviour m_Owner;
	internal readonly Stack<IEnumerator> m_Stack = new();
	internal object m_Wait;
	internal float m_Until;
	internal int m_Frame;
	internal bool m_Done;
	internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
	{
		var co = new Coroutine { m_Owner = owner };
		co.m_Stack.Push(routine);
		s_All.Add(co);
		co.Step();
		return co;
	}
	internal bool Ready(bool endOfFrame)
	{
		if (m_Done || !m_Owner || !m_Owner.gameObject.activeInHierarchy) { m_Done = true; return false; }
		if (m_Wait is WaitForEndOfFrame) return endOfFrame;
		if (endOfFrame || Time.frameCount <= m_Frame) return false;
		if (m_Wait is WaitForSeconds) return Time.time >= m_Until;
		if (m_Wait is Coroutine c) return c.m_Done;
		if (m_Wait is AsyncOperation a) return a.isDone;
		return true;
	}
	internal void Step()
	{
		while (!m_Done)
		{
			if (m_Stack.Count == 0) { m_Done = true; return; }
			var top = m_Stack.Peek();
			bool more;
			try { more = top.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); m_Done = true; return; }
			if (!more) { m_Stack.Pop(); continue; }
			var y = top.Current;
			if (y is IEnumerator ie) { m_Stack.Push(ie); continue; }
			m_Wait = y; m_Frame = Time.frameCount;
			if (y is WaitForSeconds w) m_Until = Time.time + w.m_Seconds;
			return;
		}
	}
	internal static void RunAll(bool endOfFrame)
	{
		foreach (var c in s_All.ToArray()) if (c.Ready(endOfFrame)) c.Step();
		s_All.RemoveAll(c => c.m_Done);
	}
}
internal static class Messages
{
	static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new();
	internal static MethodInfo Find(Type type, string name)
	{
		if (s_Cache.TryGetValue((type, name), out var m)) return m;
		for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
			m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
		return s_Cache[(type, name)] = m;
	}
	internal static object Send(Object target, string name)
	{
		var m = Find(target.GetType(), name);
		if (m == null) return null;
		try { return m.Invoke(target, null); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		return null;
	}
	internal static bool Enabled(Component c) => !(c is Behaviour b) || b.m_Enabled;
	internal static void Awaken(Component c)
	{
		if (c is Transform || c.m_Destroyed) return;
		if (!c.m_Awoken) { c.m_Awoken = true; Send(c, "Awake"); }
		if (Enabled(c) && !c.m_Destroyed && c.m_GameObject.activeInHierarchy) Send(c, "OnEnable");
	}
	internal static void TreeActivated(GameObject go, bool active)
	{
		foreach (var g in Affected(go).ToArray())
			foreach (var c in g.m_Components.ToArray())
			{
				if (active) Awaken(c);
				else if (!(c is Transform) && c.m_Awoken && Enabled(c)) Send(c, "OnDisable");
				if (!active && c is MonoBehaviour mb) mb.StopAllCoroutines();
			}
	}
	static IEnumerable<GameObject> Affected(GameObject go)
	{
		yield return go;
		foreach (var ch in go.transform.m_Children.Where(t => t.gameObject.m_Active).ToArray())
			foreach (var g in Affected(ch.gameObject)) yield return g;
	}
	internal static void Start(Component c)
	{
		c.m_Started = true;
		if (Send(c, "Start") is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
	}
}
