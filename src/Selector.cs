using UnityEngine;

//selection indicator of a gamepad menu, sized to the selected button
public class Selector : MonoBehaviour
{
    public float padding;

    [HideInInspector]
    public GameObject selectedObject;

    public void Adjust(float width, GameObject selected)
    {
        RectTransform rect = transform as RectTransform;
        rect.sizeDelta = new Vector2(width + padding, rect.sizeDelta.y);
        selectedObject = selected;
    }
}
