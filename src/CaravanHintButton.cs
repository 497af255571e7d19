/*
 * Shows a header and text hint through EffectDirector while the element is hovered or selected,
 * and hides it on exit or deselect. Pointer and selection events are routed to the same two
 * methods.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CaravanHintButton : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    string hinttext;
    string hintheader;

    private void OnEnable()
    {
        // Clearing on each enable means Init must run after the object is enabled, or the button
        // shows no hint.
        hinttext = string.Empty;
        hintheader = string.Empty;
    }

    public void Init(string _header, string _text)
    {
        hintheader = _header;
        hinttext = _text;
    }

    public void OnSelect()
    {
        // An empty text turns off both showing and hiding, so a button without hint text never
        // calls HideHint.
        if (hinttext != string.Empty)
        {
            // The hint is reparented under this button's third ancestor after it is created.
            EffectDirector.activeDirector.ShowHint(
                EffectDirector.activeDirector.errorHintPrefab, transform as RectTransform, transform.position, hintheader, hinttext, true, new Vector2(1, 0), transform as RectTransform, new Vector2(-1, 0)
                ).transform.SetParent(transform.parent.parent.parent);
        }
    }

    public void OnDeselect()
    {
        if (hinttext != string.Empty)
        {
            EffectDirector.activeDirector.HideHint();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnSelect();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnDeselect();
    }

    public void OnSelect(BaseEventData eventData)
    {
        OnSelect();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        OnDeselect();
    }
}
