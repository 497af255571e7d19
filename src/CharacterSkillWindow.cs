/*
 * Shows the captain's spare talent points and level progress in a menu opened through MenuManager,
 * then initialises each found SkillUpgradeButton beneath it with the visitingGiants flag. In Awake
 * it registers with the ObserverEngine for EXP_GAINED, and it refreshes the points text on each
 * received message. The Y special button or Close shuts the window once per Show, and the hint is
 * hidden first.
 */
using static ObserverEngine;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSkillWindow : MonoBehaviour, ObserverListener
{
	private static readonly Vector2 HiddenPos = new Vector2(0f, -1024f);

	public GamepadMultiRowMenu characterMenu;

	public TextMeshProUGUI spareKnwoledgePoints;

	public Image levelProgress;

	private Player inputHandler;

	private bool actionTaken;

	public void Show(bool visitingGiants)
	{
		base.gameObject.SetActive(value: true);
		spareKnwoledgePoints.text = string.Format(TranslationHandler.Translate("talent_points_remaining"), Profile.getInstance().activeSession.captain.GetSparePoints());
		levelProgress.fillAmount = Profile.getInstance().activeSession.captain.captainExp.getLevelProgress();
		inputHandler = ReInput.players.GetPlayer(0);
		actionTaken = false;
		_ = Profile.getInstance();
		characterMenu.selectionIndicator.transform.localScale = Vector3.zero;
		// The indicator stays at zero scale until the open callback restores it, so it is not
		// shown while the window slides in.
		MenuManager.OpenWithOverlay(base.gameObject, characterMenu.gameObject, characterMenu, HiddenPos, delegate
		{
			characterMenu.selectionIndicator.transform.localScale = Vector3.one;
		}, new Vector2(0f, -10f));
		// Without includeInactive, GetComponentsInChildren returns only active buttons.
		SkillUpgradeButton[] componentsInChildren = GetComponentsInChildren<SkillUpgradeButton>();
		Debug.Log("Showing skill window. Amount of buttons found?" + componentsInChildren.Length);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Debug.Log("Showing buttons..." + visitingGiants);
			componentsInChildren[i].Init(visitingGiants);
		}
	}

	private void Awake()
	{
		SingletonTemplate<ObserverEngine>.instance.AddListener("EXP_GAINED", this);
	}

	private void Update()
	{
		if (!actionTaken && inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
		{
			Close();
		}
	}

	public void Close()
	{
		if (!actionTaken)
		{
			HideHint();
			characterMenu.interactable = false;
			actionTaken = true;
			characterMenu.selectionIndicator.transform.localScale = Vector3.zero;
			MenuManager.CloseWithOverlay(base.gameObject, characterMenu.gameObject, characterMenu, HiddenPos, null);
		}
	}

	public void HideHint()
	{
		EffectDirector.activeDirector.HideHint();
	}

	/// <summary>
	/// The message content is ignored, and any message refreshes the points text.
	/// </summary>
	public void Receive(ObserverMessage message)
	{
		spareKnwoledgePoints.text = string.Format(TranslationHandler.Translate("talent_points_remaining"), Profile.getInstance().activeSession.captain.GetSparePoints());
	}
}
