/*
 * Holds the data types that building menus are built from, plus the checks that per-building
 * subclasses call before offering a gather or scout action. An interactor returns a
 * BuildingOptionList whose BuildingOption entries carry an icon, a label and click/hover
 * delegates, and BuildingOptionUI turns each entry into a button. The validity methods read the
 * active session and player ship through Profile. When a check fails they append an explanatory
 * option with no callbacks and return false.
 */
using System.Collections.Generic;
using UnityEngine;


public class BuildingProcessor {

    // Generic building class -- all unspecified functionality for a specific building should happen here
    public const int QUEST_ICON = 0;
    public const int EXIT_ICON = 0;

    public interface BuildingInteractor {
        BuildingProcessor.BuildingOptionList getBuildingOptions();
        UnityEngine.GameObject getDescriptor();
    }

    /// <summary>
    /// A struct, but options is a List reference, so an option added through a copy passed by value
    /// still lands in the caller's list; a default-constructed value has a null options list, so
    /// the constructor must be used.
    /// </summary>
    public struct BuildingOptionList{
        public string welcomeMessage;
        public List<BuildingOption> options;
        public IslandTileStruct tile;
        public BuildingOptionList(string _welcomeMsg, IslandTileStruct _tile){
            this.tile = _tile;
            welcomeMessage = _welcomeMsg;
            options = new List<BuildingOption>();
        }
    }

    public struct BuildingOption{
        public delegate void Callback();
        public delegate void HoverCallback();
        public enum ICON_TYPE{
            QUEST,     // 0
            
            // Optional options:
            TRADE,     // 1
            REFUEL,    // 2
            CHOP,      // 3
            CUT,       // 4
            STORE,     // 5
            CANCEL,    // 6
            POWER,     // 7
            RECRUIT,   // 8
            MINE,      // 9
            BUILD,     // 10
            ADD_MODULE, // 11
            INVEST, //12
            CHECK_MAIL, //13
            REDUCE_TAX, //14
            TALK, //15
            TOURIST_VISIT, //16
            WATER, //17
            LIQUIDS, //18
			CARAVAN, //19
        }

		public bool blankText;
		public ICON_TYPE icon;
		public string name;
		public Callback clickCallback;
		public HoverCallback hoverCallback;
        public BuildingOption(ICON_TYPE _icon, string _name, Callback _clickCallback, HoverCallback _hoverCallback = null, bool _blankText = false){
			this.name = _name;
			this.icon = _icon;
			this.clickCallback = _clickCallback;
			this.hoverCallback = _hoverCallback;
			this.blankText = _blankText;
        }
    }

	/// <summary>
	/// The tile this processor was built for: scouting tests its buildingFlags and gathering sends
	/// its tileId.
	/// </summary>
	protected IslandTileStruct tile;
	public BuildingProcessor(IslandTileStruct _buildingTile){
		tile = _buildingTile;
	}


	// This is where common logic happens, in explore/resource gathering buildings... there shouldn't be a lot of common conditions/requirements, tho
	public bool craftingValidityPassed(BuildingProcessor.BuildingOptionList options, string resourceName, ShipData.SHIP_ADDON addon) {
		
		// Wraps the single addon in an array so crafting runs exactly the gathering checks.
		return gatheringValiditypassed (options, resourceName, new ShipData.SHIP_ADDON[]{ addon });
	}
	/// <summary>
	/// Checks run in a fixed order: ship addon, then daily action, then room for one unit of the
	/// resource. The first failure appends one TRADE option with null callbacks and blankText true
	/// and returns false, so at most one message is added per call.
	/// </summary>
	public bool gatheringValiditypassed(BuildingProcessor.BuildingOptionList options, string resourceName, params ShipData.SHIP_ADDON[] addons) {
		bool hasAll = false;
		// Passes if the ship has any one of the addons; once one is found, || skips the remaining
		// hasAddon calls.
		for (int i = 0; i < addons.Length; i++) {
			hasAll = hasAll || Profile.getInstance ().activeSession.getPlayerShip ().hasAddon (addons[i]);
		}
		if (!hasAll) {
			// The message names only the first addon's module, looked up in
			// ShipData.MODULE_PURCHASE_REQUIREMENTS.
			options.options.Add (new BuildingOption (BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("module_missing"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[addons[0]].name)), null, null, true));
			return false;
		}

