/*
 * Exposes the Image used as the demand bar fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class PriceHintDemand : MonoBehaviour {
    public Image demandBarFill;
}
