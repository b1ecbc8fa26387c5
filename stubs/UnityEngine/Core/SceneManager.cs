// Stand-in for Unity's UnityEngine.SceneManagement: scenes are builders registered by the host, loaded at the end of the frame.
using System.Linq;
using UnityEngine.Events;
namespace UnityEngine.SceneManagement;
public enum LoadSceneMode { Single, Additive }
public struct Scene
{
	internal string m_Name;
	internal int m_Index;
	public string name => m_Name;
	public int buildIndex => m_Name == null ? -1 : m_Index;
}
public static class SceneManager
{
	internal static Scene s_Active;
	public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
	internal static void Reset() { s_Active = new Scene(); sceneLoaded = null; }
	public static Scene GetActiveScene() => s_Active;
	public static void LoadScene(string sceneName) => EngineLoop.s_PendingScene = sceneName;
	public static void LoadScene(int sceneBuildIndex)
	{
		if (sceneBuildIndex >= 0 && sceneBuildIndex < EngineLoop.s_Scenes.Count) LoadScene(EngineLoop.s_Scenes[sceneBuildIndex].Key);
		else Debug.LogError("Cannot load scene: Invalid scene index " + sceneBuildIndex);
	}
	internal static void Load(string name)
	{
		int index = EngineLoop.s_Scenes.FindIndex(s => s.Key == name);
		if (index < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
		foreach (var g in GameObject.Live().Where(g => g.transform.parent is null && !g.m_DontDestroy)) EngineLoop.DestroyNow(g);
		s_Active = new Scene { m_Name = name, m_Index = index };
		EngineLoop.s_Scenes[index].Value();
		sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
	}
}
