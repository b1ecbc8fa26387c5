/*
 * Draws a minimap that follows the local player, with fixed markers for the market and start area
 * and moving markers for other players. World X/Z coordinates are scaled onto the map rect by
 * WorldToMap. Each frame the map is either panned with north up or rotated around the player to
 * match the camera's heading. Online games reserve markers for all other match slots and fill them
 * as players join. Offline games build markers when the AI players are created. Zoom resizes the
 * map, so any marker not refreshed every frame is re-placed there.
 */
using System.Collections;
using IceEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MiniMap : MonoBehaviour 
{
	private LoadLevelMap mapLoader;

	public RectTransform mapRect;
	public RectTransform maskRect;

	[Space(5)]
	public RectTransform locationMarker;
	public RectTransform marketMarker;
	public RectTransform startMarker;

	[SerializeField]
	private GameObject enemyMarkerPrefab; 

	public float zoomAmount = 100f;
	private float zoomLevel;

	private Button mapToggle;

	private Vector3 terrainSize;
	private Transform player;
	
	private Transform[] enemies;
	private RectTransform[] enemyMarkers;

	private static MiniMap instance;

	/// <summary>
	/// Does nothing until Start has registered an instance.
	/// </summary>
	public static void SetActive( bool active )
	{
		if( !instance ) return;
		instance.gameObject.SetActive( active );
	}

	// Use this for initialization
	void Start () 
	{
		mapLoader = mapRect.GetComponentInChildren<LoadLevelMap>();
		mapLoader.LoadMapImage( Configure.Instance.ActiveLevel );

		terrainSize = Configure.Instance.CurrentLevel.TerrainSize;
		// The local player may not exist yet, so Update stays idle until this coroutine sets
		// player.
		StartCoroutine( WaitForLocalPlayer() );

		marketMarker.localPosition = WorldToMap( Configure.Instance.CurrentLevel.MarketPosition );
		startMarker.localPosition = WorldToMap( Configure.Instance.CurrentLevel.GetComponent<StartEndArea>().position );

		if ( Configure.Instance.IsOnline )
		{
			LevelScene.onPlayerJoined += AddEnemy;
			LevelScene.onPlayerleft += RemoveEnemy;
			// One marker for each other player slot. Markers are parked far below the visible area
			// until a player occupies the slot, and SetAsFirstSibling draws them beneath the other
			// markers.
			enemyMarkers = new RectTransform[ ( (MyNetworkManager) UnityEngine.Networking.NetworkManager.singleton ).matchSize - 1 ];
			for ( int i = 0; i < enemyMarkers.Length; i++ )
			{
				GameObject m = Instantiate( enemyMarkerPrefab );
				m.transform.SetParent( locationMarker.transform.parent, false );
				m.transform.localPosition = Vector3.up * -10000f;
				m.transform.SetAsFirstSibling();
				enemyMarkers[ i ] = m.GetComponent<RectTransform>();
			}
			enemies = new Transform[ enemyMarkers.Length ];
		}
		else
		{
			LevelScene.OnAIPlayersCreated+=MakeAIMarkers;
		}

        // Applies the initial map size before the first Update uses mapRect.rect.
        Zoom(0);
		instance = this;

        // Re-applies the map mode whenever settings are saved, so toggling rotation takes effect
        // without reloading.
        SettingsBase.onSettingsSaved += SetupRotatingMap;
        SetupRotatingMap();
	}

    private void SetupRotatingMap()
    {
        // Clears any rotation left from rotating mode before the chosen mode sets its pivots.
        mapRect.rotation = Quaternion.identity;
        if (Configure.Instance.RotateMinimapValue)
        {
            maskRect.pivot = Vector2.one * 0.5f;
            maskRect.localPosition = new Vector3(-127.3f, -110.5f);
        }
        else
        {
            maskRect.pivot = Vector2.zero;
            maskRect.localPosition = new Vector3(-257.8f, -241.4f);

            mapRect.pivot = Vector2.zero;

            marketMarker.rotation = Quaternion.identity;
            startMarker.rotation = Quaternion.identity;
        }


    }

	private void OnDestroy()
	{
		instance = null;
		LevelScene.onPlayerJoined -= AddEnemy;
		LevelScene.onPlayerleft -= RemoveEnemy;
		LevelScene.OnAIPlayersCreated -= MakeAIMarkers;
        SettingsBase.onSettingsSaved -= SetupRotatingMap;
	}

	private void MakeAIMarkers() 
	{
		Player[] ps = Configure.Instance.CurrentLevel.Players;
		enemyMarkers = new RectTransform[ps.Length];
		enemies = new Transform[enemyMarkers.Length];
		// Starts at 1, so slot 0 gets no marker and no transform. Update skips that slot because
		// its enemies entry stays null.
		for ( int i = 1; i < enemyMarkers.Length; i++ )
		{
			GameObject go = Instantiate( enemyMarkerPrefab );
			go.transform.SetParent( locationMarker.transform.parent, false );
			go.transform.localPosition = Vector3.up * -10000f;
			enemyMarkers[ i ] = go.GetComponent<RectTransform>();
			go.transform.SetAsFirstSibling();

			enemies[ i ] = ps[ i ].transform;
		}
	}


	private IEnumerator WaitForLocalPlayer()
	{
		while( !Configure.Instance.CurrentLevel.LocalPlayer )
		{
			yield return null;
		}
		player = Configure.Instance.CurrentLevel.LocalPlayer.transform;
	}

	// Update is called once per frame
	void Update () 
	{
		if( !player ) return;

        if (Configure.Instance.RotateMinimapValue)
        {
            UpdateRotateMap();
        }
        else
        {
            UpdateDefault();
        }


        // Enemy markers are repositioned every frame, so they follow both movement and zoom
        // changes.
        if (enemyMarkers != null && enemyMarkers.Length > 0)
		{
            for ( int i = 0; i < enemyMarkers.Length; i++ )
			{
                if (enemies[i] != null)
                {
                    enemyMarkers[i].localPosition = WorldToMap(enemies[i].position);
                }
			}
		}
	}

    private void UpdateDefault()
    {
        locationMarker.localPosition = WorldToMap(player.position);
        Vector3 playerForwardFlattened = new Vector3(player.forward.x, player.forward.z, 0).normalized;
        locationMarker.LookAt(locationMarker.position + Vector3.forward, playerForwardFlattened);

        var localPosition = Vector3.zero;
        // Shifts the map so the player sits at the mask centre. The clamp keeps the map covering
        // the mask. With mask width 200 and map width 500, the x offset stays in [-300, 0]. A
        // marker at x 50 gives 50, which clamps to 0.
        localPosition.x = -locationMarker.localPosition.x + maskRect.rect.width / 2;
        localPosition.y = -locationMarker.localPosition.y + maskRect.rect.height / 2;

        localPosition.x = Mathf.Clamp(localPosition.x, -mapRect.rect.width + maskRect.rect.width, 0);
        localPosition.y = Mathf.Clamp(localPosition.y, -mapRect.rect.height + maskRect.rect.height, 0);

        mapRect.localPosition = localPosition;
    }

    private void UpdateRotateMap()
    {
        // Rotate below is relative, so the rotation is reset first. Otherwise the angle would
        // accumulate every frame.
        mapRect.rotation = Quaternion.identity;
        locationMarker.localPosition = WorldToMap(player.position);
        Vector3 playerForwardFlattened = new Vector3(player.forward.x, player.forward.z, 0).normalized;
        locationMarker.LookAt(locationMarker.position + Vector3.forward, playerForwardFlattened);

        // The result is multiplied by 180/π before rotating, so it is treated as radians.
        float angle = -MathExt.AngleSigned(Vector2.up, new Vector2(Camera.main.transform.forward.x, Camera.main.transform.forward.z));

        Vector3 posAbs = Vector3.zero;
        posAbs.x = -locationMarker.localPosition.x + maskRect.rect.width / 2;
        posAbs.y = -locationMarker.localPosition.y + maskRect.rect.height / 2;

        posAbs.x = Mathf.Clamp(posAbs.x, -mapRect.rect.width + maskRect.rect.width, 0);
        posAbs.y = Mathf.Clamp(posAbs.y, -mapRect.rect.height + maskRect.rect.height, 0);

        // The pivot is the player's position as a fraction of the map, clamped so the mask never
        // passes a map edge. With map width 500 and mask width 200, x stays in [0.2, 0.8].
        float x = locationMarker.localPosition.x / mapRect.rect.width;
        float y = locationMarker.localPosition.y / mapRect.rect.height;

        float min = 0.5f * maskRect.rect.width / mapRect.rect.width;
        float max = (mapRect.rect.width - 0.5f * maskRect.rect.width) / mapRect.rect.width;
        x = Mathf.Clamp(x, min, max);

        min = 0.5f * maskRect.rect.height / mapRect.rect.height;
        max = (mapRect.rect.height - 0.5f * maskRect.rect.height ) / mapRect.rect.height;
        y = Mathf.Clamp(y, min, max);

        mapRect.pivot = new Vector2(x, y);
        mapRect.Rotate(0, 0, angle * 180f / Mathf.PI);
        // A zero position puts the pivot, and so the player, at the parent's origin. The map then
        // spins around the player.
        mapRect.localPosition = Vector3.zero;

        // Keeps the market and start icons upright while the map turns.
        marketMarker.rotation = Quaternion.identity;
        startMarker.rotation = Quaternion.identity;
    }


	public void AddEnemy ( Player enemy )
	{
		// Takes the first free slot. A join with every slot full is ignored.
		for ( int i = 0; i < enemies.Length; i++ )
		{
			if( enemies[i] == null )
			{
				enemies[i] = enemy.transform;
				return;
			}
		}
	}

	public void RemoveEnemy ( Player enemy )
	{
		// Clears every slot holding this transform and parks its marker off-map.
		for ( int i = 0; i < enemies.Length; i++ )
		{
			if( enemies[i] == enemy.transform )
			{
				enemies[i] = null;
				enemyMarkers[i].localPosition = Vector3.up * -10000f;
			}
		}
	}

	/// <summary>
	/// Linear scale from world X/Z to map X/Y. With terrain width 1000 and map width 500, world x
	/// 200 maps to 100.
	/// </summary>
	Vector3 WorldToMap( Vector3 worldPos )
	{
		return new Vector3{
			x = worldPos.x / terrainSize.x * mapRect.rect.width,
			y = worldPos.z / terrainSize.z * mapRect.rect.height
		};
	}

	public void Zoom( int direction ) 
	{
		// zoomLevel stays in 0..3. A step that would leave that range is ignored.
		if( zoomLevel + direction < 0 || zoomLevel + direction > 3 ) return;
		zoomLevel += direction;
		// Map size is the mask size plus (0.5 + level) × zoomAmount. With mask 200 and zoomAmount
		// 100, level 0 gives 250 and level 3 gives 550.
		mapRect.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, maskRect.rect.height + (0.5f + zoomLevel) * zoomAmount );
		mapRect.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, maskRect.rect.width + (0.5f + zoomLevel) * zoomAmount );

		if ( marketMarker ) marketMarker.localPosition = WorldToMap( Configure.Instance.CurrentLevel.MarketPosition );
		startMarker.localPosition = WorldToMap( Configure.Instance.CurrentLevel.GetComponent<StartEndArea>().position );
    }
}
