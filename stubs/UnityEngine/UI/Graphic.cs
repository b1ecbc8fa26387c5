// Stand-in for Unity's UI graphics (UnityEngine.UI): Text and Image keep what they show; nothing is drawn.
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour { public Color color = Color.white; }
    public class MaskableGraphic : Graphic { }
    public class Text : MaskableGraphic { public string text = ""; }
    public class Image : MaskableGraphic { public Sprite sprite; }
}
