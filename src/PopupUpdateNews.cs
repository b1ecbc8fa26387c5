/*
 * Lists news paragraphs spawned from a prefab under a content rect, then sizes the view to fit
 * them. Awake empties the content. Each AddParagraph spawns and fills one entry and, when no
 * resize is pending, starts a coroutine that sets the view height within minHeight and maxHeight.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using System.Collections;
using IceEngine;


public class PopupUpdateNews : PopupScreen
{
    public GameObject paragraphPrefab;
    public float minHeight = 350F;
    public float maxHeight = 800F;

    float currentHeight;
    public RectTransform contentRect;
    public RectTransform viewRect;
    public LayoutElement element;
    Coroutine recalcBounds;

    public Texture2D[] testiImages;
    [TextArea] public string[] testTexts;

    void Awake()
    {
        Clear();
    }

    public void AddParagraph(string title, string text, Texture2D image, Sprite sprite)
    {
        GameObject spawned = Instantiate(paragraphPrefab);
        spawned.transform.SetParent(contentRect, false);
        UpdateNewsContainer parag = spawned.GetComponent<UpdateNewsContainer>();
        // A sprite is used only when no texture is given; the texture overload handles both a
        // texture and neither.
        if (image == null && sprite != null)
            parag.Set(title, text, sprite);
        else
            parag.Set(title, text, image);

        // Paragraphs added before the pending coroutine finishes share that one recalculation.
        if (recalcBounds == null)
            recalcBounds = StartCoroutine(RecalcBounds());
    }

    void Clear()
    {
        for (int i = contentRect.childCount - 1; i >= 0; i--)
        {
            Destroy(contentRect.GetChild(i).gameObject);
        }
    }

    IEnumerator RecalcBounds()
    {
        // Two frames pass so the layout has sized the new children before their heights are read.
        yield return null;
        yield return null;
        int count = contentRect.childCount;
        float currentHeight = 0F;
        VerticalLayoutGroup group = contentRect.GetComponent<VerticalLayoutGroup>();
        if (group)
            currentHeight += group.padding.top + group.padding.bottom;
        for (int i = 0; i < count; i++)
        {
            RectTransform current = contentRect.GetChild(i).GetComponent<RectTransform>();
            currentHeight += current.rect.height;
            // Summing stops once maxHeight is reached, because the clamp below caps it anyway. For
            // example, padding 20 plus children 300 and 600 gives 920, which is clamped to 800.
            if (currentHeight >= maxHeight)
                break;
        }

        viewRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Clamp(currentHeight, minHeight, maxHeight));
        recalcBounds = null;
    }
}
