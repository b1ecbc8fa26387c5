// Replacement for the maker's engine library (IceEngine), which cannot be had: a popup that asks for a line of text.
using UnityEngine.UI;

namespace IceEngine
{
    public class PopupInput : PopupScreen
    {
        public InputField input;
    }
}
