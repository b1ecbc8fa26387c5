/*
 * Keeps a ring of 50 footprint quads in one dynamic mesh under a shared scene object. InitMesh
 * must run first: it adds the renderer and filter, sizes prints from the texture's aspect, and
 * builds every quad as a unit square at the origin. Draw checks water depth, then DrawImage
 * overwrites the oldest quad with a rotated, terrain-following one, so the 51st print replaces the
 * first.
 */
using UnityEngine;

public class AnimalFootprints : MonoBehaviour
{
	int printCounter = 0;
	float angle;
	Mesh mesh;
	MeshFilter filter;
	MeshRenderer meshRenderer;
	Terrain terrain;
	Vector3[] vertices;
	Vector3 printScale;
	float heightOffset = 0.01f;
	/// <summary>
	/// Static, so every footprint mesh in the scene is parented to one holder object.
	/// </summary>
	static GameObject holder;
	Vector3 footprintDirection;
	Vector3[] corners;
	int totalFootPrints = 50;

	public AnimalFootprints ()
	{
	}

	public void InitMesh (Material material, float scale)
	{
		if (holder == null) {
			holder = new GameObject ("Animal Footprints");
		}
		transform.parent = holder.transform;
		transform.localPosition = Vector3.zero;

		terrain = Terrain.activeTerrain;
		meshRenderer = gameObject.AddComponent<MeshRenderer> ();
		meshRenderer.material = material;

		Texture2D texture = (Texture2D)material.mainTexture;
		// Normalized texture size times scale gives half-extents: a 256×512 texture with scale 1
		// yields about (0.45, 0, 0.89).
		printScale = new Vector3 (texture.width, 0, texture.height).normalized * scale;

		filter = gameObject.AddComponent<MeshFilter> ();
		mesh = filter.mesh;
		mesh.MarkDynamic ();

		Vector3[] vertices = new Vector3[totalFootPrints * 4];
		int[] triangles = new int[totalFootPrints * 2 * 3];
		for (int i = 0; i < totalFootPrints; i++) {
			vertices [i * 4] = new Vector3 (0, 0, 0);
			vertices [i * 4 + 1] = new Vector3 (1, 0, 0);
			vertices [i * 4 + 2] = new Vector3 (1, 0, 1);
			vertices [i * 4 + 3] = new Vector3 (0, 0, 1);
		}

		int start_v = 0;
		int start_t = 0;
		for (int i = 0; i < totalFootPrints; i++) {
			start_v = (i * 4);
			start_t = (i * 6);

			triangles [start_t + 0] = start_v + 0;
			triangles [start_t + 1] = start_v + 1;
			triangles [start_t + 2] = start_v + 2;
			triangles [start_t + 3] = start_v + 3;
			triangles [start_t + 4] = start_v + 0;
			triangles [start_t + 5] = start_v + 2;
		}

		Vector2[] uv = new Vector2[vertices.Length]; 
		for (int i = 0; i < uv.Length; i += 4) {
			uv [i] = new Vector2 (0, 0);
			uv [i + 1] = new Vector2 (0, 1);
			uv [i + 2] = new Vector2 (1, 1);
			uv [i + 3] = new Vector2 (1, 0);
		}

		mesh.Clear ();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.RecalculateNormals ();
		mesh.uv = uv;

		corners = new Vector3[4];

		for (int i = 0; i < 4; i++) {
			corners [i] = new Vector3 ();
		}

		// The field keeps its own vertex array from the mesh; DrawImage edits it and assigns it
		// back.
		this.vertices = mesh.vertices;
	}

	public void Draw (Vector3 point, Vector3 direction)
	{
		// Draw only on water
		if (Configure.Instance.CurrentLevel) {
			if (Configure.Instance.CurrentLevel.GetWaterDepth (point) <= 0) {
				DrawImage (point, direction);
			}
		} else {
			if (WaterDepth.GetWaterDepth (point) <= 0) {
				DrawImage (point, direction);
			}
		}
	}

	void DrawImage (Vector3 point, Vector3 direction)
	{
		// Corners
		corners [0] = new Vector3 (point.x - printScale.x, 0, point.z - printScale.z);
		corners [1] = new Vector3 (point.x - printScale.x, 0, point.z + printScale.z);
		corners [2] = new Vector3 (point.x + printScale.x, 0, point.z + printScale.z);
		corners [3] = new Vector3 (point.x + printScale.x, 0, point.z - printScale.z);

		// Vector3.Angle is unsigned (0–180), so the sign is taken from x to get a full yaw:
		// heading (-1,0,0) gives 90, flipped to -90.
		angle = Vector3.Angle (Vector3.forward, direction.normalized);
		if (direction.x < 0)
			angle = -angle;

		for (int i = 0; i < 4; i++) {
			footprintDirection = corners [i] - point;
			footprintDirection = Quaternion.Euler (0, angle, 0) * footprintDirection;
			corners [i] = footprintDirection + point;

			// Corners have y 0, so each vertex sits at the sampled height raised by 1%, e.g. 20
			// becomes 20.2.
			vertices [(printCounter * 4) + i] = corners [i] + Vector3.up * terrain.SampleHeight (corners [i]) * (1 + heightOffset);
		}

		mesh.vertices = vertices;
		// Bounds must follow the moved vertices or the renderer may cull the prints.
		mesh.RecalculateBounds ();

		// Shared mesh so go through it in order
		printCounter++;
		if (printCounter >= totalFootPrints)
			printCounter = 0;
	}
}
