// Stand-in for Unity's UnityEngine.SceneManagement: scenes are builders registered by the host, loaded at the end of the frame.
using System.Linq;
using UnityEngine.Events;
namespace UnityEngine.SceneManagement;
public enum LoadSceneMode { Single, Additive }
public struct Scene { }
public static class SceneManager
{
	public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
	internal static void Reset() => sceneLoaded = null;
	public static void LoadScene(string sceneName) => EngineLoop.s_PendingScene = sceneName;
	internal static void Load(string name)
	{
		int index = EngineLoop.s_Scenes.FindIndex(s => s.Key == name);
		if (index < 0) { Debug.LogError("No scene named " + name + " in this build"); return; }
		foreach (var g in GameObject.Live().Where(g => g.transform.parent is null && !g.m_DontDestroy)) EngineLoop.DestroyNow(g);
		EngineLoop.s_Scenes[index].Value();
		sceneLoaded?.Invoke(new Scene(), LoadSceneMode.Single);
	}
}
