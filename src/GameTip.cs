using UnityEngine;

public class GameTip : MonoBehaviour
{
    //for quickly getting text context on rich text elements that open a tooltip
    public GamepadMultiRowMenu hintMenu;
    // Use this for initialization
    void Start()
    {
    }

    public void Show()
    {
        // Input stays off while the overlay opens, and the completion callback turns it back on.
        MenuManager.OpenWithOverlay(gameObject, hintMenu.gameObject, hintMenu, new Vector2(0, -1500), () => { hintMenu.interactable = true; });
        hintMenu.interactable = false;
    }

    public void Hide()
    {
        MenuManager.CloseWithOverlay(gameObject, hintMenu.gameObject, hintMenu, new Vector2(0, -1500), () => { }, 0.33f, true, true);
    }


}
