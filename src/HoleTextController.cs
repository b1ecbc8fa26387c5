/*
 * Highlights the drill hole under the mouse and shows a floating label for it. Each frame it casts
 * a ray from the cursor and moves the label to the hit object's screen position. It keeps track of
 * the hovered hole so that the previous hole is switched off before the new one is switched on.
 * Clearing the hover empties the label.
 */
using UnityEngine;
using IceEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HoleTextController : MonoBehaviour {

	Text text;
	RectTransform myTransform;
	string translation;
    string frozenTranslation;
	int layerMask = 0x1000;
	RaycastHit hit;

    EventSystem events;

    DrillHole currentHole;

	// Use this for initialization
	void Awake () 
	{
		// The Text is added at runtime if the object lacks one, so the label always has a
		// component to write to.
		text = GetComponent<Text>();
		if( text == null )
		{
			text = gameObject.AddComponent<Text>();
		}
		translation = Translate.String("#HOLE");
        frozenTranslation = Translate.String("#FROZEN_HOLE");
		text.text = string.Empty;
		myTransform = (RectTransform) transform;
	}

    void Start()
    {
        events = ScreenManager.Instance.EventSystem;
    }
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if( Camera.main == null )
        {
            return;
        }
        // While the pointer is over UI, nothing changes, so the last label and highlight stay as
        // they were.
        if( events != null && events.IsPointerOverGameObject() )
        {
            return;
        }
		// The ray only reaches 300 units and only tests the layers in layerMask.
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 300, layerMask))
        {
            myTransform.position = Camera.main.WorldToScreenPoint(hit.transform.position);
            if (!currentHole)
            {
                currentHole = hit.transform.gameObject.GetComponent<DrillHole>();
                if( currentHole )
                {
                    currentHole.ChangeChild(true);
                }
			}
            else if ( hit.transform.gameObject != currentHole.gameObject )
            {
                currentHole.ChangeChild(false);
                currentHole = hit.transform.gameObject.GetComponent<DrillHole>();
                currentHole.ChangeChild(true);
            }
            if(currentHole.isFrozen)
            {
                text.text = frozenTranslation;
            }
            else
            {
                text.text = translation;
            }
		}
		else
		{
            // Leaving every hole turns off the last highlight and forgets it, so the next hit
            // counts as a fresh hover.
            if (currentHole)
            {
                currentHole.ChangeChild(false);
                currentHole = null;
            }
			text.text = string.Empty;
		}

	}
}
