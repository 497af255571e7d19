/*
 * Shows the defeat overlay with a message chosen from the game-over flag and the bail amount, and
 * handles its back button. Show opens the overlay through MenuManager and keeps the selection
 * indicator hidden until the open callback shows and refreshes it. BackToMenu either fades to
 * black and loads the main menu scene, or just closes the overlay. The isGameOver value stored by
 * Show decides which path is taken, so Show has to run first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;
using Rewired;
using UnityEngine.Events;

public class DefeatMenu : MonoBehaviour
{
    public Canvas canvas;

    bool isGameOver;

    public GamepadMultiRowMenu defeatMenu;

    public GameObject defeatMenuContainer;

    public TextMeshProUGUI defeatMessage;

    public void Show(bool _isGameOver, int bail)
    {
        MenuManager.OpenWithOverlay(this.gameObject, defeatMenuContainer, defeatMenu, new Vector2(0f, -1500f), delegate ()
        {
            defeatMenu.selectionIndicator.gameObject.SetActive(true);
            defeatMenu.RefreshIndicator();
        });

        isGameOver = _isGameOver;
        // Hidden here and turned back on only when MenuManager invokes the open callback.
        defeatMenu.selectionIndicator.gameObject.SetActive(false);

        if (_isGameOver)
        {
            defeatMessage.text = TranslationHandler.Translate("defeat_message");
        }
        else
        {
            // A positive bail is inserted into the format placeholder of the rich-text loan
            // message. Zero or negative bail shows the loan-ok message instead.
            if (bail > 0)
            {
                defeatMessage.text = string.Format(TranslationHandler.TranslateRichText("defeat_message_bank_loan"), bail);
            }
            else
            {
                defeatMessage.text = string.Format(TranslationHandler.Translate("defeat_message_bank_loan_ok"));
            }
        }
    }

    public void BackToMenu()
    {
        UnityEvent onFadeComplete = new UnityEvent();
        if (isGameOver)
        {
            SingletonTemplate<Fader>.instance.SetColor(Color.black);
            // Runs only when the fade completes. It marks the session as not started, shows the
            // loading indicator, then loads the main menu scene.
            onFadeComplete.AddListener(delegate ()
            {
                Profile.getInstance().activeSession.gameStarted = false;
                LoadingIndicator.Show(TranslationHandler.Translate("loading"), false);
                SceneManager.LoadScene("MainMenuScene");
            });
            // The music fade starts alongside the screen fade, and the scene change waits for the
            // fade's completion listener.
            MusicHandler.currentHandler.FadeOutMusic(0.5f);
            SingletonTemplate<Fader>.instance.Fade(canvas.transform as RectTransform, 0f, 1f, 1f, true, onFadeComplete);
        }
        else
        {
            // When the game is not over, the overlay simply closes and play continues in the
            // current scene.
            MenuManager.CloseWithOverlay(this.gameObject, defeatMenuContainer, defeatMenu, new Vector2(0f, -1500f), null);
        }
    }
}
