/*
 * Holds the world map: a grid of tile zone codes, the islands with their building tiles, faction
 * relations, resource origin points and an optional reveal map. Save writes these to a binary
 * stream in a fixed order, and the reading constructor reads them back in that same order, using
 * the save version to skip fields that older saves lack. Once ConnectToTimeEvents has run, Receive
 * routes observer messages. Daily ticks move Wisemen islands, advance each tile, warn about full
 * storage and refresh supply-inn progress; weekly ticks charge upkeep and monthly ticks advance
 * tiles. Query helpers find islands and tiles by id, building, visit state, distance and biome,
 * and classify zone codes.
 */
using System;
using static FogOfWar;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using static ObserverEngine;

[Serializable]
public class GameMap : ObserverListener
{
	/// <summary>
	/// Integer codes stored in tileTypes; codes 10 and 11 pass none of the three single-zone checks
	/// at the end of the class.
	/// </summary>
	public struct TileType
	{
		public const int BASIC = 0;
		public const int RED_ZONE_BOTTOM_RIGHT = 1;
		public const int RED_ZONE_BORDER = 2;
		public const int RED_ZONE_MASK = 3;
		public const int YELLOW_ZONE_TOP_LEFT = 4;
		public const int YELLOW_ZONE_BORDER = 5;
		public const int YELLOW_ZONE_MASK = 6;
		public const int LIGHTBLUE_ZONE_TOP_RIGHT = 7;
		public const int LIGHTBLUE_ZONE_BORDER = 8;
		public const int LIGHTBLUE_ZONE_MASK = 9;

		public const int LIGHTBLUE_YELLOW_ZONE_MASK = 10;
		public const int LIGHTBLUE_RED_ZONE_MASK = 11;
	}

	public struct MapSettings
	{
		public bool extraBig;
		public Wincondition wincondition;
		/// <summary>
		/// Returns the top-level condition if its type matches, or else the first nested match when
		/// the top level is STORY_CAMPAIGN_MULTIPLE, and otherwise null; only one level of nesting
		/// is searched.
		/// </summary>
		public Wincondition GetCondition(Wincondition.ConditionType condType)
		{
			if (this.wincondition != null)
			{
				if (this.wincondition.conditionType == condType)
					return this.wincondition;
				else if(this.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
				{
					MultipleConditions cond = (MultipleConditions)this.wincondition;
					for(int c = 0; c < cond.allConditions.Count; c++)
					{
						if (cond.allConditions[c].conditionType == condType)
							return cond.allConditions[c];
					}
				}
			}
			return null;
		}
	}

	public List<IslandMapStruct> islands;
	public int mapTileWidth;
	public int mapTileHeight;
	/// <summary>
	/// Null until assigned; Save writes a presence flag so the loader knows whether reveal data
	/// follows.
	/// </summary>
	public RevealMap revealMap;
	/// <summary>
	/// Save stores this as its index in islands, so it must be an entry of that list.
	/// </summary>
	public IslandMapStruct capitalIsland;
	public FactionRelationship factions;
	/// <summary>
	/// Maps a resource id to tile coordinates, filled either from the save or by
	/// GenerateResourceOrigins.
	/// </summary>
	public Dictionary<string, Vector2> resourceOriginDictionary;
	/// <summary>
	/// Indexed [column][row]: mapTileWidth columns, each holding mapTileHeight codes.
	/// </summary>
	public int[][] tileTypes;

	public MapSettings gamemodeSettings;

	/// <summary>
	/// Grid size given to saves older than version 9, which carry no tile codes.
	/// </summary>
	public const int PRE_MAP_EXPANSION_W = 4;
	public const int PRE_MAP_EXPANSION_H = 4;

	/// <summary>
	/// Builds an empty map with every tile BASIC, and with no islands, reveal map or capital until
	/// they are added.
	/// </summary>
	public GameMap(int W, int H, MapSettings _gamemodeSettings)
	{
		mapTileWidth = W;
		mapTileHeight = H;
		tileTypes = new int[W][];
		for(int i = 0; i < mapTileWidth; i++)
		{
			tileTypes[i] = new int[mapTileHeight];
			for(int j = 0; j < mapTileHeight; j++)
			{
				tileTypes[i][j] = 0;
			}
		}

		gamemodeSettings = _gamemodeSettings;

		resourceOriginDictionary = new Dictionary<string, Vector2>();
		islands = new List<IslandMapStruct>();
		factions = new FactionRelationship();
		revealMap = null;
		capitalIsland = null;
	}

