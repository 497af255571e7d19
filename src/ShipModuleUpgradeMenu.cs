/*
 * Shows the ship's slots and the workshop's modules, rebuilding the button handlers on each
 * Refresh; selecting a slot makes it the target of Install and Repair. Both check affordability
 * with ResourceCostHint.CanAfford against the session resources and the ship's main container
 * before calling Purchase, then refresh the view. actionTaken lets the Y button or Close start the
 * hide animation only once per Show. Show must run before Update or Refresh, since they use the
 * ship and input handler it sets.
 */
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Ship workshop: installs the workshop's modules into the ship's slots (NONE empties a slot) and repairs worn modules
public class ShipModuleUpgradeMenu : MonoBehaviour
{
	private static readonly Vector2 HiddenPos = new Vector2(0f, -1024f);

	public GamepadMultiRowMenu menu;
	public Button[] slotButtons;
	public Button[] addonButtons;
	public Button repairButton;
	public TextMeshProUGUI infoText;

	private Player inputHandler;
	private ShipData ship;
	private List<ShipData.SHIP_ADDON> availableAddons;
	private int selectedSlot;
	private bool actionTaken;

	public void Show(ShipData _ship, List<ShipData.SHIP_ADDON> _availableAddons)
	{
		ship = _ship;
		availableAddons = _availableAddons;
		// Each opening starts on the first slot, which the repair state and info text in Refresh
		// refer to.
		selectedSlot = 0;
		actionTaken = false;
		inputHandler = ReInput.players.GetPlayer(0);
		gameObject.SetActive(true);
		Refresh();
		MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, null);
	}

	private void Update()
	{
		if (!actionTaken && inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
		{
			Close();
		}
	}

	public void Refresh()
	{
		for (int i = 0; i < slotButtons.Length; i++)
		{
			slotButtons[i].gameObject.SetActive(i < ship.addonSlots.Length);
			if (i < ship.addonSlots.Length)
			{
				ShipData.ShipAddonSlot slot = ship.addonSlots[i];
				// Empty slots show only the name; others add durability as a percentage, e.g.
				// 0.456 shows 46%.
				slotButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[slot.addon].name) + (slot.addon == ShipData.SHIP_ADDON.NONE ? string.Empty : " " + Mathf.RoundToInt(slot.durability * 100f) + "%");
				// Copied per iteration so each listener keeps its own index instead of the loop
				// variable's final value.
				int slotIdx = i;
				Button.ButtonClickedEvent slotEvent = new Button.ButtonClickedEvent();
				slotEvent.AddListener(delegate { SelectSlot(slotIdx); });
				// A fresh event replaces the old one, so listeners from earlier refreshes don't
				// pile up.
				slotButtons[i].onClick = slotEvent;
			}
		}
		for (int i = 0; i < addonButtons.Length; i++)
		{
			addonButtons[i].gameObject.SetActive(i < availableAddons.Count);
			if (i < availableAddons.Count)
			{
				addonButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[availableAddons[i]].name);
				int addonIdx = i;
				Button.ButtonClickedEvent addonEvent = new Button.ButtonClickedEvent();
				addonEvent.AddListener(delegate { Install(addonIdx); });
				addonButtons[i].onClick = addonEvent;
			}
		}
		repairButton.interactable = NeedsRepair(selectedSlot);
		infoText.text = TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[ship.addonSlots[selectedSlot].addon].GetDesc());
	}

	public void SelectSlot(int slot)
	{
		MusicHolder.instance.PlayButtonConfirm();
		selectedSlot = slot;
		Refresh();
	}

	public void Install(int addonIdx)
	{
		ShipData.SHIP_ADDON addon = availableAddons[addonIdx];
		ShipData.ModulePurchaseRequirements requirements = ShipData.MODULE_PURCHASE_REQUIREMENTS[addon];
		GameSession session = Profile.getInstance().activeSession;
		// Refused when the slot already holds this module, or when a unique module is already
		// aboard.
		if (ship.addonSlots[selectedSlot].addon == addon || (requirements.unique && ship.hasAddon(addon, true)))
		{
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("module_already_installed"), false, false);
			return;
		}
		if (!ResourceCostHint.CanAfford(requirements.costs, session.resources, ship.mainShipContainer))
		{
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_module"), false, false);
			return;
		}
		// Costs are taken only after the affordability check passed, and before the module is
		// installed.
		ResourceCostHint.Purchase(requirements.costs, session.resources, ship.mainShipContainer);
		ship.InstallAddon(selectedSlot, addon);
		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1f, 1f, 1f, true, false, false, false, 0.1f);
		Refresh();
	}

	// repairing costs the module's price in proportion to the durability missing
	public ResourceCostHint.ResourceCostRecord[] GetRepairCosts(int slot)
	{
		ShipData.ShipAddonSlot addonSlot = ship.addonSlots[slot];
		ResourceCostHint.ResourceCostRecord[] costs = ShipData.MODULE_PURCHASE_REQUIREMENTS[addonSlot.addon].costs;
		ResourceCostHint.ResourceCostRecord[] repairCosts = new ResourceCostHint.ResourceCostRecord[costs.Length];
		for (int i = 0; i < costs.Length; i++)
		{
			// E.g. a cost of 10 at durability 0.25 gives 10 * 0.75 = 7.5, rounded up to 8; any
			// missing fraction costs at least 1 of each non-zero cost.
			repairCosts[i] = new ResourceCostHint.ResourceCostRecord(Mathf.CeilToInt(costs[i].amount * (1f - addonSlot.durability)), costs[i].rType, costs[i].id);
		}
		return repairCosts;
	}

	private bool NeedsRepair(int slot)
	{
		// Empty slots never need repair, and a module at full durability is skipped.
		return ship.addonSlots[slot].addon != ShipData.SHIP_ADDON.NONE && ship.addonSlots[slot].durability < 1f;
	}

	public void Repair()
	{
		if (!NeedsRepair(selectedSlot))
			return;
		GameSession session = Profile.getInstance().activeSession;
		ResourceCostHint.ResourceCostRecord[] repairCosts = GetRepairCosts(selectedSlot);
		if (!ResourceCostHint.CanAfford(repairCosts, session.resources, ship.mainShipContainer))
		{
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_module"), false, false);
			return;
		}
		ResourceCostHint.Purchase(repairCosts, session.resources, ship.mainShipContainer);
		// Repair always restores full durability, whatever the amount missing.
		ship.addonSlots[selectedSlot].durability = 1f;
		// Announces the change with MODULE_USAGE_KEY on ShipData.FUEL_CHANNEL.
		SingletonTemplate<ObserverEngine>.instance.SendGameMessage(ShipData.FUEL_CHANNEL, new ObserverEngine.ObserverMessage(ShipData.MODULE_USAGE_KEY));
		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1f, 1f, 1f, true, false, false, false, 0.1f);
		Refresh();
	}

	public void Close()
	{
		// Input is disabled and the flag set before the closing animation, so a second call does
		// nothing.
		if (!actionTaken)
		{
			menu.interactable = false;
			actionTaken = true;
			MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, null);
		}
	}
}
