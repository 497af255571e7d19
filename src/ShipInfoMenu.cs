/*
 * Fills its texts from a ShipData each time Show runs and slides in through MenuManager. isOpen
 * blocks a second Show or Close. canOpen, set by SetMode, blocks opening and closes an open menu.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The player's ship at a glance: size, fuel, crew, water, storage and the modules with their durability
public class ShipInfoMenu : MonoBehaviour
{
	private static readonly Vector2 HiddenPos = new Vector2(0f, -1024f);

	public GamepadMultiRowMenu menu;
	public GameObject openButton;
	public TextMeshProUGUI shipName;
	public TextMeshProUGUI fuelText;
	public TextMeshProUGUI crewText;
	public TextMeshProUGUI waterText;
	public TextMeshProUGUI storageText;
	public TextMeshProUGUI[] moduleTexts;
	public Image[] moduleDurability;

	[HideInInspector]
	public bool isOpen;
	private bool canOpen = true;
	private Player inputHandler;

	public void Show(ShipData ship)
	{
		if (isOpen || !canOpen)
			return;
		isOpen = true;
		// The input player is fetched here, and Update only reads it while isOpen.
		inputHandler = ReInput.players.GetPlayer(0);
		gameObject.SetActive(true);
		shipName.text = TranslationHandler.Translate(ShipData.ShipTypeToSizeString(ship.shipType));
		// Fuel values are rounded for display only.
		fuelText.text = Mathf.RoundToInt(ship.currentFuel) + "/" + Mathf.RoundToInt(ship.maxFuel);
		crewText.text = ship.crew + "/" + ship.maxCrew;
		waterText.text = ship.waterStored + "/" + ship.getMaxWaterStored();
		// Used storage is capacity minus free slots, e.g. 8 slots with 3 free shows 5/8.
		storageText.text = (ship.mainShipContainer.storageCapacity - ship.mainShipContainer.CountFreeSlots()) + "/" + ship.mainShipContainer.storageCapacity;
		for (int i = 0; i < moduleTexts.Length; i++)
		{
			// Rows past the ship's module count are hidden; moduleDurability must have at least as
			// many entries as moduleTexts.
			moduleTexts[i].gameObject.SetActive(i < ship.addonSlots.Length);
			moduleDurability[i].gameObject.SetActive(i < ship.addonSlots.Length);
			if (i < ship.addonSlots.Length)
			{
				moduleTexts[i].text = TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[ship.addonSlots[i].addon].name);
				// Durability is used directly as the bar's fill, so 0.5 fills half.
				moduleDurability[i].fillAmount = ship.addonSlots[i].durability;
			}
		}
		MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, null);
	}

	private void Update()
	{
		// Pressing R1 while the menu is open closes it.
		if (isOpen && inputHandler.GetButtonDown(PlayerInputAxes.GetR1SpecialName()))
		{
			Close();
		}
	}

	public void Close()
	{
		if (!isOpen)
			return;
		isOpen = false;
		// Input is disabled before the closing animation starts.
		menu.interactable = false;
		MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, null);
	}

	// canOpen: whether the menu may be opened now (not while an exchange is on screen); showButton: whether its button is shown
	public void SetMode(bool _canOpen, bool showButton)
	{
		canOpen = _canOpen;
		openButton.SetActive(showButton);
		if (!canOpen)
		{
			Close();
		}
	}
}
