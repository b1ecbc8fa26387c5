using IceEngine;
using UnityEngine;

/// <summary>
/// A popup with a title and a content text, confirmed with its OK button or the Return key.
/// </summary>
public class PopupWithOkSubmit : PopupScreen
{
    public override void Update()
    {
        base.Update();
        if (Input.GetKeyDown(KeyCode.Return))
        {
            ClosePopup(true);
        }
    }
}
