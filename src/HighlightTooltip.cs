using UnityEngine;

/// <summary>
/// Highlight that also toggles a tooltip object, shown only in VR mode.
/// </summary>
public class HighlightTooltip : HighlightObject
{
	[SerializeField]
	GameObject tooltip;

	void Awake ()
	{
		if (tooltip) {
			// Make sure we really don't have a collider in the tooltip
			if (tooltip.GetComponent<Collider> ()) {
				Destroy (tooltip.GetComponent<Collider> ());
			}
			if (tooltip.GetComponent<VRTK.VRTK_UIGraphicRaycaster> ()) {
				Destroy (tooltip.GetComponent<VRTK.VRTK_UIGraphicRaycaster> ());
			}
		}

		// Tooltips only show in VR mode
		if (!Configure.Instance.VR && tooltip) {
			tooltip.SetActive (false);
		}
	}

	protected override void Start ()
	{
		base.Start ();

		// important for previous animals to not have tooltip Active
		Highlight (false);
	}

	protected override void Highlight (bool showOutline = true)
	{
		// When disabled, only the VR tooltip is hidden and the layer is left as it is.
		if (!enabled) {
			if (tooltip && Configure.Instance.VR) {
				tooltip.SetActive (false);
			}
			return;
		}

		base.Highlight (showOutline);

		if (tooltip && Configure.Instance.VR) {
			tooltip.SetActive (showOutline);
		}
	}
}
