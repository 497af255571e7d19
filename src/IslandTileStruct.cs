using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Base island tile struct. 
/// </summary>
public class IslandTileStruct {

  /// <summary>
  /// The island channel
  /// </summary>
	public const string ISLAND_CHANNEL = "ISLAND_DATA";
  /// <summary>
  /// The resource produced message.
  /// </summary>
	public const string RESOURCE_PRODUCED_MESSAGE = "RESOURCE_PRODUCED";
	
  /// <summary>
  /// The money made message.
  /// </summary>
	public const string MONEY_MADE_MESSAGE = "MONEY_MADE";
	
  /// <summary>
  /// The map island message.
  /// </summary>
	public const string MAP_ISLAND_MESSAGE = "MAP_ISLAND_MESSAGE";
	
  /// <summary>
  /// The map reposition message.
  /// </summary>
	public const string MAP_REPOSITION_MESSAGE = "MAP_REPOSITION_MESSAGE";
	
  /// <summary>
  /// The resource name key.
  /// </summary>
	public const int RESOURCE_NAME_KEY = 0;                    // Resource name   <- string
  /// <summary>
  /// The resource amount key.
  /// </summary>
	public const int RESOURCE_AMOUNT_KEY = 1;                  // Resource amount <- int
  /// <summary>
  /// The resource produced where island key.
  /// </summary>
	public const int RESOURCE_PRODUCED_WHERE_ISLAND_KEY = 2;   // The island this resource comes from <- int
  /// <summary>
  /// The resource produced where tile key.
  /// </summary>
	public const int RESOURCE_PRODUCED_WHERE_TILE_KEY = 3;     // The tile this resource comes from <- int
  /// <summary>
  /// The resource add to storage key.
  /// </summary>
	public const int RESOURCE_ADD_TO_STORAGE_KEY = 4;          // False if just produce item (do not add to inventory) <- bool
  /// <summary>
  /// The message string key.
  /// </summary>
	public const int MESSAGE_STRING_KEY = 5;                   // A string of some kind <- string
  /// <summary>
  /// The island identifier.
  /// </summary>
	public int islandId;
  /// <summary>
  /// The tile identifier.
  /// </summary>
	public int tileId;
	
	/// <summary>
	/// Type of this tile.
	/// </summary>
	public string buildingType;
	/// <summary>
	/// Level of this tile.
	/// </summary>
	public int buildingLevel;
	
	/// <summary>
	/// The environment of this tile.
	/// </summary>
	public int biome;
	
	/// <summary>
	/// How many people does this tile require to function.
	/// </summary>
	public int peopleToOperate;
  /// <summary>
  /// The people assigned.
  /// </summary>
	public int peopleAssigned;
	
	/// <summary>
	/// Differs from buildingType, as buildingType is a global identifier.
	/// List of integers that represent the tile's state.
	/// </summary>
	public List<int> buildingFlags;
  /// <summary>
  /// The market identificator.
  /// </summary>

	public const string MARKET_IDENTIFICATOR = "coldwild_market";
  /// <summary>
  /// The guild identificator.
  /// </summary>

	public const string GUILD_IDENTIFICATOR = "coldwild_tradeguild";

  /// <summary>
  /// The postoffice identificator.
  /// </summary>

	public const string POSTOFFICE_IDENTIFICATOR = "coldwild_postoffice";
  /// <summary>
  /// The lumbermill identificator.
  /// </summary>

	public const string LUMBERMILL_IDENTIFICATOR = "coldwild_lumbermill";
  /// <summary>
  /// The lumberjack identificator.
  /// </summary>

	public const string LUMBERJACK_IDENTIFICATOR = "coldwild_lumberjack";
  /// <summary>
  /// The forest identificator.
  /// </summary>

	public const string FOREST_IDENTIFICATOR = "coldwild_forest";
  /// <summary>
  /// The stone mine identificator.
  /// </summary>

	public const string STONE_MINE_IDENTIFICATOR = "coldwild_stone";
  /// <summary>
  /// The gem mine identificator.
  /// </summary>

	public const string GEM_MINE_IDENTIFICATOR = "coldwild_gems";
  /// <summary>
  /// The iron mine identificator.
  /// </summary>

	public const string IRON_MINE_IDENTIFICATOR = "coldwild_iron";
  /// <summary>
  /// The apple grove identifier.
  /// </summary>

	public const string APPLE_GROVE_IDENTIFIER = "coldwild_apples";
  /// <summary>
  /// The apple gatherer identificator.
  /// </summary>

	public const string APPLE_GATHERER_IDENTIFICATOR = "coldwild_apple_garden";
  /// <summary>
  /// The oven identificator.
  /// </summary>

