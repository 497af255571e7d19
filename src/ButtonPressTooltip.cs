/*
 * Shows the button hint icon that matches how player pNum is currently controlling the game. Start
 * subscribes to the "CONTROLLERS" channel of ObserverEngine, and every message received simply
 * reruns Refresh. Refresh reads ControllerEngine's active control type and gamepad type for that
 * player and picks a sprite. Only the mouse-and-keyboard case can also show the letterHint text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonPressTooltip : MonoBehaviour, ObserverEngine.ObserverListener
{
    /// <summary>
    /// Index into ControllerEngine's per-player arrays, so it must be a valid player slot.
    /// </summary>
    public int pNum = 0;

    public string letterHint = string.Empty;

    Image img;

    public TextMeshProUGUI textHint;

    public Sprite NormalTooltip;
    public Sprite XBoxTooltip;
    public Sprite SwitchTooltip;

    private void Awake()
    {
        // Caching the Image in Awake makes it ready before Start's first Refresh uses it.
        img = GetComponent<Image>();
    }

    private void Start()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("CONTROLLERS", this);
        Refresh();
    }

    /// <summary>
    /// A null sprite hides the image instead of clearing it. The text label is shown only when
    /// requested and letterHint is not empty; otherwise it is hidden.
    /// </summary>
    void SetIfNotNull(Sprite sprite, bool enableText = false)
    {
        if(sprite == null)
        {
            img.enabled = false;
        }
        else
        {
            img.enabled = true;
            img.sprite = sprite;
        }

        if(enableText && letterHint != string.Empty)
        {
            textHint.gameObject.SetActive(true);
            textHint.text = letterHint;
        }
        else
        {
            if (textHint != null)
            {
                textHint.gameObject.SetActive(false);
            }
        }
    }

    void Refresh()
    {
        if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[pNum] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
        {
            SetIfNotNull(NormalTooltip, true);
        }
        else
        {
            if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[pNum] == ControllerEngine.CONTROL_TYPE.GAMEPAD)
            {
                // Gamepad types other than XBOX and SWITCH match no case, leaving the image and
                // text as they were.
                switch (SingletonTemplate<ControllerEngine>.instance.activeGamepadType[pNum])
                {
                    case ControllerEngine.GAMEPAD_TYPE.XBOX:
                        SetIfNotNull(XBoxTooltip);
                        break;
                    case ControllerEngine.GAMEPAD_TYPE.SWITCH:
                        SetIfNotNull(SwitchTooltip);
                        break;
                }
            }
            else
            {
                // Any control type that is neither mouse-and-keyboard nor gamepad hides the icon.
                img.enabled = false;
            }
        }
    }

    public void Receive(ObserverEngine.ObserverMessage message)
    {
        Refresh();
    }
}
