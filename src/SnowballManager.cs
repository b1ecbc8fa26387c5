/*
 * Pre-creates 50 snowballs as inactive children in Awake and throws the first inactive one. When
 * all are in flight, the throw is skipped.
 */
using UnityEngine;

public class SnowballManager : MonoBehaviour {
    public static int snowballCount { get; private set; }
    public float throwStr = 10;

    [SerializeField]
    private GameObject snowballPrefab;

    Snowball[] snowballPool;

    void Awake()
    {
        snowballCount = 50;
        snowballPool = new Snowball[snowballCount];

        for (int i = 0; i < snowballCount; i++)
        {
            GameObject snowball = Instantiate(snowballPrefab);
            snowball.transform.parent = transform;
            Snowball snow = snowball.GetComponent<Snowball>();
            snowballPool[i] = snow;
            snow.Deactivate();
        }
    }

    public void ThrowSnowball(Vector3 startPos, Vector3 characterForward)
    {
        Snowball snowball = null;
        for (int i = 0; i < snowballCount; i++)
        {
            if (snowballPool[i].isActive) continue;
            else
            {
                snowball = snowballPool[i];
                break;
            }
        }
        if(snowball == null) return;

        // Adding up to a flat unit forward aims 45 degrees upward at a speed of throwStr times √2,
        // about 14.1 for 10. The start point is pushed 0.35 forward and 0.35 up.
        Vector3 throwDir = characterForward + Vector3.up;
        startPos += (characterForward * 0.35f);
        startPos.y += 0.35f;
        snowball.Activate(startPos, throwDir, throwStr);
    }
}
