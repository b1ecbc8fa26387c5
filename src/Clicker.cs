using UnityEngine;
using UnityEngine.EventSystems;

public class Clicker : MonoBehaviour {
	private RaycastHit hit;
	private Camera cam;
	
	private void OnEnable() {
		cam = GetComponent<Camera>();
		// Without a Camera on this object, the clicker switches itself off.
		if (!cam) {
			gameObject.SetActive(false);
		}
	}

	private void Update () {
        // Clicks over any UI element are ignored, and scene hits count only within 250 units.
        if (Input.GetMouseButtonDown(0) && !IsPointerOverUIObject() && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, 250f)) {
            var clickable = hit.transform.GetComponent<Clickable>();
            if (clickable != null) {
                clickable.Clicked(hit);
            }
        }
    }

    private bool IsPointerOverUIObject() {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        System.Collections.Generic.List<RaycastResult> results = new System.Collections.Generic.List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        // Any UI raycast hit at the pointer counts as being over UI.
        return results.Count > 0;
    }

}
