// Stand-in for Unity's event system (UnityEngine.EventSystems): the current system and event triggers; no pointer raycasting.
using System.Collections.Generic;
using UnityEngine.Events;
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        /// <summary>
        /// Always false here; Unity tells whether the pointer is over a UI object.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        /// <summary>
        /// Only empties the list; Unity fills it from all raycasters.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }
    }
    public class StandaloneInputModule : UIBehaviour { public bool forceModuleActive; }
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
    public struct RaycastResult { }
    public enum EventTriggerType { PointerEnter }
    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();
        public void OnPointerEnter(PointerEventData eventData) { foreach (var e in triggers.ToArray()) if (e.eventID == EventTriggerType.PointerEnter) e.callback.Invoke(eventData); }
    }
}
