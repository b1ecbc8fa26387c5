// Stand-in for Unity's UI controls (UnityEngine.UI): values and events; input comes from code and the host.
using UnityEngine.Events;
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public bool IsInteractable()
        {
            // Checks every parent's CanvasGroup; Unity stops at a group set to ignore parent
            // groups, a setting this stub lacks.
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return interactable;
        }
    }
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
    public class Scrollbar : Selectable
    {
        float v;
        public float value { get { return v; } set { v = Mathf.Clamp01(value); } }
    }
    public class InputField : Selectable
    {
        public enum ContentType { Standard, Name, Password }
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public ContentType contentType;
        public string text = "";
    }
}
