/*
 * Builds a grid-based island map in three passes. Generate first writes three triangular corner
 * zones into the map's tile grid. It then asks GetPreGeneratedTiles for one PredefinedTile per
 * grid cell and turns each cell into an IslandMapStruct whose structures follow from that tile's
 * island type and id lists. GetPreGeneratedTiles places special islands in fixed rectangles or by
 * weighted random picks, skipping any cell already taken, and FillRemainingTilesWithCities turns
 * every leftover cell into a decorated city. Biomes are read back from the zone grid by getBiome,
 * so the zone fills must run before any placement, and the static abandonedCity field carries the
 * story-campaign city from planning to island building.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Generates a map
/// </summary>
public static class MapGenerator
{
    //Biomes: a grouping of tile types that have similar purpose. 
    public const int BIOME_ANY = -1;
    /// <summary>
    /// getBiome returns only the four values from here down; BIOME_ANY is a filter value that
    /// AddPredefinedTileToBiomeWeighted treats as no biome check, and several calls pass the
    /// literals 1, 2 and 3 in place of these names, so the numbers must stay as they are.
    /// </summary>
    public const int BIOME_CENTRAL = 0;
    public const int BIOME_RED = 1;
    public const int BIOME_YELLOW = 2;
    public const int BIOME_LIGHTBLUE = 3;

    /// <summary>
    /// Ship vendors per new city: FillRemainingTilesWithCities runs max(5, cities × this) rounds,
    /// compared as a float, so 100 cities give 8.33 and nine rounds (0 to 8), while 30 cities give
    /// 2.5, raised to 5 rounds.
    /// </summary>
    public const float SHIP_VENDOR_RATIO = 0.0833f;

    /// <summary>
    /// Where these ratios are used, they are multiplied by the grid cell count W × H and rounded to
    /// get an island count; a 12 × 12 grid gives 144 × 0.055 = 7.92, which rounds to 8.
    /// </summary>
    const float SAND_ISLAND_RATIO = 0.055f;
    const float APPLE_ISLAND_RATIO = 0.055f;
    const float FOREST_ISLAND_RATIO = 0.075f;
    const float IRON_ISLAND_RATIO = 0.055f;
    const float STONE_ISLAND_RATIO = 0.055f;
    /// <summary>
    /// On a 12 × 12 grid, 144 × 0.028 = 4.03 rounds to 4 gem mines.
    /// </summary>
    const float GEM_ISLAND_RATIO = 0.028f;

    /// <summary>
    /// The three crop values are equal, and GetPreGeneratedTiles reads WHEAT_ISLAND_RATIO for
    /// wheat, tea and spices alike; the tea and spice constants are not read there.
    /// </summary>
    const float WHEAT_ISLAND_RATIO = 0.036666665f;
    const float TEA_ISLAND_RATIO = 0.036666665f;
    const float SPICE_ISLAND_RATIO = 0.036666665f;

    /// <summary>
    /// Lake count is max(2, round(W × H × 0.02)); 144 cells give 2.88, so 3 lakes.
    /// </summary>
    const float WATER_ISLAND_RATIO = 0.02f;
    /// <summary>
    /// Generate adds BORDER_X and BORDER_Y as world-space offsets before the first grid column and
    /// row, and several weighted placements also pass them as a DistanceWeight argument.
    /// </summary>
    const float BORDER_Y = 25f;//Y needs to be smaller than the resource area
    const float BORDER_X = 50f;

    /// <summary>
    /// World-space spacing between neighbouring grid cells; Generate's islandDistanceX works out to
    /// exactly TILE_W, and the story-campaign extras scale grid indexes by these values.
    /// </summary>
    public const int TILE_W = 198;
    public const int TILE_H = 198;

    //zone border tile types written by the area fill methods
    const int TILE_TYPE_RED_INVERTED = 3;
    const int TILE_TYPE_YELLOW_INVERTED = 6;
    const int TILE_TYPE_LIGHTBLUE_INVERTED = 9;
    /// <summary>
    /// Written by FillLightBlueArea where its border meets cells that already test as yellow zone,
    /// replacing them with this combined marker.
    /// </summary>
    const int TILE_TYPE_LIGHTBLUE_OVER_YELLOW = 10;
    /// <summary>
    /// Written into all four light-blue seed cells, in place of the plain border, when the first
    /// seed cell already tests as red zone.
    /// </summary>
    const int TILE_TYPE_LIGHTBLUE_OVER_RED = 11;

    /// <summary>
    /// Maps a cell of the zone grid written by the Fill methods to a biome id. Plain zone cells map
    /// to their own biome. Border cells come in pairs two wide, and the cell of the pair whose
    /// outward neighbour is BASIC counts as central while the other belongs to the zone. Example
    /// with W = H = 12: the red border on row 0 sits in columns 6 and 7; column 5 is BASIC, so
    /// column 6 is central and column 7 is red.
    /// </summary>
    private static int getBiome(GameMap map, int x, int y)
    {
        switch (map.tileTypes[x][y])
        {
            case GameMap.TileType.RED_ZONE_BOTTOM_RIGHT:
                return BIOME_RED;

            // Red borders run along the low-x side of the red triangle, so the check looks one
            // column to the left.
            case GameMap.TileType.RED_ZONE_BORDER:
                //extending left side
                if (map.tileTypes[x - 1][y] == GameMap.TileType.BASIC)
                    return BIOME_CENTRAL;
                // Reached for the inner cell of the pair, whose left neighbour is the outer border
                // cell or another zone value.
                return BIOME_RED;

            case GameMap.TileType.YELLOW_ZONE_TOP_LEFT:
                return BIOME_YELLOW;

            // Yellow borders run along the high-x side of the yellow triangle, so the check looks
            // right: the outer cell has BASIC at x + 1 and counts as central.
            case GameMap.TileType.YELLOW_ZONE_BORDER:
                //extending left side
                if (map.tileTypes[x + 1][y] == GameMap.TileType.BASIC)
                    return BIOME_CENTRAL;
                return BIOME_YELLOW;

            case GameMap.TileType.LIGHTBLUE_ZONE_TOP_RIGHT:
                return BIOME_LIGHTBLUE;

            // Light-blue borders, like red ones, sit on the low-x side of their triangle, so the
            // left neighbour decides.
            case GameMap.TileType.LIGHTBLUE_ZONE_BORDER:
                //extending left side
                if (map.tileTypes[x - 1][y] == GameMap.TileType.BASIC)
                    return BIOME_CENTRAL;
                return BIOME_LIGHTBLUE;

            // BASIC cells and every value not named above count as central.
            default:
                return BIOME_CENTRAL;
        }
    }


    /// <summary>
    /// One planned island for grid cell (x, y). biome comes from getBiome only in the city fill and
    /// the genome fill; every other placement stores 0. Generate reads preDefinedTiles only for
    /// City islands, but appends the ids in postfixTiles after the main structures for any island
    /// type.
    /// </summary>
    public class PredefinedTile
    {
        public int x;
        public int y;
        public int biome;
        public IslandMapStruct.IslandType tileType;
        public IslandMapStruct.Ownership ownership;
        public List<string> preDefinedTiles;
        /// <summary>
        /// FillRemainingTilesWithCities checks Contains before adding coldwild_shipshop, so a tile
        /// gets at most one vendor id from it.
        /// </summary>
        public List<string> postfixTiles;
        /// <summary>
        /// Both lists start empty, so callers can add ids at once and Generate can read Count on
        /// them.
        /// </summary>
        public PredefinedTile(int _x, int _y, int _biome, IslandMapStruct.IslandType _tileType, IslandMapStruct.Ownership _ownership)
        {
            x = _x; y = _y; biome = _biome;
            tileType = _tileType; ownership = _ownership;
            preDefinedTiles = new List<string>();
            postfixTiles = new List<string>();
        }
    };

    /// <summary>
    /// Turns every free cell in the half-open rectangle [xMin, xMaxNotIncluded) × [yMin,
    /// yMaxNotIncluded) into an AI-owned City, appends it to preDefinedTiles and decorates only
    /// these new cities. Each decoration pass reshuffles one shared index list, so the picks of one
    /// pass do not follow the order of the last. The passes run in a fixed order because later ones
    /// read earlier results: inns skip tiles that already have one, the fallback pass fills only
    /// tiles still without ids, and ship vendors add a guild where a red or light-blue pick lacks
    /// one.
    /// </summary>
    public static void FillRemainingTilesWithCities(GameMap map, GameMap.MapSettings settings, ref List<PredefinedTile> preDefinedTiles, int xMin, int xMaxNotIncluded, int yMin, int yMaxNotIncluded)
    {
        //first we have all tiles
        List<PredefinedTile> alltiles = new List<PredefinedTile>();
        //then all the tiles of this map where we may add shops
        //fill all remaining tiles with our regular towns
        for (int x = xMin; x < xMaxNotIncluded; x++)
        {
            for (int y = yMin; y < yMaxNotIncluded; y++)
            {
                // A cell taken by an earlier placement keeps its island; only free cells become
                // cities, so the special islands planned before this call are left as they are.
                var island = GetPredefinedTile(preDefinedTiles, x, y);
                if (island == null)
                {
                    // The biome comes from the zone grid, so the Fill methods must have run on map
                    // before this call.
                    PredefinedTile npc = new PredefinedTile(x, y, getBiome(map, x, y), IslandMapStruct.IslandType.City, IslandMapStruct.Ownership.ByAiNonPurchasable);
                    preDefinedTiles.Add(npc);
                    alltiles.Add(npc);
                }
            }
        }
        //shuffle the available tiles
        List<int> indexList = Util.FillIndexList(alltiles.Count);
        // indexList holds positions into alltiles, each once; shuffling it and taking a prefix of
        // length Count × fraction picks a random subset with no tile twice.
        Util.ShuffleList(ref indexList);

        //and trade posts
        for (int index = 0; index < indexList.Count * 4 / 5; index++)
        {
            // With 100 new cities, 100 × 4 / 5 = 80 get a trade post; the integer math rounds
            // down, so 7 cities give 28 / 5 = 5.
            alltiles[indexList[index]].preDefinedTiles.Add("coldwild_tradepost");
        }


        //and trade guilds
        Util.ShuffleList(ref indexList);
        // Reshuffled first, so 3/5 of the cities (60 of 100) get a guild whether or not they got a
        // trade post.
        for (int index = 0; index < indexList.Count * 3 / 5; index++)
        {
            alltiles[indexList[index]].preDefinedTiles.Add("coldwild_tradeguild");
        }

        //and houses
        Util.ShuffleList(ref indexList);
        // Count / 2 rounds down: 7 cities give 3 houses.
        for (int index = 0; index < indexList.Count / 2; index++)
        {
            alltiles[indexList[index]].preDefinedTiles.Add("coldwild_house");
        }

        //and ship workshops
        Util.ShuffleList(ref indexList);
        // 2/5 of the cities, for example 40 of 100, get a ship workshop.
        for (int index = 0; index < indexList.Count * 2 / 5; index++)
        {
            alltiles[indexList[index]].preDefinedTiles.Add("coldwild_ship_workshop");
        }

        //and inns. The first ones are placed in a "corner".
        int innsRequisite = 2;
        // Without a SUPPLY_INNS condition two inns are still placed; with it the round count
        // equals the condition's target.
        if (settings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS) != null)
            innsRequisite = settings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS).targetProgress;//# of inns needed to win are being supplied.
        // Counts the inns actually placed, which can fall below innsRequisite once every new city
        // already holds an inn.
        int innsSupplied = 0;
        Util.ShuffleList(ref indexList);
        // Each round places at most one inn. Round i first searches the quadrant chosen by i % 4,
        // and if nothing there fits, takes any city without an inn.
        for (int i = 0; i < innsRequisite; i++)
        {
            //Check on the four corners of the map. Just for aesthetic.
            bool Condition = false;
            // cornersOnly 0 is the quadrant pass and 1 the fallback pass; the loop also ends once
            // a pass found a tile, because Condition is still true after the inner break.
            for (int cornersOnly = 0; cornersOnly < 2 && !Condition; cornersOnly++)
            {
                for (int index = 0; index < indexList.Count; index++)
                {
                    // Fallback: the first city in shuffled order that has no inn yet.
                    if (cornersOnly == 1)
                    {
                        Condition = !alltiles[indexList[index]].preDefinedTiles.Contains("coldwild_inn");
                    }
                    else
                    {
                        // The split point is half the range length, (xMaxNotIncluded - xMin) / 2,
                        // which equals W / 2 when xMin is 0, as in GetPreGeneratedTiles. Rounds 0,
                        // 1 and 2 also require the red, yellow and light-blue biome; round 3 takes
                        // any biome in the low-x, low-y quadrant. With W = H = 12 the split is 6,
                        // so round 0 wants x > 6, y < 6 and a red cell.
                        switch (i % 4)
                        {

                            case 0:
                                Condition = alltiles[indexList[index]].x > (xMaxNotIncluded - xMin) / 2 &&
                                            alltiles[indexList[index]].y < (yMaxNotIncluded - yMin) / 2 &&
                                            alltiles[indexList[index]].biome == BIOME_RED;
                                break;
                            case 1:
                                Condition = alltiles[indexList[index]].x < (xMaxNotIncluded - xMin) / 2 &&
                                            alltiles[indexList[index]].y > (yMaxNotIncluded - yMin) / 2 &&
                                            alltiles[indexList[index]].biome == BIOME_YELLOW;
                                break;
                            case 2:
                                Condition = alltiles[indexList[index]].x > (xMaxNotIncluded - xMin) / 2 &&
                                            alltiles[indexList[index]].y > (yMaxNotIncluded - yMin) / 2 &&
                                            alltiles[indexList[index]].biome == BIOME_LIGHTBLUE;
                                break;
                            case 3:
                                Condition = alltiles[indexList[index]].x < (xMaxNotIncluded - xMin) / 2 &&
                                            alltiles[indexList[index]].y < (yMaxNotIncluded - yMin) / 2;
                                break;
                            default:
                                Condition = false;
                                break;
                        }
                        // A tile that already has an inn fails in both passes, so no city gets two
                        // inns.
                        Condition &= !alltiles[indexList[index]].preDefinedTiles.Contains("coldwild_inn");
                    }
                    if (Condition)
                    {
                        // In the story campaign the city that takes the inn in round 0 also gets
                        // the merchant, and the one from round 2 gets the builder; with fewer than
                        // three rounds no builder is placed.
                        if (settings.GetCondition(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE) != null)
                        {
                            if (i == 0)
                                alltiles[indexList[index]].preDefinedTiles.Add("coldwild_griette_merchant");
                            else if (i == 2)//Just to add a second Griette.
                                alltiles[indexList[index]].preDefinedTiles.Add("coldwild_griette_builder");
                        }
                        innsSupplied++;
                        alltiles[indexList[index]].preDefinedTiles.Add("coldwild_inn");
                        break;
                    }
                }
            }
        }
        // The target is only lowered here, never raised: on a map with just three new cities and a
        // target of 4, the fourth round finds no city without an inn and the target becomes 3.
        var innsCondition = settings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS);
        if (innsCondition != null && innsSupplied < innsCondition.targetProgress)
            innsCondition.targetProgress = innsSupplied;//If the map generator for whatever reason can't generate all inns, adjust the win requisite to the cities which it was able to.
        //All islands which don't have any pre-defined structs get a trade post or a trade guild.
        for (int index = 0; index < alltiles.Count; index++)
        {
            // Only cities that got nothing from the percentage and inn passes land here, so after
            // this loop every new city holds at least one structure id.
            if (alltiles[index].preDefinedTiles.Count == 0)
            {
                //and trade posts and guilds
                switch (UnityEngine.Random.Range(0, 3))
                {
                    // The int overload of Random.Range excludes its maximum, so the switch sees 0,
                    // 1 or 2, and a trade post is twice as likely as a guild.
                    case 0:
                    case 1:
                        alltiles[index].preDefinedTiles.Add("coldwild_tradepost");
                        break;
                    case 2:
                        alltiles[index].preDefinedTiles.Add("coldwild_tradeguild");
                        break;
                }
            }
        }

        // Fresh order for the vendor search, so vendors do not cluster on the tiles the last pass
        // looked at first.
        Util.ShuffleList(ref indexList);
        //and ship vendors. number depends on the number of town tiles
        for (int shipVendorCount = 0; shipVendorCount < Mathf.Max(5f, indexList.Count * SHIP_VENDOR_RATIO); shipVendorCount++)
        {
            // Round 0 takes the first shuffled red city, round 1 yellow, round 2 light blue, and
            // later rounds central; a round with no match adds nothing. With 30 cities the five
            // rounds give one red, one yellow, one light-blue and two central vendors.
            for (int index = 0; index < indexList.Count; index++)
            {
                // A city that already holds a vendor is skipped, so each city gets at most one.
                if (!alltiles[indexList[index]].postfixTiles.Contains("coldwild_shipshop"))
                {
                    if (shipVendorCount == 0)
                    {
                        // Red and light-blue vendors also get a trade guild if their city has
                        // none; the yellow round adds no guild.
                        if (alltiles[indexList[index]].biome != BIOME_RED)
                            continue;
                        //we need a trade guild as well.
                        if (!alltiles[indexList[index]].preDefinedTiles.Contains("coldwild_tradeguild"))
                            alltiles[indexList[index]].preDefinedTiles.Add("coldwild_tradeguild");
                        alltiles[indexList[index]].postfixTiles.Add("coldwild_shipshop");
                        break;
                    }
                    else if (shipVendorCount == 1)
                    {
                        if (alltiles[indexList[index]].biome != BIOME_YELLOW)
                            continue;
                        alltiles[indexList[index]].postfixTiles.Add("coldwild_shipshop");
                        break;
                    }
                    else if (shipVendorCount == 2)
                    {
                        if (alltiles[indexList[index]].biome != BIOME_LIGHTBLUE)
                            continue;
                        //we need a trade guild as well.
                        if (!alltiles[indexList[index]].preDefinedTiles.Contains("coldwild_tradeguild"))
                            alltiles[indexList[index]].preDefinedTiles.Add("coldwild_tradeguild");
                        alltiles[indexList[index]].postfixTiles.Add("coldwild_shipshop");
                        break;
                    }
                    else
                    {
                        // From round 3 on, only central cities qualify, so the zones never get a
                        // second vendor from this loop.
                        if (alltiles[indexList[index]].biome == BIOME_CENTRAL)
                        {
                            alltiles[indexList[index]].postfixTiles.Add("coldwild_shipshop");
                            break;
                        }
                    }
                }
            }
        }

        Util.ShuffleList(ref indexList);
        //One lighthouse to win the lighthouse win condition.
        if (settings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) != null)
            for (int index = 0; index < indexList.Count; index++)
            {
                // When BUILD_A_LIGHTHOUSE is set, the first shuffled central city among the new
                // ones gets the lighthouse; if none is central, no lighthouse is placed.
                if (alltiles[indexList[index]].biome == BIOME_CENTRAL)
                {
                    alltiles[indexList[index]].preDefinedTiles.Add("coldwild_lighthouse");
                    break;
                }
            }
    }

    /// <summary>
    /// Places up to amount islands of one type on random free cells of one biome anywhere on the
    /// map. Free cells are collected once, and each pick removes its cell, so no cell is chosen
    /// twice. When there are fewer candidates than amount, every candidate is used and the loop
    /// stops early. Unlike the other adders, it stores the given biome on each new tile.
    /// </summary>
    public static void DistributeIslandTypeOverGenome(GameMap map, ref List<PredefinedTile> preDefinedTiles, int biome, int amount, IslandMapStruct.IslandType islandType, IslandMapStruct.Ownership islandOwnership)
    {
        List<UnityEngine.Vector2> coords = new List<UnityEngine.Vector2>();
        for (int x = 0; x < map.mapTileWidth; x++)
        {
            for (int y = 0; y < map.mapTileHeight; y++)
            {
                if (getBiome(map, x, y) == biome)
                {
                    if (GetPredefinedTile(preDefinedTiles, x, y) == null)
                        coords.Add(new UnityEngine.Vector2(x, y));
                }
            }
        }

        // Random.Range(0, Count) never returns Count, so id is a valid index while coords is not
        // empty.
        for (int index = 0; index < amount && coords.Count > 0; index++)
        {

            int id = UnityEngine.Random.Range(0, coords.Count);
            var c = coords[id];
            preDefinedTiles.Add(new PredefinedTile((int)c.x, (int)c.y, biome, islandType, islandOwnership));
            coords.RemoveAt(id);
        }
    }

    /// <summary>
    /// Grid size for the inverse mode of AddPredefinedTileToUniqueRandomCoordinates. When passed,
    /// points are drawn from the whole W × H grid, and the given rectangle becomes the excluded
    /// area instead of the allowed one.
    /// </summary>
    public class InverseSettings
    {
        public int W;
        public int H;
        public InverseSettings(int _w,int _h)
        {
            W = _w;
            H = _h;
        }
    }

    /// <summary>
    /// Places one island on a random free cell. Without inverse, x and y come from the half-open
    /// rectangle; with inverse, they come from [0, W) × [0, H), and any point inside the rectangle
    /// is redrawn. The outer loop redraws until GetPredefinedTile finds nothing at the point, so
    /// the allowed area must contain at least one free cell or the loop does not end. The new tile
    /// gets biome 0.
    /// </summary>
    public static void AddPredefinedTileToUniqueRandomCoordinates(ref List<PredefinedTile> preDefinedTiles, int xMin, int xMaxNonIncluded, int yMin, int yMaxNonIncluded, IslandMapStruct.IslandType islandType, IslandMapStruct.Ownership islandOwnership, InverseSettings inverse = null)
    {
        int x, y;
        do
        {
            if (inverse != null)
            {
                do
                {
                    x = UnityEngine.Random.Range(0, inverse.W);
                    y = UnityEngine.Random.Range(0, inverse.H);
                } while (x >= xMin && x < xMaxNonIncluded && y >= yMin && y < yMaxNonIncluded);
            }
            else
            {
                // Random.Range(int, int) excludes the maximum, matching the NonIncluded bounds:
                // xMin 0 with xMaxNonIncluded 2 yields only 0 or 1.
                x = UnityEngine.Random.Range(xMin, xMaxNonIncluded);
                y = UnityEngine.Random.Range(yMin, yMaxNonIncluded);
            }
        } while (GetPredefinedTile(preDefinedTiles, x, y) != null);
        // Logs the chosen cell for bank, giants and giant-hands islands only.
        if (islandType == IslandMapStruct.IslandType.Bank || islandType == IslandMapStruct.IslandType.Giants || islandType == IslandMapStruct.IslandType.GiantHands)
            Debug.Log("Added pre-generated tile with island type " + islandType + " to coordinates " + x + ":" + y);
        preDefinedTiles.Add(new PredefinedTile(x, y, 0, islandType, islandOwnership));
    }

    /// <summary>
    /// Places amount islands of one type on free cells whose biome matches, or on any free cell for
    /// BIOME_ANY, and returns just the tiles it created. Candidates are collected once. Each pick
    /// is made by Util.RandomWeightedCoordinateDistributionAmongPoints from the weight list and
    /// centerPoint, and the chosen point then leaves the candidates. A shortfall is logged as an
    /// error, and amount is cut to the candidate count. New tiles store biome 0, not the filtered
    /// biome.
    /// </summary>
    public static List<PredefinedTile> AddPredefinedTileToBiomeWeighted(ref List<PredefinedTile> predefinedTiles, GameMap map, IslandMapStruct.IslandType islandType, IslandMapStruct.Ownership islandOwnership,
        int amount, int biome, List<Util.DistanceWeight> distanceWeights, Vector2 centerPoint)
    {
        List<Vector2> validCoords = new List<Vector2>();//we use vector2 to save some space
        for (int x = 0; x < map.mapTileWidth; x++)
        {
            for (int y = 0; y < map.mapTileHeight; y++)
            {
                if (biome != BIOME_ANY && getBiome(map, x, y) != biome)
                    continue;
                if (GetPredefinedTile(predefinedTiles, x, y) != null)
                    continue;
                validCoords.Add(new UnityEngine.Vector2(x, y));
            }
        }

        List<PredefinedTile> result = new List<PredefinedTile>();
        // Example: asking for 8 stone mines with only 5 free central cells logs the error and
        // places 5.
        if (validCoords.Count < amount)
        {
            Debug.LogError("Could not find enough biome of " + biome + " for island tile " + islandType + " possible tiles count?" + validCoords.Count + " necessary amount? " + amount);
            amount = validCoords.Count;
        }

        for (int id = 0; id < amount; id++)
        {
            // The helper receives the candidate list as it shrinks, together with the same weights
            // and centre, on every round.
            UnityEngine.Vector2 coord = Util.RandomWeightedCoordinateDistributionAmongPoints(validCoords, distanceWeights, centerPoint);
            var i = (int)coord.x;
            var j = (int)coord.y;
            PredefinedTile pt = new PredefinedTile(i, j, 0, islandType, islandOwnership);
            predefinedTiles.Add(pt);
            result.Add(pt);
            // Removing the picked point from the candidates keeps it out of later rounds of this
            // call.
            validCoords.Remove(coord);
        }

        return result;
    }

    /// <summary>
    /// Plans every cell of the W × H grid. Fixed islands come first, then weighted resource
    /// islands, then optional win-condition islands, and FillRemainingTilesWithCities last turns
    /// all leftover cells into cities. The order sets priority: each adder skips cells already
    /// taken, so earlier placements win, and the final fill leaves no cell without a tile. map must
    /// already hold the zone fills, because the weighted adders and the city fill read biomes from
    /// it.
    /// </summary>
    public static List<PredefinedTile> GetPreGeneratedTiles(int W,int H,GameMap map,GameMap.MapSettings settings)
    {
        // Reset so that a city from an earlier call cannot mark tiles on this map; it is set again
        // only in the story campaign.
        abandonedCity = null;
        List<PredefinedTile> preDefinedTiles = new List<PredefinedTile>();
        
        // The giants island is added without a free-cell check, and the list is empty at this
        // point, so it always holds cell (0, 0).
        preDefinedTiles.Add(new PredefinedTile(0, 0, 0, IslandMapStruct.IslandType.Giants, IslandMapStruct.Ownership.ByAiNonPurchasable));

        //add central market. and some random markets. 
        //add the special-cased tile in the center
        var centralPt = new PredefinedTile(W / 2, H / 2, 0, IslandMapStruct.IslandType.City, IslandMapStruct.Ownership.ByAiNonPurchasable);
        preDefinedTiles.Add(centralPt);
        centralPt.preDefinedTiles.Add("coldwild_tradepost");//the central Island is a market too.
        centralPt.preDefinedTiles.Add("coldwild_postoffice");//after all, it's the most important port of the archipelago -> have a post office


        // The trade hub goes in the left third and upper half, x in [0, W / 3) and y in [H / 2,
        // H); with W = H = 12 that is x 0 to 3 and y 6 to 11.
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, W / 3, H / 2, H, IslandMapStruct.IslandType.TradeHub, IslandMapStruct.Ownership.ByAiNonPurchasable);
        // The carrot island goes in the middle third both ways; the + 1 lets the range include
        // cell 2W / 3, so on a 12-wide grid x runs from 4 to 8.
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, W / 3, (W * 2) / 3 + 1, H / 3, (H * 2) / 3 + 1, IslandMapStruct.IslandType.Carrot, IslandMapStruct.Ownership.ByAiNonPurchasable);

        //add giant hands in the middle of the map.
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, W / 2 - W / 3, W - W / 3, 0, H, IslandMapStruct.IslandType.GiantHands, IslandMapStruct.Ownership.ByAiNonPurchasable);


        // The botanical island is placed only when PLANT_PLANTS is among the conditions, in the
        // low-x, low-y quadrant.
        if (settings.wincondition != null && settings.GetCondition(Wincondition.ConditionType.PLANT_PLANTS) != null)
            AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, W / 2, 0, H / 2, IslandMapStruct.IslandType.Botanical, IslandMapStruct.Ownership.ByAiNonPurchasable);

        // One market in the high-x, low-y quadrant and one in the low-x, high-y quadrant; the bank
        // after them may land on any cell still free.
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, W / 2, W, 0, H / 2, IslandMapStruct.IslandType.Market, IslandMapStruct.Ownership.ByAiNonPurchasable);
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, W / 2, H / 2, H, IslandMapStruct.IslandType.Market, IslandMapStruct.Ownership.ByAiNonPurchasable);
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, W, 0, H, IslandMapStruct.IslandType.Bank, IslandMapStruct.Ownership.ByAiNonPurchasable);
        
        //For the fishing win condition, we add an island near the fishing ground.
        if (settings.GetCondition(Wincondition.ConditionType.FEED_THE_MONSTER) != null)
            AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, 2, 0, H, IslandMapStruct.IslandType.HugeFish, IslandMapStruct.Ownership.ByAiNonPurchasable);
        
        // A second bank, placed by weight among the free central cells, with the weights measured
        // from cell (0, 0).
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Bank, IslandMapStruct.Ownership.ByAiNonPurchasable, 1, BIOME_CENTRAL, new List<Util.DistanceWeight>() { new Util.DistanceWeight(2, 10, 100)}, new Vector2(0, 0));
        
        // Each crop gets at least 2 islands; with W = H = 12 the count is round(144 × 0.036666665)
        // = round(5.28) = 5.
        int speciaLIslandAmount = Mathf.Max(2, Mathf.RoundToInt(W * H * WHEAT_ISLAND_RATIO));
        // Wheat goes into biome 1 (red), centred at (W, 0), the corner the red zone fills.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Wheat, IslandMapStruct.Ownership.Purchasable, speciaLIslandAmount, 1, new List<Util.DistanceWeight>() { new Util.DistanceWeight(3, 1, BORDER_X), new Util.DistanceWeight((W / 3f) + (H / 3f), H / 2, BORDER_X) }, new Vector2(W, 0));
        speciaLIslandAmount = Mathf.Max(2, Mathf.RoundToInt(W * H * WHEAT_ISLAND_RATIO));
        // Tea goes into biome 2 (yellow), centred at (0, H), the corner the yellow zone fills.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Tea, IslandMapStruct.Ownership.Purchasable, speciaLIslandAmount, 2, 
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(3, 1, 75), new Util.DistanceWeight((W / 3f) + (H / 3f), H / 2, BORDER_Y) }, new Vector2(0, H));
        speciaLIslandAmount = Mathf.Max(2, Mathf.RoundToInt(W * H * WHEAT_ISLAND_RATIO));
        // Spices go into biome 3 (light blue), centred at (W, H), the corner the light-blue zone
        // fills.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Spices, IslandMapStruct.Ownership.Purchasable, speciaLIslandAmount, 3,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(3, 1, 75), new Util.DistanceWeight((W / 3f) + (H / 3f), H / 2, BORDER_Y) }, new Vector2(W, H));
        // One forest and one sand island are placed among central cells, weighted around the map
        // centre, before the larger batches below can take those cells.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Forest, IslandMapStruct.Ownership.Purchasable, 1, 
            BIOME_CENTRAL, 
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(2, 1, BORDER_X) }, new Vector2(W/2, H/2));
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Sand, IslandMapStruct.Ownership.Purchasable, 1, 
            BIOME_CENTRAL, 
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(3, 2, BORDER_X) }, new Vector2(W / 2, H / 2));
        // Gem mines may go in any biome, 4 of them on a 12 × 12 grid; the DistanceWeight arguments
        // use integer division, so H / 3 + W / 3 is 8 there.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.GemMine, IslandMapStruct.Ownership.Purchasable, Mathf.Max(1, Mathf.RoundToInt(W * H * GEM_ISLAND_RATIO)), BIOME_ANY,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(H / 3 + W / 3, H / 3, BORDER_Y), new Util.DistanceWeight(W / 2 + H / 2, H /2, BORDER_Y*3) }, new Vector2(W / 2, H / 2));
        // Lakes: max(2, round(2.88)) = 3 on a 12 × 12 grid, in any biome.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Lake, IslandMapStruct.Ownership.Purchasable, Mathf.Max(2, Mathf.RoundToInt(W * H * WATER_ISLAND_RATIO)), BIOME_ANY,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(H / 3 + W / 3, H / 3, 10), new Util.DistanceWeight(W / 2 + H / 2, H / 2, 90) }, new Vector2(W / 2, H / 2));


        // The apple, sand and forest batches subtract one from the rounded count, with a floor of
        // 1: round(7.92) - 1 = 7 on a 12 × 12 grid.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Apples, IslandMapStruct.Ownership.Purchasable, Mathf.Max(1, Mathf.RoundToInt(W * H * APPLE_ISLAND_RATIO)-1), BIOME_ANY,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0),10), 
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2),40) ,  
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4),30),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5),20) },
            new Vector2(W / 2, H / 2));
        // Stone and iron mines keep the full rounded count with a floor of 2, but only use central
        // cells; stone is weighted around (2W / 3, H / 2). If too few central cells are left, the
        // shortfall is logged and fewer mines are placed.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.StoneMine, IslandMapStruct.Ownership.Purchasable, Mathf.Max(2, Mathf.RoundToInt(W * H * APPLE_ISLAND_RATIO)), BIOME_CENTRAL,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0),20), 
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2),BORDER_Y) },
            new Vector2(W *2/3, H / 2));
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Sand, IslandMapStruct.Ownership.Purchasable, Mathf.Max(1, Mathf.RoundToInt(W * H * APPLE_ISLAND_RATIO)-1), BIOME_ANY,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 20), 
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2),BORDER_Y) ,  
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4),30),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5),15) },
            new Vector2(0, 0));
        // Iron is weighted from the (0, H) corner, the corner the yellow zone fills, but only
        // central cells are candidates.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.IronMine, IslandMapStruct.Ownership.Purchasable, Mathf.Max(2, Mathf.RoundToInt(W * H * APPLE_ISLAND_RATIO)), BIOME_CENTRAL,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), 20), 
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(4), Util.SqrtEvenSidedTriangle(3), BORDER_Y) ,  
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 30),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(7), Util.SqrtEvenSidedTriangle(6), 15) },
            new Vector2(0, H));
        // The forest ratio gives round(144 × 0.075) - 1 = 11 - 1 = 10 forests on a 12 × 12 grid.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Forest, IslandMapStruct.Ownership.Purchasable, Mathf.Max(1, Mathf.RoundToInt(W * H * FOREST_ISLAND_RATIO)-1), BIOME_ANY,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 20), 
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), 40) , 
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 20), 
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 10) },
            new Vector2(W / 2, H / 2));
        // A second apple batch with the same count and weights as the first; it runs after the
        // other batches, so it can only use the cells they left.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Apples, IslandMapStruct.Ownership.Purchasable, Mathf.Max(1, Mathf.RoundToInt(W * H * APPLE_ISLAND_RATIO)-1), BIOME_ANY,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 10), 
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), 40) ,  
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 30),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 20) },
            new Vector2(W / 2, H / 2));

        // Keyed on the main wincondition's own type being STORY_CAMPAIGN_MULTIPLE.
        if (settings.wincondition != null && settings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
        {
            // One purchasable city among central cells. It is taken out of the free cells here, so
            // the final fill does not decorate it, and it carries only the ids added below.
            var abandonedCities = AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.City, IslandMapStruct.Ownership.Purchasable, 1, BIOME_CENTRAL,
                                                                   new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 0),
                                                                               new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), BORDER_Y),
                                                                               new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 45),
                                                                               new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 30) },
                                                                   new Vector2(W / 2, H / 2));
            // Index 0 requires that the call placed one city, which needs at least one free
            // central cell at this point.
            abandonedCities[0].preDefinedTiles.Add("coldwild_house");
            abandonedCities[0].preDefinedTiles.Add("coldwild_tradepost");
            abandonedCities[0].postfixTiles.Add("coldwild_shipshop");
            // Kept in the static field so that Generate can flag this cell's trade post, house and
            // ship vendor by comparing coordinates.
            abandonedCity = abandonedCities[0];
            // A shipwreck in the low-x, low-y quadrant.
            AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, W / 2, 0, H / 2, IslandMapStruct.IslandType.Shipwreck, IslandMapStruct.Ownership.ByAiNonPurchasable);
        }

        // The mansion takes any cell still free; it is the last special island before the city
        // fill.
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, W, 0, H, IslandMapStruct.IslandType.Mansion, IslandMapStruct.Ownership.Purchasable);
        // Covers the whole grid, so after this call every cell has a planned tile.
        FillRemainingTilesWithCities(map, settings, ref preDefinedTiles, 0, W, 0, H);

        return preDefinedTiles;
    }

    /// <summary>
    /// Joins every prefix with every suffix, so "Gold" + "shire" gives "Goldshire", and shuffles
    /// the result. With 26 prefixes and 27 suffixes there are 702 names. Generate takes one per
    /// grid cell in loop order, so width × height must not exceed 702 or the list index runs past
    /// the end.
    /// </summary>
    private static List<string> GeneratePossibleIslandNameList()
    {
        List<string> result = new List<string>();
        var postfixMax = NAME_POSTFIX_LIST.Length;
        var prefixMax = NAME_PREFIX_LIST.Length;
        for (int prefix = 0; prefix < prefixMax; prefix++)
            for (int postfix = 0; postfix < postfixMax; postfix++)
                result.Add(NAME_PREFIX_LIST[prefix] + NAME_POSTFIX_LIST[postfix]);
        Util.ShuffleList(ref result);
        return result;
    }

    /// <summary>
    /// Changing either array changes the size of the name pool, which bounds the largest grid
    /// Generate can name.
    /// </summary>
    private static readonly string[] NAME_PREFIX_LIST = new[] { "Gold", "White", "Red", "Green", "Blue", "Sea", "Sky", "Land", "Raven", "South", "North", "Silver", "Copper", "Iron", "Mist", "Light", "Cloud", "Alder", "Brad", "Bright", "Castle", "Far", "Park", "Kings", "Stone", "Edge" };
    private static readonly string[] NAME_POSTFIX_LIST = new[] { "shire", "mount", "tree", "isle", "pole", "ham", "place", "hold", "bury", "burgh", "ford", "worth", "ville", "dale", "view", "port", "kirk", "field", "burn", "haven", "by", "lock", "low", "peak", "fell", "scar", "crag" };

    /// <summary>
    /// Writes the red zone as a right triangle in the high-x, low-y corner. Its side is Hhalf, and
    /// row y covers columns W - Hhalf + y to W - 1. The diagonal cell of each row gets a border two
    /// wide to its left, with an inverted marker between border and zone on odd rows, so the border
    /// steps one column per row. Example with W = H = 12 and Hhalf = 4: row 0 is red in columns 8
    /// to 11 with border in 6 and 7; row 1 is red in 9 to 11, inverted in 8, border in 6 and 7.
    /// </summary>
    private static void FillRedArea(GameMap currentMap, int W, int H)
    {

        // Hhalf is H / 3 rounded up to even: H = 9 gives 3, raised to 4, and H = 12 gives 4
        // unchanged.
        int Hhalf = H / 3;
        if (Hhalf % 2 == 1)
            Hhalf += 1;
        //fill out bottom right corner starting at the right-most corner
        currentMap.tileTypes[W - 1][Hhalf] = GameMap.TileType.RED_ZONE_BORDER;
        // A 2 × 2 border block at columns W - 2 and W - 1, rows Hhalf and Hhalf + 1, just past the
        // triangle's last row (Hhalf - 1), where the staircase meets the map edge.
        currentMap.tileTypes[W - 2][Hhalf] = GameMap.TileType.RED_ZONE_BORDER;
        currentMap.tileTypes[W - 1][Hhalf + 1] = GameMap.TileType.RED_ZONE_BORDER;
        currentMap.tileTypes[W - 2][Hhalf + 1] = GameMap.TileType.RED_ZONE_BORDER;

        for (int y = 0; y < Hhalf; y++)
        {
            for (int x = y; x < Hhalf; x++)
            {
                // Each row's border is written on the diagonal step, and the zone cells of that
                // row go at column W - Hhalf + x, to the right of the border, so the zone writes
                // never overwrite it.
                if (x == y)
                {
                    if (x % 2 == 1)
                    {
                        currentMap.tileTypes[W - Hhalf + x - 2][y] = GameMap.TileType.RED_ZONE_BORDER;
                        currentMap.tileTypes[W - Hhalf + x - 3][y] = GameMap.TileType.RED_ZONE_BORDER;
                        currentMap.tileTypes[W - Hhalf + x - 1][y] = TILE_TYPE_RED_INVERTED; //right side inverted
                    }
                    else
                    {
                        currentMap.tileTypes[W - Hhalf + x - 1][y] = GameMap.TileType.RED_ZONE_BORDER;
                        currentMap.tileTypes[W - Hhalf + x - 2][y] = GameMap.TileType.RED_ZONE_BORDER;
                    }
                }

                currentMap.tileTypes[W - Hhalf + x][y] = GameMap.TileType.RED_ZONE_BOTTOM_RIGHT;
            }
        }
    }

    /// <summary>
    /// Writes the yellow zone as a right triangle in the low-x, high-y corner, mirroring the red
    /// one. Row H - y - 1 covers columns 0 to Hhalf - y - 1, and the border runs two wide to the
    /// right of each row's last cell, with an inverted marker next to the zone when y is odd.
    /// Example with H = 12: row 11 is yellow in columns 0 to 3 with border in 4 and 5; row 10 is
    /// yellow in 0 to 2, inverted in 3, border in 4 and 5.
    /// </summary>
    private static void FillYellowArea(GameMap currentMap, int W, int H)
    {

        int Hhalf = H / 3;
        if (Hhalf % 2 == 1)
            Hhalf += 1;
        //fill out bottom left corner starting at the left-most corner
        currentMap.tileTypes[0][H - Hhalf - 1] = GameMap.TileType.YELLOW_ZONE_BORDER;
        // The seed block at columns 0 and 1, rows H - Hhalf - 2 and H - Hhalf - 1, lies just
        // beyond the triangle's last row, H - Hhalf.
        currentMap.tileTypes[1][H - Hhalf - 1] = GameMap.TileType.YELLOW_ZONE_BORDER;
        currentMap.tileTypes[0][H - Hhalf - 2] = GameMap.TileType.YELLOW_ZONE_BORDER;
        currentMap.tileTypes[1][H - Hhalf - 2] = GameMap.TileType.YELLOW_ZONE_BORDER;

        for (int y = 0; y < Hhalf; y++)
        {
            for (int x = 0; x < Hhalf - y; x++)
            {
                if (x == Hhalf - y - 1)
                {
                    if (y % 2 == 1)
                    {
                        currentMap.tileTypes[x + 2][H - y - 1] = GameMap.TileType.YELLOW_ZONE_BORDER;
                        currentMap.tileTypes[x + 3][H - y - 1] = GameMap.TileType.YELLOW_ZONE_BORDER;
                        currentMap.tileTypes[x + 1][H - y - 1] = TILE_TYPE_YELLOW_INVERTED; //right side inverted
                    }
                    else
                    {
                        currentMap.tileTypes[x + 1][H - y - 1] = GameMap.TileType.YELLOW_ZONE_BORDER;
                        currentMap.tileTypes[x + 2][H - y - 1] = GameMap.TileType.YELLOW_ZONE_BORDER;
                    }
                }

                currentMap.tileTypes[x][H - y - 1] = GameMap.TileType.YELLOW_ZONE_TOP_LEFT;
            }
        }
    }
    /// <summary>
    /// Writes the light-blue zone in the high-x, high-y corner with the red zone's staircase,
    /// counted down from the top row. It must run after FillRedArea and FillYellowArea, because it
    /// inspects their cells: where its seed block meets red, or a row's border meets yellow, it
    /// writes the combined markers instead of its own border.
    /// </summary>
    private static void FillLightBlueArea(GameMap currentMap, int W, int H)
    {

        int Hhalf = H / 3;
        if (Hhalf % 2 == 1)
            Hhalf += 1;
        //fill out bottom right corner starting at the left-most corner
        if (GameMap.TileIsRedZone(currentMap.tileTypes[W - 1][H - Hhalf - 1]))
        {
            // Only when the first seed cell already tests as red zone do all four seed cells get
            // the over-red marker.
            currentMap.tileTypes[W - 1][H - Hhalf - 1] = TILE_TYPE_LIGHTBLUE_OVER_RED;
            currentMap.tileTypes[W - 2][H - Hhalf - 1] = TILE_TYPE_LIGHTBLUE_OVER_RED;
            currentMap.tileTypes[W - 1][H - Hhalf - 2] = TILE_TYPE_LIGHTBLUE_OVER_RED;
            currentMap.tileTypes[W - 2][H - Hhalf - 2] = TILE_TYPE_LIGHTBLUE_OVER_RED;
        }
        else
        {
            // With H = 12 and Hhalf = 4 the seed rows are 6 and 7, while the red seed sits in rows
            // 4 and 5, so the red test fails and this plain border is written.
            currentMap.tileTypes[W - 1][H - Hhalf - 1] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
            currentMap.tileTypes[W - 2][H - Hhalf - 1] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
            currentMap.tileTypes[W - 1][H - Hhalf - 2] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
            currentMap.tileTypes[W - 2][H - Hhalf - 2] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
        }

        // Same column pattern as FillRedArea, mirrored to rows H - y - 1, so row H - 1 is the
        // widest: with W = H = 12, row 11 is light blue in columns 8 to 11 with border in 6 and 7.
        for (int y = 0; y < Hhalf; y++)
        {
            //when overlapping with yellow tiles. extend to the left

            for (int x = y; x < Hhalf; x++)
            {
                if (x == y)
                {
                    // If the cell just left of this row's zone already tests as yellow, both
                    // border cells become the over-yellow marker. If only the cell two to the left
                    // does, that cell and the next one left become over-yellow, and the gap gets
                    // the inverted light-blue marker. Otherwise the plain staircase is written.
                    if (GameMap.TileIsYellowZone(currentMap.tileTypes[W - Hhalf + x - 1][H - y - 1]))
                    {
                        currentMap.tileTypes[W - Hhalf + x - 2][H - y - 1] = TILE_TYPE_LIGHTBLUE_OVER_YELLOW;
                        currentMap.tileTypes[W - Hhalf + x - 1][H - y - 1] = TILE_TYPE_LIGHTBLUE_OVER_YELLOW;
                    }
                    else if (GameMap.TileIsYellowZone(currentMap.tileTypes[W - Hhalf + x - 2][H - y - 1]))
                    {
                        currentMap.tileTypes[W - Hhalf + x - 2][H - y - 1] = TILE_TYPE_LIGHTBLUE_OVER_YELLOW;
                        currentMap.tileTypes[W - Hhalf + x - 3][H - y - 1] = TILE_TYPE_LIGHTBLUE_OVER_YELLOW;
                        currentMap.tileTypes[W - Hhalf + x - 1][H - y - 1] = TILE_TYPE_LIGHTBLUE_INVERTED;
                    }
                    else if (x % 2 == 1)
                    {
                        currentMap.tileTypes[W - Hhalf + x - 2][H - y - 1] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
                        currentMap.tileTypes[W - Hhalf + x - 3][H - y - 1] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
                        currentMap.tileTypes[W - Hhalf + x - 1][H - y - 1] = TILE_TYPE_LIGHTBLUE_INVERTED;
                    }
                    else
                    {
                        currentMap.tileTypes[W - Hhalf + x - 1][H - y - 1] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
                        currentMap.tileTypes[W - Hhalf + x - 2][H - y - 1] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
                    }
                }
                currentMap.tileTypes[W - Hhalf + x][H - y - 1] = GameMap.TileType.LIGHTBLUE_ZONE_TOP_RIGHT;
            }
        }
    }



    /// <summary>
    /// Builds the whole map for a width × height grid and returns it. Order matters: zones are
    /// filled first because planning reads biomes, and tiles are planned next because the island
    /// loop and the static abandonedCity depend on them. Factions are registered and resource
    /// origins generated before any trade post reads currentMap.resourceOriginDictionary. Each grid
    /// cell then yields one island, in column-major order, and story campaigns add two more islands
    /// after the grid.
    /// </summary>
    public static GameMap Generate(int width, int height,GameMap.MapSettings gameSettings)
    {
        Debug.Log("Generating map with W:" + width + " and H:" + height);
        GameMap currentMap = new GameMap(width, height,gameSettings);

        //first we define the redwarehouse area:
        FillRedArea(currentMap, width, height);
        FillYellowArea(currentMap, width, height);
        FillLightBlueArea(currentMap, width, height);

        int namesIndex = 0;
        // One shuffled name per cell, consumed in loop order; see GeneratePossibleIslandNameList
        // for the grid-size limit.
        List<string> possibleNamesNotUsed = GeneratePossibleIslandNameList();
        
        //before generating the map we generate predefined tiles:
        Debug.Log("Adding pre-generated tiles");
        var preDefinedTiles = GetPreGeneratedTiles(width, height, currentMap, gameSettings);
        Debug.Log("Done");

        // Integer math gives width × 198 / width, which is 198 for any positive width, so
        // neighbouring columns sit TILE_W apart; the Y value likewise equals TILE_H.
        float islandDistanceX = width * TILE_W / width;
        float islandDistanceY = height * TILE_H / height;
        // Grid cell of the capital, the same as the (W / 2, H / 2) centre tile planned in
        // GetPreGeneratedTiles.
        int xhalf = width / 2;
        int yhalf = height / 2;
        int shipShopCount = 0;
        //register balance faction
        for (int i = 0; i < 4; i++)
        {
            // Four trade-guild factions with ids coldwild_tradeguild_0 to coldwild_tradeguild_3
            // share one translated name and the same three ranks. string.Format with no arguments
            // still parses the text, so a translation must not contain unescaped braces.
            string guildName = string.Format(TranslationHandler.Translate("guild_faction_name"));
            string guildId = "coldwild_tradeguild_" + i;
            currentMap.factions.availableFactions.Add(guildId, new FactionRelationship.Faction(guildId, guildName, new List<FactionRelationship.Faction.RelationshipLevel>()
        {
            new FactionRelationship.Faction.RelationshipLevel("trade_guild_rank_apprentice","trade_guild_rank_apprentice_desc",358),
            new FactionRelationship.Faction.RelationshipLevel("trade_guild_rank_journeyman","trade_guild_rank_journeyman_desc",600),
            new FactionRelationship.Faction.RelationshipLevel("trade_guild_rank_master","trade_guild_rank_master_desc",1000)
        }));
        }

        string shipFactionName = string.Format(TranslationHandler.Translate("ship_faction_name"));
        // A single shipwright faction keyed coldwild_shipshop; Dictionary.Add throws on a repeated
        // key, so these registrations rely on the fresh GameMap created above.
        currentMap.factions.availableFactions.Add("coldwild_shipshop", new FactionRelationship.Faction("coldwild_shipshop", shipFactionName, new List<FactionRelationship.Faction.RelationshipLevel>()
        {
            new FactionRelationship.Faction.RelationshipLevel("shipwright_rank_0","shipwright_rank_0_desc",120),
            new FactionRelationship.Faction.RelationshipLevel("shipwright_rank_1","shipwright_rank_1_desc",120)
        }));

        // Must come before the island loop, because every trade post is built with
        // currentMap.resourceOriginDictionary.
        currentMap.GenerateResourceOrigins();


        for (int xIndex = 0; xIndex < width; xIndex++)
        {
            for (int yIndex = 0; yIndex < height; yIndex++)
            {
                // Odd columns shift by 0.3 × 198 = 59.4, so yOffset is -0.2 on even columns and
                // 59.2 on odd ones, which staggers the grid.
                var yOffset = -0.2f + (xIndex % 2 * 0.3f * islandDistanceY);
                // Example for cell (3, 2): x = 50 + 594 plus a value between 19.8 and 99, and y =
                // 25 + 59.2 + 396 plus a value between 59.4 and 99, so y falls between 539.6 and
                // 579.2.
                Vector2 coordinates = new Vector2(BORDER_X + islandDistanceX * xIndex + UnityEngine.Random.Range(islandDistanceX * 0.1f, islandDistanceX * 0.5f),
                                                  BORDER_Y + yOffset + islandDistanceY * yIndex + UnityEngine.Random.Range(islandDistanceY * 0.3f, islandDistanceY * 0.5f));

                List<IslandTileStruct> islandTileStructList = new List<IslandTileStruct>();

                List<string> preDefinedTilesList = null;
                List<string> postfixTiles = null;
                IslandMapStruct.IslandType islandType;
                int biome;
                IslandMapStruct islandData;
                IslandTileStruct tileStruct;
                // The capitalIsland null check makes this branch run once, for the centre cell,
                // which gets fixed coordinates at the cell middle with no random jitter.
                if (xIndex == xhalf && yIndex == yhalf && currentMap.capitalIsland == null)
                {
                    coordinates = new Vector2(BORDER_X + islandDistanceX * (xIndex + 0.5f), BORDER_Y + islandDistanceY * (yIndex + 0.5f));
                    islandType = IslandMapStruct.IslandType.City;
                    var ownership = IslandMapStruct.Ownership.ByAiNonPurchasable;
                    biome = 0;
                    // islandId is taken from the current island count, before this island is added
                    // to the map.
                    islandData = new IslandMapStruct(coordinates, currentMap.islands.Count, islandType, ownership);
                    currentMap.capitalIsland = islandData;
                    islandData.visited = true;//The player starts here.
                    var tile = GetPredefinedTile(preDefinedTiles, xIndex, yIndex);
                    if (tile != null)
                    {
                        preDefinedTilesList = tile.preDefinedTiles;
                        postfixTiles = tile.postfixTiles;
                    }
                }
                else
                {
                    // Every cell has a planned tile after GetPreGeneratedTiles; the null branch
                    // makes a plain AI city with the cell's zone biome.
                    var tile = GetPredefinedTile(preDefinedTiles, xIndex, yIndex);
                    IslandMapStruct.Ownership ownership;
                    if (tile == null)
                    {
                        islandType = IslandMapStruct.IslandType.City;
                        ownership = IslandMapStruct.Ownership.ByAiNonPurchasable;
                        biome = getBiome(currentMap, xIndex, yIndex);
                    }
                    else
                    {
                        islandType = tile.tileType;
                        ownership = tile.ownership;
                        preDefinedTilesList = tile.preDefinedTiles;//hubs, trade posts, markets...
                        postfixTiles = tile.postfixTiles;
                        // The coordinate and weighted adders store biome 0, so the special islands
                        // they place count as central here, whatever zone they sit in.
                        biome = tile.biome;
                    }
                    islandData = new IslandMapStruct(coordinates, currentMap.islands.Count, islandType, ownership);
                }

                //Generate a name for each island on the map
                islandData.name = possibleNamesNotUsed[namesIndex++];

                tileStruct = null;

                // Each island type maps to its structures. A City builds from preDefinedTilesList,
                // while the other listed types get one fixed structure and ignore that list; a
                // type with no case gets no structure here.
                switch (islandType)
                {
                    case IslandMapStruct.IslandType.Market:
                        tileStruct = new MarketTileStruct("coldwild_market", 0, islandData.islandId);
                        islandTileStructList.Add(tileStruct);
                        break;

                    case IslandMapStruct.IslandType.City:
                        if (biome == BIOME_CENTRAL)
                        {
                            // The fuel depot value is 1 plus the Manhattan distance to the centre
                            // cell, capped at 5: a cell 2 columns and 1 row away gets 4, and
                            // anything 4 or more away gets 5.
                            tileStruct = new FuelDepotTileStruct("coldwild_fueldepot", 0, islandData.islandId, (byte)Mathf.Min(5, 1 + Mathf.Abs(yIndex - height / 2) + Mathf.Abs(xIndex - width / 2)));
                            islandTileStructList.Add(tileStruct);
                        }

                        // City cells come from the city fill, the abandoned city or the centre
                        // tile, each with a list; an id with no case below adds no structure.
                        for (int i = 0; i < preDefinedTilesList.Count; i++)
                        {

                            switch (preDefinedTilesList[i])
                            {
                                case "coldwild_tradeguild":
                                    tileStruct = new TradeGuildTileStruct("coldwild_tradeguild", 0, islandData.islandId, biome);
                                    islandTileStructList.Add(tileStruct);
                                    break;

                                case "coldwild_postoffice":
                                    tileStruct = new IslandTileStruct("coldwild_postoffice", 0, islandData.islandId, 0);
                                    islandTileStructList.Add(tileStruct);
                                    break;

                                case "coldwild_tradepost":
                                    // A trade post receives ResourceContainer(6), a random 0 to 4
                                    // from the exclusive int range, the resource origins, the
                                    // cell, the biome, whether this is the capital and whether
                                    // this cell is the abandoned city.
                                    tileStruct = new TradePostTileStruct("coldwild_tradepost", 0, islandData.islandId, new ResourceContainer(6), UnityEngine.Random.Range(0, 5), currentMap.resourceOriginDictionary,xIndex,yIndex, biome,currentMap.capitalIsland ==islandData, abandonedCity != null && abandonedCity.x == xIndex && abandonedCity.y == yIndex);
                                    islandTileStructList.Add(tileStruct);
                                    break;

                                case "coldwild_house":
                                    // The house value is 5 plus the whole-number Euclidean
                                    // distance from the centre cell: 3 columns and 4 rows away
                                    // gives sqrt(25) = 5, so 10; the cast to byte drops any
                                    // fraction.
                                    byte fuelIndex = (byte)Mathf.Sqrt(Mathf.Abs(xhalf - xIndex) * Mathf.Abs(xhalf - xIndex) + Mathf.Abs(yhalf - yIndex) * Mathf.Abs(yhalf - yIndex));
                                    tileStruct = new HouseTileStruct("coldwild_house", 0, islandData.islandId, (byte)(5 + fuelIndex),UnityEngine.Random.Range(0, 5), abandonedCity != null && abandonedCity.x == xIndex && abandonedCity.y == yIndex);
                                    islandTileStructList.Add(tileStruct);
                                    break;

                                case "coldwild_lighthouse":
                                    tileStruct = new IslandTileStruct("coldwild_lighthouse", 0, islandData.islandId, 0);
                                    islandTileStructList.Add(tileStruct);
                                    break;

                                case "coldwild_ship_workshop":
                                    tileStruct = new IslandTileStruct("coldwild_ship_workshop", 0, islandData.islandId, 0);
                                    islandTileStructList.Add(tileStruct);
                                    break;

                                case "coldwild_inn":
                                    tileStruct = new InnTileStruct("coldwild_inn", 0, islandData.islandId);
                                    islandTileStructList.Add(tileStruct);
                                    break;

                                // The Griette ids added by the inn pass become plain structures
                                // named by the id.
                                case "coldwild_griette_explorer":
                                case "coldwild_griette_builder":
                                case "coldwild_griette_merchant":
                                case "coldwild_griette_musician":
                                    tileStruct = new IslandTileStruct(preDefinedTilesList[i], 0, islandData.islandId, 0);
                                    islandTileStructList.Add(tileStruct);
                                    break;

                            }
                            // Gives the city's biome to the structure that tileStruct refers to
                            // after this step.
                            if (tileStruct != null)
                                tileStruct.biome = biome;
                        }
                        break;


                    // The huge fish, carrot, hands, botanical, trade hub and giants islands
                    // replace the drawn name with a translated one; the drawn name is still
                    // consumed from the pool.
                    case IslandMapStruct.IslandType.HugeFish:
                        tileStruct = new FishGodTileStruct("coldwild_hugefish", 0, islandData.islandId, coordinates);
                        islandTileStructList.Add(tileStruct);
                        islandData.name = TranslationHandler.Translate("coldwild_hugefish");
                        break;
                    case IslandMapStruct.IslandType.Mansion:
                        tileStruct = new MansionTileStruct("coldwild_mansion", 0, islandData.islandId);
                        islandTileStructList.Add(tileStruct);
                        break;
                    case IslandMapStruct.IslandType.Carrot:
                        // The carrot faction is registered when its island is reached;
                        // GetPreGeneratedTiles places one carrot island, so the key is added once.
                        string carrotFactionName = string.Format(TranslationHandler.Translate("carrot_faction_name"));
                        currentMap.factions.availableFactions.Add("coldwild_carrot", new FactionRelationship.Faction("coldwild_carrot", carrotFactionName, new List<FactionRelationship.Faction.RelationshipLevel>()
        {
            new FactionRelationship.Faction.RelationshipLevel("carrot_friend_acuaintance","carrot_friend_acuaintance_desc",30),
            new FactionRelationship.Faction.RelationshipLevel("carrot_friend_friend","carrot_friend_friend_desc",60)
        }));
                        tileStruct = new CarrotTileStruct("coldwild_carrot", 0, islandData.islandId);
                        islandTileStructList.Add(tileStruct);
                        islandData.name = TranslationHandler.Translate("coldwild_carrot");
                        break;
                    case IslandMapStruct.IslandType.GiantHands:
                        tileStruct = new GiantHandsTileStruct("coldwild_hands", 0, islandData.islandId);
                        islandTileStructList.Add(tileStruct);
                        islandData.name = TranslationHandler.Translate("coldwild_hands");
                        break;
                    case IslandMapStruct.IslandType.Botanical:
                        tileStruct = new BotanicalGardenTileStruct("coldwild_botanical", 0, islandData.islandId);
                        islandTileStructList.Add(tileStruct);
                        islandData.name = TranslationHandler.Translate("coldwild_botanical");
                        break;

                    // Adding to postfixTiles here feeds the postfix loop below in the same
                    // iteration, so the trade hub also gets a Griette explorer structure; the id
                    // goes into the planned tile's own list.
                    case IslandMapStruct.IslandType.TradeHub:
                        tileStruct = new IslandTileStruct("coldwild_special_workshop", 0, islandData.islandId, 0);
                        islandTileStructList.Add(tileStruct);
                        islandData.name = TranslationHandler.Translate("trade_hub_island");
                        postfixTiles.Add("coldwild_griette_explorer");
                        break;
                    case IslandMapStruct.IslandType.GemMine:
                        tileStruct = new IslandTileStruct("coldwild_gems", 0, islandData.islandId, 0);
                        islandTileStructList.Add(tileStruct);
                        break;
                    case IslandMapStruct.IslandType.StoneMine:
                        tileStruct = new IslandTileStruct("coldwild_stone", 0, islandData.islandId, 0);
                        islandTileStructList.Add(tileStruct);
                        break;
                    case IslandMapStruct.IslandType.Lake:
                        tileStruct = new IslandTileStruct("coldwild_lake_island", 0, islandData.islandId, 0);
                        islandTileStructList.Add(tileStruct);
                        break;
                    case IslandMapStruct.IslandType.IronMine:
                        tileStruct = new IslandTileStruct("coldwild_iron", 0, islandData.islandId, 0);
                        islandTileStructList.Add(tileStruct);
                        break;
                    case IslandMapStruct.IslandType.Forest:
                        tileStruct = new IslandTileStruct("coldwild_forest", 0, islandData.islandId, 0);
                        islandTileStructList.Add(tileStruct);
                        break;
                    case IslandMapStruct.IslandType.Sand:
                        tileStruct = new IslandTileStruct("coldwild_sandpit", 0, islandData.islandId, 0);
                        islandTileStructList.Add(tileStruct);
                        break;
                    case IslandMapStruct.IslandType.Wheat:
                        tileStruct = new IslandTileStruct("coldwild_wheat_field", 0, islandData.islandId, 0);
                        islandTileStructList.Add(tileStruct);
                        break;
                    case IslandMapStruct.IslandType.Spices:
                        tileStruct = new IslandTileStruct("coldwild_spice_isle", 0, islandData.islandId, 0);
                        islandTileStructList.Add(tileStruct);
                        break;
                    case IslandMapStruct.IslandType.Tea:
                        tileStruct = new IslandTileStruct("coldwild_tea_isle", 0, islandData.islandId, 0);
                        islandTileStructList.Add(tileStruct);
                        break;
                    case IslandMapStruct.IslandType.Apples:
                        tileStruct = new IslandTileStruct("coldwild_apples", 0, islandData.islandId, 0);
                        islandTileStructList.Add(tileStruct);
                        break;
                    case IslandMapStruct.IslandType.Giants:
                        tileStruct = new IslandTileStruct("coldwild_giants", 0, islandData.islandId, 0);
                        islandTileStructList.Add(tileStruct);
                        islandData.name = TranslationHandler.Translate("coldwild_giants");
                        break;
                    case IslandMapStruct.IslandType.Bank:
                        //Add destiny result tile
                        tileStruct = new BankTileStruct("coldwild_bank", 0, islandData.islandId);
                        islandTileStructList.Add(tileStruct);
                        break;
                    case IslandMapStruct.IslandType.Shipwreck:
                        tileStruct = new ShipWreckChickenTileStruct("coldwild_shipwreck", 0, islandData.islandId);
                        islandTileStructList.Add(tileStruct);
                        break;
                }
                // Only the type-based structures are shuffled; postfix structures are appended
                // afterwards, so they always come after them.
                Util.ShuffleList(ref islandTileStructList);
                // The capital check at the end of this block gives the centre island a starter
                // vendor with a starter and a tiny ship when no vendor was planned there. The city
                // fill leaves the centre tile without a vendor id, so the capital gets that
                // starter vendor.
                if (postfixTiles != null)
                {
                    for (int index = 0; index < postfixTiles.Count; index++)
                    {
                        switch (postfixTiles[index])
                        {
                            case "coldwild_shipshop":
                                // Central vendors pick one of two line-ups at random, three ships
                                // or the same three plus a large one, and come with no extra
                                // house.
                                if (biome == BIOME_CENTRAL)
                                {
                                    int shipShopID = UnityEngine.Random.Range(0, 2);
                                    ShipData[] ships = null;
                                    switch (shipShopID)
                                    {
                                        case 0:
                                            ships = new ShipData[] { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.VERY_SMOL), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.SMOL), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM) };
                                            break;
                                        case 1:
                                            ships = new ShipData[] { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.VERY_SMOL), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.SMOL), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LARGE) };
                                            break;
                                    }
                                    islandTileStructList.Add(new ShipVendorTileStruct("coldwild_shipshop", 0, islandData.islandId, ships, abandonedCity != null && abandonedCity.x == xIndex && abandonedCity.y == yIndex));
                                }
                                else
                                {
                                    IslandTileStruct shipshop = null;
                                    // Zone vendors sell a fixed three-ship line-up per biome and
                                    // are paired with a house, which is added only when the city
                                    // has no house id, so this never gives a city a second house.
                                    if (biome == BIOME_RED)
                                    {
                                        shipshop = new ShipVendorTileStruct("coldwild_shipshop", 0, islandData.islandId, new ShipData[] { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LARGE), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.REDZONE), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.YUGE) }, abandonedCity != null && abandonedCity.x == xIndex && abandonedCity.y == yIndex);
                                    }
                                    else if (biome == BIOME_YELLOW)
                                    {
                                        shipshop = new ShipVendorTileStruct("coldwild_shipshop", 0, islandData.islandId, new ShipData[] { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LARGE), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.YUGE), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LIGHTBLUEZONE) }, abandonedCity != null && abandonedCity.x == xIndex && abandonedCity.y == yIndex);
                                    }
                                    else if (biome == BIOME_LIGHTBLUE)
                                    {
                                        shipshop = new ShipVendorTileStruct("coldwild_shipshop", 0, islandData.islandId, new ShipData[] { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LARGE), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.YELLOWZONE), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.YUGE) }, abandonedCity != null && abandonedCity.x == xIndex && abandonedCity.y == yIndex);
                                    }
                                    shipshop.biome = biome;
                                    //we need a house for this guy to be able to recruit stuff.
                                    if (!preDefinedTilesList.Contains("coldwild_house"))
                                    {
                                        // Same value rule as the planned house: 5 plus the
                                        // truncated distance from the centre cell.
                                        byte fuel = (byte)Mathf.Sqrt(Mathf.Abs(xhalf - xIndex) * Mathf.Abs(xhalf - xIndex) + Mathf.Abs(yhalf - yIndex) * Mathf.Abs(yhalf - yIndex));
                                        IslandTileStruct house = new HouseTileStruct("coldwild_house", 0, islandData.islandId, (byte)(5 + fuel), UnityEngine.Random.Range(0, 5), abandonedCity != null && abandonedCity.x == xIndex && abandonedCity.y == yIndex);
                                        house.biome = biome;
                                        islandTileStructList.Add(house);
                                    }
                                    islandTileStructList.Add(shipshop);
                                }
                                shipShopCount++;
                                break;

                            case "coldwild_hub_statue":
                            case "coldwild_griette_explorer":
                            case "coldwild_griette_builder":
                            case "coldwild_griette_merchant":
                            case "coldwild_griette_musician":
                                // Statue and Griette postfix ids become plain structures named by
                                // the id.
                                islandTileStructList.Add(new IslandTileStruct(postfixTiles[index], 0, islandData.islandId, 0));
                                break;
                        }
                    }


                    //here we add starter ship if this is the capital island of the archipelago
                    if (currentMap.capitalIsland == islandData && !postfixTiles.Contains("coldwild_shipshop"))
                        islandTileStructList.Add(new ShipVendorTileStruct("coldwild_shipshop", 0, islandData.islandId, new ShipData[] { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.STARTER), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.TINY) }, false));
                }
                // Structures are attached in list order: the shuffled type structures first, then
                // the postfix ones.
                foreach (IslandTileStruct islandTile in islandTileStructList)
                    islandData.AddTile(islandTile);

                currentMap.AddIsland(islandData);
            }
        }

        // Story campaigns add two islands outside the grid loop; their ids continue from the
        // island count.
        if (gameSettings.GetCondition(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE) != null)
        {
            //If theres the three wise men condition, we add the three wise men islands.
            float quadX = width * TILE_W / 3;
            // quadX and quadY are a third of the grid's world size, computed in integers before
            // the float conversion: width 12 gives 12 × 198 / 3 = 792.
            float quadY = height * TILE_H / 3;
            // The wisemen structure gets the world position of the centre cell, xhalf × 198 and
            // yhalf × 198, along with the two thirds.
            var wisemenIslandTile = new WisemenTileStruct("coldwild_wisemen", 0, currentMap.islands.Count, new ResourceContainer(6), 0, new Vector2(xhalf * TILE_W, yhalf * TILE_H),new Vector2(quadX, quadY));
            // The island sits at the structure's centre plus the sine and cosine of its angle in
            // degrees, scaled by quadX and quadY; at angle 0 it lies quadY along y from the
            // centre.
            var wisemenisland = new IslandMapStruct(new Vector2(wisemenIslandTile.centerPosX + (Mathf.Sin(wisemenIslandTile.angle * Mathf.PI / 180) * quadX),
                                                                wisemenIslandTile.centerPosY + Mathf.Cos(wisemenIslandTile.angle * Mathf.PI / 180) * quadY), currentMap.islands.Count, IslandMapStruct.IslandType.Wisemen, IslandMapStruct.Ownership.ByAiNonPurchasable);
            wisemenisland.name = TranslationHandler.Translate("coldwild_wisemen");
            wisemenisland.AddTile(wisemenIslandTile);
            currentMap.AddIsland(wisemenisland);
            //and the griette music room.

            wisemenisland = new IslandMapStruct(new Vector2(BORDER_X + islandDistanceX * (width/2+0.6f), BORDER_Y + islandDistanceY * 0.4f), currentMap.islands.Count, IslandMapStruct.IslandType.HiddenTreasure, IslandMapStruct.Ownership.ByAiNonPurchasable);
            // The music room reuses the variable and sits at grid column width / 2 + 0.6 and row
            // 0.4, with width / 2 in integers: width 12 gives x = 50 + 198 × 6.6 = 1356.8 and y =
            // 25 + 79.2 = 104.2.
            wisemenisland.name = TranslationHandler.Translate("coldwild_griette_musician");
            wisemenisland.AddTile(new IslandTileStruct("coldwild_griette_musician", 0, wisemenisland.islandId, 0));
            currentMap.AddIsland(wisemenisland);
        }

        return currentMap;
    }

    /// <summary>
    /// Returns the first planned tile at (x, y), or null. It scans the list linearly, and callers
    /// invoke it once per grid cell, so planning cost grows with the number of cells times the
    /// number of tiles already planned.
    /// </summary>
    static PredefinedTile GetPredefinedTile(List<PredefinedTile> preGeneratedTiles, int x, int y)
    {
        for (int i = 0; i < preGeneratedTiles.Count; i++)
        {
            if (preGeneratedTiles[i].x == x && preGeneratedTiles[i].y == y)
                return preGeneratedTiles[i];
        }
        return null;
    }

    /// <summary>
    /// Set by GetPreGeneratedTiles in story campaigns and read by Generate to flag the abandoned
    /// city's structures; because it is static, it keeps the last planned city between calls.
    /// </summary>
    private static PredefinedTile abandonedCity = null;
}
