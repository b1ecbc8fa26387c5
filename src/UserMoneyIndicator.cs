/*
 * Shows the inventory money on a Text. On each change it waits timeToWait seconds, then counts the
 * shown number toward the new amount over timeToAdjust seconds. Updates arrive only between
 * OnEnable and OnDisable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UserMoneyIndicator : MonoBehaviour
{
	Text text;
	public float timeToAdjust;
	public float timeToWait;
	Coroutine adjusting;

	void OnEnable()
	{
		UserPlayerConfigure.Instance.UserInventory.onMoneyAmountChange += OnMoneyChange;
	}

	void OnDisable()
	{
		UserPlayerConfigure.Instance.UserInventory.onMoneyAmountChange -= OnMoneyChange;
	}

	void Awake()
	{
		if (!text)
		{
			text = GetComponent<Text>();
			text.text = Formatter.Money(UserPlayerConfigure.Instance.UserInventory.Money);
		}
	}

	void OnMoneyChange (int money)
	{
		if (!text)
			text = GetComponent<Text>();
		// A newer amount replaces the easing still running toward an older one.
		if (adjusting != null)
			StopCoroutine(adjusting);

		// Jumps straight to the new amount when easing is off or the shown value is zero.
		if (timeToAdjust == 0 || int.Parse(text.text) == 0)
			text.text = Formatter.Money(money);
		else
			adjusting = StartCoroutine(AdjustMoney(money));
	}

	IEnumerator AdjustMoney(int newAmount)
	{
		yield return new WaitForSeconds(timeToWait);
		int prev = int.Parse(text.text);
		int current = prev;
		float timer = 0F;
		while (timer < 1F)
		{
			// The timer runs from 0 to 1. For example, timeToAdjust 2 at 60 fps adds about 0.0083
			// per frame, and a change from 100 to 200 shows 150 at the halfway point.
			timer += Time.deltaTime / timeToAdjust;
			current = (int)Mathf.Lerp(prev, newAmount, timer);
			text.text = Formatter.Money(current);
			yield return null;
		}
		text.text = Formatter.Money(newAmount);
	}
}
