/*
 * Shows a yes/no dialog. Show fills the texts, stores the two callbacks, shows or hides the second
 * button, and asks MenuManager to open the dialog. Input is only accepted once the 0.4-second
 * DOTween interval started by MenuEnable sets available. Update then maps player 0's confirm and
 * cancel buttons to Confirm and Cancel. Each of those clears available first, closes the dialog
 * through MenuManager, hides the object, and then invokes its stored callback.
 */
using DG.Tweening;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ModalMenu : MonoBehaviour, MenuManager.Menu
{
	public delegate void OnButtonPress();

	/// <summary>
	/// Assigned in Awake by instances with setAsCurrent, so the last such instance to wake
	/// overwrites earlier ones.
	/// </summary>
	public static ModalMenu currentMenu;

	public bool interactable = true;
	public bool setAsCurrent = true;

	private Player inputHandler;

	public Button yesButton;
	public Button noButton;
	public RectTransform dialogMenu;

	private OnButtonPress yesBtnPressed;
	private OnButtonPress noBtnPressed;


	public TextMeshProUGUI desc;
	public TextMeshProUGUI yesText;
	public TextMeshProUGUI noText;

	/// <summary>
	/// Input gate: false until the interval after MenuEnable completes, and reset by Confirm or
	/// Cancel so one press runs at most one callback.
	/// </summary>
	private bool available = false;

	public void Show(string _text, string _yesBtnText, string _noBtnText, OnButtonPress yesBtn, OnButtonPress noBtn = null, bool showNoBtn = true)
	{
		this.gameObject.SetActive(true);
		MenuManager.AttemptOpen(this, false);

		if (desc != null) { desc.text = _text; }
		if (yesText != null) { yesText.text = _yesBtnText; }
		if (noText != null) { noText.text = _noBtnText; }

		yesBtnPressed = yesBtn;
		// A null noBtn still lets Cancel close the dialog, just without a callback.
		noBtnPressed = noBtn;

		if (showNoBtn)
		{
			noButton.gameObject.SetActive(true);
		}
		else
		{
			noButton.gameObject.SetActive(false);
		}
	}

	#region Menu Management Methods

	public string GetId()
	{
		return name;
	}

	public void MenuDisable(bool minimizing)
	{
		// When minimizing, the object stays active.
		if (!minimizing){ gameObject.SetActive(false); }
	}

	public void MenuEnable(bool reopening)
	{
		gameObject.SetActive(true);

		Sequence s = DOTween.Sequence();
		s.AppendInterval(0.4F).OnComplete
		(() =>
			{
				available = true;
			}
		);


	}


	#endregion Menu Management Methods

	private void Awake()
	{
		if (setAsCurrent) { ModalMenu.currentMenu = this; }
		inputHandler = ReInput.players.GetPlayer(0);

		// Starts hidden; Show reactivates it.
		this.gameObject.SetActive(false);
	}

	private void Start()
	{

	}

	private void Update()
	{
		
		if (available)
		{
			// Confirm is checked first, so if both buttons go down in the same frame only Confirm
			// runs.
			if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName()))
			{
				Confirm();
			}
			else if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
			{
				Cancel();
			}

		}


	}



	public void Confirm()
	{
		if (!available) return;
		available = false;
		MusicHolder.instance.PlayButtonConfirm();

		MenuManager.AttemptClose(this);
		this.gameObject.SetActive(false);

		// The callback runs after the dialog is hidden, so a dialog it opens is not hidden again
		// by this method.
		if (yesBtnPressed != null)
		{
			yesBtnPressed();
		}
	}

	public void Cancel()
	{
		if (!available) return;
		available = false;
		MusicHolder.instance.PlayButtonCancel();

		MenuManager.AttemptClose(this);
		this.gameObject.SetActive(false);

		if (noBtnPressed != null)
		{
			noBtnPressed();
		}
	}

	public void SetInteractable(bool isInteractable)
	{
		interactable = isInteractable;
	}
}
