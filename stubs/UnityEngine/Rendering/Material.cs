// Stand-in for Unity's Material (UnityEngine): named properties kept in a table; nothing is drawn.
using System.Collections.Generic;
namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        public Texture mainTexture;
        public Material() { }
        public Material(Material source) { props = source.props; mainTexture = source.mainTexture; name = source.name; }
        void Set(string n, object v) { props = new Dictionary<string, object>(props) { [n] = v }; }
        public Color color { get { return props.TryGetValue("_Color", out object c) ? (Color)c : Color.white; } set { SetColor("_Color", value); } }
        public void SetColor(string n, Color c) => Set(n, c);
        public void SetFloat(string n, float f) => Set(n, f);
        public void SetVector(string n, Vector4 v) => Set(n, v);
    }
}
