using TMPro;
using UnityEngine;

/// <summary>
/// Only holds the label reference; it is public so Unity serializes it.
/// </summary>
public class PriceHintAvgCosts : MonoBehaviour {
    // market cost label
    public TextMeshProUGUI priceLabel;
}
