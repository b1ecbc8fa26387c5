/*
 * Outlines an object under the mouse by moving it to the Outline layer, and puts back the layer
 * saved in Start on mouse exit, disable or destroy.
 */
using UnityEngine;
using IceEngine;

public class HighlightObject : MonoBehaviour
{

	protected int originalLayer;

	protected virtual void Start ()
	{
		originalLayer = gameObject.layer;
	}

	protected virtual void OnDisable ()
	{
		// release highlight when disabled (i.e. animal killed)
		gameObject.layer = originalLayer;
	}

	public virtual void OnMouseEnter ()
	{
		Highlight ();
	}

	public virtual void OnMouseExit ()
	{
		Highlight (false);
	}

	protected virtual void Highlight (bool showOutline = true)
	{
		// A disabled component neither outlines nor restores here; OnDisable does the restoring.
		if (!enabled)
			return;
		
		if (showOutline) {
			gameObject.layer = LayerMask.NameToLayer ("Outline");
		} else {
			gameObject.layer = originalLayer;
		}
	}

	protected virtual void OnDestroy ()
	{
		gameObject.layer = originalLayer;
	}
}
