/*
 * Renders a top-down picture of a terrain into a UI image. The static TakeSnapshot creates a
 * temporary object with an orthographic camera above the terrain centre and starts the coroutine
 * on it. The coroutine renders once at the end of the frame, crops a centred square, resamples it
 * to mapResolution with optional blurring, assigns the resulting sprite and destroys the temporary
 * objects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MapGenerator : MonoBehaviour
{ 
    public IEnumerator TakeSnapshot(Camera cam, Image targetImage, int mapResolution, bool smooth, GameObject generator)
    {
        float screenW = Screen.width;
        float screenH = Screen.height;
        Rect camRect = new Rect();
        // NOTE: thats only works when screen.height < screen.width
        camRect.x = (screenW - screenH) / 2.0f;
        camRect.y = 0;
        camRect.width = screenH;
        camRect.height = screenH;

        Texture2D mapTexture = new Texture2D(mapResolution, mapResolution, TextureFormat.RGB24, false);
        // Waits until the frame has rendered before reading pixels. ReadPixels then reads from the
        // render texture made active below.
        yield return new WaitForEndOfFrame();
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        cam.targetTexture = rt;
        cam.Render();
        RenderTexture.active = rt;

        Texture2D capture = new Texture2D(Screen.height, Screen.height);
        capture.ReadPixels(camRect, 0, 0, false);
        capture.Apply();

        Color[] newColors = new Color[mapResolution * mapResolution];
        // This is the number of source pixels per output pixel; for example, 1080 / 512 is about
        // 2.11, so output column 100 samples source column 210.
        float step = ((float)capture.width / mapResolution);

        for (int x = 0; x < mapResolution; x++)
            for (int y = 0; y < mapResolution; y++)
                if (!smooth) newColors[y * mapResolution + x] = capture.GetPixel((int)(x * step), (int)(y * step));
                else
                {
                    Color col = capture.GetPixel((int)(x * step), (int)(y * step));
                    // The centre pixel counts four times and each existing neighbour once, so
                    // interior pixels divide by 8, edges by 7 and corners by 6. Neighbours are
                    // sampled one step apart in the source.
                    col *= 4;
                    float divideBy = 4;
                    if (y > 0)
                    {
                        col += capture.GetPixel((int)(x * step), (int)((y - 1) * step));
                        divideBy++;
                    }
                    if (y < (mapResolution - 1))
                    {
                        col += capture.GetPixel((int)(x * step), (int)((y + 1) * step));
                        divideBy++;
                    }
                    if (x > 0)
                    {
                        col += capture.GetPixel((int)((x - 1) * step), (int)(y * step));
                        divideBy++;
                    }
                    if (x < (mapResolution - 1))
                    {
                        col += capture.GetPixel((int)((x + 1) * step), (int)(y * step));
                        divideBy++;
                    }

                    col /= divideBy;
                    newColors[y * mapResolution + x] = col;
                }

        mapTexture.SetPixels(newColors);
        mapTexture.Apply();

        targetImage.sprite = Sprite.Create(mapTexture, new Rect(0, 0, mapResolution, mapResolution), Vector2.zero);

        // Clears the camera target and the active texture before destroying them. In the static
        // path, generator and the camera's object are the same object.
        cam.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        Destroy(capture);
        cam.enabled = false;
        Destroy(generator);
        Destroy(cam.gameObject);
    }

    public static void TakeSnapshot(Terrain terrain, Image targetImage, int mapResolution = 512, bool smoothing = true)
    {
        GameObject cameraObjet = new GameObject("REMOVE ME");
        MapGenerator mapGenerator = cameraObjet.AddComponent<MapGenerator>();
        Camera camera = cameraObjet.AddComponent<Camera>();

        cameraObjet.transform.position = new Vector3(terrain.transform.position.x + terrain.terrainData.size.x / 2.0f, 100f, terrain.transform.position.z + terrain.terrainData.size.z / 2.0f);
        cameraObjet.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
        camera.orthographic = true;
        // Using half the terrain depth as the orthographic size makes the screen-height square
        // cover the terrain's z extent on both axes, with world +z at the top of the image.
        camera.orthographicSize = terrain.terrainData.size.z / 2.0f;
        camera.depth = -999;

        mapGenerator.StartCoroutine(mapGenerator.TakeSnapshot(camera, targetImage, mapResolution, smoothing, mapGenerator.gameObject));
    }
}
