/*
 * Lets the player browse a vendor's ships, compare each with the current ship, and buy one. Show
 * stores the list and opens the overlay, GoLeft and GoRight move a wrapping index, and Refresh
 * redraws the sprite and stats for that index. ConfirmPurchase checks money and caravan office
 * space before asking for confirmation. ConfirmShipPurchase charges the discounted price and
 * builds the new ship. It then either swaps the new ship in at once with a 40% refund for the old
 * one, or hands that choice to ShipPurchasedMenu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Rewired;
using UnityEngine.UI;
using TMPro;

public class ShipPurchaseMenu : MonoBehaviour {
	private static readonly Vector2 HiddenPos = new Vector2 (0f, -1024f);

	public GamepadMultiRowMenu shipMenu;
	public Image shipImage;
	public ShipStatsDisplay shipStatsDisplay;
	public ShipPurchasedMenu purchasedShipMenu;

	Player inputHandler;
	ShipData activeShip;
	/// <summary>
	/// Position in soldShips of the ship on display; Show resets it to 0 and the arrows keep it
	/// inside the array.
	/// </summary>
	int index = 0;

	[System.Serializable]
	public struct ShipSpriteData {
		public ShipData.SHIP_TYPE shipType;
		public Sprite sprite;
	}
	public ShipSpriteData[] shipSprites;

	ShipData[] soldShips;

	/// <summary>
	/// Set by Close so the cancel button and Close itself act only once per Show.
	/// </summary>
	bool actionTaken = false;

	public Canvas canvas;
	
	/// <summary>
	/// Uses the first shipSprites entry with a matching type and draws it at twice the sprite's
	/// pixel size, so a 64x32 sprite gets a 128x64 rect. If no entry matches, the previous sprite
	/// stays.
	/// </summary>
	public void Refresh () {
		Debug.Log ("Going through " + shipSprites.Length + " to find relevant ship of " + soldShips [index].shipType);
		for (int t = 0; t < shipSprites.Length; ++t) {
			if (shipSprites [t].shipType == soldShips [index].shipType) {
				shipImage.sprite = shipSprites [t].sprite;
				float width = shipSprites [t].sprite.rect.width * 2f;
				float height = shipSprites [t].sprite.rect.height * 2f;
				shipImage.rectTransform.sizeDelta = new Vector2 (width, height);
				break;
			}
		}

		shipStatsDisplay.Set (soldShips [index], Profile.getInstance ().activeSession.getPlayerShip (), getShipPrice (index));
	}

	/// <summary>
	/// soldShips must be non-empty, because Refresh reads element 0 straight away.
	/// </summary>
	public void Show (ShipData _ship, ShipData[] _soldShips) {
		index = 0;
		this.gameObject.SetActive (true);
		Debug.Log ("Showing window with " + _soldShips.Length + " ships");
		soldShips = _soldShips;
		inputHandler = ReInput.players.GetPlayer (0);
		actionTaken = false;
		activeShip = _ship;

		Refresh ();

		MenuManager.OpenWithOverlay (
			this.gameObject,
			shipMenu.gameObject, shipMenu,
			HiddenPos,
			delegate() {}
		);
	}

	void Update () {
		if (actionTaken == false && inputHandler.GetButtonDown (PlayerInputAxes.GetYSpecialButtonName ())) {
			Close ();
		}
	}

	public void Close() {
		if (actionTaken == false) {
			shipMenu.interactable = false;
			actionTaken = true;

			MenuManager.CloseWithOverlay (
				gameObject,
				shipMenu.gameObject, shipMenu,
				HiddenPos,
				null
			);
		}
	}

	/// <summary>
	/// Wraps around: with three ships, going left from 0 lands on 2.
	/// </summary>
	public void GoLeft () {
		--index;
		if (index < 0) {
			index = soldShips.Length - 1;
		}
		Refresh ();
	}
	public void GoRight () {
		++index;
		if (index >= soldShips.Length) {
			index = 0;
		}
		Refresh ();
	}

	/// <summary>
	/// A FRIEND relationship with the ship shop faction pays 70% and NEUTRAL pays 85%, rounded; any
	/// other level, or a missing faction, pays the full price. A price of 1000 becomes 700 or 850.
	/// </summary>
	public int getShipPriceFromStruct (ShipData shipStruct) {
		if (Profile.getInstance ().activeSession.currentMap.factions.availableFactions.ContainsKey ("coldwild_shipshop")) {
			FactionRelationship.Faction faction = Profile.getInstance ().activeSession.currentMap.factions.availableFactions ["coldwild_shipshop"];
			if (faction.relationshipLevel == (short)FactionRelationship.FACTION_RELATIONSHIP.FRIEND) {
				return Mathf.RoundToInt (shipStruct.shipPrice * 0.7f);
			}
			if (faction.relationshipLevel == (short)FactionRelationship.FACTION_RELATIONSHIP.NEUTRAL) {
				return Mathf.RoundToInt (shipStruct.shipPrice * 0.85f);
			}
		}
		return shipStruct.shipPrice;
	}

	public int getShipPrice (int idx) {
		return getShipPriceFromStruct (soldShips [index]);
	}

	/// <summary>
	/// Buying is allowed when there are no caravan offices at all, or when at least one office has
	/// a free slot. When offices exist but all are full, the confirmation shows a warning text
	/// instead.
	/// </summary>
	public void ConfirmPurchase () {
		GameSession session = Profile.getInstance ().activeSession;
		if (session.resources.HasMoney (getShipPrice (index))) {
			List<IslandMapStruct> caravanOffices = session.currentMap.getIslandsWithBuilding ("coldwild_caravan_office", -1);
			bool hasShipSpace = false;
			for (int t = 0; t < caravanOffices.Count; ++t) {
				ShippingOfficeTileStruct officeStruct = caravanOffices [t].GetFirstTileWithType ("coldwild_caravan_office") as ShippingOfficeTileStruct;
				if (officeStruct.GetFreeShipSlots () > 0) {
					hasShipSpace = true;
					break;
				}
			}
			if (caravanOffices.Count == 0 || hasShipSpace == true) {
				ModalMenu.currentMenu.Show (
					string.Format (TranslationHandler.Translate ("purchase_ship_message"), getShipPrice (index)),
					TranslationHandler.Translate ("confirm_purchase"),
					TranslationHandler.Translate ("cancel_purchase"),
					ConfirmShipPurchase
				);
			} else {
				ModalMenu.currentMenu.Show (
					string.Format (TranslationHandler.Translate ("purchase_ship_message_warning_no_garage"), getShipPrice (index)),
					TranslationHandler.Translate ("confirm_purchase"),
					TranslationHandler.Translate ("cancel_purchase"),
					ConfirmShipPurchase
				);
			}
		} else {
			ToastPanel.activeToastPanel.Show (TranslationHandler.Translate ("cant_afford_ship"), false);
		}
	}
	public void ConfirmShipPurchase () {
		MusicHandler.currentHandler.PlayAudio (MusicHolder.instance.purchaseDoneSound, 1f, 1f, 0.15f);
		GameSession session = Profile.getInstance ().activeSession;
		ShippingOfficeTileStruct shippingOffice = null;

		// The loop doesn't break, so shippingOffice ends as the last office with a free slot; null
		// means no office can take a ship.
		List<IslandMapStruct> caravanOffices = session.currentMap.getIslandsWithBuilding ("coldwild_caravan_office", -1);
		for (int t = 0; t < caravanOffices.Count; ++t) {
			ShippingOfficeTileStruct officeStruct = caravanOffices [t].GetFirstTileWithType ("coldwild_caravan_office") as ShippingOfficeTileStruct;
			if (officeStruct.GetFreeShipSlots () > 0) {
				shippingOffice = officeStruct;
			}
		}
		

		session.resources.ChangeMoneyBy (-getShipPrice (index));
		var activeShip = this.soldShips [index];
		// Starts at half of max fuel and keeps the current crew up to the new maxCrew, so 12 crew
		// moving into a ship with a maxCrew of 8 gives 8.
		ShipData newShip = new ShipData (
			activeShip.shipType, activeShip.mainShipContainer.storageCapacity, 
			Mathf.Min (Profile.getInstance ().activeSession.getPlayerShip ().crew, activeShip.maxCrew), activeShip.optimalCrew, activeShip.maxCrew, activeShip.maintenanceCost, 
			activeShip.maxFuel / 2f, activeShip.maxFuel, activeShip.getBaseConsumptionPerSecond (), activeShip.addonSlotAmount, getShipPrice (index), activeShip.shipSpeed
		);

		ShipData oldPlayerShip = session.getPlayerShip ();
		// With nowhere to keep the old ship, its addons move over slot by slot, up to the smaller
		// slot count. The refund is 40% of the old ship's discounted price, so 700 gives 280.
		if (shippingOffice == null) {
			session.SetPlayerShip (newShip);
			for (int t = 0; t < Mathf.Min (oldPlayerShip.addonSlots.Length, session.getPlayerShip ().addonSlots.Length); ++t) {
				session.getPlayerShip ().addonSlots [t] = new ShipData.ShipAddonSlot (oldPlayerShip.addonSlots [t].addon, oldPlayerShip.addonSlots [t].durability);
			}
			session.resources.ChangeMoneyBy (Mathf.RoundToInt (getShipPriceFromStruct (oldPlayerShip) * 0.4f));
			ReloadOnNewShipPurchase ();
		} else {
			// This menu closes first and ShipPurchasedMenu offers the choice; the new ship's price
			// has already been deducted.
			MenuManager.CloseWithOverlay (this.gameObject, shipMenu.gameObject, shipMenu, HiddenPos, delegate () {
				purchasedShipMenu.Show (oldPlayerShip, newShip, Mathf.RoundToInt (getShipPriceFromStruct (oldPlayerShip) * 0.4f), shippingOffice, ReloadOnNewShipPurchase);
			});
		}
		AchievementWrapper.Complete (AchievementWrapper.AType.BOUGHT_A_SHIP);
	}

	/// <summary>
	/// Fades the canvas to black; once the fade completes, it resets the time scale to 1 and loads
	/// MapScene.
	/// </summary>
	public void ReloadOnNewShipPurchase () {
		SingletonTemplate<Fader>.instance.SetColor (Color.black);
		UnityEvent onFadeDone = new UnityEvent ();
		onFadeDone.AddListener (delegate () {
			Time.timeScale = 1f;
			SceneManager.LoadScene ("MapScene");
		});
		SingletonTemplate<Fader>.instance.Fade (canvas.transform as RectTransform, 0f, 1f, 1f, true, onFadeDone);
	}
}
