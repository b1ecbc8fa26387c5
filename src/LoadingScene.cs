using UnityEngine;

/// <summary>
/// Loading overlay shown while an online level loads; it stays across the scene change until hidden.
/// </summary>
public class LoadingScene : MonoBehaviour
{
    private static GameObject overlay;

    public static void Load()
    {
        if (overlay != null) return;
        GameObject view = Resources.Load("LoadingScene") as GameObject;
        if (view == null)
        {
            Debug.Log("Loading...");
            return;
        }
        overlay = Instantiate(view);
        DontDestroyOnLoad(overlay);
    }

    public static void Hide()
    {
        if (overlay != null) Destroy(overlay);
        overlay = null;
    }
}
