/*
 * Shows the captain's level and experience in a menu opened through MenuManager, hiding the
 * selection indicator until the open callback restores it. The Y special button or Close shuts it.
 * actionTaken makes the close run only once and blocks input until Show is called again.
 */
using Rewired;
using TMPro;
using UnityEngine;

public class CharacterInfoMenu : MonoBehaviour
{
	private static readonly Vector2 HiddenPos = new Vector2(0f, -1024f);

	public GamepadMultiRowMenu characterMenu;

	public CharacterSkillWindow characterSkillWindow;

	public TextMeshProUGUI expTextExplanation;

	public TextMeshProUGUI levelIndicatorText;

	private Player inputHandler;

	private bool actionTaken;

	public void Show()
	{
		base.gameObject.SetActive(value: true);
		inputHandler = ReInput.players.GetPlayer(0);
		actionTaken = false;
		GameSession activeSession = Profile.getInstance().activeSession;
		levelIndicatorText.text = string.Format(TranslationHandler.Translate("level_header"), activeSession.captain.captainExp.getLevel());
		// Experience values are truncated to whole numbers, so 152.7 of 300.0 shows as "152/300".
		expTextExplanation.text = (int)activeSession.captain.captainExp.getExp() + "/" + (int)activeSession.captain.captainExp.getMaxLevelExp();
		characterMenu.selectionIndicator.transform.localScale = Vector3.zero;
		MenuManager.OpenWithOverlay(base.gameObject, characterMenu.gameObject, characterMenu, HiddenPos, delegate
		{
			characterMenu.selectionIndicator.transform.localScale = Vector3.one;
		});
	}

	private void Update()
	{
		if (!actionTaken && inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
		{
			Close();
		}
	}

	public void ShowSkillWindow()
	{
		characterSkillWindow.Show(visitingGiants: false);
	}

	public void Close()
	{
		if (!actionTaken)
		{
			// Disabling the menu and hiding the indicator first stops it from being used while it
			// closes.
			characterMenu.interactable = false;
			actionTaken = true;
			characterMenu.selectionIndicator.transform.localScale = Vector3.zero;
			MenuManager.CloseWithOverlay(base.gameObject, characterMenu.gameObject, characterMenu, HiddenPos, null);
		}
	}
}
