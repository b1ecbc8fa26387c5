// Stand-in for VRTK's controller scripts (VRTK): controller events that nothing here raises, haptic pulses recorded, UI raycaster as a marker component.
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
