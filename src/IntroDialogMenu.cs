/*
 * Shows a dialog with a character portrait whose body text is typed out one character at a time.
 * Show resets the typing state, opens the panel with an overlay through MenuManager and keeps the
 * choice menu hidden and inert. Update then appends characters on a timer; once the last one is
 * posted, it enables the choice menu and the close button. Confirm presses speed up the typing,
 * and Close only closes after the full text is shown, otherwise it also speeds up. Show has to run
 * before Update because Update reads inputHandler and plannedText.
 */
using DG.Tweening;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IntroDialogMenu : MonoBehaviour
{

    public GamepadMultiRowMenu choiceMenu;
    public TextMeshProUGUI header;
    public TextMeshProUGUI message;
    public TextMeshProUGUI buttonMessage;
    public GameObject closeButton;

    Player inputHandler;
    MenuManager.OnActionCallback onClose;

    public CharacterPortrait charPortrait;

    /// <summary>
    /// Seconds per character at normal speed; Show restores it each time a dialog opens.
    /// </summary>
    float defaultCharDelay = 0.03f;

    string plannedText;
    int activeSymbol;
    float charDelay;
    /// <summary>
    /// Time banked toward the next character; punctuation pushes it negative to add a pause.
    /// </summary>
    float lastCharPostedTime;

    /// <summary>
    /// Set once Close starts, so neither the Y button nor later Close calls can close the dialog
    /// twice.
    /// </summary>
    bool actionTaken;


	static readonly Vector2 HiddenPos = new Vector2(0, -1024);

    public void Show(string charKey, string headerMsg, string bodyMsg, string buttonMsg, MenuManager.OnActionCallback _onClose = null)
    {
        charDelay = defaultCharDelay;
        activeSymbol = 0;
        plannedText = bodyMsg;
        gameObject.SetActive(true);
        closeButton.SetActive(true);
        buttonMessage.text = buttonMsg;
        closeButton.SetActive(false);
        onClose = _onClose;

        inputHandler = ReInput.players.GetPlayer(0);

        actionTaken = false;

        Profile profile = Profile.getInstance();
        header.text = headerMsg;
        message.text = string.Empty;

        // The selection indicator stays invisible until the text has been fully typed.
        choiceMenu.selectionIndicator.transform.localScale = Vector3.zero;

		// The delegate passed here keeps the choice menu non-interactive with its indicator shrunk
		// to zero.
		MenuManager.OpenWithOverlay(gameObject, choiceMenu.gameObject, choiceMenu, HiddenPos, delegate
		{
            choiceMenu.interactable = false;
            choiceMenu.selectionIndicator.transform.localScale = Vector3.zero;
		}, new Vector2(-60, 140));

        charPortrait.Show(charKey);
    }

    public void SpeedUp()
    {
        // Each call divides the delay by 4, with a floor of 0.001: 0.03 becomes 0.0075, then
        // 0.001875, then 0.001.
        charDelay /= 4f;
        charDelay = Mathf.Max(charDelay, 0.001f);
        Debug.Log("Speed up? " + charDelay);
    }

    void Update()
    {
        if (!actionTaken && inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
        {
            Close();
        }

        if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)))
        {
            SpeedUp();
        }
        
        if (activeSymbol < plannedText.Length)
        {
            lastCharPostedTime += Time.deltaTime;

            // The loop can post several characters in one frame; a 0.1 s frame at a 0.03 delay
            // posts three.
            while (lastCharPostedTime > charDelay && activeSymbol < plannedText.Length)
            {
                message.text = message.text + plannedText[activeSymbol];
                lastCharPostedTime -= charDelay;
                if (plannedText[activeSymbol] == '.' || plannedText[activeSymbol] == ',' || plannedText[activeSymbol] == '!')
                {
                    // Punctuation costs two extra delays, so a period holds for three character
                    // times in total.
                    lastCharPostedTime -= (charDelay * 2);
                }
                activeSymbol++;
                // Finishing the text is what turns on the choice menu, its indicator and the close
                // button.
                if (activeSymbol >= plannedText.Length)
                {
                    choiceMenu.selectionIndicator.gameObject.SetActive(true);
					choiceMenu.selectionIndicator.transform.localScale = Vector3.one;
                    choiceMenu.interactable = true;
                    choiceMenu.RefreshIndicator();
                    closeButton.SetActive(true);
                }
            }
        }
    }

    public void Close()
    {
        // Closing before the text is fully shown only speeds it up; the panel stays open.
        if (!actionTaken && activeSymbol >= plannedText.Length)
        {
            choiceMenu.selectionIndicator.transform.localScale = Vector3.zero;
            choiceMenu.interactable = false;
            actionTaken = true;

            MenuManager.CloseWithOverlay(gameObject, choiceMenu.gameObject, choiceMenu, HiddenPos, onClose);

        }
        else
        {
            SpeedUp();
        }
    }
}
