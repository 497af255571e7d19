/*
 * Shows one island on the map UI and passes its events to callbacks supplied by Init, sending the
 * stored id each time. Init must run before any event fires, because it sets the name text, the
 * sprite and all five callbacks. It also sizes the icon to twice the sprite's pixel rect, so a
 * 16×12 sprite gives 32×24. Trigger enter and exit react only to colliders tagged "ship", while
 * OnSelect, OnDeselect and OnClick forward with no such check. A null callback is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MapIcon : MonoBehaviour
{
    public TextMeshProUGUI islandName;
    public int id;

    /// <summary>
    /// Every callback gets the id stored by Init, so one handler can serve many icons.
    /// </summary>
    public delegate void OnIslandEntry(int islandId);
    OnIslandEntry islandEntryCallback = null;
    OnIslandEntry islandLeaveCallback = null;
    OnIslandEntry islandSelectCallback = null;
    OnIslandEntry islandDeselectCallback = null;
    OnIslandEntry islandClickCallback = null;

    public Image icon;

    public void Init(int _id, string _name, Sprite iconSprite, OnIslandEntry _onEntry, OnIslandEntry _onLeave, OnIslandEntry _onSelect, OnIslandEntry _onDeselect, OnIslandEntry _onClick)
    {
        id = _id;
        islandName.text = _name;
        islandEntryCallback = _onEntry;
        islandLeaveCallback = _onLeave;
        islandSelectCallback = _onSelect;
        islandDeselectCallback = _onDeselect;
        islandClickCallback = _onClick;

        icon.sprite = iconSprite;
        icon.rectTransform.sizeDelta = new Vector2(iconSprite.rect.width * 2, iconSprite.rect.height * 2);
        icon.rectTransform.localScale = Vector3.one;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Colliders with any other tag are ignored, and a null entry callback turns the event into
        // a no-op.
        if (other.gameObject.tag == "ship" && islandEntryCallback != null)
        {
            islandEntryCallback(id);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "ship" && islandLeaveCallback != null)
        {
            islandLeaveCallback(id);
        }
    }

    public void OnSelect()
    {
        if (islandSelectCallback != null)
        {
            islandSelectCallback(id);
        }
    }

    public void OnDeselect()
    {
        if (islandDeselectCallback != null)
        {
            islandDeselectCallback(id);
        }
    }

    public void OnClick()
    {
        if (islandClickCallback != null)
        {
            islandClickCallback(id);
        }
    }
}
