/*
 * UI panel where the player picks a price on a slider between a minimum and a maximum and reports
 * it through callbacks. Init must run first: it stores the range, callbacks and index, positions
 * the slider, refreshes the labels and opens the menu. ChangedValue keeps the labels in step with
 * the slider. ValueConfirmed sends a filled PriceSetting to the confirm callback, while
 * ValueCancelled sends an empty one to the cancel callback. Both then close the menu.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


// display class and scripting for price changing
public class PriceSetter : MonoBehaviour {

    /// <summary>
    /// The index is the one passed to Init, handed back unchanged.
    /// </summary>
    public delegate void PriceSelected(int index, PriceSetting newSettings);

    public struct PriceSetting {
        // key in the dictionary where this price is stored
        public string key;
        // base market cost of item
        public int basePrice;
        // new price of item
        public int salePrice;
        public float percentage;
        /// <summary>
        /// Inverse of percentage, clamped to between 0.1 and 0.95 by ValueConfirmed.
        /// </summary>
        public float salePercentage;
    }

    public TextMeshProUGUI valueText;
    public Slider priceSlider;
    public Image demandSlider;
    public Image resourceIcon;
    public GamepadMultiRowMenu menu;
    // store the output of callback to be invoked
    private int basePrice;
    private PriceSelected callback;
    private PriceSelected cancelCallback;
    private int index;
    // store base parameters
    private int minPrice, maxPrice;

    private void Start() {

    }

    private void Update() {

    }

    private int calculateNewPrice(int minP, int maxP, float percentage) {
        // This is rounded linear interpolation; for example, min 10, max 30 and 0.25 give 10 +
        // round(5) = 15.
        return minP + (int)Mathf.Round((maxP - minP) * percentage);
    }

    public void ChangedValue(float newVal) {
        // The demand bar fills opposite to the slider, so a higher price shows less demand.
        demandSlider.fillAmount = 1 - newVal;
        valueText.text = calculateNewPrice(minPrice, maxPrice, newVal).ToString();
    }

    public void Init(float basePercentage, int _minPrice, int _maxPrice, int _index, Sprite _iconImage, PriceSelected _priceConfirmCallback, PriceSelected _priceCancelCallback) {
        minPrice = _minPrice;
        maxPrice = _maxPrice;
        priceSlider.value = basePercentage;
        callback = _priceConfirmCallback;
        cancelCallback = _priceCancelCallback;
        // This is the midpoint with integer division; for example, 10 and 31 give 20.
        basePrice = (_maxPrice + _minPrice) / 2;
        index = _index;
        ChangedValue(basePercentage);
        MenuManager.AttemptOpen(menu, false);
        resourceIcon.sprite = _iconImage;
    }

    public void ValueConfirmed() {
        if (callback != null) {
            PriceSetting newSetting = new PriceSetting();
            newSetting.basePrice = basePrice;
            newSetting.percentage = priceSlider.value;
            newSetting.salePrice = calculateNewPrice(minPrice, maxPrice, newSetting.percentage);
            // For example, percentage 0.02 gives 0.98, clamped to 0.95, and 0.95 gives 0.05,
            // raised to 0.1.
            newSetting.salePercentage = Mathf.Min(0.95f,Mathf.Max(1.0f-newSetting.percentage, 0.1f));
            callback(index, newSetting);
        }

        MenuManager.AttemptClose(menu);
    }

    public void ValueCancelled() {
        if (cancelCallback != null) {
            // The cancel callback receives a default setting, with a null key and zero values.
            cancelCallback(index, new PriceSetting());
        }

        MenuManager.AttemptClose(menu);
    }
}