		if (Profile.getInstance ().activeSession.dailyActionTaken) {
			options.options.Add (new BuildingOption (BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate ("come_back_tomorrow"), null, null, true));
			return false;
		}
		
		if (!Profile.getInstance ().activeSession.getPlayerShip ().mainShipContainer.CanAddItem (resourceName, 1, ResourceLoader.GetMaxStackSize (resourceName))) {
			options.options.Add (new BuildingOption (BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate ("storage_full"), null, null, true));
			return false;
		}

		return true;
	}
	public bool scoutingValidityPassed(BuildingProcessor.BuildingOptionList options, ResourceContainer scoutedItemContainer){
		// A random item is drawn before any check, so the resource tested for room can differ
		// between calls on the same container.
		string resourceName = scoutedItemContainer.GetItemAt (scoutedItemContainer.GetRandomItemIndex ()).key;
        // A tile flagged 111 fails with no message added, the same test canScout uses.
        if (tile.buildingFlags.Contains (111)) {
			return false;
		}
		if (Profile.getInstance ().activeSession.dailyActionTaken) {
			// Unlike the other failure messages, this one uses the QUEST icon with blankText
			// false.
			options.options.Add (new BuildingOption (BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate ("come_back_tomorrow"), null, null, false));

			return false;
		}

    	if (!Profile.getInstance ().activeSession.getPlayerShip ().mainShipContainer.CanAddItem (resourceName, 1, ResourceLoader.GetMaxStackSize (resourceName))) {
            options.options.Add (new BuildingOption (BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate ("storage_full"), null, null, true));
            return false;
        }

        return true;
	}

    // Whenever scouting happens, there is no positive scout state... but for special islands theres stuff to be done
    public bool canScout(){
        if (tile.buildingFlags.Contains (111)) {
            return false;
        }
        return true;
    }

	public void StartExplorationGathering(ResourceContainer scoutedItemContainer){

		// Gathering starts only once the menu has closed, and dailyActionTaken is read again at
		// that point, so nothing is gathered if it is set by then.
		BuildingInteractionMenu.activeMenu.CloseMenu(()=>{if (!Profile.getInstance ().activeSession.dailyActionTaken) {
					LocalMapScene.instance.GatherResourcesExploreIsland (tile.tileId,0,scoutedItemContainer);
			}
		});
    }

	// Exxplain the action again... ?
	public void ExplainAction(string title, string text){
		EffectDirector.activeDirector.ShowHint (
			EffectDirector.activeDirector.errorHintPrefab,
			BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
			BuildingInteractionMenu.activeMenu.menuContainer.transform.position,
			title,
			text,
			true,
			new Vector2 (0f, 0.5f),
			BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
            new Vector2(0.5f,0f),
			false
		);
	}

	public static string FormatTitle(IslandTileStruct island){
		// A level suffix appears only for keys in POSSIBLE_BUILDINGS whose maxLevel is above 1,
		// and both numbers are shown one-based: storage (maxLevel 6) at buildingLevel 2 gives the
		// translated name plus " (3/7)".
		if (BuildingRequirements.POSSIBLE_BUILDINGS.ContainsKey (island.buildingType) && BuildingRequirements.POSSIBLE_BUILDINGS [island.buildingType].maxLevel > 1) {
			return TranslationHandler.Translate (island.buildingType) + " (" + (island.buildingLevel + 1) + "/" + (BuildingRequirements.POSSIBLE_BUILDINGS [island.buildingType].maxLevel + 1) + ")";
		}
		return TranslationHandler.Translate (island.buildingType);
	}

    protected bool canHaveQuest(QuestGenerator.Quest proposedQuest, DuplicateQuestTracker questTracker)
    {
        // Refuses only when the quest exists, is unfinished, and the tracker's last proposal was
        // on this same island within this same session object; every other case, including a null
        // quest, allows a quest.
        if (proposedQuest != null && !proposedQuest.wasCompleted() && questTracker.lastProposedIslandId == Profile.getInstance().activeSession.islandId && questTracker.lastSession == Profile.getInstance().activeSession)
        {
            // You can't have the same quest twice on any island (per session)
            return false;
        }
        return true;
    }
}
