using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IceEngine;

/// <summary>
/// Shop item detail window.
/// </summary>
public class ShopItemDetailWindow : PopupWithOkSubmit 
{
    /// <summary>
    /// The item image.
    /// </summary>
    [SerializeField]
    private Image itemImage;

    /// <summary>
    /// The canvas group for fading the popup.
    /// </summary>
    [SerializeField]
    private CanvasGroup canvasGroup;

    /// <summary>
    /// The price label.
    /// </summary>
    [SerializeField]
    private Text priceLabel;

    /// <summary>
    /// Gets or sets the price label.
    /// </summary>
    /// <value>The price of the item.</value>
	public int Price
    {
        get 
        {
            return this.price;
            
        }
        set 
        {
            this.price = value;
            if (this.priceLabel)
            {
                // A positive price set after OnEnable makes the label visible again even if
                // OnEnable hid it.
                this.priceLabel.gameObject.SetActive(true);
                this.priceLabel.text = this.price.ToString();
            }
 
        }
    }

    /// <summary>
    /// The item price
    /// </summary>
    private int price;

    /// <summary>
    /// Gets or sets the amount of this item owned by player.
    /// </summary>
    /// <value>The amount.</value>
	public int Amount
    {
        get
        {
            return this.amount;
        }
        set
        {
            this.amount = value;
            // Appends to the existing title, so setting Amount twice adds two suffixes.
            this.title.text = this.title.text + " x" + value;
        }
    }
    private int amount;

    /// <summary>
    /// Callback called when enabled.
    /// </summary>
    public override void OnEnable() 
    {
        base.OnEnable();

        if (this.priceLabel)
        {
            // With a zero price the label is hidden entirely rather than showing 0.
            if (this.price > 0)
            {
                this.priceLabel.text = this.price.ToString();
            } else
            {
                this.priceLabel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Displays the item and it's details in a popup.
    /// </summary>
    /// <param name="btn">Item button to show.</param>
    public void DisplayItem(EquipmentButton btn)
    {
        GearData.StoreItem item = GearData.GetItem(btn.Key);

        this.title.text = btn.ItemName;
        this.itemImage.sprite = btn.itemPicture.sprite;

        string cont = string.Empty;
        // Fewer than 10 features are listed one per line. Ten or more are read as fish indices for
        // the best-for and ok-for text.
        if(item.features == null || item.features.Length < 10)
		{
			if(item.features != null && item.features.Length > 0)
			{
                for (int i = 0; i < item.features.Length; i++)
                {
                    cont = cont + "\n- " + item.features[i];
                }
			}
        }
		else
		{
            // Items with index up to 10 get 3 best-for and 3 ok-for fish. Others get 1 and 4. At
            // most that many are listed in total.
            int bestForCount = item.index <= 10 ? 3 : 1;
            int goodForCount = item.index <= 10 ? 3 : 4;
            cont = GenerateJigDetails(item.features, bestForCount, goodForCount);
        }

        cont = Translate.String("#INFORMATION") + "\n" + cont;
		this.content.text = cont;

        // Re-enables input, which FadeToValue turns off when it fades to zero.
        this.canvasGroup.interactable = true;
        this.canvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// Generates the jig details by adding fish names and populating with new lines at intervals defined by the counters.
    /// </summary>
    /// <param name="orderedFishArray">Ordered fish array.</param>
    /// <param name="bestForCount">The size of the "best for" category.</param>
    /// <param name="goodForCount">The size of the "good for" category.</param>
    /// <returns></returns>
    private string GenerateJigDetails(string[] orderedFishArray, int bestForCount, int goodForCount)
    {
        string details = "\n" + Translate.String("#BEST_FOR") + "\n";
        for (int i = 0; i < orderedFishArray.Length; i++)
        {
            // When index i equals bestForCount, the ok-for header is written instead of a comma.
            // For example, with counts 3 and 3 it comes before the fourth fish.
            if (i == bestForCount)
            {
                details += "\n\n" + Translate.String("#OK_FOR") + "\n";
            }
            else
            {
                if (i >= bestForCount + goodForCount)
                {
                    break;
                }
                if (i != 0)
                {
                    details += ", ";
                }
            }
            // Each feature must parse as an int index into FishStats.fishNames, or this line
            // throws.
            details += FishStats.fishNames[int.Parse(orderedFishArray[i])];
        }

        return details;
    }

    /// <summary>
    /// Hides the window.
    /// </summary>
    /// <param name="time">Fade time, defaults to 0.2.</param>
    public void HideWindow(float time = 0.2f)
    {
        StartCoroutine(FadeToValue(0f, time));
    }
   
    /// <summary>
    /// Fades to value.
    /// </summary>
    /// <returns>The to value.</returns>
    /// <param name="value">Value.</param>
    /// <param name="time">Fade time.</param>
    private IEnumerator FadeToValue(float value, float time = 0.2f)
    {
        if (time > 0)
        {
            // The sign lets the same loop fade up or down. It stops once alpha passes the target
            // value.
            float sign = Mathf.Sign(value - canvasGroup.alpha);
            while (sign * (value - canvasGroup.alpha) > 0)
            {
                canvasGroup.alpha += sign * (Time.deltaTime / time);
                yield return null;
            }
        }
        // Snaps to the exact target, since the last step can overshoot. A time of zero or less
        // makes the change instant.
        canvasGroup.alpha = value;
        if (value == 0)
        {
            //Make sure that we cannot interact
            this.canvasGroup.interactable = false;
            this.canvasGroup.blocksRaycasts = false;

            // Fading fully out also closes the popup.
            OnBackButton();
        }
    }
}
