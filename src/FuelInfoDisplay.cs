/*
 * Shows the first ship's fuel as a number and a fill bar, and the current week as a sprite. Awake
 * seeds all three from the active session and subscribes this component, and Receive then redraws
 * them from observer messages, animating the bar only when fuel rises.
 */
using DG.Tweening;
using static ObserverEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FuelInfoDisplay : MonoBehaviour, ObserverListener
{
    public TextMeshProUGUI displayText;
    public Image fillImage;
    public Image weekImage;
    public Sprite[] weekImages;
    /// <summary>
    /// Seconds the bar waits before its rise animation starts.
    /// </summary>
    public const float FUEL_FILL_DELAY = 1f;

    /// <summary>
    /// Fuel messages carry the fill fraction at index 0, the printed amount at index 2 and an
    /// instant flag at index 3.
    /// </summary>
    public void Receive(ObserverMessage message)
    {
        if (message.key == "fuel")
        {
            displayText.text = ((int)Mathf.Round((float)message.data[2])).ToString();
            float newFillAmount = (float)message.data[0];
            float fillAmount = this.fillImage.fillAmount;
            // A rise animates unless it is flagged instant, while a drop or an equal value is
            // applied at once.
            if (newFillAmount > fillAmount)
            {
                if ((bool)message.data[3])
                {
                    // Completing running tweens first keeps an earlier rise from finishing over
                    // the instant value.
                    fillImage.DOKill(true);
                    fillImage.fillAmount = (float)message.data[0];
                }
                else
                    DOTween.Sequence().AppendInterval(FUEL_FILL_DELAY).Append(this.fillImage.DOFillAmount((float)message.data[0], 0.5f));
            }
            else
                this.fillImage.fillAmount = (float)message.data[0];
        }
        else if (message.key == "IN_GAME_TIMER_NEW_WEEK")
            this.weekImage.sprite = this.weekImages[(int)message.data[0] % this.weekImages.Length];
    }

    private void Awake()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("fuel", this);
        SingletonTemplate<ObserverEngine>.instance.AddListener("IN_GAME_DAY_TIMER", this);
        // The int cast truncates, so 12.7 fuel shows as 12 here, while Receive rounds it to 13.
        this.displayText.text = ((int)Profile.getInstance().activeSession.ships[0].currentFuel).ToString();
        // The modulo cycles the sprites: week 5 with 4 sprites picks sprite 1.
        this.weekImage.sprite = this.weekImages[Profile.getInstance().activeSession.timer.week % this.weekImages.Length];
        // For example, 30 of 120 fuel gives a fill of 0.25.
        this.fillImage.fillAmount = Profile.getInstance().activeSession.ships[0].currentFuel / Profile.getInstance().activeSession.ships[0].maxFuel;
    }
}
