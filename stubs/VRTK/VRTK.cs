// Stand-in for VRTK's controller scripts (VRTK): events raised by callers, haptic pulses recorded, UI raycaster as a marker component.
using System.Collections.Generic;
using UnityEngine;

namespace VRTK
{
    public struct ControllerInteractionEventArgs
    {
        public Vector2 touchpadAxis;
    }
    public delegate void ControllerInteractionEventHandler(object sender, ControllerInteractionEventArgs e);
    public class VRTK_ControllerEvents : MonoBehaviour
    {
        public event ControllerInteractionEventHandler TouchpadAxisChanged;
        public event ControllerInteractionEventHandler ButtonAPressed;
        public virtual void OnTouchpadAxisChanged(ControllerInteractionEventArgs e) { if (TouchpadAxisChanged != null) TouchpadAxisChanged(this, e); }
        public virtual void OnButtonAPressed(ControllerInteractionEventArgs e) { if (ButtonAPressed != null) ButtonAPressed(this, e); }
    }
    public class VRTK_ControllerActions : MonoBehaviour
    {
        public readonly List<ushort> hapticPulses = new List<ushort>();
        public void TriggerHapticPulse(ushort strength) { hapticPulses.Add(strength); }
    }
    public class VRTK_UIGraphicRaycaster : MonoBehaviour
    {
    }
}
