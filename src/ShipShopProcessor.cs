/*
 * Builds the interaction options and the info panel for a ship shop tile, and prepares a delivery
 * quest for it. The quest and its tracker are static, so one proposed quest is shared by all ship
 * shop processors. The constructor updates that quest and getBuildingOptions offers it. An
 * abandoned shop shows only a notice; otherwise a store entry opens the ship store.
 */
using UnityEngine;
using TMPro;

public class ShipShopProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {
	static DuplicateQuestTracker questTracker = new DuplicateQuestTracker ();
	public static QuestGenerator.Quest proposedQuest = null;
	public static GameObject shipShopDescPrefab = null;

	public ShipShopProcessor (IslandTileStruct relatedStruct) : base (relatedStruct) {
		// The descriptor prefab loads once and stays in the static field.
		if (shipShopDescPrefab == null) {
			shipShopDescPrefab = Resources.Load ("buildinginfo/shipShop", typeof (GameObject)) as GameObject;
		}

		// A HOSTILE faction asks for 30 res_wood, a NEUTRAL one for 50 res_lumber, and any other
		// level clears the quest. When the tile's faction is missing, the earlier proposal stays
		// as it is.
		if (canHaveQuest (proposedQuest, questTracker)) {
			GameMap map = Profile.getInstance ().activeSession.currentMap;
			questTracker.lastProposedIslandId = Profile.getInstance ().activeSession.islandId;
			questTracker.lastSession = Profile.getInstance ().activeSession;
			if (map.factions.availableFactions.ContainsKey (tile.getFactionKey ())) {
				FactionRelationship.Faction faction = map.factions.availableFactions [tile.getFactionKey ()];
				if (faction.relationshipLevel == (short)FactionRelationship.FACTION_RELATIONSHIP.HOSTILE) {
					proposedQuest = QuestGenerator.GenerateFetchQuest (tile.islandId, tile.tileId, tile.islandId, tile.tileId, QuestGenerator.COMPLEXITY.BASIC, new ResourceContainer.StoredItem ("res_wood", 30));
				} else if (faction.relationshipLevel == (short)FactionRelationship.FACTION_RELATIONSHIP.NEUTRAL) {
					proposedQuest = QuestGenerator.GenerateFetchQuest (tile.islandId, tile.tileId, tile.islandId, tile.tileId, QuestGenerator.COMPLEXITY.BASIC, new ResourceContainer.StoredItem ("res_lumber", 50));
				} else {
					proposedQuest = null;
				}
			}
		}
	}

	public BuildingProcessor.BuildingOptionList getBuildingOptions () {
		// Reads abandoned from the tile, so the tile has to be a ShipVendorTileStruct.
		bool abandoned = (tile as ShipVendorTileStruct).abandoned;
		var options = new BuildingOptionList (
			!abandoned ? TranslationHandler.Translate("coldwild_shipshop") : TranslationHandler.Translate("abandoned_shipshop"), tile
		);
		if (abandoned) {
			options.options.Add (
				new BuildingOption (BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate ("building_abandoned"), null, null, true)
			);
		} else {
			options.options.Add (
				new BuildingOption (BuildingOption.ICON_TYPE.STORE, TranslationHandler.Translate ("start_ship_purchase"), StartPurchase)
			);

			if (proposedQuest != null) {
				// Offered only when the session has no quest at this tile and can add another;
				// otherwise an entry with no action asks the player to finish the current quest
				// first.
				if (!Profile.getInstance ().activeSession.HasQuest (tile.islandId, tile.tileId) && Profile.getInstance ().activeSession.CanAddQuest ()) {
					options.options.Add (
						new BuildingOption (BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate ("resource_delivery_order"), OfferQuest)
					);
				} else {
					options.options.Add (
						new BuildingOption (BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate ("complete_quest_first"), null, null, true)
					);
				}
			}
		}

		return options;
	}

	/// <summary>
	/// The interaction menu closes first, and its callback opens the ship store for this tile.
	/// </summary>
	private void StartPurchase () {
		BuildingInteractionMenu.activeMenu.CloseMenu (
			delegate() {
				LocalMapScene.instance.OpenShipStore (tile.tileId);
			}
		);
	}
	public GameObject getDescriptor () {
        var newBuildingInfo = ColdwildPoolManager.Create (shipShopDescPrefab, Vector3.zero, Quaternion.identity);

		bool abandoned = (tile as ShipVendorTileStruct).abandoned;
		newBuildingInfo.GetComponentInChildren<TextMeshProUGUI> ().text = !abandoned ? TranslationHandler.Translate("coldwild_shipshop") : TranslationHandler.Translate("abandoned_shipshop");

		return newBuildingInfo;
	}
	public void OfferQuest () {
		BuildingInteractionMenu.activeMenu.CloseMenu (
			delegate() {
				LocalMapScene.instance.questWindow.Show (proposedQuest);
			}
		);
	}
}
