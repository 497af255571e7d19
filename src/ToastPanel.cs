/*
 * Shows one message at a time in a colored text, which hides itself after showTime seconds. The
 * panel that ran Awake last becomes the static one that callers use. Show restarts the countdown,
 * so a new message replaces the old one and gets the full time.
 */
using UnityEngine;
using TMPro;

public class ToastPanel : MonoBehaviour
{
    public static ToastPanel activeToastPanel;

    public TextMeshProUGUI messageText;
    public Color positiveColor = Color.white;
    public Color negativeColor = Color.red;
    public float showTime = 2.5f;

    private float timeLeft;

    void Awake()
    {
        activeToastPanel = this;
        messageText.gameObject.SetActive(false);
    }

    void Update()
    {
        // Once the countdown reaches zero, the text is hidden a single time, and the panel stays
        // idle until the next Show.
        if (timeLeft > 0f)
        {
            // Unscaled time keeps the countdown running while the game is paused with a zero time
            // scale.
            timeLeft -= Time.unscaledDeltaTime;
            if (timeLeft <= 0f)
            {
                messageText.gameObject.SetActive(false);
            }
        }
    }

    public void Show(string message, bool positive = true, bool playSound = true)
    {
        messageText.text = message;
        messageText.color = positive ? positiveColor : negativeColor;
        messageText.gameObject.SetActive(true);
        timeLeft = showTime;
        if (playSound)
        {
            MusicHandler.currentHandler.PlayAudio(positive ? MusicHolder.instance.successSound : MusicHolder.instance.failSound);
        }
    }
}
