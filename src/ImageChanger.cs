/*
 * Chooses the Image sprite in Awake from the VR setting. If the chosen sprite is unassigned, the
 * image keeps its existing sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageChanger : MonoBehaviour 
{
	[SerializeField]
	private Sprite pcSprite;
	[SerializeField]
	private Sprite mobileSprite;
	[SerializeField]
	private Sprite vrSprite;


	void Awake()
	{
		if ( Configure.Instance.VR )
		{
			if( vrSprite ) GetComponent<Image>().sprite = vrSprite;
		}
		else
		{
			if( pcSprite ) GetComponent<Image>().sprite= pcSprite;
		}
	}
}
