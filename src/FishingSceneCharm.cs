using UnityEngine;

[ExecuteInEditMode]
public class FishingSceneCharm : MonoBehaviour {
    private CustomizationCharm charm;

    private GameObject charmObject;
	[SerializeField] private float vrScale;
	[SerializeField] private Vector3 offset;

	private void OnEnable() {
		// OnEnable runs before Start on the first enable, so the charm is not created yet; Start
		// builds it and later enables reuse it.
		if (charmObject == null) return;

        charmObject.SetActive(true);
        charmObject.transform.SetParent(transform, false);
		charmObject.transform.localPosition = Vector3.zero;
        charmObject.transform.localRotation = Quaternion.Euler(charm.rotation);
    }

    private void Start() {
        charm = CharacterSetup.Instance.GetCurrentCharm();

        // Without a current charm or charm prefab, the placeholder object is removed entirely.
        if (charm == null || charm.charmObject == null) {
            Destroy(gameObject);
            return;
        }

		// Hides the placeholder mesh so only the instantiated charm shows.
		GetComponent<MeshRenderer>().enabled = false;
		
        charmObject = Instantiate(charm.charmObject);
        charmObject.transform.localScale = Vector3.one * charm.scaleMultiplier;
		charmObject.transform.localPosition = Vector3.zero;
		charmObject.transform.SetParent(transform, false);
        charmObject.transform.localRotation = Quaternion.Euler(charm.rotation);

        if (!Configure.Instance.VR) {
			return;
        }

		charmObject.transform.localScale *= vrScale;
		// The offset is added in world space after parenting, so it does not follow the parent's
		// rotation or scale.
		charmObject.transform.position += offset;
    }

    /// <summary>
    /// The charm is only hidden, not destroyed, so OnEnable can show it again.
    /// </summary>
    private void OnDisable() {
        if (charmObject) {
            charmObject.SetActive(false);
        }
    }
}
