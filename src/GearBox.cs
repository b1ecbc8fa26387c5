using UnityEngine;


public class GearBox : ObjectAsButton {
	[SerializeField] private EquipmentPanel equipmentPanel;
	[SerializeField] private Animator animator;

	protected override void Start() {
		base.Start();

		if (equipmentPanel != null) {
			equipmentPanel.onWindowClose += HideAnim;
		}
	}

	private void HideAnim() {
		animator.Play("Box_Close");
	}

	public override void Clicked(RaycastHit hit) {
		// If the linked button is not interactable, the box stays shut. In VR an error message is
		// shown for 7 seconds.
		if (!buttonToSimulate.interactable) {
			if (Configure.Instance.VR) {
				VRTutorial.Instance.Show(errorMessageVR, 0, 0);
				VRTutorial.Instance.SetHideTime(7);
			}
			return;
		}
		
		base.Clicked(hit);
		
		// The open animation plays only after the button action has run; closing the panel plays
		// the close animation.
		animator.Play("Box_Open");
	}

}
