using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts the level's map on this Image: the shipped map image, or a snapshot of the terrain.
/// </summary>
public class LoadLevelMap : MonoBehaviour
{
    public void LoadMapImage(string levelName)
    {
        Image image = GetComponent<Image>();
        Sprite map = Resources.Load<Sprite>("Maps/" + levelName);
        if (map)
            image.sprite = map;
        else
            MapGenerator.TakeSnapshot(Terrain.activeTerrain, image);
    }
}
