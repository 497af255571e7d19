using UnityEngine;
using UnityEngine.UI;

//Displays information indicating the day that is selected
public class InfoDayDisplay : MonoBehaviour
{
	public Image resourceImage;
	public Image additionalPriceImage;
	public GameObject unknownPriceIndicator;

	/// <summary>
	/// Only the resource icon changes; the price image and unknown-price indicator keep their
	/// state.
	/// </summary>
	public void Set(Sprite icon)
    {
		resourceImage.sprite = icon;
	}
}