	public const string OVEN_IDENTIFICATOR = "coldwild_oven";
  /// <summary>
  /// The forge identificator.
  /// </summary>

	public const string FORGE_IDENTIFICATOR = "coldwild_forge";
  /// <summary>
  /// The tradepost identificator.
  /// </summary>

	public const string TRADEPOST_IDENTIFICATOR = "coldwild_tradepost";
  /// <summary>
  /// The storage identificator.
  /// </summary>

	public const string STORAGE_IDENTIFICATOR = "coldwild_storage";
  /// <summary>
  /// The giant identificator.
  /// </summary>

	public const string GIANT_IDENTIFICATOR = "coldwild_giants";
  /// <summary>
  /// The house identificator.
  /// </summary>

	public const string HOUSE_IDENTIFICATOR = "coldwild_house";
  /// <summary>
  /// The fuel depot identificator.
  /// </summary>

	public const string FUEL_DEPOT_IDENTIFICATOR = "coldwild_fueldepot";
  /// <summary>
  /// The ship shop identificator.
  /// </summary>

	public const string SHIP_SHOP_IDENTIFICATOR = "coldwild_shipshop";
  /// <summary>
  /// The ship workshop identificator.
  /// </summary>

	public const string SHIP_WORKSHOP_IDENTIFICATOR = "coldwild_ship_workshop";
  /// <summary>
  /// The lake fish identificator.
  /// </summary>

	public const string LAKE_FISH_IDENTIFICATOR = "coldwild_lake_island";
  /// <summary>
  /// The huge fish identificator.
  /// </summary>

	public const string HUGE_FISH_IDENTIFICATOR = "coldwild_hugefish";
  /// <summary>
  /// The stone quarry identificator.
  /// </summary>

	public const string STONE_QUARRY_IDENTIFICATOR = "coldwild_stone_quarry";
  /// <summary>
  /// The iron quarry identificator.
  /// </summary>

	public const string IRON_QUARRY_IDENTIFICATOR = "coldwild_iron_quarry";
  /// <summary>
  /// The gem quarry identificator.
  /// </summary>

	public const string GEM_QUARRY_IDENTIFICATOR = "coldwild_gem_quarry";
  /// <summary>
  /// The tool workshop identificator.
  /// </summary>

	public const string TOOL_WORKSHOP_IDENTIFICATOR = "coldwild_tool_workshop";
  /// <summary>
  /// The alchemist identificator.
  /// </summary>

	public const string ALCHEMIST_IDENTIFICATOR = "coldwild_alchemist";
  /// <summary>
  /// The tavern identificator.
  /// </summary>

	public const string TAVERN_IDENTIFICATOR = "coldwild_tavern";
  /// <summary>
  /// The inn identificator.
  /// </summary>

	public const string INN_IDENTIFICATOR = "coldwild_inn";
  /// <summary>
  /// The sand pit identificator.
  /// </summary>

	public const string SAND_PIT_IDENTIFICATOR = "coldwild_sandpit";
  /// <summary>
  /// The sand mine identificator.
  /// </summary>

	public const string SAND_MINE_IDENTIFICATOR = "coldwild_sand_digging";
  /// <summary>
  /// The wheat field identificator.
  /// </summary>

	public const string WHEAT_FIELD_IDENTIFICATOR = "coldwild_wheat_field";
  /// <summary>
  /// The wheat farm identificator.
  /// </summary>

	public const string WHEAT_FARM_IDENTIFICATOR = "coldwild_wheat_farm";
  /// <summary>
  /// The windmill identificator.
  /// </summary>

	public const string WINDMILL_IDENTIFICATOR = "coldwild_windmill";
  /// <summary>
  /// The bank identificator.
  /// </summary>

	public const string BANK_IDENTIFICATOR = "coldwild_bank";
  /// <summary>
  /// The lighthouse identificator.
  /// </summary>

	public const string LIGHTHOUSE_IDENTIFICATOR = "coldwild_lighthouse";
  /// <summary>
  /// The carrot identificator.
  /// </summary>

	public const string CARROT_IDENTIFICATOR = "coldwild_carrot";
  /// <summary>
  /// The giant hand identificator.
  /// </summary>

	public const string GIANT_HAND_IDENTIFICATOR = "coldwild_hands";
  /// <summary>
  /// The special workshop identificator.
  /// </summary>

	public const string SPECIAL_WORKSHOP_IDENTIFICATOR = "coldwild_special_workshop";
  /// <summary>
  /// The trade hub statue identificator.
  /// </summary>

