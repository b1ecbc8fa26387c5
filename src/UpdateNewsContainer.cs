/*
 * Fills one news entry's title, body and image, hiding each part whose input is null or empty and
 * translating the strings it shows.
 */
using IceEngine;
using UnityEngine;
using UnityEngine.UI;

public class UpdateNewsContainer : MonoBehaviour
{
    public Text title;
    public Text text;
    public Image image;

    public void Set(string title, string text, Texture2D texture)
    {
        if (texture == null)
            Set(title, text, (Sprite)null);
        else
        {
            // Wraps the whole texture in a sprite pivoted at its centre.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5F);
            Set(title, text, sprite);
        }

    }

    public void Set(string title, string text, Sprite sprite = null)
    {
        // Parts are only ever hidden here, never reactivated, so a part hidden once stays hidden
        // if the entry is filled again.
        if (sprite != null)
            image.sprite = sprite;
        else
            image.gameObject.SetActive(false);

        if (string.IsNullOrEmpty(text))
            this.text.gameObject.SetActive(false);
        else
            this.text.text = Translate.String(text);

        if (string.IsNullOrEmpty(title))
            this.title.gameObject.SetActive(false);
        else
            this.title.text = Translate.String(title);
    }
}
