/*
 * Holds inspector references to a panel's content holder and label.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubcategoryPanel : MonoBehaviour 
{
	public GameObject contentHolder;

	public Text text;
}