    /// <summary>
    /// Reads fields in exactly the order Save writes them, so a change to either method must be
    /// mirrored in the other.
    /// </summary>
    public GameMap (BinaryReader reader, int loadedSaveVer)
    {
        this.mapTileWidth = reader.ReadInt32();
        this.mapTileHeight = reader.ReadInt32();

        // Older saves still hold a width and height, which are read above to keep the stream
        // aligned and are then replaced by the 4 by 4 default.
        if(loadedSaveVer < 9)
        {
            this.mapTileWidth = PRE_MAP_EXPANSION_W;
            this.mapTileHeight = PRE_MAP_EXPANSION_H;
            this.tileTypes = new int[this.mapTileWidth][];
            for (int i = 0; i < this.mapTileWidth; i++)
            {
                this.tileTypes[i] = new int[this.mapTileHeight];
                for (int j = 0; j < this.mapTileHeight; j++)
                {
                    this.tileTypes[i][j] = TileType.BASIC;
                }
            }
        }
        else
        {
            this.tileTypes = new int[this.mapTileWidth][];
            for (int i = 0; i < this.mapTileWidth; i++)
            {
                this.tileTypes[i] = new int[this.mapTileHeight];
                for (int j = 0; j < this.mapTileHeight; j++)
                {
                    this.tileTypes[i][j] = reader.ReadInt32();
                }
            }
        }

        bool manualGamemode = reader.ReadBoolean();
        this.gamemodeSettings = new MapSettings();
        // Without the flag, the settings keep a null win condition.
        if (manualGamemode)
            this.gamemodeSettings.wincondition = Wincondition.loadWincondition(reader, loadedSaveVer);

        this.islands = new List<IslandMapStruct>();
        int amount = reader.ReadInt32();
        Debug.LogWarning("Reading " + amount + " island data");
        for (int i = 0; i < amount; ++i)
        {
            IslandMapStruct loadedIsland = new IslandMapStruct(reader, loadedSaveVer);
            this.islands.Add(loadedIsland);
        }
        int capitalIndex = reader.ReadInt32();
        // The islands must be read first, because the capital is stored as an index into them.
        this.capitalIsland = this.islands[capitalIndex];

        this.factions = new FactionRelationship();
        this.factions.Load(reader, loadedSaveVer);

        Debug.LogWarning("Reading price dictionary");
        this.resourceOriginDictionary = new Dictionary<string, Vector2>();
        // Saves before version 7 hold no origin table, so one is generated instead of read.
        if(loadedSaveVer < 7)
            this.GenerateResourceOrigins();
        else
        {
            int numOrigins = reader.ReadInt32();
            for(int i = 0; i < numOrigins; i++)
            {
                string id = reader.ReadString();
                float x = reader.ReadSingle();
                float y = reader.ReadSingle();

                resourceOriginDictionary.Add(id, new Vector2(x, y));
            }
        }

        Debug.LogWarning("Reading reveal map data");
        bool hasRevealMap = reader.ReadBoolean();
        if (hasRevealMap)
        {
            this.revealMap = new RevealMap(0, 0);
            // Load fills the reveal map from the stream after it is constructed.
            this.revealMap.Load(reader, loadedSaveVer);
        }
    }

	public int GetVisitedIslandCount()
    {
		int count = 0;
		foreach(IslandMapStruct island in this.islands)
        {
			if (island.visited)
				count++;
        }
		return count;
    }

	/// <summary>
	/// Divides by the tile size and floors: a point 2.5 tile widths along x and 0.4 tile heights
	/// along y lands in column 2, row 0. Positions outside 0..GetMapW() or 0..GetMapH() index past
	/// the array and throw.
	/// </summary>
	public int GetTileIdByMapCoords(Vector2 mapPos)
	{
		int mapX = (int)Mathf.Floor(mapPos.x / MapGenerator.TILE_W);
		int mapY = (int)Mathf.Floor(mapPos.y / MapGenerator.TILE_H);
		return this.tileTypes[mapX][mapY];
	}

