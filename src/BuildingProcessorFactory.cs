/// <summary>
/// Turns a building key into the objects that represent it. GetTileProcessor picks the processor
/// class that supplies a tile's interaction options, and CreateTileStruct builds the tile data
/// object for a key and island id. Both compare the key exactly and case-sensitively against fixed
/// case labels. For unknown keys GetTileProcessor returns null, but CreateTileStruct falls back to
/// a plain IslandTileStruct. CreateTileStruct lists fewer keys than GetTileProcessor, so many
/// processors receive plain IslandTileStruct tiles.
/// </summary>
public static class BuildingProcessorFactory {

	// serves the building interactin menu, which only knows about the island tile struct atm
	public static BuildingProcessor.BuildingInteractor GetTileProcessor(IslandTileStruct islandTile){
        // The key is islandTile.buildingType, and each case returns a new processor bound to this
        // tile, so every call yields a fresh instance.
        switch (islandTile.buildingType){
            case "coldwild_tradeguild":
                return new TradeGuildProcessor(islandTile);
            case "coldwild_market":
                return new MarketProcessor(islandTile);
            case "coldwild_forest":
                return new ForestProcessor(islandTile);
            case "coldwild_lumbermill":
                return new LumbermillProcessor (islandTile);
            case "coldwild_tradepost":
                return new TradePostProcessor(islandTile);
            case "coldwild_wisemen":
                return new WisemenProcessor (islandTile);
            case "coldwild_giants":
                return new GiantProcessor (islandTile);
            case "coldwild_house":
                return new HouseProcessor (islandTile);
            case "coldwild_fueldepot":
                return new FuelDepotProcessor (islandTile);
            case "coldwild_storage":
                return new StorageProcessor (islandTile);
            // coldwild_apples maps to AppleGardenProcessor, while coldwild_apple_garden further
            // down maps to AppleGathererProcessor; only the key decides which class is used.
            case "coldwild_apples":
                return new AppleGardenProcessor (islandTile);
            case "coldwild_gems":
                return new GemMineProcessor (islandTile);
            case "coldwild_stone":
                return new StoneMineProcessor (islandTile);
            // coldwild_caravan_office is served by CompanyOfficeProcessor here and gets a
            // ShippingOfficeTileStruct in CreateTileStruct.
            case "coldwild_caravan_office":
                return new CompanyOfficeProcessor(islandTile);
			case "coldwild_shipshop":
				return new ShipShopProcessor(islandTile);
			case "coldwild_lake_island":
				return new LakeIslandProcessor(islandTile);
			case "coldwild_iron":
				return new IronMineProcessor(islandTile);
			case "coldwild_ship_workshop":
				return new ShipWorkshopProcessor(islandTile);
			case "coldwild_shipwreck":
				return new ShipWreckProcessor(islandTile);
			case "coldwild_hugefish":
				return new HugeFishProcessor(islandTile);
			case "coldwild_gem_quarry":
				return new GemQuarryProcessor(islandTile);
			case "coldwild_iron_quarry":
                return new IronQuarryProcessor(islandTile);
			case "coldwild_stone_quarry":
				return new StoneQuarryProcessor(islandTile);
			case "coldwild_apple_garden":
                return new AppleGathererProcessor(islandTile);
            case "coldwild_wheat_farm":
				return new WheatFarmProcessor(islandTile);
			case "coldwild_spice_gatherer":
                return new SpiceGathererProcessor(islandTile);
			case "coldwild_tea_gatherer":
				return new TeaGathererProcessor(islandTile);
			case "coldwild_windmill":
				return new WindmillProcessor(islandTile);
			// coldwild_sand_digging goes to SandMineProcessor, while the separate key
			// coldwild_sandpit goes to SandIslandProcessor.
			case "coldwild_sand_digging":
				return new SandMineProcessor(islandTile);
			case "coldwild_sandpit":
				return new SandIslandProcessor(islandTile);
			case "coldwild_tea_isle":
				return new TeaFieldProcessor(islandTile);
			case "coldwild_spice_isle":
				return new SpiceFieldProcessor(islandTile);
			case "coldwild_wheat_field":
				return new WheatFieldProcessor(islandTile);
			case "coldwild_alchemist":
				return new AlchemistProcessor(islandTile);
			case "coldwild_oven":
				return new OvenProcessor (islandTile);
			case "coldwild_forge":
				return new ForgeProcessor (islandTile);
			case "coldwild_lumberjack":
				return new LumberjackProcessor (islandTile);
			case "coldwild_bank":
				return new BankProcessor (islandTile);
			case "coldwild_tool_workshop":
				return new ToolWorkshopProcessor (islandTile);
			case "coldwild_lighthouse":
				return new LighthouseProcessor (islandTile);
			case "coldwild_carrot":
				return new CarrotProcessor (islandTile);
			case "coldwild_hands":
				return new GiantHandProcessor (islandTile);
			case "coldwild_special_workshop":
				return new SpecialShipWorkshopProcessor (islandTile);
			case "coldwild_botanical":
				return new BotanicalGardenProcessor (islandTile);
			// The hub statue key and the four griette keys are stacked labels that share one
			// HubStatueProcessor.
			case "coldwild_hub_statue":
			case "coldwild_griette_explorer":
			case "coldwild_griette_merchant":
			case "coldwild_griette_builder":
			case "coldwild_griette_musician":
                return new HubStatueProcessor (islandTile);
			case "coldwild_inn":
				return new InnProcessor (islandTile);
			case "coldwild_mansion":
				return new MansionProcessor (islandTile);
            case "coldwild_postoffice":
				return new PostOfficeProcessor(islandTile);
			case "coldwild_ora_workshop":
                return new OraWorkshopProcessor(islandTile);
			case "coldwild_watertower":
				return new WaterTowerProcessor(islandTile);

            default:
				// Unknown keys yield null, so callers must check the result before calling
				// interface methods on it.
				return null;
        }
	}

