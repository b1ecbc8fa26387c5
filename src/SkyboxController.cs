/*
 * Fades a cloud layer's material in or out when the online game manager reports a new sky value. A
 * layer is shown when its layer number is below the sky value, so sky 1 shows layer 0 only and sky
 * 2 shows both. Init spawns the two layers.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class SkyboxController : MonoBehaviour
{
    public float verticalOffset;
    public float fadeTime;

    Material skyMat;

    [SerializeField]
    bool inFishingScene;
    public int layer;


    public static void Init(Player localPlayer)
    {
        GameObject clouds = Instantiate(Resources.Load("Prefabs/Effects/MovingClouds0")) as GameObject;
        clouds.GetComponent<SkyboxController>().layer = 0;

        clouds = Instantiate(Resources.Load("Prefabs/Effects/MovingClouds1")) as GameObject;
        clouds.GetComponent<SkyboxController>().layer = 1;
    }

    private void Awake()
    {
        ((MyNetworkManager)NetworkManager.singleton).gameManager.CallCmd_GetServerWeather();
        OnlineGameManager.onSkyChange += OnSkyChange;
        var skyRenderer = GetComponent<MeshRenderer>();
        // Fades act on this object's own copy of the material.
        skyMat = Instantiate(skyRenderer.material);
        skyRenderer.material = skyMat;

        Vector3 size = Configure.Instance.CurrentLevel.TerrainSize;
        if (size == Vector3.zero) size = new Vector3(512, 512, 512);

        if (!inFishingScene)
            transform.position = new Vector3(size.x / 2, transform.position.y, size.z / 2);

        // Keeping fadeTime positive keeps the division in FadeSky finite.
        if (fadeTime <= 0)
            fadeTime = 0.0001f;
    }

    void OnDestroy()
    {
        OnlineGameManager.onSkyChange -= OnSkyChange;
    }

    void OnSkyChange(short sky)
    {
        if (this.gameObject.activeInHierarchy)
            StartCoroutine(FadeSky(layer < sky));
        else
        {
            Color mColor = skyMat.color;
            mColor.a = layer < sky ? 1 : 0;
            skyMat.color = mColor;
        }
    }

    IEnumerator FadeSky(bool active)
    {
        Color mColor = skyMat.color;
        float timer = 0;
        float startA = mColor.a;
        float targetA = active ? 1 : 0;
        while (timer < 1)
        {
            // timer runs from 0 to 1 over fadeTime seconds while lerping from the current alpha;
            // for example, fadeTime 2 reaches the target after about 2 seconds.
            timer += Time.deltaTime / fadeTime;
            mColor.a = Mathf.Lerp(startA, targetA, timer);
            skyMat.color = mColor;
            yield return null;
        }
        yield break;
    }
}
