// Stand-in for Unity's UnityEngine.Events: UnityEvent with persistent calls (from the Resources loader) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine.Events;
public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
[Serializable]
public abstract class UnityEventBase
{
	internal class Call { public Object target; public MethodInfo method; public object arg; }
	internal List<Call> m_Persistent = new();
	internal List<Delegate> m_Listeners = new();
	public void AddPersistentCall(Object target, MethodInfo m, object arg) { m_Persistent.Add(new Call { target = target, method = m, arg = arg }); }
	public void RemoveAllListeners() => m_Listeners.Clear();
	internal void CopyPersistent(UnityEventBase from, Func<object, object> map)
	{
		m_Persistent = from.m_Persistent.Select(c => new Call { target = (Object)map(c.target), method = c.method, arg = map(c.arg) }).ToList();
	}
	protected void Add(Delegate d) => m_Listeners.Add(d);
	protected void Fire(params object[] args)
	{
		try { FireCalls(args); }
		catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
	}
	void FireCalls(object[] args)
	{
		foreach (var c in m_Persistent.ToArray())
		{
			if (!c.target) continue;
			var n = c.method.GetParameters().Length;
			c.method.Invoke(c.target, n == 0 ? null : c.arg != null || args.Length != n ? new[] { c.arg } : args);
		}
		foreach (var d in m_Listeners.ToArray()) d.DynamicInvoke(args);
	}
}
[Serializable]
public class UnityEvent : UnityEventBase
{
	public void AddListener(UnityAction call) => Add(call);
	public void RemoveListener(UnityAction call) => m_Listeners.Remove(call);
	public void Invoke() => Fire();
}
[Serializable]
public abstract class UnityEvent<T0> : UnityEventBase
{
	public void AddListener(UnityAction<T0> call) => Add(call);
	public void Invoke(T0 arg0) => Fire(arg0);
}