	public const string TRADE_HUB_STATUE_IDENTIFICATOR = "coldwild_hub_statue";
  /// <summary>
  /// The caravan office identificator.
  /// </summary>

	public const string CARAVAN_OFFICE_IDENTIFICATOR = "coldwild_caravan_office";
  /// <summary>
  /// The spice field identificator.
  /// </summary>

	public const string SPICE_FIELD_IDENTIFICATOR = "coldwild_spice_isle";
  /// <summary>
  /// The spice gatherer identificator.
  /// </summary>

	public const string SPICE_GATHERER_IDENTIFICATOR = "coldwild_spice_gatherer";
  /// <summary>
  /// The tea field identificator.
  /// </summary>

	public const string TEA_FIELD_IDENTIFICATOR = "coldwild_tea_isle";
  /// <summary>
  /// The tea gatherer identificator.
  /// </summary>

	public const string TEA_GATHERER_IDENTIFICATOR = "coldwild_tea_gatherer";
  /// <summary>
  /// The mansion identificator.
  /// </summary>

	public const string MANSION_IDENTIFICATOR = "coldwild_mansion";
  /// <summary>
  /// The wisemen identificator.
  /// </summary>

	public const string WISEMEN_IDENTIFICATOR = "coldwild_wisemen";
  /// <summary>
  /// The ora workshop identificator.
  /// </summary>

	public const string ORA_WORKSHOP_IDENTIFICATOR = "coldwild_ora_workshop";
  /// <summary>
  /// The griette statue explorer identificator.
  /// </summary>

	public const string GRIETTE_STATUE_EXPLORER_IDENTIFICATOR = "coldwild_griette_explorer";
  /// <summary>
  /// The griette statue merchant identificator.
  /// </summary>

	public const string GRIETTE_STATUE_MERCHANT_IDENTIFICATOR = "coldwild_griette_merchant";
  /// <summary>
  /// The griette statue builder identificator.
  /// </summary>

	public const string GRIETTE_STATUE_BUILDER_IDENTIFICATOR = "coldwild_griette_builder";
  /// <summary>
  /// The griette statue musician identificator.
  /// </summary>

	public const string GRIETTE_STATUE_MUSICIAN_IDENTIFICATOR = "coldwild_griette_musician";
  /// <summary>
  /// The shipwreck identificator.
  /// </summary>

	public const string SHIPWRECK_IDENTIFICATOR = "coldwild_shipwreck";
  /// <summary>
  /// The water tower identificator.
  /// </summary>

	public const string WATER_TOWER_IDENTIFICATOR = "coldwild_watertower";
  /// <summary>
  /// The botanical garden identificator.
  /// </summary>

	public const string BOTANICAL_GARDEN_IDENTIFICATOR = "coldwild_botanical";

	/// <summary>
	/// Callers give this value its meaning; it is stored among the int values that make up a tile's
	/// state.
	/// </summary>
	public const int GATHERING_HAPPENED_FLAG = 111;

  /// <summary>
  /// Initializes a new instance of the <see cref="IslandTileStruct"/> class.
  /// </summary>
  /// <param name="_buildingType">The building type.</param>
  /// <param name="_buildingLevel">The building level.</param>
  /// <param name="_islandId">The island identifier.</param>
  /// <param name="_peopleToOperate">The people to operate.</param>
  public IslandTileStruct(string _buildingType, int _buildingLevel, int _islandId, int _peopleToOperate = 0) {
		// tileId and biome are not set here and keep their default of 0 until assigned or loaded.
		buildingType = _buildingType;
		buildingLevel = _buildingLevel;
    peopleToOperate = _peopleToOperate;
		peopleAssigned = 0;
		buildingFlags = new List<int>();
    islandId = _islandId;
	}

  /// <summary>
  /// Initializes a new instance of the <see cref="IslandTileStruct"/> class.
  /// </summary>
	public IslandTileStruct() {
	}

