/*
 * Settles a purchase when a caravan office has room: the player sells the old ship, sends the new
 * one to the office, or takes the new one and sends the old one there. Show stores the ships, the
 * refund and the office for the button handlers. Each handler closes the overlay, and the two that
 * change the player's ship call the reload callback.
 */
using UnityEngine;
using TMPro;

public class ShipPurchasedMenu : MonoBehaviour {
	public delegate void OnShipReplacement ();

	public Transform menuContainer;
	public GamepadMultiRowMenu menu;
	ShipData oldShip = null, newShip = null;
	OnShipReplacement onShipReplacement = null;
	int oldShipPrice = 0;
	ShippingOfficeTileStruct shippingOffice = null;

	public TextMeshProUGUI sellOldShipLabel, sendOffNewLabel, sendOffOldLabel;

	/// <summary>
	/// The labels name the island that the office stands on.
	/// </summary>
	public void Show (ShipData _oldShip, ShipData _newShip, int oldShipCost, ShippingOfficeTileStruct _shippingOffice, OnShipReplacement _onShipReplacementCallback) {
		oldShipPrice = oldShipCost;
		oldShip = _oldShip;
		newShip = _newShip;
		onShipReplacement = _onShipReplacementCallback;
		shippingOffice = _shippingOffice;

		GameSession session = Profile.getInstance ().activeSession;
		sellOldShipLabel.text = string.Format (TranslationHandler.Translate ("sell_old_ship"), oldShipPrice);
		sendOffNewLabel.text = string.Format (TranslationHandler.Translate ("keep_old_ship"), session.currentMap.islands [shippingOffice.islandId].name);
		sendOffOldLabel.text = string.Format (TranslationHandler.Translate ("keep_new_ship"), session.currentMap.islands [shippingOffice.islandId].name);

		MenuManager.OpenWithOverlay (
			gameObject,
			menuContainer.gameObject, menu,
			new Vector2 (0, -1500),
			null
		);
	}

	/// <summary>
	/// Credits the refund that ShipPurchaseMenu computed, swaps in the new ship and copies addons
	/// up to the smaller slot count.
	/// </summary>
	public void SellOldShip () {
		GameSession session = Profile.getInstance ().activeSession;
		session.resources.ChangeMoneyBy (oldShipPrice);
		session.SetPlayerShip (newShip);
		for (int t = 0; t < Mathf.Min (oldShip.addonSlots.Length, session.getPlayerShip ().addonSlots.Length); ++t) {
			session.getPlayerShip ().addonSlots [t] = new ShipData.ShipAddonSlot (oldShip.addonSlots [t].addon, oldShip.addonSlots [t].durability);
		}
		if (onShipReplacement != null) {
			onShipReplacement ();
		}

		Close ();
	}
	/// <summary>
	/// The player keeps the old ship and its addons, and gets no refund and no reload callback.
	/// </summary>
	public void CaravanNewShip () {
		shippingOffice.AddShip (newShip);

		Close ();
	}
	/// <summary>
	/// Addons are moved rather than copied: each moved slot on the old ship is cleared, so the same
	/// addon doesn't stay on both ships. Slots beyond the new ship's slot count stay on the old
	/// ship.
	/// </summary>
	public void CaravanOldShip () {
		GameSession session = Profile.getInstance ().activeSession;
		session.SetPlayerShip (newShip);
		for (int t = 0; t < Mathf.Min (oldShip.addonSlots.Length, session.getPlayerShip ().addonSlots.Length); ++t) {
			session.getPlayerShip ().addonSlots [t] = new ShipData.ShipAddonSlot (oldShip.addonSlots [t].addon, oldShip.addonSlots [t].durability);
			oldShip.addonSlots [t].addon = ShipData.SHIP_ADDON.NONE;
			oldShip.addonSlots [t].durability = 0f;
		}
		shippingOffice.AddShip (oldShip);
		if (onShipReplacement != null) {
			onShipReplacement ();
		}
		Close ();
	}
	void Close() {
		MusicHolder.instance.PlayButtonConfirm ();
		MenuManager.CloseWithOverlay (
			gameObject,
			menuContainer.gameObject, menu,
			new Vector2 (0, -1500),
			null
		);
	}
}
