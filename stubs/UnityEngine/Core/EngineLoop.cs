// Stand-in for Unity's player loop and Time (UnityEngine): one frame of Start/Update/coroutines/LateUpdate/destroys/scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
namespace UnityEngine;
public static class EngineLoop
{
	static readonly List<KeyValuePair<Object, float>> s_Destroys = new();
	internal static readonly List<KeyValuePair<string, Action>> s_Scenes = new();
	internal static string s_PendingScene;
	static bool s_QuitSent;
	public static event Action onFrame;
	public static bool QuitRequested { get; set; }
	public static void RegisterScene(string name, Action builder)
	{
		s_Scenes.RemoveAll(s => s.Key == name);
		s_Scenes.Add(new KeyValuePair<string, Action>(name, builder));
	}
	public static bool HasScene(string name) => s_Scenes.Any(s => s.Key == name);
	static IEnumerable<Component> Running()
	{
		return GameObject.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.ToArray())
			.Where(c => !(c is Transform) && !c.m_Destroyed && Messages.Enabled(c) && c.m_GameObject.activeInHierarchy);
	}
	public static void RunFrame(float deltaTime)
	{
		Time.Advance(deltaTime);
		Input.BeginFrame();
		onFrame?.Invoke();
		foreach (var c in Running().Where(c => !c.m_Started).ToArray()) if (c.m_Awoken && !c.m_Destroyed) Messages.Start(c);
		foreach (var c in Running().Where(c => c.m_Started).ToArray()) if (!c.m_Destroyed && Messages.Enabled(c)) Messages.Send(c, "Update");
		Coroutine.RunAll(false);
		foreach (var c in Running().Where(c => c.m_Started).ToArray()) if (!c.m_Destroyed && Messages.Enabled(c)) Messages.Send(c, "LateUpdate");
		Coroutine.RunAll(true);
		foreach (var d in s_Destroys.Where(d => d.Value <= Time.time).ToArray()) { s_Destroys.Remove(d); DestroyNow(d.Key); }
		if (s_PendingScene != null) { var s = s_PendingScene; s_PendingScene = null; SceneManager.Load(s); }
		if (QuitRequested && !s_QuitSent)
		{
			s_QuitSent = true;
			foreach (var c in GameObject.Live().SelectMany(g => g.m_Components.ToArray()).Where(c => c.m_Awoken)) Messages.Send(c, "OnApplicationQuit");
			PlayerPrefs.Save();
			DestroyAll();
		}
	}
	internal static void ScheduleDestroy(Object obj, float at) => s_Destroys.Add(new KeyValuePair<Object, float>(obj, at));
	internal static void DestroyNow(Object obj)
	{
		if (!obj) return;
		if (obj is GameObject go)
		{
			var tree = go.Tree(true).ToArray();
			bool live = !go.m_Asset, active = go.activeInHierarchy;
			if (live && active)
				foreach (var c in tree.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.ToArray()))
					if (!(c is Transform) && c.m_Awoken && Messages.Enabled(c)) Messages.Send(c, "OnDisable");
			if (live)
				foreach (var c in tree.SelectMany(g => g.m_Components.ToArray())) if (c.m_Awoken) Messages.Send(c, "OnDestroy");
			go.transform.m_Parent?.m_Children.Remove(go.transform);
			go.transform.m_Parent = null;
			foreach (var g in tree)
			{
				g.m_Destroyed = true;
				GameObject.Unlist(g);
				foreach (var c in g.m_Components) c.m_Destroyed = true;
			}
			return;
		}
		if (obj is Component comp)
		{
			if (comp.m_Awoken && !comp.m_GameObject.m_Asset)
			{
				if (Messages.Enabled(comp) && comp.m_GameObject.activeInHierarchy) Messages.Send(comp, "OnDisable");
				Messages.Send(comp, "OnDestroy");
			}
			comp.m_GameObject.m_Components.Remove(comp);
		}
		else if (obj is ScriptableObject) { Messages.Send(obj, "OnDisable"); Messages.Send(obj, "OnDestroy"); }
		obj.m_Destroyed = true;
	}
	static void DestroyAll() { foreach (var g in GameObject.Live().Where(g => g.transform.parent is null)) DestroyNow(g); }
	public static void Reset()
	{
		DestroyAll();
		foreach (var g in GameObject.Live()) { g.m_Destroyed = true; GameObject.Unlist(g); }
		Coroutine.s_All.Clear(); s_Destroys.Clear(); s_Scenes.Clear();
		s_PendingScene = null; s_QuitSent = false; QuitRequested = false; onFrame = null;
		SceneManager.Reset();
		Time.Reset(); Input.Reset(); Resources.Clear(); PlayerPrefs.Clear();
	}
}
public static class Time
{
	public static float deltaTime { get; private set; }
	public static float time { get; private set; }
	public static float unscaledDeltaTime { get; private set; }
	public static float realtimeSinceStartup { get; private set; }
	public static int frameCount { get; private set; }
	public static float timeScale { get; set; } = 1f;
	internal static void Advance(float dt)
	{
		frameCount++;
		// realtimeSinceStartup grows by the step passed to each RunFrame call, not by wall-clock
		// time as in Unity, so two calls with 0.02 give 0.04 however long they really took.
		unscaledDeltaTime = dt; realtimeSinceStartup += dt;
		// deltaTime is the step times timeScale with no upper bound, whereas Unity caps it at
		// Time.maximumDeltaTime; a step of 1 at timeScale 1 gives 1 here.
		deltaTime = dt * timeScale; time += deltaTime;
	}
	internal static void Reset() { deltaTime = time = unscaledDeltaTime = realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; }
}
