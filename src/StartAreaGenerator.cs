/*
 * Builds a flat disc mesh that marks the start area and shows it around the competition start.
 * Generate creates the mesh child. In free competitions Start hides the object; otherwise it fades
 * in when LevelScene reports 60 seconds left, then fades out and deactivates when the competition
 * starts. The 60-second subscription is made in Awake, so it also reaches an object hidden in
 * Start. Both fades do nothing until Generate has created the renderer.
 */
using System.Collections;
using UnityEngine;

public class StartAreaGenerator : MonoBehaviour {
    public int resolution = 36;

    public Material material;
    public Color color;

    private Mesh newMesh;
    private MeshRenderer newRenderer;

    private void Awake()
    {
        LevelScene.On60SecondsLeft += EnableParticles;
    }

    void Start () {
        if (Game.CurrentCompetition.competitionType != CompetitionType.Free)
            LevelScene.OnCompetitionStart += DisableParticles;
        else gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        LevelScene.On60SecondsLeft -= EnableParticles;
        LevelScene.OnCompetitionStart -= DisableParticles;
    }

    private void EnableParticles()
    {
        gameObject.SetActive(true);
        StartCoroutine(FadeIn());
    }

    private void DisableParticles()
    {
        if(gameObject.activeInHierarchy)
            StartCoroutine(FadeOut());
    }

    private IEnumerator FadeIn()
    {
        if (!newRenderer) yield break;

        Material mat = newRenderer.material;
        Color col = mat.color;
        float timer = col.a;
        timer = 0.0f;
        // Alpha rises from 0 at 2 per second and is then set exactly; for example, a target of 0.5
        // takes 0.25 seconds.
        while(timer < color.a)
        {
            timer += 2.0f * Time.deltaTime;
            col.a = timer;
            mat.SetColor("_Color", col);
            yield return null;
        }
        col.a = color.a;
        mat.SetColor("_Color", col);
        yield break;
    }

    private IEnumerator FadeOut()
    {
        if (!newRenderer) yield break;
        Material mat = newRenderer.material;
        Color col = mat.color;

        float timer = col.a;
        // Alpha falls from its current value at 1 per second before the object deactivates.
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            col.a = timer;
            mat.SetColor("_Color", col);
            yield return null;
        }
        col.a = timer;
        mat.SetColor("_Color", col);
        gameObject.SetActive(false);
        yield break;
    }

    public void Generate(float size)
    {
        // Create Object
        GameObject child = new GameObject("CHILD");
        child.transform.parent = transform;
        child.transform.localPosition = Vector3.up * 0.1f;
        newRenderer = child.AddComponent<MeshRenderer>();

        newMesh = new Mesh();

        // Set Vertices
        Vector3[] verticies = new Vector3[resolution * 3];

        float angle = 360f / resolution;
        for (int i = 0; i < resolution; i++)
        {
            verticies[i * 3] = new Vector3();
            verticies[(i * 3) + 1] = (Quaternion.AngleAxis(angle * i, Vector3.up) * Vector3.forward) * size;
            verticies[(i * 3) + 2] = (Quaternion.AngleAxis(angle * (i + 1), Vector3.up) * Vector3.forward) * size;
        }

        newMesh.vertices = verticies;

        // Set Triangles
        int[] triangles = new int[3 * resolution];

        for (int i = 0; i < triangles.Length; i++)
        {
            triangles[i] = i;
        }
        newMesh.triangles = triangles;

        // Set UV's
        Vector2[] UVs = new Vector2[newMesh.vertices.Length];

        // Every triangle gets the same UVs, with the centre at (0, 0.5) and its rim points on the
        // right edge.
        for (int i = 0; i < verticies.Length; i += 3)
        {
            UVs[i] = new Vector2(0, 0.5f);
            UVs[i + 1] = new Vector2(1, 1);
            UVs[i + 2] = new Vector2(1, 0);
        }

        newMesh.uv = UVs;
        // Set Normals
        newMesh.RecalculateNormals();
        newMesh.RecalculateBounds();

        // The centre and radius go to the shared material before it is assigned, and the color is
        // then set on the renderer's own material.
        material.SetVector("_StartArea", transform.position);
        material.SetFloat("_Radius", size);
        newRenderer.material = material;
        newRenderer.material.color = color;

        // Finilize
        MeshFilter filter = child.AddComponent<MeshFilter>();
        filter.mesh = newMesh;
    }
}