	/// <summary>
	/// Special treatment for grouchy islands who have special buildings
	/// </summary>
	public static IslandTileStruct CreateTileStruct(string tileName, int v, int islandId)
	{
		// Matches tileName against the same key strings used by GetTileProcessor and
		// POSSIBLE_BUILDINGS; the return type is IslandTileStruct, so every class listed must be
		// assignable to it.
		switch (tileName) {
		case "coldwild_storage":
			return new StorageTileStruct(tileName,0, islandId);
		case "coldwild_windmill":
			return new WindmillTileStruct (tileName, 0, islandId);
		case "coldwild_wheat_farm":
			return new WheatFarmTileStruct (tileName, 0, islandId);
		case "coldwild_tea_gatherer":
			return new TeaGathererTileStruct (tileName, 0, islandId);
		case "coldwild_spice_gatherer":
			return new SpiceGathererTileStruct (tileName, 0, islandId);
		case "coldwild_lumbermill":
			return new LumberMillTileStruct (tileName, 0, islandId);
		case "coldwild_lumberjack":
			return new LumberjackTileStruct(tileName, 0, islandId);
		case "coldwild_gem_quarry":
			return new GemQuarryTileStruct (tileName,0, islandId);
		case "coldwild_stone_quarry":
			return new StoneQuarryTileStruct (tileName,0, islandId);
		case "coldwild_iron_quarry":
			return new IronQuarryTileStruct (tileName,0, islandId);
		case "coldwild_oven":
			return new OvenTileStruct(tileName, 0, islandId);
		case "coldwild_forge":
			return new ForgeTileStruct(tileName, 0, islandId);
		case "coldwild_apple_garden":
			return new AppleGathererTileStruct (tileName,0, islandId);
		case "coldwild_fueldepot":
			// Apart from the fallback, the fuel depot is the only case that passes a fourth
			// argument, here the byte 1.
			return new FuelDepotTileStruct (tileName,0, islandId, (byte)(1));
		case "coldwild_sand_digging":
			return new SandMineTileStruct(tileName,0, islandId);
		case "coldwild_bank":
			return new BankTileStruct (tileName, 0, islandId);
		case "coldwild_tool_workshop":
			return new ToolWorkshopTileStruct (tileName, 0, islandId);
		case "coldwild_alchemist":
			return new AlchemistTileStruct(tileName, 0, islandId);
		case "coldwild_caravan_office":
			return new ShippingOfficeTileStruct (tileName, 0, islandId);
		case "coldwild_carrot":
			return new CarrotTileStruct(tileName,0, islandId);
		case "coldwild_inn":
			return new InnTileStruct(tileName, 0, islandId);
		case "coldwild_ora_workshop":
			return new OrasWorkshopTileStruct(tileName, 0, islandId);
		case "coldwild_watertower":
			return new WaterTowerTileStruct(tileName, 0, islandId);
		default:
			// Any key not listed, including keys that have a processor but no special data class,
			// gets a plain IslandTileStruct with 0 as its fourth argument.
			return new IslandTileStruct (tileName, 0, islandId, 0);
		}
	}
}
