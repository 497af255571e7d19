/*
 * Runs a colored button panel for a minigame. Show opens it with an overlay, tints each button and
 * its matching note sprite, and stores the ButtonPressRegisterer that then receives every button
 * number and every cancel, including Escape. DisableInput and EnableInput slide the choice row
 * between y -500 and y -250.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CarrotMinigameMenu : MonoBehaviour
{
	public interface ButtonPressRegisterer
	{
		void RegisterInput(int num);

		void CancelInput();
	}

	public static CarrotMinigameMenu carrotMenu;

	public Image[] noteSprites;

	public Button[] buttons;

	public GamepadMultiRowMenu choiceMenu;

	private ButtonPressRegisterer buttonRegister;

	public void Awake()
	{
		CarrotMinigameMenu.carrotMenu = this;
		base.gameObject.SetActive(value: false);
	}

	public void DisableInput()
	{
		(choiceMenu.transform as RectTransform).DOAnchorPosY(-500f, 0.4f).SetEase(Ease.InSine);
	}

	public void EnableInput()
	{
		(choiceMenu.transform as RectTransform).DOAnchorPosY(-250f, 0.4f).SetEase(Ease.OutSine);
	}

	public void Show(Color[] colors, ButtonPressRegisterer _buttonRegister)
	{
		MenuManager.OpenWithOverlay(base.gameObject, choiceMenu.gameObject, choiceMenu, new Vector2(0f, -1500f), null, new Vector2(0f, -1500f));
		buttonRegister = _buttonRegister;
		// colors and noteSprites are read at each button index, so both must be at least as long
		// as buttons.
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].image.color = colors[i];
			noteSprites[i].color = colors[i];
		}
	}

	private void Update()
	{
		if (choiceMenu.inputHandler.controllers.Keyboard.GetKeyDown(KeyCode.Escape))
		{
			CancelInput();
		}
	}

	public void CancelInput()
	{
		buttonRegister.CancelInput();
	}

	public void Hide()
	{
		MenuManager.CloseWithOverlay(base.gameObject, choiceMenu.gameObject, choiceMenu, new Vector2(0f, -1500f), delegate
		{
		}, 0.33f);
	}

	public void ButtonPress(int num)
	{
		buttonRegister.RegisterInput(num);
	}
}
