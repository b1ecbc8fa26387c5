/*
 * Keeps circular fishing areas, snaps each centre onto the terrain in Start, and answers spatial
 * queries against them: random water points in an area, free drill holes in an area, and whether a
 * point lies in one area or any area. AddHole and GetAvailableHole use lists that are created in
 * Start, so they need Start to have run first. An area index of -1 means any area, and other
 * indices are clamped into range.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishingPosition : MonoBehaviour {

    [System.Serializable]
    public struct Position {
        public float radius;
        public Vector3 position;
    };

    [SerializeField]
    public Position[] positions;

    [SerializeField]
    private bool drawGizmo = true;

    private static FishingPosition instance;
    private List<DrillHole> holeList;
    private List<DrillHole> availableHoles;

    public bool DrawGizmo {
        get { return drawGizmo; }
    }

    public static FishingPosition Instance {
        get { return instance; }
    }

    public int AreasAmount { get; private set; }

    // Use this for initialization
    void OnEnable () {
        instance = this; 
	}
	
	void Start () {
        for (int i = 0; i < positions.Length; i++) {
            RaycastHit hit;
            // Casts down from 20 units above the configured centre for up to 100 units, and moves
            // the centre only when the hit object's name starts with "Terrain".
            if (Physics.Raycast(positions[i].position + Vector3.up * 20, Vector3.down, out hit, 100f))
                if (hit.transform.name.StartsWith("Terrain"))
                    positions[i].position = hit.point;
        }

        AreasAmount = positions.Length;
        holeList = new List<DrillHole>();
        availableHoles = new List<DrillHole>();
    }
	

    public Vector3 GetPosition(int areaIndex = -1)
    {
        if (areaIndex == -1)
            areaIndex = Random.Range(0, positions.Length);
        areaIndex = Mathf.Clamp(areaIndex, 0, positions.Length - 1);

        Position area = positions[areaIndex];
        Vector3 point = RandomPointInArea(area);
        int triesLeft = 10;
        // A point is accepted only where the current level reports a water depth of at least 0.5.
        // If the first point and ten redraws all fail, the method returns Vector3.zero to mean no
        // position.
        while (Configure.Instance.CurrentLevel.GetWaterDepth(point.x, point.z) < 0.5f)
        {
            point = RandomPointInArea(area);
            if (triesLeft-- == 0)
                return Vector3.zero;
        }
        return point;
    }

    private static Vector3 RandomPointInArea(Position area)
    {
        // The square root spreads points evenly over the area of a disc whose radius is half the
        // area radius. For example, radius 10 and a draw of 0.25 give a distance of 2.5.
        float distance = 0.5f * area.radius * Mathf.Sqrt(Random.Range(0f, 1f));
        float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
        return new Vector3(area.position.x + Mathf.Sin(angle) * distance, area.position.y, area.position.z + Mathf.Cos(angle) * distance);
    }

    public DrillHole GetAvailableHole(int areaIndex = -1)
    {
        if (areaIndex == -1)
            areaIndex = Random.Range(0, positions.Length);

        // Refills one reused list with the unoccupied holes inside the area, then picks one at
        // random, or returns null when none qualify.
        availableHoles.Clear();
        for (int i = 0; i < holeList.Count; i++)
        {
            if (!holeList[i].Occupied && Contains(holeList[i].transform.position, areaIndex))
                availableHoles.Add(holeList[i]);
        }

        if (availableHoles.Count > 0)
            return availableHoles[Random.Range(0, availableHoles.Count)];
        return null;
    }

    public bool Contains(Vector3 position, int fishingAreaIndex = -1)
    {
        if (fishingAreaIndex == -1)
        {
            for (int i = 0; i < positions.Length; i++)
            {
                if (Vector3.Distance(position, positions[i].position) <= positions[i].radius)
                    return true;
            }
        }
        else
        {
            fishingAreaIndex = Mathf.Clamp(fishingAreaIndex, 0, positions.Length - 1);
            if (Vector3.Distance(position, positions[fishingAreaIndex].position) <= positions[fishingAreaIndex].radius)
                return true;
        }
        return false;
    }

    public void AddHole(DrillHole hole)
    {
        holeList.Add(hole);
    }
}
