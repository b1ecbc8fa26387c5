using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scene object that stands in for a UI button: a click presses the button.
/// </summary>
public class ObjectAsButton : Clickable
{
    [SerializeField] protected Button buttonToSimulate;
    [SerializeField] protected string errorMessageVR;

    protected virtual void Start()
    {
    }

    public override void Clicked(RaycastHit hit)
    {
        if (buttonToSimulate.interactable)
            buttonToSimulate.onClick.Invoke();
    }
}
