// Stand-in for Unity's canvas and layout components (UnityEngine, UnityEngine.UI): keep their settings; no layout is computed.
using UnityEngine.EventSystems;
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour { }
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }
}
namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour { }
    [RequireComponent(typeof(RectTransform))]
    public class VerticalLayoutGroup : UIBehaviour { public RectOffset padding = new RectOffset(); }
}