    /// <summary>
    /// Layout: width and height, then tile codes column by column, a win-condition flag with its
    /// type and data, the island count and islands, the capital index, factions, origin count with
    /// id/x/y triples, and a reveal-map flag with its data.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(this.mapTileWidth);
        writer.Write(this.mapTileHeight);
        for(int i = 0; i < this.mapTileWidth; i++)
        {
            for(int j = 0; j < this.mapTileHeight; j++)
            {
                writer.Write(this.tileTypes[i][j]);
            }
        }

        if (this.gamemodeSettings.wincondition != null)
        {
            writer.Write(true);
            writer.Write((int)this.gamemodeSettings.wincondition.conditionType);
            this.gamemodeSettings.wincondition.Save(writer);
        }
        else
            writer.Write(false);

        writer.Write(this.islands.Count);
        for (int i = 0; i < this.islands.Count; ++i)
        {
            islands[i].Save(writer);
        }
        // The loader uses this position to pick the capital back out of the reloaded list.
        int capitalIndex = this.islands.IndexOf(capitalIsland);
        writer.Write(capitalIndex);
        this.factions.Write(writer);

        writer.Write(this.resourceOriginDictionary.Count);
        foreach (KeyValuePair<string, Vector2> pair in this.resourceOriginDictionary)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value.x);
            writer.Write(pair.Value.y);
        }

        if (this.revealMap != null)
        {
            writer.Write(true);
            this.revealMap.Save(writer);
        }
        else
        {
            writer.Write(false);
        }
    }

    public void AddIsland(IslandMapStruct island)
    {
        this.islands.Add(island);
    }

    public void NewDay(int dayNum)
    {
        foreach (IslandMapStruct island in this.islands)
        {
            if(island.islandType == IslandMapStruct.IslandType.Wisemen)
            {
                //handle wisemen movement
                WisemenTileStruct wisemen = island.tiles[0] as WisemenTileStruct;
                // Wisemen islands circle an ellipse around their center, moving 10 to 20 degrees a
                // day, and the modulo keeps the angle in 0..360.
                wisemen.angle += UnityEngine.Random.Range(10f, 20f);
                wisemen.angle %= 360f;

                // Sine drives x and cosine drives y, so angle 0 sits radiusY from the center along
                // y, and angle 90 sits radiusX from it along x.
                island.mapPos = new Vector2(wisemen.centerPosX + Mathf.Sin(wisemen.angle * Mathf.Deg2Rad) * wisemen.rotationRadiusX, wisemen.centerPosY + Mathf.Cos(wisemen.angle * Mathf.Deg2Rad) * wisemen.rotationRadiusY);
                // Listeners on ISLAND_DATA get the moved island's id at index 2.
                ObserverMessage msg = new ObserverMessage("MAP_REPOSITION_MESSAGE");
                msg.data.Add(2, wisemen.islandId);
                SingletonTemplate<ObserverEngine>.instance.SendGameMessage("ISLAND_DATA", msg);
            }

            foreach (IslandTileStruct tile in island.tiles)
            {
                // Each tile advances before the storage check, so the warning reflects that day's
                // changes.
                tile.NewDay(dayNum);
                // Only full storage tiles on player-owned islands warn, and the cast relies on
                // every coldwild_storage tile being a StorageTileStruct.
                if (island.ownership == IslandMapStruct.Ownership.ByPlayer && tile.buildingType == "coldwild_storage" && (tile as StorageTileStruct).inventory.CountFreeSlots() == 0)
                {
                    tile.SendMapMessage(TranslationHandler.Translate("storage_full_map_warning"));
                }
            }

            if(island.islandType == IslandMapStruct.IslandType.HugeFish)
            {
                FishGodTileStruct godling = island.tiles[0] as FishGodTileStruct;
                // HugeFish islands are only announced here, while stopMovement is false; this
                // method does not change their mapPos.
                if(!godling.stopMovement)
                {
                    ObserverMessage msg = new ObserverMessage("MAP_REPOSITION_MESSAGE");
                    msg.data.Add(2, godling.islandId);
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("ISLAND_DATA", msg);
                }
            }
        }
        // Supply-inn progress refreshes daily whether that condition is the top-level one or
        // nested in a multiple condition.
        if(this.gamemodeSettings.wincondition != null)
        {
            if(this.gamemodeSettings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS) != null)
            {
                ((SupplyInnsCondition)this.gamemodeSettings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS)).RefreshProgress(Profile.getInstance().activeSession);
            }
        }
    }

    public void NewMonth(int monthNum)
    {
        foreach (IslandMapStruct island in this.islands)
        {
            foreach (IslandTileStruct tile in island.tiles)
            {
                tile.NewMonth(monthNum);
            }
        }
    }

    /// <summary>
    /// Receive gets nothing until this call registers the map with the observer engine.
    /// </summary>
    public void ConnectToTimeEvents()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("IN_GAME_DAY_TIMER", this);
        SingletonTemplate<ObserverEngine>.instance.AddListener("ISLAND_DATA", this);
    }

    public void Receive(ObserverMessage message)
    {
        if(message.key == "IN_GAME_TIMER_NEW_DAY")
        {
            this.NewDay((int)message.data[0]);
            // Clearing the flag lets a daily action be taken again on the new day.
            Profile.getInstance().activeSession.dailyActionTaken = false;
            Profile.getInstance().activeSession.economy.DriveDemandUp();
        }
        else if(message.key == "IN_GAME_TIMER_NEW_WEEK")
        {
            GameSession session = Profile.getInstance().activeSession;
            // Upkeep is charged as one weekly sum: salaries of 100, caravan costs of 50 and base
            // costs of 30 take 180 money.
            session.resources.ChangeMoneyBy(-(session.getCrewSalary() + session.getCaravanMaintenance() + session.getBaseMaintenance()));
            // Caravan fuel use is tallied per week, so it restarts here.
            session.caravanFuelConsumed = 0f;
        }
        else if(message.key == "IN_GAME_TIMER_NEW_MONTH")
        {
            this.NewMonth((int)message.data[0]);
        }
        else if (message.key == "RESOURCE_PRODUCED")
        {
            // Only messages whose index 4 flag is set add to storage; index 2 names the island,
            // and -1 means none.
            if((bool)message.data[4])
            {
                int islandId = (int)message.data[2];
                if(islandId != -1)
                {
                    StorageTileStruct storage = null;
                    // The id indexes islands by list position, unlike GetIslandWithId, which
                    // searches by islandId.
                    foreach (IslandTileStruct tile in this.islands[islandId].tiles)
                    {
                        // Only the island's first storage tile receives the goods, and without one
                        // nothing is stored.
                        if (tile.buildingType == "coldwild_storage")
                        {
                            storage = tile as StorageTileStruct;
                            break;
                        }
                    }
                    if (storage != null)
                    {
                        string res = (string)message.data[0];
                        int amount = (int)message.data[1];
                        // The amount from index 1 is added under the resource's stack limit, and
                        // then the inventory is re-sorted.
                        storage.inventory.Add(res, amount, ResourceLoader.GetMaxStackSize(res));
                        storage.inventory.AutoArrange();
                    }
                }
            }
        }
        else if (message.key == "MONEY_MADE")
        {
            // The same index 4 flag gates income, and index 1 holds the amount.
            if((bool)message.data[4])
            {
                Profile.getInstance().activeSession.resources.ChangeMoneyBy((int)message.data[1]);
            }
        }
    }

    /// <summary>
    /// Linear search by islandId that returns null when nothing matches.
    /// </summary>
    public IslandMapStruct GetIslandWithId(int targetIsland)
    {
        for(int i = 0; i < this.islands.Count; i++)
        {
            if(this.islands[i].islandId == targetIsland)
            {
                return this.islands[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The distance test is strict and applies only when allowedDist is not negative; the biome
    /// comes from the first tile, and -1 accepts every biome.
    /// </summary>
    public List<IslandMapStruct> getUnvisitedIslandsWithBuilding(string buildingType, Vector2 shipPos, float allowedDist = -1, int allowedBiome = -1)
    {
        List<IslandMapStruct> islands = new List<IslandMapStruct>();
        for (int j = 0; j < this.islands.Count; j++)
        {
            if (!this.islands[j].visited && (allowedDist < 0f || Vector2.Distance(shipPos, this.islands[j].mapPos) < allowedDist))
            {
                // Islands with no tiles pass the biome test but then match no building.
                if(allowedBiome < 0 || this.islands[j].tiles.Count <= 0 || this.islands[j].tiles[0].biome == allowedBiome)
                {
                    foreach (IslandTileStruct tile in this.islands[j].tiles)
                    {
                        if (tile.buildingType == buildingType)
                        {
                            islands.Add(this.islands[j]);
                            // The break keeps each island in the result once, even when it has
                            // several matching buildings.
                            break;
                        }
                    }
                }
            }
        }

        return islands;
    }

    public List<IslandMapStruct> getIslandsWithBuilding(string buildingType, int allowedBiome = -1)
    {
        // This local list shadows the field, so the field is read through this.islands.
        List<IslandMapStruct> islands = new List<IslandMapStruct>();
        for (int j = 0; j < this.islands.Count; j++)
        {
            // Unlike the unvisited search, this one skips islands without tiles before comparing
            // the first tile's biome.
            if (this.islands[j].tiles.Count > 0 && (allowedBiome == -1 || allowedBiome == this.islands[j].tiles[0].biome))
            {
                foreach (IslandTileStruct tile in this.islands[j].tiles)
                {
                    if (tile.buildingType == buildingType)
                    {
                        islands.Add(this.islands[j]);
                        break;
                    }
                }
            }
        }

        return islands;
    }

    /// <summary>
    /// Returns every matching tile on every island, so one island may contribute several.
    /// </summary>
    public List<IslandTileStruct> getAllBuildingsOfType(string buildingType)
    {
        List<IslandTileStruct> tiles = new List<IslandTileStruct>();
        for (int i = 0; i < this.islands.Count; ++i)
        {
            foreach (IslandTileStruct tile in this.islands[i].tiles)
            {
                if (tile.buildingType == buildingType)
                {
                    tiles.Add(tile);
                }
            }
        }
        return tiles;
    }

    /// <summary>
    /// Spreads origins over the grid's cell indices, pairing the distribution and the resource ids
    /// by position; Dictionary.Add throws on a repeated id, so this needs an empty dictionary.
    /// </summary>
    public void GenerateResourceOrigins()
    {
        List<int> indexDistribution = Util.RandomEvenDistribution(TradePostTileStruct.possible_resource_ids.Length, mapTileWidth * mapTileHeight);
        for(int i = 0; i < indexDistribution.Count; i++)
        {
            string resId = TradePostTileStruct.possible_resource_ids[i];
            if (resId == "res_wheat")
            {
                // Wheat always originates at the last column of row 0.
                resourceOriginDictionary.Add(resId, new Vector2(mapTileWidth - 1, 0));
            }
            else
            {
                // A cell index is split by the width: with a width of 4, index 9 gives (2, 1).
                resourceOriginDictionary.Add(resId, new Vector2(indexDistribution[i] / mapTileWidth, indexDistribution[i] % mapTileWidth));
            }
        }
    }

    /// <summary>
    /// Map width in world units, the same units that GetTileIdByMapCoords divides.
    /// </summary>
    public int GetMapW()
    {
        return this.mapTileWidth * MapGenerator.TILE_W;
    }

    public int GetMapH()
    {
        return this.mapTileHeight * MapGenerator.TILE_H;
    }

    /// <summary>
    /// Each zone test accepts its color's corner, border and mask codes, so codes 10 and 11 fail
    /// all three tests.
    /// </summary>
    public static bool TileIsRedZone(int tileType)
    {
        switch(tileType)
        {
            case TileType.RED_ZONE_BORDER:
            case TileType.RED_ZONE_BOTTOM_RIGHT:
            case TileType.RED_ZONE_MASK:
                return true;
            default:
                return false;
        }
    }

    public static bool TileIsYellowZone(int tileType)
    {
        switch (tileType)
        {
            case TileType.YELLOW_ZONE_BORDER:
            case TileType.YELLOW_ZONE_MASK:
            case TileType.YELLOW_ZONE_TOP_LEFT:
                return true;
            default:
                return false;
        }
    }

    public static bool TileIsLightblueZone(int tileType)
    {
        switch (tileType)
        {
            case TileType.LIGHTBLUE_ZONE_BORDER:
            case TileType.LIGHTBLUE_ZONE_MASK:
            case TileType.LIGHTBLUE_ZONE_TOP_RIGHT:
                return true;
            default:
                return false;
        }
    }
}
