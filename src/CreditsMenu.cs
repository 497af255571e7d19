/*
 * Opens and closes the credits overlay through MenuManager and scrolls the credits text upward
 * while it is open. Scrolling starts only after MenuManager invokes the open callback that sets
 * isOpen.
 */
using UnityEngine;
using TMPro;

public class CreditsMenu : MonoBehaviour
{
    public GamepadMultiRowMenu creditMenu;

    public TextMeshProUGUI creditsText;

    bool isOpen;

    const float BASE_CREDITS_POS = -300;
    const float SCROLL_SPEED = 30f;

    public void Open()
    {
        MenuManager.OpenWithOverlay(this.gameObject, creditMenu.gameObject, creditMenu, new Vector2(0f, -1500f), delegate ()
        {
            isOpen = true;
        });

        // Open resets isOpen and the text position, so each opening scrolls from the start once
        // the callback fires.
        isOpen = false;
        creditsText.rectTransform.anchoredPosition = new Vector2(0, -100f);
    }

    public void Close()
    {
        MenuManager.CloseWithOverlay(this.gameObject, creditMenu.gameObject, creditMenu, new Vector2(0f, -1500f), null);
    }

    public void Update()
    {
        if (isOpen)
        {
            // Moves 30 units per second of unscaled time, so the credits keep scrolling when
            // Time.timeScale is 0.
            creditsText.rectTransform.anchoredPosition += new Vector2(0f, SCROLL_SPEED * Time.unscaledDeltaTime);
            // When the text has moved past its own height it jumps back to -100 and loops.
            if (creditsText.rectTransform.anchoredPosition.y > creditsText.rectTransform.sizeDelta.y)
            {
                creditsText.rectTransform.anchoredPosition = new Vector2(0, -100f);
            }
        }
    }
}
