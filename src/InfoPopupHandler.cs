/*
 * Shows a single shared popup message through static calls. The most recently enabled handler
 * becomes the instance. A timed message waits, fades in, holds and then fades out through two
 * chained coroutines. DebugMessage shows text instantly and never hides it.
 */
using System.Collections;
using IceEngine;
using UnityEngine;
using UnityEngine.UI;

public class InfoPopupHandler : MonoBehaviour
{
	private static InfoPopupHandler instance;

	private CanvasGroup canvasGroup;
	
	public Text text;
	public Button btnOk;
	
    private System.Action onClickAccept;
    private float fadeTime = 0.1f;

	/// <summary>
	/// The popup starts invisible and ignores input until a message is shown.
	/// </summary>
	private void Awake()
	{
		CanvasGroup cg = GetComponent<CanvasGroup>();
		if (cg == null) {
			this.canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
		} else {
			this.canvasGroup = cg;
		}
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
		canvasGroup.alpha = 0f;
	}

	private void OnEnable()
	{
		// The last handler to be enabled replaces any earlier instance.
		instance = this;
		if( text == null ) text = transform.GetComponentInChildren<Text>();
	}


	private void OnDisable()
	{
		ClearPopup();
		// Clears the static reference only if no other handler has taken it over.
		if( instance == this ) instance = null;
	}

	/// <summary>
	/// Returns false when no handler is enabled. Otherwise it activates the popup, hides the OK
	/// button and starts the timed display.
	/// </summary>
	public static bool DisplayInfoMessage( string text, float timeToShow, float delay = 0 )
	{
		if( instance == null ) return false;
		if( !instance.gameObject.activeSelf ) instance.gameObject.SetActive(true);

		if( instance.btnOk != null ) instance.btnOk.gameObject.SetActive(false);
		instance.StartCoroutine(instance.ShowTextShortly( text, timeToShow, delay ));
		return true;
	}


	public static void DebugMessage( string message )
	{
		if ( instance == null )
		{
			return;
		}
		if ( !instance.gameObject.activeSelf ) instance.gameObject.SetActive( true );

		// Sets full alpha at once, with no fade and no scheduled hide.
		instance.canvasGroup.alpha = 1f;
		instance.text.text = message;

		if ( instance.btnOk != null ) instance.btnOk.gameObject.SetActive( false );
	}

	private IEnumerator ShowTextShortly ( string text, float timeToShow, float delay = -1 )
    {
		instance.text.text = text;
        // The delay counts down with scaled time, but the fade-in uses unscaled time. With
        // fadeTime 0.1 the alpha reaches 1 in about 0.1 seconds.
        while (delay > 0)
        {
            delay -= Time.deltaTime;
            yield return null;
        }
        while (canvasGroup.alpha < 1)
        {
            canvasGroup.alpha += Time.unscaledDeltaTime * 1 / fadeTime;
            yield return null;
        }
		instance.canvasGroup.alpha = 1f;

		// WaitForSeconds uses scaled time, so the hold time stretches or stops with the game's
		// time scale.
		yield return new WaitForSeconds(timeToShow);
		instance.StartCoroutine(instance.HidePopup(-1f));
    }

	private IEnumerator HidePopup( float fadeTime = -1f )
    {
        float alpha = canvasGroup.alpha;

        // A fadeTime of 0 skips the loop and hides the popup at once. A fadeTime of -1 means the
        // field's default is used.
        if (fadeTime == 0)
        {
            alpha = 0f;
        }
        else if ( fadeTime == -1)
        {
            fadeTime = this.fadeTime;
        }

        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;

        while (alpha > 0)
        {
            alpha -= Time.unscaledDeltaTime * ( 1f / fadeTime );
            canvasGroup.alpha = alpha;
            yield return null;
        }
        canvasGroup.alpha = 0f;
    }

	private void ClearPopup()
	{
		text.text = string.Empty;
		canvasGroup.alpha = 0f;
	}
}