  /// <summary>
  /// Load the specified reader and saveVer.
  /// </summary>
  /// <param name="reader">Reader.</param>
  /// <param name="saveVer">Save ver.</param>
  public virtual void Load(BinaryReader reader, int saveVer) {
		// Load must read fields in exactly the order Save writes them: type, level, biome, people
		// to operate, people assigned, flag count, flags, island id, tile id. If one read is out
		// of order, every later field is misread.
		buildingType = reader.ReadString();
    // In saves older than version 11, a tile stored with the mansion identifier is read back as a
    // gem mine.
    if (saveVer < 11 && buildingType == IslandTileStruct.MANSION_IDENTIFICATOR) {
      buildingType = IslandTileStruct.GEM_MINE_IDENTIFICATOR;
    }
		buildingLevel = reader.ReadInt32();

    // Saves older than version 9 have no biome field, so nothing is read for it and biome is 0.
    // Reading it anyway would shift all later fields by four bytes.
    if(saveVer < 9) {
      biome = 0;
    } else {
      biome = reader.ReadInt32();
    }
    
    peopleToOperate = reader.ReadInt32();
    peopleAssigned = reader.ReadInt32();
		
		// With a count of zero or less, the loop never runs and the tile gets an empty flag list.
		int count = reader.ReadInt32();
		
		// A new list replaces any existing one, so loading the same instance twice does not pile
		// up flags.
		buildingFlags = new List<int>();
		for (int i = 0; i < count; i++) {
			buildingFlags.Add(reader.ReadInt32());
		}

    // The ids come last in the stream, after the flags.
    islandId = reader.ReadInt32();
    tileId = reader.ReadInt32();
	}

  /// <summary>
  /// Save the specified writer.
  /// </summary>
  /// <param name="writer">Writer.</param>
  public virtual void Save(BinaryWriter writer) {
		// Save always writes the newest layout, including biome, so data saved here loads with any
		// saveVer of 9 or more. buildingType must not be null, because BinaryWriter cannot write a
		// null string.
		writer.Write(buildingType);
		writer.Write(buildingLevel);
    writer.Write(biome);
    writer.Write(peopleToOperate);
    writer.Write(peopleAssigned);
		
		// The count goes before the values so Load knows how many ints to read.
		writer.Write(buildingFlags.Count);
		for (int i = 0; i < buildingFlags.Count; i++) {
			writer.Write(buildingFlags[i]);
		}

    writer.Write(islandId);
    writer.Write(tileId);
	}

  /// <summary>
  /// Handles a new day.
  /// </summary>
  /// <param name="dayNum">Day number.</param>
	public virtual void NewDay(int dayNum) {

	}

  /// <summary>
  /// Handles a new month.
  /// </summary>
  /// <param name="monthNum">Month number.</param>
	public virtual void NewMonth(int monthNum) {

	}

  /// <summary>
  /// Gets the goods produced.
  /// </summary>
  /// <returns>The goods produced.</returns>
  public virtual ResourceCostHint.ResourceCostRecord[] getGoodsProduced() {
    // The base tile reports no goods with null, not an empty array, so callers must check for
    // null.
    return null;
  }

  /// <summary>
  /// Craft resource.
  /// </summary>
  /// <param name="key">Key.</param>
  /// <param name="amount">Amount.</param>
  /// <param name="targetContainer">Target container.</param>
  /// <param name="extraAmount">Extra amount.</param>
  public void CraftResource(string key, int amount, ResourceContainer targetContainer, int extraAmount = 0) {
    // An unknown recipe key does nothing: no craft and no message.
    if (MerchantCraftingRecipes.CRAFTING_ITEMS.ContainsKey(key)) {

      ItemCraft.CraftResultRecord result = ItemCraft.CraftItem(MerchantCraftingRecipes.CRAFTING_ITEMS[key], amount, targetContainer, ResourceLoader.activeLoader, extraAmount);

      // Only a full or partial craft sends messages. Both failure statuses send nothing.
      if (result.craftStatus == ItemCraft.CRAFT_STATUS.FULLY_DONE || result.craftStatus == ItemCraft.CRAFT_STATUS.PARTIALLY_DONE) {
        for (int i = 0; i < result.producedItems.Count; i++) {
          // CraftItem has already put these items into targetContainer, so the message is sent
          // with addToStorage false and listeners do not store them a second time.
          ProduceResource(result.producedItems[i].key, result.producedItems[i].amount, false);
        }
      }
    }
  }

  /// <summary>
  /// Gets the recipe output.
  /// </summary>
  /// <returns>The recipe output.</returns>
  /// <param name="recipeKey">Recipe key.</param>
  /// <param name="lookingForOutput">Looking for output.</param>
  public static int GetRecipeOutput(string recipeKey, string lookingForOutput = "") {
    // Returns how much one craft of the recipe yields, or 0 if the recipe or the output is not
    // found. With no output named, it looks for the result that shares the recipe's own key.
    // Example: if that result has amount 3, the call returns 3.
    if (MerchantCraftingRecipes.CRAFTING_ITEMS.ContainsKey(recipeKey)) {
      foreach (ResourceContainer.StoredItem result in MerchantCraftingRecipes.CRAFTING_ITEMS[recipeKey].results) {
        if (result.key == lookingForOutput || (lookingForOutput == string.Empty && recipeKey == result.key)) {
          return result.amount;
        }
      }
    }

    return 0;
  }

