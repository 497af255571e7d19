/*
 * Holds one button's grid position in a GamepadMultiRowMenu and reports events to it. Pointer
 * hover selects this cell through the parent menu. The click, hover and select methods each call
 * their callback with x and y when one is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MultirowMenuButton : MonoBehaviour, IPointerEnterHandler {
	public delegate void ButtonPressed(int x, int y);

	[HideInInspector]
	public int x;
	[HideInInspector]
	public int y;

	[HideInInspector]
	public GamepadMultiRowMenu parentMenu;

	[HideInInspector]
	public UnityEngine.UI.Button button;

	[HideInInspector]
	public ButtonPressed buttonPressed;
	[HideInInspector]
	public ButtonPressed buttonHovered;
	[HideInInspector]
	public ButtonPressed buttonSelected;

	public void OnPointerEnter(PointerEventData eventData)
	{

		// Before Start has looked up the Button, button is null and hover is treated as
		// interactable.
		if (button == null || button.interactable)
		{
			if (parentMenu != null)
			{
				parentMenu.SelectedByMouse(x, y);
			}
		}
	}


	void Start () {
		button = GetComponent<UnityEngine.UI.Button>();
	}
	
	void Update () {
		
	}

	public void OnClick()
	{
		if (buttonPressed != null)
		{
			buttonPressed(x,y);
		}
	}

	public void OnHover()
	{
		if(buttonHovered != null)
		{
			buttonHovered(x, y);
		}
	}

	public void OnSelected()
	{
		if (buttonSelected != null)
		{
			buttonSelected(x, y);
		}
	}

}
