/*
 * Builds quests from the active session's map and defines the quest classes that hold them. Each
 * static Generate method finds islands by building type, picks targets and rewards, and wraps an
 * ordered array of steps in a MultiLayerQuest; several return null when no island fits. A
 * MultiLayerQuest moves through its steps with currentStep. CanComplete checks the current step,
 * CompleteStep runs that step's Complete and advances, and Complete finally sends a
 * quest-completed message through ObserverEngine. Save and Load share one fixed field order, each
 * step's type is written ahead of the step so Load can rebuild the right subclass, and
 * save-version checks fill defaults for older data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// This class procedurally generates quests. For example, deliver a certain amount of an item to a certain building.
/// All values are arbitrary
/// </summary>
public class QuestGenerator
{

    /// <summary>
    /// Reward tier read only by GenerateFetchQuest, where it picks the price multiplier, the
    /// experience per unit and the ticket count.
    /// </summary>
    public enum COMPLEXITY
    {
        BASIC,
        MEDIUM,
        ADVANCED
    }

    /// <summary>
    /// Quest.Save writes this value as an int and Load casts it back, so reordering or inserting
    /// members changes the meaning of values already saved.
    /// </summary>
    public enum QUEST_TYPE
    {
        NONE,
        TRAVEL,
        FETCH,
        MULTILAYER
    };

    public const string QUEST_CHANNEL = "";
    public const string QUEST_ACCEPTED_KEY = "QUEST_ACCEPTED";

    //note, completed means all quests will add this message.
    public const string QUEST_COMPLETED_KEY = "QUEST_COMPLETED";
    /// <summary>
    /// INTERMEDIATE_STEP.Complete sends a message with this key and puts the completed step object
    /// at data index 0.
    /// </summary>
    public const string QUEST_PART_COMPLETED_KEY = "QUEST_PART_COMPLETED";

    public const string QUEST_BUILDING_BUILT = "BUILDING_BUILT_KEY";
    public const string QUEST_ISLAND_PURCHASED = "ISLAND_PURCHASED_KEY";
    public const string QUEST_MAILBOX_BUILT = "MAILBOX_BUILT_KEY";

    public const int QUEST_POINTER_DATA_KEY = 0;

    /// <summary>
    /// Adds one mailbox step for each of the values 1, 2 and 3 for which getIslandsWithBuilding
    /// finds at least one trade guild island, then a final report-back visit. If no value matches,
    /// the quest has only the report-back step.
    /// </summary>
    internal static Quest GenerateMailboxQuest(int fromIsland, int fromTile)
    {
        var gamesSession = Profile.getInstance().activeSession;

        var preSteps = new List<MultiLayerQuest.INTERMEDIATE_STEP>();
        List<IslandMapStruct> validIslands;
        // The same number goes both to the island query and to the step's targetBiome, which the
        // step's IsTarget later compares with the island's first tile biome.
        validIslands = gamesSession.currentMap.getIslandsWithBuilding("coldwild_tradeguild", 1);
        if (validIslands.Count > 0)
        {
            // The required count is capped at two. Five matching islands give a target of 2, and
            // one matching island gives 1.
            preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING("mailbox_redcloud", 1, Mathf.Min(validIslands.Count, 2)));
        }
        validIslands = gamesSession.currentMap.getIslandsWithBuilding("coldwild_tradeguild", 2);
        if (validIslands.Count > 0)
        {
            preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING("mailbox_sunfall", 2, Mathf.Min(validIslands.Count, 2)));
        }
        validIslands = gamesSession.currentMap.getIslandsWithBuilding("coldwild_tradeguild", 3);
        if (validIslands.Count > 0)
        {
            preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING("mailbox_azure", 3, Mathf.Min(validIslands.Count, 2)));
        }

        // The last step sends the player back to the giver's own island and tile as a VISIT.
        preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP("report_back", fromIsland, fromTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "uncle", "mailboxes_done"));

        // Origin and target are both the giver's tile. Once every step is done, GetTargetIslandId
        // and GetTargetTileId fall back to that tile.
        return new MultiLayerQuest("quest_13_name_menu", fromIsland, fromTile, fromIsland, fromTile, 4000, 500, 5, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, preSteps.ToArray(), "mbx");

    }

    /// <summary>
    /// Builds a one-step visit quest whose gold reward grows with the map distance between the two
    /// islands.
    /// </summary>
    public static Quest GenerateLetterQuest(int fromIsland, int fromTile, int targetIsland, int targetTile)
    {
        var gameMap = Profile.getInstance().activeSession.currentMap;
        // The map distance is divided by 8 and rounded, with a floor of 100. A distance of 1200
        // gives 150, and a distance of 400 gives 50, which is raised to 100.
        int distanceReward = Mathf.Max(100, (int)Mathf.Round(Vector2.Distance(gameMap.islands[fromIsland].mapPos, (gameMap.islands[targetIsland].mapPos)) / 8.0f));


        // The quest-level target and the single step both point at the target island and tile. No
        // special index is set.
        return new MultiLayerQuest("letter_delivery_quest_name", fromIsland, fromTile, targetIsland, targetTile, distanceReward, 60, 1, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT,
            new MultiLayerQuest.INTERMEDIATE_STEP[] {
                new MultiLayerQuest.INTERMEDIATE_STEP("letter_delivery_quest_text", targetIsland, targetTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, string.Empty, string.Empty),
            }, string.Empty);
    }

    /// <summary>
    /// Each of the three statue lists must hold at least one island, because element 0 is read
    /// without a count check. The first island found for each statue is used.
    /// </summary>
    public static Quest GenerateIanQuest(int fromIsland, int fromTile, GameSession session)
    {
        var exIslands= session.currentMap.getIslandsWithBuilding("coldwild_griette_explorer", -1);
        var merchIslands= session.currentMap.getIslandsWithBuilding("coldwild_griette_merchant", -1);
        var buildIslands= session.currentMap.getIslandsWithBuilding("coldwild_griette_builder", -1);

        var gameMap = session.currentMap;
        // The passenger visits the three statue tiles in a fixed order, then is returned to the
        // giver's tile.
        return new MultiLayerQuest("quest_11_name", fromIsland, fromTile, fromIsland, fromTile, 600, 50, 1, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
            new MultiLayerQuest.INTERMEDIATE_STEP[] {
                new MultiLayerQuest.INTERMEDIATE_STEP("statue_visit_quest_step", exIslands[0].islandId, exIslands[0].GetFirstTileWithType("coldwild_griette_explorer").tileId, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS, string.Empty, string.Empty),
                new MultiLayerQuest.INTERMEDIATE_STEP("merchant_statue_visit_quest_step", merchIslands[0].islandId, merchIslands[0].GetFirstTileWithType("coldwild_griette_merchant").tileId, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS, string.Empty, string.Empty),
                new MultiLayerQuest.INTERMEDIATE_STEP("builder_statue_visit_quest_step", buildIslands[0].islandId, buildIslands[0].GetFirstTileWithType("coldwild_griette_builder").tileId, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS, string.Empty, string.Empty),
                new MultiLayerQuest.INTERMEDIATE_STEP("multilayer_tourist_return_to", gameMap.islands[fromIsland].islandId, fromTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, string.Empty, string.Empty),
            }, "ian");
    }

    /// <summary>
    /// Picks one of three visit quests with equal chance. The integer Random.Range excludes its
    /// upper bound, so only 0, 1 and 2 occur. If the chosen generator finds no island, its null is
    /// returned as is and no other kind is tried.
    /// </summary>
    public static Quest GenerateTravelQuest(int fromIsland, int fromTile, GameSession session)
    {
        var gameMap = Profile.getInstance().activeSession.currentMap;
        int attempt = Random.Range(0, 3);
        switch (attempt)
        {
            case 0:
                return GenerateHandVisitQuest(fromIsland, fromTile, session);
            case 1:
                return GenerateStatueVisitQuest(fromIsland, fromTile, session);
            default:
                return GenerateCarrotVisitQuest(fromIsland, fromTile, session);
        }
    }

    /// <summary>
    /// Builds a take-passenger round trip to the first island with a carrot building, or returns
    /// null when there is none.
    /// </summary>
    public static Quest GenerateCarrotVisitQuest(int fromIsland, int fromTile, GameSession session)
    {
        var validIslands = session.currentMap.getIslandsWithBuilding("coldwild_carrot", -1);

        if (validIslands.Count > 0)
        {
            GameMap gameMap = session.currentMap;
            // The reward is the distance divided by 4 and rounded, with no floor. A distance of
            // 300 gives 75, and a distance of 1 gives 0.
            int distanceReward = (int)Mathf.Round(Vector2.Distance(gameMap.islands[fromIsland].mapPos, (validIslands[0].mapPos)) / 4.0f);
            return new MultiLayerQuest("carrot_visit_quest_name", fromIsland, fromTile, fromIsland, fromTile, distanceReward, 100, 1, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
            new MultiLayerQuest.INTERMEDIATE_STEP[] {
                new MultiLayerQuest.INTERMEDIATE_STEP("visit_carrot_quest_step", validIslands[0].islandId, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "carrot", "carrot_traveller_visit"),
                new MultiLayerQuest.INTERMEDIATE_STEP("multilayer_tourist_return_to", gameMap.islands[fromIsland].islandId, fromTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, string.Empty, string.Empty),
            }
            , string.Empty);
        }

        return null;
    }

    /// <summary>
    /// At least one wisemen island must exist, because element 0 is read without a count check.
    /// </summary>
    public static Quest GenerateAshMedicineQuest(int fromIsland, int fromTile, GameSession session)
    {
        var validIslands = session.currentMap.getIslandsWithBuilding("coldwild_wisemen", -1);
        var preSteps = new List<MultiLayerQuest.INTERMEDIATE_STEP>();
        // The visit step is added only while that island is unvisited, so the quest has one or two
        // steps depending on exploration.
        if (!validIslands[0].visited)
        {
            preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP("visit_island_generic", validIslands[0].islandId, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "wiseman", "you_can_see_us_anytime"));
        }

        // The container is made with capacity 2 and holds 2 medicine. The delivery completes at
        // the giver's own tile.
        var container = new ResourceContainer(2);
        container.Add("res_medicine", 2, ResourceLoader.GetMaxStackSize("res_medicine"));
        preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_RESOUCE_DELIVERY("deliver_medicine_to_ash", fromIsland, fromTile, container, string.Empty, string.Empty));

        return new MultiLayerQuest("quest_4_name_menu", fromIsland, fromTile, fromIsland, fromTile, 750, 125, 1, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RESOURCE_DELIVERY,
            preSteps.ToArray(), "med");
    }

    /// <summary>
    /// Searches for a destination in stages: trade guild islands first, then house islands, then
    /// trade post islands, each under the same query value 3, and finally any City-type island.
    /// </summary>
    public static Quest GenerateYvoOraQuest(int fromIsland, int fromTile, GameSession session)
    {
        // Islands that already match the ship workshop query are skipped at every stage, so the
        // passenger is never sent to one of them.
        var orasCurrLocation = session.currentMap.getIslandsWithBuilding("coldwild_ship_workshop", 3);

        //planetary
        var islands = session.currentMap.getIslandsWithBuilding("coldwild_tradeguild", 3);
        // found stays false until a stage picks an island. Each later stage runs only while it is
        // still false.
        bool found = false;
        IslandMapStruct foundIsland = null;
        for (int i = 0; i < islands.Count; ++i)
        {
            // A candidate is accepted only if it is outside orasCurrLocation and has no shipshop
            // tile. The first such island in list order wins.
            if (!orasCurrLocation.Contains(islands[i]) && !islands[i].HasTile("coldwild_shipshop"))
            {
                foundIsland = islands[i];
                found = true;
                break;
            }
        }

        //ancient vales
        if (!found)
        {
            islands = session.currentMap.getIslandsWithBuilding("coldwild_house", 3);
            for (int i = 0; i < islands.Count; ++i)
            {
                if (!orasCurrLocation.Contains(islands[i]) && !islands[i].HasTile("coldwild_shipshop"))
                {
                    foundIsland = islands[i];
                    found = true;
                    break;
                }
            }
        }
        //polar tundra
        if (!found)
        {
            islands = session.currentMap.getIslandsWithBuilding("coldwild_tradepost", 3);
            for (int i = 0; i < islands.Count; ++i)
            {
                if (!orasCurrLocation.Contains(islands[i]) &&
                    !islands[i].HasTile("coldwild_shipshop"))
                {
                    foundIsland = islands[i];
                    found = true;
                    break;
                }
            }
        }
        //graycity
        if (!found)
        {
            // This last stage scans every map island, not a building query. It takes the first
            // City island that is outside orasCurrLocation and has no ship workshop tile.
            var list = session.currentMap.islands;
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].islandType == IslandMapStruct.IslandType.City) //extra security
                {
                    if (!orasCurrLocation.Contains(list[i]) 
                        && !list[i].HasTile("coldwild_ship_workshop")) 
                    {
                        foundIsland = list[i];
                        break;
                    }
                }
            }
        }


        var preSteps = new List<MultiLayerQuest.INTERMEDIATE_STEP>();
        // foundIsland must be non-null here because its fields are read directly. The island's
        // tile count is passed as the tile id for the quest target and for both steps.
        return new MultiLayerQuest("quest_8_name_menu", fromIsland, fromTile, foundIsland.islandId, foundIsland.tiles.Count, 400, 100, 2, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
            new MultiLayerQuest.INTERMEDIATE_STEP[]
            {
                new MultiLayerQuest.INTERMEDIATE_STEP("deliver_ora", foundIsland.islandId, foundIsland.tiles.Count, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "ora", "ora_are_we_there"),
                new MultiLayerQuest.INTERMEDIATE_STEP_ORA_WORKSHOP(foundIsland.islandId, foundIsland.tiles.Count)
            }, "yv1");
    }

    /// <summary>
    /// Builds a chain that leads the player to own a sandpit island with three buildings, then
    /// deliver bottles. Returns null when no sandpit island exists on the map.
    /// </summary>
    public static Quest GenerateAshIslandBuyQuest(int fromIsland, int fromTile, GameSession session)
    {
        var validIslands = session.currentMap.getIslandsWithBuilding("coldwild_sandpit", -1);
        if (validIslands.Count > 0)
        {
            bool buyIsland = false;
            bool upgradeCrafter = false;
            bool buildForge = false;
            bool buildToolShop = false;
            // Only the first player-owned sandpit island is inspected, because the loop breaks
            // there. If no sandpit island is player-owned, all four flags stay false.
            for (int i = 0; i < validIslands.Count; ++i)
            {
                if (validIslands[i].ownership == IslandMapStruct.Ownership.ByPlayer)
                {
                    buyIsland = true;
                    // Each flag becomes true when that island already has the building, so the
                    // matching step is left out below.
                    upgradeCrafter = validIslands[i].GetFirstTileWithType("coldwild_sand_digging") != null;
                    buildForge = validIslands[i].GetFirstTileWithType("coldwild_forge") != null;
                    buildToolShop = validIslands[i].GetFirstTileWithType("coldwild_tool_workshop") != null;
                    break;
                }
            }

            var preSteps = new List<MultiLayerQuest.INTERMEDIATE_STEP>();

            // Steps are added only for what is missing, in the order purchase, digging, forge,
            // tool shop. For example, an owned island that has only a forge gives three steps:
            // digging, tool shop and delivery.
            if (!buyIsland)
            {
                // The sandpit type travels in the step's charLine slot and is translated into the
                // step text.
                preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_ISLAND_PURCHASE("buy_island_quest_name", "coldwild_sandpit"));
            }

            if (!upgradeCrafter)
            {
                // Building steps use -1 for island and tile, and their charLine slot holds the
                // building key.
                preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_BUILDING_PURCHASE("build_building_quest_step_name", -1, -1, "coldwild_sand_digging"));
            }

            if (!buildForge)
            {
                preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_BUILDING_PURCHASE("build_building_quest_step_name", -1, -1, "coldwild_forge"));
            }

            if (!buildToolShop)
            {
                preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_BUILDING_PURCHASE("build_building_quest_step_name", -1, -1, "coldwild_tool_workshop"));
            }

            // The bottle delivery to the giver is always the last step.
            var container = new ResourceContainer(2);
            container.Add("res_bottle", 10, ResourceLoader.GetMaxStackSize("res_bottle"));
            preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP_RESOUCE_DELIVERY("deliver_resources_to_ash", fromIsland, fromTile, container, "ash", "ash_delivery_thankyou"));

            GameMap gameMap = session.currentMap;
            return new MultiLayerQuest("ash_build_building_quest_name", fromIsland, fromTile, fromIsland, fromTile, 2000, 500, 4, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER,
            preSteps.ToArray(), "sck");
        }

        return null;
    }

    /// <summary>
    /// Builds a round trip that takes a passenger to the explorer statue tile on the first matching
    /// island, or returns null when there is none.
    /// </summary>
    public static Quest GenerateStatueVisitQuest(int fromIsland, int fromTile, GameSession session)
    {
        var validIslands = session.currentMap.getIslandsWithBuilding("coldwild_griette_explorer", -1);
        if (validIslands.Count > 0)
        {
            GameMap gameMap = session.currentMap;
            // Uses the same reward formula as the carrot quest: the distance divided by 4 and
            // rounded, with no floor.
            int distanceReward = (int)Mathf.Round(Vector2.Distance(gameMap.islands[fromIsland].mapPos, (validIslands[0].mapPos)) / 4.0f);
            return new MultiLayerQuest("statue_visit_quest_name", fromIsland, fromTile, fromIsland, fromTile, distanceReward, 100, 1, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
            new MultiLayerQuest.INTERMEDIATE_STEP[] {
                new MultiLayerQuest.INTERMEDIATE_STEP("statue_visit_quest_step", validIslands[0].islandId, validIslands[0].GetFirstTileWithType("coldwild_griette_explorer").tileId, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS, string.Empty, string.Empty),
                new MultiLayerQuest.INTERMEDIATE_STEP("multilayer_tourist_return_to", gameMap.islands[fromIsland].islandId, fromTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, string.Empty, string.Empty),
            }
            , string.Empty);
        }

        return null;
    }

    /// <summary>
    /// Builds a round trip that visits tile 0 of the first island with a hands building, or returns
    /// null when there is none.
    /// </summary>
    public static Quest GenerateHandVisitQuest(int fromIsland, int fromTile, GameSession session)
    {
        var validIslands = session.currentMap.getIslandsWithBuilding("coldwild_hands", -1);

        if (validIslands.Count > 0)
        {
            GameMap gameMap = session.currentMap;
            int distanceReward = (int)Mathf.Round(Vector2.Distance(gameMap.islands[fromIsland].mapPos, (validIslands[0].mapPos)) / 4.0f);
            return new MultiLayerQuest("hand_visit_quest_name", fromIsland, fromTile, fromIsland, fromTile, distanceReward, 100, 1, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
            new MultiLayerQuest.INTERMEDIATE_STEP[] {
                new MultiLayerQuest.INTERMEDIATE_STEP("visit_hands_quest_step", validIslands[0].islandId, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, string.Empty, string.Empty),
                new MultiLayerQuest.INTERMEDIATE_STEP("multilayer_tourist_return_to", gameMap.islands[fromIsland].islandId, fromTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, string.Empty, string.Empty),
            }
            , string.Empty);
        }

        return null;
    }

    /// <summary>
    /// Rewards start at 20 gold and 35 experience per required entry. Each entry then adds a share
    /// based on its base bronze price and its amount, scaled by the complexity tier.
    /// </summary>
    public static Quest GenerateFetchQuest(int fromIsland, int fromTile, int targetIsland, int targetTile, COMPLEXITY complexity, params ResourceContainer.StoredItem[] requiredItems )
    {
        var gameMap = Profile.getInstance().activeSession.currentMap;
        int goldReward = 20 * requiredItems.Length;
        int expReward = 35 * requiredItems.Length;
        int ticketReward = 1;

        // Capacity is twice the entry count. Every entry is added to this container whatever the
        // complexity.
        ResourceContainer container = new ResourceContainer(requiredItems.Length * 2);
        for (int i = 0; i < requiredItems.Length; ++i)
        {
            ResourceLoader.Resource res = ResourceLoader.activeLoader.GetResource(requiredItems[i].key);
            switch (complexity)
            {
                case COMPLEXITY.MEDIUM:
                    // Example for MEDIUM with one entry of price 3 and amount 10: gold = 20 +
                    // RoundToInt(67.5) = 88, experience = 35 + 20 = 55, tickets = 2.
                    goldReward += Mathf.RoundToInt(res.basePriceBronzeCoins * 2.25f * requiredItems[i].amount);
                    expReward += requiredItems[i].amount * 2;
                    // Tickets are set per tier, not added per entry. BASIC keeps the starting
                    // value of 1.
                    ticketReward = 2;
                    break;
                case COMPLEXITY.BASIC:
                    goldReward += res.basePriceBronzeCoins * 2 * requiredItems[i].amount;
                    expReward += requiredItems[i].amount * 1;
                    break;
                case COMPLEXITY.ADVANCED:
                    goldReward += Mathf.RoundToInt(res.basePriceBronzeCoins * 2.5f * requiredItems[i].amount);
                    expReward += requiredItems[i].amount * 3;
                    ticketReward = 3;
                    break;
            }
            container.Add(requiredItems[i].key, requiredItems[i].amount, ResourceLoader.GetMaxStackSize(requiredItems[i].key));
        }

        // Returns a MultiLayerQuest with one resource delivery step at the target tile, not a
        // FetchQuest instance.
        return new MultiLayerQuest("resource_delivery_quest_name", fromIsland, fromTile, targetIsland, targetTile, goldReward, expReward, ticketReward, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT,
            new MultiLayerQuest.INTERMEDIATE_STEP[] {
                new MultiLayerQuest.INTERMEDIATE_STEP_RESOUCE_DELIVERY("resource_delivery_quest_name", targetIsland, targetTile, container, string.Empty, string.Empty),
            }, string.Empty);     
    }

    /// <summary>
    /// Builds a plain visit to tile 0 of the first island with a musician statue. It gives no
    /// tickets and returns null when no such island exists.
    /// </summary>
    public static Quest GenerateLastGrietteQuest(int fromIsland, int fromTile)
    {
        var validIslands = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("coldwild_griette_musician", -1);
        if (validIslands.Count > 0)
        {
            var gameMap = Profile.getInstance().activeSession.currentMap;
            return new MultiLayerQuest("new_island_discovery_quest_name", fromIsland, fromTile, validIslands[0].islandId, 0, 100, 25, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT,
                new MultiLayerQuest.INTERMEDIATE_STEP[] {
                new MultiLayerQuest.INTERMEDIATE_STEP("visit_new_island_step", validIslands[0].islandId, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, string.Empty, string.Empty),
                }, "gr4");
        }

        return null;
    }

    //search for all islands with a shipshop
    //1 of the islands will have it abandoned
    //"travel to the SHIP WRECK to fix it for the purposes of trade :)"
    public static Quest GenerateShipWreckQuest(int fromIsland, int fromTile)
    {
        // Targets the island whose shipshop tile is marked abandoned.
        var validIslands = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("coldwild_shipshop", -1);
        int wreckIsland=0;
        for(int i = 0; i<validIslands.Count;++i)
        {
            // The shipshop tile is cast with as, so a non-vendor tile would give null before
            // abandoned is read.
            var tile = (validIslands[i].GetFirstTileWithType("coldwild_shipshop",true)) as ShipVendorTileStruct;
            // The loop has no break, so the last abandoned island in the list wins. If no shipshop
            // is abandoned, wreckIsland keeps its initial 0.
            if(tile.abandoned)
            {
                wreckIsland = validIslands[i].islandId;
            }
        }

        // The count check comes after the search, so an empty list skips the loop and returns
        // null.
        if (validIslands.Count > 0)
        {
            return new MultiLayerQuest("quest_15_name", fromIsland, fromTile, wreckIsland, 0, 350, 25, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
                new MultiLayerQuest.INTERMEDIATE_STEP[] {
                new MultiLayerQuest.INTERMEDIATE_STEP("transport_people_to", wreckIsland, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, string.Empty, string.Empty),
                }, "swq");
        }

        return null;
    }

    //take the passenger to up to 8 inhabited houses, then to the wisemen, then come back
    public static Quest GenerateIraTalesQuest(int fromIsland, int fromTile)
    {
        var validIslands = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("coldwild_house", -1);
        // Shuffling the list makes the chosen houses and their order random for each generated
        // quest.
        Util.ShuffleList(ref validIslands);
        List<IslandTileStruct> tales = new List<IslandTileStruct>();

        int i = 0;
        // Stops at 8 houses or when the islands run out. Only the first house tile of each island
        // is considered.
        while( tales.Count < 8 && i < validIslands.Count)
        {
            var tile=validIslands[i].GetFirstTileWithType("coldwild_house", true);
            // Abandoned houses are skipped, but i still advances, so that island is not examined
            // again.
            if(!((tile as HouseTileStruct).abandoned))
            {
                tales.Add(tile);
            }
            i++;
        }

        var preSteps = new List<MultiLayerQuest.INTERMEDIATE_STEP>();

        for (i=0;i<tales.Count;++i)
        {
            preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP("visit_island_generic", tales[i].islandId, tales[i].tileId, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS, "ira", "quest_16_intermediate_1"));
        }

        // At least one wisemen island must exist, because element 0 is read without a count check.
        validIslands = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("coldwild_wisemen", -1);

        preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP("visit_island_generic", validIslands[0].islandId, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "ira", "quest_16_intermediate_2"));


        // The final step both returns the passenger and reports back to the giver's tile.
        preSteps.Add(new MultiLayerQuest.INTERMEDIATE_STEP("report_back", fromIsland, fromTile, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "ira", "quest_16_return_menu"));

        return new MultiLayerQuest("quest_16_name_menu", fromIsland, fromTile, fromIsland, fromTile, 1250, 150, 5, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
            preSteps.ToArray(), "ira");
    }

    //base class for quests
    public class Quest
    {
        /// <summary>
        /// Result of CanComplete. MultiLayerQuest uses COMPLETE_CURRENT_STEP for a finished step
        /// that is not the last one.
        /// </summary>
        public enum COMPLETION_STATUS
        {
            NONE,//no conditions are met
            COMPLETE_CURRENT_STEP,// this step is complete
            COMPLETE_FULLY,// no steps left, completed
        };

        /// <summary>
        /// Stores origin, target and rewards. rewards always starts null here.
        /// </summary>
        public Quest(int _islandId, int _islandTileId, int _targetIslandId, int _targetTileId, int _goldReward, int _expReward, int _ticketReward, QUEST_TYPE _qType)
        {
            this.originIslandId = _islandId;
            this.originIslandTile = _islandTileId;
            ticketReward = _ticketReward;

            this.targetIslandId = _targetIslandId;
            this.targetTileId = _targetTileId;
            goldReward = _goldReward;
            expReward = _expReward;
            qType = _qType;
            rewards = null;
        }

        /// <summary>
        /// Used before Load fills the fields from a stream.
        /// </summary>
        public Quest() { }

        public bool wasCompleted() { return isCompleted; }

        public int originIslandId;
        public int originIslandTile;
        public int targetIslandId;
        public int targetTileId;
        public int goldReward;
        public int ticketReward;
        public int expReward;
        public QUEST_TYPE qType;
        public ResourceContainer rewards;

        /// <summary>
        /// Set only by Complete. Save does not write it, so a loaded quest reports false until
        /// Complete runs again.
        /// </summary>
        private bool isCompleted;

        public virtual string GetDescription()
        {
            return string.Empty;
        }

        /// <summary>
        /// Map hints use the full description unless a subclass overrides this.
        /// </summary>
        public virtual string GetMapHintDescription()
        {
            return GetDescription();
        }

        public virtual string GetCharName()
        {
            return string.Empty;
        }

        public virtual string GetCharLine()
        {
            return string.Empty;
        }

        public virtual string GetName()
        {
            return string.Empty;
        }

        public virtual int GetTargetTileId()
        {
            return targetTileId;
        }

        public virtual int GetTargetIslandId()
        {
            return targetIslandId;
        }

        /// <summary>
        /// The base quest has no conditions, so it is always fully completable.
        /// </summary>
        public virtual COMPLETION_STATUS CanComplete(Profile p)
        {
            return COMPLETION_STATUS.COMPLETE_FULLY;
        }

        /// <summary>
        /// The flag is set before the message is sent, so an observer that checks wasCompleted
        /// while handling the message sees true.
        /// </summary>
        public virtual void Complete(Profile p)
        {
            isCompleted = true;
            var msg = new ObserverEngine.ObserverMessage(QUEST_COMPLETED_KEY);
            ObserverEngine.instance.SendGameMessage(string.Empty, msg);
        }

        /// <summary>
        /// Writes eight ints in a fixed order. Load reads them in the same order, and subclasses
        /// append their own data after this base block.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            writer.Write(originIslandId);
            writer.Write(originIslandTile);
            writer.Write(targetIslandId);
            writer.Write(targetTileId);
            writer.Write(goldReward);
            writer.Write(expReward);
            writer.Write(ticketReward);
            writer.Write((int)qType);
        }
         
        public virtual void Load(BinaryReader reader, int loadedSaveVer)
        {
            originIslandId = reader.ReadInt32();
            originIslandTile = reader.ReadInt32();
            targetIslandId = reader.ReadInt32();
            targetTileId = reader.ReadInt32();
            goldReward = reader.ReadInt32();
            expReward = reader.ReadInt32();
            // Older saves have no ticket field, so 1 is used and nothing is read. Reading an int
            // there would shift every later field.
            if (loadedSaveVer < Profile.Version.GUILD_TICKETS)
            {
                ticketReward = 1;
            }
            else
            {
                ticketReward = reader.ReadInt32();
            }
            qType = (QUEST_TYPE)reader.ReadInt32();
            rewards = null;
        }

        /// <summary>
        /// The base quest is a target only on its target island. MultiLayerQuest narrows this to
        /// the current step's island.
        /// </summary>
        public virtual bool IsQuestTarget(int id)
        {
            return targetIslandId == id;
        }
    }

    //A basic quest with one target(for example traveling and delivering a letter)
    public class TravelQuest: Quest
    {
        public TravelQuest()
        {
            
        }

        /// <summary>
        /// Always uses the TRAVEL quest type and logs the new target island and tile.
        /// </summary>
        public TravelQuest(int _islandId, int _islandTileId, int _targetIslandId, int _targetTileId, int _goldReward, int _expReward, int _ticketReward) : base(_islandId, _islandTileId, _targetIslandId, _targetTileId, _goldReward, _expReward, _ticketReward, QUEST_TYPE.TRAVEL)
        {
            Debug.Log("Created travel quest on island:" + targetIslandId + " targeting" + targetTileId);
        }

        /// <summary>
        /// The translated letter text gets the target island's name as its placeholder.
        /// </summary>
        public override string GetDescription()
        {
            var gameMap = Profile.getInstance().activeSession.currentMap;
            return string.Format(TranslationHandler.Translate("letter_delivery_quest_text"), gameMap.islands[targetIslandId].name);
        }

        public override string GetName()
        {
            var gameMap = Profile.getInstance().activeSession.currentMap;
            return string.Format(TranslationHandler.Translate("letter_delivery_quest_name"), gameMap.islands[targetIslandId].name);
        }
    }

    //Deliver a number of different items to an island and required building
    public class FetchQuest: Quest
    {
        /// <summary>
        /// The delivery list, kept as a container so Save can write it and GetDescription can list
        /// it.
        /// </summary>
        public ResourceContainer requiredItems;
        /// <summary>
        /// Per-key totals built from requiredItems by PrepRequirements. CanComplete and Complete
        /// use these totals.
        /// </summary>
        private ResourceCostHint.ResourceCostRecord[] completionCosts;
        public FetchQuest()
        {
            
        }

        public FetchQuest(int _islandId, int _islandTileId, int _targetIslandId, int _targetTileId, int _goldReward, int _expReward, int _ticketReward, ResourceContainer _requiredItems) : base(_islandId, _islandTileId, _targetIslandId, _targetTileId, _goldReward, _expReward, _ticketReward, QUEST_TYPE.FETCH)
        {           
            requiredItems = _requiredItems;
            // Must run after requiredItems is set, because it reads that container to build
            // completionCosts.
            PrepRequirements();
        }

        /// <summary>
        /// The completion message goes out before the items are taken from the session resources
        /// and the ship container.
        /// </summary>
        public override void Complete(Profile p)
        {
            base.Complete(p);
            ResourceCostHint.Purchase(completionCosts, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer);
        }

        /// <summary>
        /// Merges entries by key and skips null or zero-amount entries. For example, wood 5, wood
        /// 3, an empty slot and stone 0 give one record: wood 8.
        /// </summary>
        private void PrepRequirements()
        {
            var list = requiredItems.getRawItems();
            var dict = new Dictionary<string, int>();
            for(int i = 0;i<list.Count; ++i)
            {
                if(list[i] != null && list[i].amount > 0)
                {
                    if(!dict.ContainsKey(list[i].key))
                    {
                        dict[list[i].key] = list[i].amount;
                    }
                    else
                    {
                        dict[list[i].key] += list[i].amount;
                    }
                }
            }

            completionCosts = new ResourceCostHint.ResourceCostRecord[dict.Count];
            int id = 0;
            foreach(var e in dict)
            {
                completionCosts[id++] = new ResourceCostHint.ResourceCostRecord(e.Value, ResourceCostHint.ResourceCostRecord.resType.item, e.Key);
            }

        }

        /// <summary>
        /// Fully complete only when every merged total can be paid from the session resources
        /// together with the ship's main container. Otherwise the result is NONE.
        /// </summary>
        public override COMPLETION_STATUS CanComplete(Profile p)
        {
            if (ResourceCostHint.CanAfford(completionCosts, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer))
                return COMPLETION_STATUS.COMPLETE_FULLY;
            return COMPLETION_STATUS.NONE;
        }

        public override void Load(BinaryReader reader, int loadedSaveVer)
        {
            base.Load(reader, loadedSaveVer);
            // The container is rebuilt from the stream after the base fields. completionCosts is
            // not saved, so it is recomputed here.
            requiredItems = new ResourceContainer(reader, loadedSaveVer);
            PrepRequirements();
        }
         
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            requiredItems.Save(writer);
        }

        /// <summary>
        /// Lists each non-empty entry on its own line as a sprite tag plus its amount, then fills
        /// the translated template with the list, the island name and the translated building type.
        /// </summary>
        public override string GetDescription()
        {
            var gameMap = Profile.getInstance().activeSession.currentMap;
            var list = requiredItems.getRawItems();
            string details = string.Empty;
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null && list[i].amount > 0)
                {
                    details += "\n<sprite name=\"" + list[i].key + "\">x " + list[i].amount;
                }
            }
            // targetTileId must index a tile of the target island, because that tile's building
            // type is read here.
            return string.Format(TranslationHandler.Translate("resource_delivery_quest_text"), details, gameMap.islands[targetIslandId].name, TranslationHandler.Translate(gameMap.islands[targetIslandId].tiles[targetTileId].buildingType));
        }

        public override string GetName()
        {
            var gameMap = Profile.getInstance().activeSession.currentMap;
            return string.Format(TranslationHandler.Translate("resource_delivery_quest_name"), gameMap.islands[targetIslandId].name);
        }
    }
    /// <summary>
    /// A quest with multiple steps between a start island and a target island.
    /// </summary>
    public class MultiLayerQuest : Quest
    {        
        /// <summary>
        /// A single step of a MultiLayerQuest: a target island and tile, a step type and an
        /// optional character name and line. Subclasses add checks, costs or extra saved data.
        /// </summary>
        public class INTERMEDIATE_STEP
        {
            public enum STEP_TYPE
            {
                VISIT,//just visit island like in the letter quest
                TAKE_PASSENGER,//take passenger
                PASSENGER_VISITS,//tourist visits island
                RETURN_PASSENGER,//return passenger
                BUY_ISLAND,//requires new island buy
                BUILD_BUILDING,//requires a new building
                RESOURCE_DELIVERY,//an island with a delivery type
                MAILBOX_BUILDING, // requires mailboxes built
                BUILD_ORA_WORKSHOP,//requires ora workshop
            };

            public string name;
            public int targetTile;
            public int targetIsland;
            public STEP_TYPE stepType;
            public string charName;
            public string charLine;

            public INTERMEDIATE_STEP(string _name, int _targetIsland, int _targetTile, STEP_TYPE sType, string _charName = "", string _charLine = "")
            {
                name = _name;
                targetIsland = _targetIsland;
                targetTile = _targetTile;
                stepType = sType;
                charName = _charName;
                charLine = _charLine;
            }

            /// <summary>
            /// Reads the fields Save writes after the type. The caller has already read the type
            /// int and passes it in as sType.
            /// </summary>
            public INTERMEDIATE_STEP(BinaryReader reader, int loadedSaveVer, STEP_TYPE sType)
            {
                stepType = sType;
                name = reader.ReadString();
                targetIsland = reader.ReadInt32();
                targetTile = reader.ReadInt32();
                charName = reader.ReadString();
                charLine = reader.ReadString();

            }

            /// <summary>
            /// MultiLayerQuest never reads this. The ORA workshop step overrides it to return
            /// false.
            /// </summary>
            public virtual bool CanCompleteAutomatically()
            {
                return true;
            }

            /// <summary>
            /// The type is written first so that MultiLayerQuest.Load can read it and choose the
            /// subclass before the rest is read.
            /// </summary>
            public virtual void Save(BinaryWriter writer)
            {
                writer.Write((int)stepType);
                writer.Write(name);
                writer.Write(targetIsland);
                writer.Write(targetTile);
                writer.Write(charName);
                writer.Write(charLine);                
            }

            /// <summary>
            /// Plain steps have no requirement, so CanComplete reports them as done whenever it is
            /// asked.
            /// </summary>
            public virtual bool canComplete(Profile p)
            {
                return true;
            }

            public virtual string GetDescription(GameMap map)
            {
                return string.Format(TranslationHandler.Translate(name), map.islands[targetIsland].name);
            }

            /// <summary>
            /// Sends the part-completed message with this step as its data. Subclasses call this
            /// before their own effects.
            /// </summary>
            public virtual void Complete(Profile p)
            {
                var msg = new ObserverEngine.ObserverMessage(QUEST_PART_COMPLETED_KEY);
                msg.data[0] = this;
                ObserverEngine.instance.SendGameMessage(string.Empty, msg);
            }

            public virtual string GetName()
            {
                var txt = TranslationHandler.Translate(name);
                // The island name is formatted in only when the translated text has a {0}
                // placeholder.
                if (txt.Contains("{0}"))
                {
                    return string.Format(txt, Profile.getInstance().activeSession.currentMap.islands[targetIsland].name);
                }
                return txt;
            }

            public virtual bool IsTarget(int islandId)
            {
                return targetIsland == islandId;
            }
        }

        /// <summary>
        /// A step that is completed by handing over items. It keeps its container and the merged
        /// cost records, in the same way as FetchQuest.
        /// </summary>
        public class INTERMEDIATE_STEP_RESOUCE_DELIVERY : INTERMEDIATE_STEP
        {
            private ResourceContainer requiredItems;
            private ResourceCostHint.ResourceCostRecord[] completionCosts;

            public INTERMEDIATE_STEP_RESOUCE_DELIVERY(BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, STEP_TYPE.RESOURCE_DELIVERY)
            {
                requiredItems = new ResourceContainer(reader, loadedSaveVer);
                PrepRequirements();
                // A loaded step whose name equals the text key is given the name key instead.
                if (name == "resource_delivery_quest_text")
                    name = "resource_delivery_quest_name";
            }

            public INTERMEDIATE_STEP_RESOUCE_DELIVERY(string _name, int _targetIsland, int _targetTile, ResourceContainer _requiredItems, string _charName = "", string _charLine = "") : base(_name, _targetIsland, _targetTile, STEP_TYPE.RESOURCE_DELIVERY, _charName, _charLine)
            {
                requiredItems = _requiredItems;
                PrepRequirements();               
            }

            public override void Save(BinaryWriter writer)
            {
                base.Save(writer);
                requiredItems.Save(writer);
            }

            /// <summary>
            /// Builds the same sprite-and-amount list as FetchQuest.GetDescription, for this step's
            /// island and tile.
            /// </summary>
            public override string GetDescription(GameMap map)
            {
                var list = requiredItems.getRawItems();
                string details = string.Empty;
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i] != null && list[i].amount > 0)
                    {
                        details += "\n<sprite name=\"" + list[i].key + "\">x " + list[i].amount;
                    }
                }
                return string.Format(TranslationHandler.Translate("resource_delivery_quest_text"), details, map.islands[targetIsland].name, TranslationHandler.Translate(map.islands[targetIsland].tiles[targetTile].buildingType));
            }

            /// <summary>
            /// Merges entries by key and skips null or zero-amount entries, the same as
            /// FetchQuest.PrepRequirements.
            /// </summary>
            private void PrepRequirements()
            {
                var list = requiredItems.getRawItems();
                var dict = new Dictionary<string, int>();
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i] != null && list[i].amount > 0)
                    {
                        if (!dict.ContainsKey(list[i].key))
                        {
                            dict[list[i].key] = list[i].amount;
                        }
                        else
                        {
                            dict[list[i].key] += list[i].amount;
                        }
                    }
                }

                completionCosts = new ResourceCostHint.ResourceCostRecord[dict.Count];
                int id = 0;
                foreach (var e in dict)
                {
                    completionCosts[id++] = new ResourceCostHint.ResourceCostRecord(e.Value, ResourceCostHint.ResourceCostRecord.resType.item, e.Key);
                }

            }

            /// <summary>
            /// Sends the part-completed message, then removes the items.
            /// </summary>
            public override void Complete(Profile p)
            {
                base.Complete(p);
                ResourceCostHint.Purchase(completionCosts, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer);
            }

            public override bool canComplete(Profile p)
            {
                return ResourceCostHint.CanAfford(completionCosts, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
            }
        }

        /// <summary>
        /// A step done by buying an island. Its charLine slot holds the building type that is
        /// translated into the description.
        /// </summary>
        public class INTERMEDIATE_STEP_ISLAND_PURCHASE : INTERMEDIATE_STEP
        {
            public INTERMEDIATE_STEP_ISLAND_PURCHASE(BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, STEP_TYPE.BUY_ISLAND)
            {                
            }

            /// <summary>
            /// The island and tile are -1 because no specific island is targeted.
            /// </summary>
            public INTERMEDIATE_STEP_ISLAND_PURCHASE(string _name, string islandBuildingType) : base(_name, -1, -1, STEP_TYPE.BUY_ISLAND, string.Empty, islandBuildingType)
            {
            }

            public override string GetDescription(GameMap map)
            {
                return string.Format(TranslationHandler.Translate(name), TranslationHandler.Translate(charLine));
            }

            /// <summary>
            /// The name and the description are the same text.
            /// </summary>
            public override string GetName()
            {
                return GetDescription(Profile.getInstance().activeSession.currentMap);
            }
        }

        /// <summary>
        /// A workshop restoration step with a fixed cost shared by every instance.
        /// </summary>
        public class INTERMEDIATE_STEP_ORA_WORKSHOP : INTERMEDIATE_STEP
        {
            /// <summary>
            /// Written after the base fields and read back by the load constructor in that order.
            /// </summary>
            bool restored = false;
            public INTERMEDIATE_STEP_ORA_WORKSHOP(BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, STEP_TYPE.BUILD_ORA_WORKSHOP)
            {
                restored = reader.ReadBoolean();
            }

            public INTERMEDIATE_STEP_ORA_WORKSHOP( int targetIsland, int targetTile) : base("ora_restore_workshop", targetIsland, targetTile, STEP_TYPE.BUILD_ORA_WORKSHOP, string.Empty, string.Empty)
            {
                
            }

            public override void Save(BinaryWriter writer)
            {
                base.Save(writer);
                writer.Write(restored);
            }

            public override bool canComplete(Profile p)
            {
                return ResourceCostHint.CanAfford(COMPLETION_COSTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
            }

            /// <summary>
            /// The only step in the shown code that reports false here.
            /// </summary>
            public override bool CanCompleteAutomatically()
            {
                return false;
            }

            public override void Complete(Profile p)
            {
                base.Complete(p);
                ResourceCostHint.Purchase(COMPLETION_COSTS, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer);
            }

            /// <summary>
            /// A static array, so every workshop step checks and pays the same 20 wood and 8 stone.
            /// </summary>
            public static ResourceCostHint.ResourceCostRecord[] COMPLETION_COSTS = new ResourceCostHint.ResourceCostRecord[]
            {
                new ResourceCostHint.ResourceCostRecord(20, ResourceCostHint.ResourceCostRecord.resType.item, "res_wood"),
                new ResourceCostHint.ResourceCostRecord(8, ResourceCostHint.ResourceCostRecord.resType.item, "res_stone"),
            };
        }

        /// <summary>
        /// A step that tracks mailboxes built on trade guild islands of one biome.
        /// </summary>
        public class INTERMEDIATE_STEP_MAILXBOX_BUILDING : INTERMEDIATE_STEP
        {
            public int mailboxesNeeded;
            public int mailboxesBuilt;
            public int targetBiome;

            /// <summary>
            /// Reads biome, needed and built counts in the same order that Save writes them after
            /// the base fields.
            /// </summary>
            public INTERMEDIATE_STEP_MAILXBOX_BUILDING(BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, STEP_TYPE.MAILBOX_BUILDING)
            {
                targetBiome = reader.ReadInt32();
                mailboxesNeeded = reader.ReadInt32();
                mailboxesBuilt = reader.ReadInt32();
            }

            public INTERMEDIATE_STEP_MAILXBOX_BUILDING(string _name, int _targetBiome, int _mailboxesNeeded) : base(_name, -1, -1, STEP_TYPE.MAILBOX_BUILDING, string.Empty, string.Empty)
            {
                targetBiome = _targetBiome;
                mailboxesNeeded = _mailboxesNeeded;
                mailboxesBuilt = 0;
            }

            public override void Save(BinaryWriter writer)
            {
                base.Save(writer);
                writer.Write(targetBiome);
                writer.Write(mailboxesNeeded);
                writer.Write(mailboxesBuilt);
            }

            public override string GetDescription(GameMap map)
            {
                // The step name is followed by the translated progress text, with the built count
                // as {0} and the needed count as {1}.
                return GetName() + " " + string.Format(TranslationHandler.Translate("mailboxes_installed"), mailboxesBuilt, mailboxesNeeded);
            }

            /// <summary>
            /// An island qualifies when it has a trade guild tile, its first tile's biome equals
            /// targetBiome, and that guild has no mailbox yet. This lets one step target several
            /// islands.
            /// </summary>
            public override bool IsTarget(int islandId)
            {
                var session = Profile.getInstance().activeSession;
                var tile =  session.currentMap.islands[islandId].GetFirstTileWithType("coldwild_tradeguild") as TradeGuildTileStruct;

                return tile != null && (session.currentMap.islands[islandId].tiles[0].biome == targetBiome) && !tile.hasMailbox;
            }
        }

        /// <summary>
        /// A step done by constructing a building. The building key sits in charLine, so
        /// GetCharLine for this step returns that key.
        /// </summary>
        public class INTERMEDIATE_STEP_BUILDING_PURCHASE : INTERMEDIATE_STEP
        {
            public INTERMEDIATE_STEP_BUILDING_PURCHASE(BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, STEP_TYPE.BUILD_BUILDING)
            {               
            }

            public INTERMEDIATE_STEP_BUILDING_PURCHASE(string _name, int _targetIsland, int _targetTile, string buildingName) : base(_name, _targetIsland, _targetTile, STEP_TYPE.BUILD_BUILDING, string.Empty, buildingName)
            {
            }
           
            public override string GetDescription(GameMap map)
            {
                return string.Format(TranslationHandler.Translate(name), TranslationHandler.Translate(charLine));
            }

            public override string GetName()
            {
                return GetDescription(Profile.getInstance().activeSession.currentMap);
            }
        }

        /// <summary>
        /// The step type the generators pass for the quest's start, kept separately from the steps.
        /// </summary>
        public INTERMEDIATE_STEP.STEP_TYPE questStartAnimationType;
        private string name;
        private INTERMEDIATE_STEP[] steps;
        /// <summary>
        /// Index of the step in progress. It equals steps.Length once every step is done, and every
        /// accessor below checks that bound.
        /// </summary>
        public int currentStep;
        /// <summary>
        /// Extra key set by some generators. Save writes it last, and older saves load it as empty.
        /// </summary>
        public string specialIndex;

        public MultiLayerQuest(string _name, int _islandId, int _islandTileId, int _targetIslandId, int _targetTileId, int _goldReward, int _expReward, int _ticketReward, INTERMEDIATE_STEP.STEP_TYPE _questAnim, INTERMEDIATE_STEP[] _steps, string _specialIndex) : base(_islandId, _islandTileId, _targetIslandId, _targetTileId, _goldReward, _expReward, _ticketReward, QUEST_TYPE.MULTILAYER)
        {
            questStartAnimationType = _questAnim;
            this.name = _name;
            currentStep = 0;
            steps = _steps;
            specialIndex = _specialIndex;
        }

        public MultiLayerQuest()
        {
            
        }
        /// <summary>
        /// Returns the current step's character, or empty after the last step.
        /// </summary>
        public override string GetCharName()
        {
            if (currentStep < steps.Length)
            {            
                return steps[currentStep].charName;
            }
            return string.Empty;
        }

        public override string GetCharLine()
        {
            if (currentStep < steps.Length)
            {
                return steps[currentStep].charLine;
            }
            return string.Empty;
        }

        /// <summary>
        /// Empty after the last step. Resource deliveries show their item list, and every other
        /// step shows its name.
        /// </summary>
        public override string GetMapHintDescription()
        {
            if (currentStep >= steps.Length)
                return string.Empty;

            if (steps[currentStep].stepType == INTERMEDIATE_STEP.STEP_TYPE.RESOURCE_DELIVERY)
            {
                var gameMap = Profile.getInstance().activeSession.currentMap;
                return steps[currentStep].GetDescription(gameMap);
            }
            return GetCurrentStepName();
        }

        /// <summary>
        /// Numbers each step, wraps finished steps in strike tags and ends each with a newline.
        /// With two steps and currentStep 1 this gives "&lt;s&gt;1) A&lt;/s&gt;\n2) B\n".
        /// </summary>
        public override string GetDescription()
        {
            var gameMap = Profile.getInstance().activeSession.currentMap;
            string details = string.Empty;
            for (int i = 0; i < steps.Length;++i)
            {
                if (i < currentStep)
                {
                    details += "<s>";
                }
                details += (i+1) + ") " + steps[i].GetDescription(gameMap);

                if (i < currentStep)
                {
                    details += "</s>";
                }
                details += "\n";                                
            }
            return details;
        }

        /// <summary>
        /// The order is base fields, name, currentStep, step count, the steps, then specialIndex.
        /// This mirrors Save.
        /// </summary>
        public override void Load(BinaryReader reader, int loadedSaveVer)
        {
            base.Load(reader, loadedSaveVer);
            name = reader.ReadString();
            currentStep = reader.ReadInt32();
            int stepCount = reader.ReadInt32();
            steps = new INTERMEDIATE_STEP[stepCount];           
            for (int i = 0; i< steps.Length; ++i)
            {
                // Each step starts with its type int. The type chooses the constructor, and any
                // unlisted type becomes a plain step.
                var t = (INTERMEDIATE_STEP.STEP_TYPE)reader.ReadInt32();
                switch (t)
                {
                    case INTERMEDIATE_STEP.STEP_TYPE.BUY_ISLAND:
                        steps[i] = new INTERMEDIATE_STEP_ISLAND_PURCHASE(reader, loadedSaveVer);
                        break;
                    case INTERMEDIATE_STEP.STEP_TYPE.BUILD_BUILDING:
                        steps[i] = new INTERMEDIATE_STEP_BUILDING_PURCHASE(reader, loadedSaveVer);
                        break;
                    case INTERMEDIATE_STEP.STEP_TYPE.RESOURCE_DELIVERY:
                        steps[i] = new INTERMEDIATE_STEP_RESOUCE_DELIVERY(reader, loadedSaveVer);
                        break;
                    case INTERMEDIATE_STEP.STEP_TYPE.MAILBOX_BUILDING:
                        steps[i] = new INTERMEDIATE_STEP_MAILXBOX_BUILDING(reader, loadedSaveVer);
                        break;
                    case INTERMEDIATE_STEP.STEP_TYPE.BUILD_ORA_WORKSHOP:
                        steps[i] = new INTERMEDIATE_STEP_ORA_WORKSHOP(reader, loadedSaveVer);
                        break;
                    default:
                        steps[i] = new INTERMEDIATE_STEP(reader, loadedSaveVer, t);
                        break;
                }                
            }
            // Saves older than MULTILAYER_QUEST_KEYS have no specialIndex, so nothing is read
            // there.
            if (loadedSaveVer < Profile.Version.MULTILAYER_QUEST_KEYS)
            {
                specialIndex = string.Empty;
            }else
            {
                specialIndex = reader.ReadString();
            }
        }

        /// <summary>
        /// The base fields come first, so a reader can use Quest.Load for the prefix before the
        /// quest's own data.
        /// </summary>
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            writer.Write(name);
            writer.Write(currentStep);
            writer.Write(steps.Length);
            for(int i = 0; i<steps.Length; ++i)
            {
                steps[i].Save(writer);
            }
            writer.Write(specialIndex);

        }

        /// <summary>
        /// Returns null once all steps are done.
        /// </summary>
        public INTERMEDIATE_STEP GetCurrentStep()
        {
            if(currentStep<steps.Length)
            {
                return steps[currentStep];
            }
            return null;
        }

        /// <summary>
        /// Only the current step decides. After the last step no island is a target.
        /// </summary>
        public override bool IsQuestTarget(int id)
        {
            if(currentStep < steps.Length)
            {
                return steps[currentStep].IsTarget(id);
            }
            return false;

        }

        /// <summary>
        /// After the last step, this returns a return-to message naming the quest's target island.
        /// </summary>
        public string GetCurrentStepName()
        {
            if (this.currentStep < steps.Length)
            {
                return steps[currentStep].GetName();
            }
            return string.Format(TranslationHandler.Translate("multilayer_quest_return_to"), Profile.getInstance().activeSession.currentMap.islands[targetIslandId].name);
        }
        //NONE: the current step is missing a requirement
        //COMPLETE_CURRENT_STEP: the current step is complete but it is not the last step
        //COMPLETE_FULLY: all steps are complete
        public override COMPLETION_STATUS CanComplete(Profile p)
        {
            // With three steps: currentStep 0 or 1 gives COMPLETE_CURRENT_STEP when that step
            // passes and NONE otherwise; 2 gives COMPLETE_FULLY when it passes; 3 gives
            // COMPLETE_FULLY. An empty step array also gives COMPLETE_FULLY.
            if (currentStep > steps.Length - 1)
            {
                return COMPLETION_STATUS.COMPLETE_FULLY;
            }

            if (currentStep == steps.Length - 1)
            {
                if (steps[currentStep].canComplete(p))
                    return COMPLETION_STATUS.COMPLETE_FULLY;
                return COMPLETION_STATUS.NONE;
            }
            if (steps[currentStep].canComplete(p))
                return COMPLETION_STATUS.COMPLETE_CURRENT_STEP;
            return COMPLETION_STATUS.NONE;
        }

        /// <summary>
        /// Follows the current step's tile, then falls back to the quest's target tile once every
        /// step is done.
        /// </summary>
        public override int GetTargetTileId()
        {
            if (currentStep < steps.Length)
            {
                return steps[currentStep].targetTile;
            }
            return targetTileId;
        }

        public override int GetTargetIslandId()
        {
            if (currentStep < steps.Length)
            {
                return steps[currentStep].targetIsland;
            }
            
            return targetIslandId;
        }

        /// <summary>
        /// The target island name is formatted in only when the translated name has a {0}
        /// placeholder.
        /// </summary>
        public override string GetName()
        {
            var txt = TranslationHandler.Translate(name);
            if (txt.Contains("{0}"))
            {
                var gameMap = Profile.getInstance().activeSession.currentMap;
                return string.Format(txt, gameMap.islands[targetIslandId].name);
            }
            return txt;
        }

        /// <summary>
        /// currentStep must be below steps.Length, because the step is indexed without a check. The
        /// step's message is sent before the index advances.
        /// </summary>
        public void CompleteStep(Profile p)
        {
            steps[currentStep].Complete(p);
            currentStep++;            
        }

        /// <summary>
        /// If steps remain, only the current step is completed before the quest-completed message
        /// is sent. Later steps are not run.
        /// </summary>
        public override void Complete(Profile p)
        {
            if (currentStep < steps.Length)
            {
                CompleteStep(p);
            }
            base.Complete(p);
        }
    }
}