  /// <summary>
  /// Sends the map message.
  /// </summary>
  /// <param name="msg">Message.</param>
  public void SendMapMessage(string msg) {
    // A map message carries the island, the tile and a free string, but no amount.
    ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage(MAP_ISLAND_MESSAGE);
    message.data.Add(RESOURCE_PRODUCED_WHERE_ISLAND_KEY, islandId);
    message.data.Add(RESOURCE_PRODUCED_WHERE_TILE_KEY, tileId);
    message.data.Add(MESSAGE_STRING_KEY, msg);

    // All tile messages go out on ISLAND_CHANNEL and are told apart by message name.
    SingletonTemplate<ObserverEngine>.instance.SendGameMessage(ISLAND_CHANNEL, message);
  }

	/// <summary>
	/// Take and create resource.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="amount">Amount.</param>
	/// <param name="addToStorage">Whether to add to storage.</param>
  public void ProduceResource(string key, int amount, bool addToStorage = true) {
    ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage(RESOURCE_PRODUCED_MESSAGE);
    message.data.Add(RESOURCE_NAME_KEY, key);
    message.data.Add(RESOURCE_AMOUNT_KEY, amount);
    message.data.Add(RESOURCE_PRODUCED_WHERE_ISLAND_KEY, islandId);
    message.data.Add(RESOURCE_PRODUCED_WHERE_TILE_KEY, tileId);
    message.data.Add(RESOURCE_ADD_TO_STORAGE_KEY, addToStorage);

    SingletonTemplate<ObserverEngine>.instance.SendGameMessage(ISLAND_CHANNEL, message);
  }

	/// <summary>
	/// Makes the money.
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void MakeMoney(int amount, bool addToBalance = false) {
    // Money reuses the resource amount and add-to-storage keys for the sum and addToBalance.
    // Unlike ProduceResource, the flag is false by default.
    ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage(MONEY_MADE_MESSAGE);
    message.data.Add(RESOURCE_AMOUNT_KEY, amount);
    message.data.Add(RESOURCE_PRODUCED_WHERE_ISLAND_KEY, islandId);
    message.data.Add(RESOURCE_PRODUCED_WHERE_TILE_KEY, tileId);
    message.data.Add(RESOURCE_ADD_TO_STORAGE_KEY, addToBalance);

    SingletonTemplate<ObserverEngine>.instance.SendGameMessage(ISLAND_CHANNEL, message);
  }

  /// <summary>
  /// Upgrade this tile.
  /// </summary>
  public virtual void Upgrade() {
		// No upper bound on the level is enforced here.
		buildingLevel++;
  }

  /// <summary>
  /// Gets the faction key.
  /// </summary>
  /// <returns>The faction key.</returns>
  public virtual string getFactionKey() {
		// Each biome's trade guild has its own faction key, so a guild with biome 2 gives
		// "coldwild_tradeguild_2". Every type other than the guild and the ship shop returns an
		// empty string.
		if (buildingType == GUILD_IDENTIFICATOR) {
      return "coldwild_tradeguild_" + biome;
    } else if (buildingType == SHIP_SHOP_IDENTIFICATOR) {
			return SHIP_SHOP_IDENTIFICATOR;
		}

		return string.Empty;
	}

  /// <summary>
  /// Gets the needed people amount.
  /// </summary>
  /// <returns>The needed people amount.</returns>
  public int getNeededPeopleAmount() {
    // The result goes negative when the tile is overstaffed: 3 needed and 5 assigned gives -2.
    return peopleToOperate - peopleAssigned;
  }

  /// <summary>
  /// Determines whether this instance can operate.
  /// </summary>
  /// <returns><c>true</c> if this instance can operate; otherwise, <c>false</c>.</returns>
  public bool canOperate() {
    // The check is <= 0, so overstaffing still counts as operating, and a tile needing 0 people
    // always operates.
    return getNeededPeopleAmount() <= 0;
  }

  /// <summary>
  /// Returns a production multiplier for this tile's island in the current map.
  /// </summary>
  public float getWaterBonus() {
    // Find a water tower on island
    WaterTowerTileStruct wts = Profile.getInstance().activeSession.currentMap.islands[islandId].GetFirstTileWithType(WATER_TOWER_IDENTIFICATOR, false) as WaterTowerTileStruct;

    // Only the first water tower found counts. If none is found, or the tile found is not a
    // WaterTowerTileStruct, the cast gives null and the multiplier is a neutral 1.
    if(wts != null) {
      return wts.getBonus();
    }

    return 1.0f;
  }
}
