/*
 * Holds inspector references to the map icons, an enemy prefab and an info button.
 */
using UnityEngine;
using IceEngine;
using UnityEngine.UI;

public class MapIconContainer : MonoBehaviour 
{
	public GameObject playerIcon;
	public GameObject marketIcon;
	public GameObject startAreaIcon;
	public GameObject enemyPrefab;
	public Button infoButton;
}
