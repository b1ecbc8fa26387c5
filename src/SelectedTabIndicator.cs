using System.Collections;
using UnityEngine;

/// <summary>
/// Class for moving the highlighed tab down left hand panel based on the currently selected tab.
/// </summary>
public class SelectedTabIndicator : MonoBehaviour
{
	private Coroutine currentRoutine;
	private RectTransform myTrans;
	public float moveTime;

	private void Start()
	{
		this.myTrans = this.GetComponent<RectTransform>();	
	}
	
	/// <summary>
	/// Move the selected tab indicator to the given tab.
	/// </summary>
	/// <param name="tab">Tab.</param>
	public void MoveTo(RectTransform tab)
	{
		if(this.currentRoutine != null)
		{
			StopCoroutine(this.currentRoutine);
		}

		this.currentRoutine = StartCoroutine(MoveTowards(tab));
	}

	/// <summary>
	/// Performs the move operation
	/// </summary>
	/// <returns>The towards.</returns>
	/// <param name="target">Target.</param>
	private IEnumerator MoveTowards(RectTransform target)
	{
		float timer = 0f;

		// With a zero moveTime, dividing by moveTime would give infinity or NaN. Setting timer to
		// 1 skips the loop and snaps straight to the target.
		if (moveTime == 0)
		{
            timer = 1;
		}

		// Only x and z follow the tab. The indicator keeps its own y.
		Vector3 targetPos = new Vector3(target.position.x, this.myTrans.position.y, target.position.z);

		while(timer < 1f)
		{
			// Uses unscaled time so the indicator still moves while the game is paused.
			timer += Time.unscaledDeltaTime / moveTime;
			// The square root gives an ease-out. For example, at timer 0.25 the step is 0.5. Each
			// frame lerps from the current position, so the motion slows further as it nears the
			// tab.
			this.transform.position = Vector3.Lerp(this.myTrans.position, targetPos, Mathf.Sqrt(timer));
            yield return null;
        }

		// Snaps to the exact target, since the last step can overshoot timer 1 or never reach the
		// target.
		this.myTrans.position = targetPos;
		this.currentRoutine = null;
	}
}
