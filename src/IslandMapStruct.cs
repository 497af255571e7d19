/*
 * Holds one island on the world map: its position, id, type, ownership, visited flag, name and an
 * ordered list of building tiles. An island is either built fresh through the first constructor
 * and filled with AddTile, or rebuilt from a save through the BinaryReader constructor, which
 * reads the fields in the same order Save writes them. AddTile and RemoveTile keep each tile's
 * tileId equal to its index in tiles. The lookup methods scan tiles by building-type string and
 * treat abandoned trade posts, houses and ship shops specially. getPossibleActions turns the tiles
 * present into the ship-route actions a route can perform at this island.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using DG.Tweening;
using UnityEngine.UI; 
using UnityEngine.EventSystems;

public class IslandMapStruct {
     public string name;
     public int islandId;
     public Vector2 mapPos;
     /// <summary>
     /// List order is the order Save writes and the loader restores, and AddTile and RemoveTile
     /// keep each entry's tileId equal to its index here.
     /// </summary>
     public List<IslandTileStruct> tiles;
     public bool visited;
     public IslandType islandType;
     public Ownership ownership;

    /// <summary>
    /// tiles starts empty and name is left at its default here, so it must be assigned before the
    /// island is saved or shown.
    /// </summary>
    public IslandMapStruct(Vector2 _mapPos, int _islandId, IslandType _islandType,Ownership _islandOwnership)
    {
        this.tiles = new List<IslandTileStruct>();
        this.mapPos = _mapPos;
        this.visited = false;
        this.islandId = _islandId;
        this.islandType = _islandType;
        this.ownership = _islandOwnership;
    }

    /// <summary>
    /// Must read exactly what Save writes, in the same order, so a change to one needs the same
    /// change to the other. loadedSaveVer is passed to each tile's Load and also gates the type
    /// migration below.
    /// </summary>
    public IslandMapStruct(BinaryReader reader, int loadedSaveVer)
    {
        int tilesCount = reader.ReadInt32();
        tiles = new List<IslandTileStruct>();
        for (int i = 0; i < tilesCount; ++i)
        {
            // Save writes each tile's buildingType before the tile's own data, so reading it first
            // chooses which subclass is created and whose Load then reads that data.
            string buildingType = reader.ReadString();
            switch (buildingType)
            {
                case "coldwild_tradepost":
                    tiles.Add(new TradePostTileStruct());
                    break;
                case "coldwild_storage":
                    tiles.Add(new StorageTileStruct());
                    break;
                case "coldwild_market":
                    tiles.Add(new MarketTileStruct());
                    break;
                case "coldwild_shipshop":
                    tiles.Add(new ShipVendorTileStruct());
                    break;

                case "coldwild_lumbermill":
                    tiles.Add(new LumberMillTileStruct());
                    break;
                case "coldwild_windmill":
                    tiles.Add(new WindmillTileStruct());
                    break;

                case "coldwild_lumberjack":
                    tiles.Add(new LumberjackTileStruct());
                    break;
                case "coldwild_house":
                    tiles.Add(new HouseTileStruct());
                    break;
                case "coldwild_fueldepot":
                    tiles.Add(new FuelDepotTileStruct());
                    break;
                case "coldwild_tradeguild":
                    tiles.Add(new TradeGuildTileStruct());
                    break;
                case "coldwild_apple_garden":
                    tiles.Add(new AppleGathererTileStruct());
                    break;


                case "coldwild_oven":
                    tiles.Add(new OvenTileStruct());
                    break;
                case "coldwild_forge":
                    tiles.Add(new ForgeTileStruct());
                    break;
                case "coldwild_alchemist":
                    tiles.Add(new AlchemistTileStruct());
                    break;
                case "coldwild_tool_workshop":
                    tiles.Add(new ToolWorkshopTileStruct());
                    break;

                case "coldwild_iron_quarry":
                    tiles.Add(new IronQuarryTileStruct());
                    break;
                case "coldwild_stone_quarry":
                    tiles.Add(new StoneQuarryTileStruct());
                    break;
                case "coldwild_gem_quarry":
                    tiles.Add(new GemQuarryTileStruct());
                    break;
                case "coldwild_sand_digging":
                    tiles.Add(new SandMineTileStruct());
                    break;

                case "coldwild_wheat_farm":
                    tiles.Add(new WheatFarmTileStruct());
                    break;
                case "coldwild_tea_gatherer":
                    tiles.Add(new TeaGathererTileStruct());
                    break;
                case "coldwild_spice_gatherer":
                    tiles.Add(new SpiceGathererTileStruct());
                    break;

                case "coldwild_inn":
                    tiles.Add(new InnTileStruct());
                    break;
                case "coldwild_shipwreck":
                    tiles.Add(new ShipWreckChickenTileStruct());
                    break;
                case "coldwild_bank":
                    tiles.Add(new BankTileStruct());
                    break;

                case "coldwild_hugefish":
                    tiles.Add(new FishGodTileStruct());
                    break;
                case "coldwild_carrot":
                    tiles.Add(new CarrotTileStruct());
                    break;
                case "coldwild_hands":
                    tiles.Add(new GiantHandsTileStruct());
                    break;

                case "coldwild_botanical":
                    tiles.Add(new BotanicalGardenTileStruct());
                    break;

                case "coldwild_wisemen":
                    tiles.Add(new WisemenTileStruct());
                    break;

				case "coldwild_caravan_office":
					tiles.Add(new ShippingOfficeTileStruct());
					break;

				case "coldwild_mansion":
					tiles.Add(new MansionTileStruct());
					break;

				case "coldwild_ora_workshop":
					tiles.Add(new OrasWorkshopTileStruct());
					break;

				case "coldwild_watertower":
					tiles.Add(new WaterTowerTileStruct());
					break;

                // Any type string not listed above, whether unknown or without a dedicated
                // subclass, is loaded as a plain IslandTileStruct.
                default:
                    tiles.Add(new IslandTileStruct());
                    break;

            }

            // Each iteration adds exactly one tile, so tiles[i] is the one just created.
            tiles[i].Load(reader, loadedSaveVer);
        }

        // C# evaluates arguments left to right, so x is read before y, matching the order Save
        // writes them.
        mapPos = new Vector2(reader.ReadSingle(), reader.ReadSingle());
        visited = reader.ReadBoolean();
        islandId = reader.ReadInt32();
        islandType = (IslandType)reader.ReadInt32();
        // For saves below version 11, a stored Mansion value becomes GemMine. From version 11 on
        // it is kept as it is.
        if (loadedSaveVer < 11 && islandType == IslandType.Mansion)
        {
            islandType = IslandType.GemMine;
        }
        ownership = (Ownership)reader.ReadInt32();
        name = reader.ReadString();
    }

     /// <summary>
     /// The id is taken before adding, so it equals the new index: with 3 tiles present, the added
     /// tile gets tileId 3.
     /// </summary>
     public void  AddTile(IslandTileStruct tile)
    {
        tile.tileId = tiles.Count;
        tiles.Add(tile);
    }

     /// <summary>
     /// Only the first tile whose buildingType matches decides the result. For a trade post, house
     /// or ship shop it returns whether that tile is not abandoned, and for any other type it
     /// returns true. No match returns false.
     /// </summary>
     public bool HasTile(string islandIndicator)
    {
        
        for(int i = 0;i <tiles.Count;i++)
        {
            if(tiles[i].buildingType == islandIndicator)
            {
                if (islandIndicator == TradePostTileStruct.TRADEPOST_IDENTIFICATOR)
                    return !((TradePostTileStruct)tiles[i]).abandoned;
                else if (islandIndicator == HouseTileStruct.HOUSE_IDENTIFICATOR)
                {
                    return !((HouseTileStruct)tiles[i]).abandoned;
                }
                else if (islandIndicator == ShipVendorTileStruct.SHIP_SHOP_IDENTIFICATOR)
                {
                    return !((ShipVendorTileStruct)tiles[i]).abandoned;
                }
                else
                {
                    return true;
                }
            }
        }

        return false;
    }
     
     /// <summary>
     /// Scans tiles in list order. When includeAbandoned is false, an abandoned house or ship shop
     /// is skipped and the search goes on, but an abandoned trade post ends the search with null.
     /// When includeAbandoned is true, the first match of any type is returned.
     /// </summary>
     public IslandTileStruct GetFirstTileWithType(string buildingType,bool includeAbandoned = false)
    {

        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i].buildingType == buildingType)
            {
                
                if (tiles[i].buildingType == TradePostTileStruct.TRADEPOST_IDENTIFICATOR)
                {
                    if (((TradePostTileStruct)tiles[i]).abandoned && !includeAbandoned)
                    {

                        return null;
                    }
                    else
                    {
                        return tiles[i];
                    }
                    
                }
                else if (tiles[i].buildingType == HouseTileStruct.HOUSE_IDENTIFICATOR)
                {
                    if (((HouseTileStruct)tiles[i]).abandoned && !includeAbandoned)
                    {

                        continue;
                    }
                    else
                    {
                        return tiles[i];
                    }
                }
                else if (tiles[i].buildingType == ShipVendorTileStruct.SHIP_SHOP_IDENTIFICATOR)
                {
                    if (((ShipVendorTileStruct)tiles[i]).abandoned && !includeAbandoned)
                    {

                        continue;
                    }
                    else
                    {
                        return tiles[i];
                    }
                }
                else
                {
                    return tiles[i];
                }
            }
        }

        return null;
    }

     /// <summary>
     /// Writes the tile count, then each tile's buildingType string followed by its own data, then
     /// x, y, visited, islandId, islandType and ownership as ints, and name last.
     /// </summary>
     public void Save(BinaryWriter writer)
    {
        writer.Write(tiles.Count);
        for (int i = 0; i < tiles.Count; ++i)
        {
            writer.Write(tiles[i].buildingType);
            tiles[i].Save(writer);
        }

        writer.Write(mapPos.x);
        writer.Write(mapPos.y);

        writer.Write(visited);
        writer.Write(islandId);
        writer.Write((int)islandType);
        writer.Write((int)ownership);
        writer.Write(name);
    }

     /// <summary>
     /// Returns the translated direction of point (x, y) as seen from this island, with larger y
     /// counted as north. Example: island at (10, 10), point (5, 20): 10 &gt; 5 gives west and 10
     /// &lt; 20 gives north, so the result is direction_northwest. If either coordinate is equal,
     /// no branch returns and the result is an empty string.
     /// </summary>
     public string RelativePositionOfOtherCoordinatesAgainstThisIsle(float x, float y)
    {
        if (mapPos.x > x)
        {
            if (mapPos.y > y)
            {
                return TranslationHandler.Translate("direction_southwest");
            }
            else if (mapPos.y < y)
            {
                return TranslationHandler.Translate("direction_northwest");
            }
        }
        else if (mapPos.x < x)
        {
            if (mapPos.y > y)
            {
                return TranslationHandler.Translate("direction_southeast");
            }
            else if (mapPos.y < y)
            {
                return TranslationHandler.Translate("direction_northeast");
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Uses a linear Contains check, so WAIT appears once no matter how many tiles offer it.
    /// </summary>
    public void AddIfUnique(List<ShipRoute.PointType> pointList, ShipRoute.PointType newPoint)
    {
        if (!pointList.Contains(newPoint))
        {
            pointList.Add(newPoint);
        }
    }

     /// <summary>
     /// Builds the action list from every tile's type without checking abandoned flags. Only WAIT
     /// is deduplicated; other actions are added once per tile, so two storages, or a storage and a
     /// mansion, put UNLOAD in the list twice. Mansion, shipwreck, lake and water tower tiles add
     /// no WAIT themselves.
     /// </summary>
     public List<ShipRoute.PointType> getPossibleActions()
     {
         List<ShipRoute.PointType> points = new List<ShipRoute.PointType>();
         for (int i = 0; i < tiles.Count; i++)
         {
             switch (tiles[i].buildingType)
             {
                 case TradePostTileStruct.TRADEPOST_IDENTIFICATOR:
                     points.Add(ShipRoute.PointType.SELL);
                    points.Add(ShipRoute.PointType.BUY);
                    points.Add(ShipRoute.PointType.BUY_UP_TO);
                    points.Add(ShipRoute.PointType.SELL_DONT_WAIT);
                     AddIfUnique(points, ShipRoute.PointType.WAIT);
                     break;

                 case StorageTileStruct.STORAGE_IDENTIFICATOR:
                     points.Add(ShipRoute.PointType.LOAD);
                     points.Add(ShipRoute.PointType.UNLOAD);
                     points.Add(ShipRoute.PointType.LOAD_WAIT_FOR_X);
                     points.Add(ShipRoute.PointType.UNLOAD_SPECIFIC);
                     AddIfUnique(points, ShipRoute.PointType.WAIT);
                     break;

                 case InnTileStruct.INN_IDENTIFICATOR:
                     points.Add(ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE);
                     
                     AddIfUnique(points, ShipRoute.PointType.WAIT);
                     break;

                 case MarketTileStruct.MARKET_IDENTIFICATOR:
                     points.Add(ShipRoute.PointType.BAZAAR_SELL);
                     AddIfUnique(points, ShipRoute.PointType.WAIT);
                     break;

				 case "coldwild_mansion":
					points.Add(ShipRoute.PointType.UNLOAD);
					points.Add(ShipRoute.PointType.UNLOAD_SPECIFIC);
					break;

					case "coldwild_shipwreck":
					// Relies on a shipwreck tile being a ShipWreckChickenTileStruct, which the
					// loader creates for this type string. Unloading wheat is offered only while
					// its status is CHICKEN.
					if ((tiles[i] as ShipWreckChickenTileStruct).status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN)
						points.Add(ShipRoute.PointType.UNLOAD_WHEAT);
					break;

				 case "coldwild_lake_island":
					 points.Add(ShipRoute.PointType.TAKE_WATER);
					 break;

				 case "coldwild_watertower":
					 points.Add(ShipRoute.PointType.DELIVER_WATER);
					 points.Add(ShipRoute.PointType.TAKE_WATER);
					 break;
             }
         }

         return points;
     }

     /// <summary>
     /// RemoveAt shifts later tiles down one index, so their ids are decremented to keep tileId
     /// equal to index. Example: with ids 0, 1, 2, 3, removing 1 leaves the remaining tiles with
     /// ids 0, 1, 2. An id outside the list makes RemoveAt throw ArgumentOutOfRangeException.
     /// </summary>
     public void RemoveTile(int tileId)
     {
         tiles.RemoveAt(tileId);
         for (int i = tileId; i < tiles.Count; ++i)
         {
             --tiles[i].tileId;
         }
     }

     /// <summary>
     /// Save stores this as its int value, so adding members at the end keeps older saves readable.
     /// Inserting or reordering members changes what older saves decode to.
     /// </summary>
     public enum IslandType{
        None,
        Market,
        City,
        Forest,
        LumberCamp,
        GemMine,
        StoneMine,
        Giants,
        Lake,
        IronMine,
        HugeFish,
        Apples,
        Sand,
        Bank,
        Carrot,
        GiantHands,
        TradeHub,
        Wheat,
        Tea,
        Spices,
        Mansion,
        Wisemen,
        HiddenTreasure,
        Shipwreck,
        Botanical,
     };

     /// <summary>
     /// Also saved by its int value, so the same ordering rule applies. Purchasable is 0, the value
     /// of an unset field.
     /// </summary>
     public enum Ownership{
        Purchasable,
        ByPlayer,
        ByAiNonPurchasable,
        ByAiPurchasable
     }
}
