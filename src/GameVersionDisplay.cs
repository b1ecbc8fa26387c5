/*
 * Waits until the game reports a positive version number, then writes the translated version label
 * into this object's Text.
 */
using System.Collections;
using IceEngine;
using UnityEngine;

public class GameVersionDisplay : MonoBehaviour
{
    public GameVersionDisplay() { }

    private void Start()
    {
        StartCoroutine(WaitForInit());
    }

    private IEnumerator WaitForInit()
    {
        // Polls once per frame, because the version may be set after this Start runs.
        while (Game.version_int <= 0)
        {
            yield return null;
        }
        GetComponent<UnityEngine.UI.Text>().text = Translate.String("#VERSION") + ": " + Game.public_version;
    }
}
