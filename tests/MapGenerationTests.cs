/*
 * Checks map generation in two ways: the sandbox map that a fixed-seed new game creates, and a 10
 * by 10 campaign map built directly with a four-goal MultipleConditions. The campaign map is
 * written to a memory stream and read back at the current save version. Each tile is then compared
 * with its reloaded copy for type, and checked for its position id, a building processor and a
 * faction key the map knows.
 */
using System.IO;
using System.Linq;
using Xunit;
using Type = IslandMapStruct.IslandType;

public class MapGenerationTests : GameTest
{
	[Fact]
	public void A_campaign_map_gets_zones_special_islands_towns_and_factions_with_tiles_the_game_knows_and_a_sandbox_only_what_it_needs()
	{
		SailingTests.NewGame(3);
		GameMap sandbox = Session.currentMap;
		// A sandbox leaves out the story islands, has two inns and has no lighthouse.
		Assert.DoesNotContain(sandbox.islands, i => i.islandType == Type.Wisemen || i.islandType == Type.HiddenTreasure || i.islandType == Type.HugeFish || i.islandType == Type.Botanical || i.islandType == Type.Shipwreck);
		Assert.Equal(2, sandbox.getAllBuildingsOfType("coldwild_inn").Count);
		Assert.Empty(sandbox.getAllBuildingsOfType("coldwild_lighthouse"));
		MultipleConditions goal = new MultipleConditions(4);
		GameMap map = MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = goal });
		Session.AssignMap(map);

		// Three corners carry the red, yellow and light blue zones, while the centre tile at 5,5
		// stays basic.
		Assert.True(GameMap.TileIsRedZone(map.tileTypes[9][0]) && GameMap.TileIsYellowZone(map.tileTypes[0][9]) && GameMap.TileIsLightblueZone(map.tileTypes[9][9]));
		Assert.Equal(GameMap.TileType.BASIC, map.tileTypes[5][5]);
		// The campaign map has 102 islands. Each listed special type appears exactly once and
		// markets appear twice.
		Assert.Equal(102, map.islands.Count);
		foreach (Type single in new[] { Type.Giants, Type.Carrot, Type.GiantHands, Type.TradeHub, Type.Botanical, Type.HugeFish, Type.Shipwreck, Type.Wisemen, Type.HiddenTreasure })
			Assert.Single(map.islands, i => i.islandType == single);
		Assert.Equal(2, map.islands.Count(i => i.islandType == Type.Market));
		Assert.Contains(map.islands, i => i.islandType == Type.Bank);

		IslandMapStruct capital = map.capitalIsland;
		Assert.True(capital.visited && capital.HasTile("coldwild_tradepost") && capital.HasTile("coldwild_postoffice") && capital.HasTile("coldwild_fueldepot"));
		Assert.Contains(((ShipVendorTileStruct)capital.GetFirstTileWithType("coldwild_shipshop")).availableShipList, s => s.shipType == ShipData.SHIP_TYPE.STARTER);
		// The second goal's target is 4, the same as the inn count asserted next.
		Assert.Equal(4, goal.allConditions[1].targetProgress);
		Assert.Equal(4, map.getAllBuildingsOfType("coldwild_inn").Count);
		Assert.Single(map.getAllBuildingsOfType("coldwild_lighthouse"));
		Assert.True(map.getAllBuildingsOfType("coldwild_shipshop").Count >= 5);
		Assert.All(new[] { "coldwild_tradeguild_0", "coldwild_tradeguild_1", "coldwild_tradeguild_2", "coldwild_tradeguild_3", "coldwild_shipshop", "coldwild_carrot" },
			key => Assert.True(map.factions.availableFactions.ContainsKey(key)));
		// Every resource the trade posts can deal in needs a recorded origin.
		Assert.All(TradePostTileStruct.possible_resource_ids, key => Assert.True(map.resourceOriginDictionary.ContainsKey(key)));

		MemoryStream stream = new MemoryStream();
		map.Save(new BinaryWriter(stream));
		// The writer and reader share one stream, so Position is rewound to 0 to start reading at
		// the first byte written.
		stream.Position = 0;
		GameMap loaded = new GameMap(new BinaryReader(stream), Profile.CURRENT_SAVE_FILE_VERSION);
		for (int i = 0; i < map.islands.Count; i++)
		{
			for (int t = 0; t < map.islands[i].tiles.Count; t++)
			{
				IslandTileStruct tile = map.islands[i].tiles[t];
				Assert.Equal(tile.GetType(), loaded.islands[i].tiles[t].GetType());
				// Tile ids equal list positions, which is how the island view finds a tile's
				// object.
				Assert.Equal(t, tile.tileId);
				Assert.NotNull(BuildingProcessorFactory.GetTileProcessor(tile));
				// An empty faction key means the tile belongs to no faction, so the check is
				// skipped.
				if (tile.getFactionKey() != string.Empty) Assert.True(map.factions.availableFactions.ContainsKey(tile.getFactionKey()), tile.getFactionKey());
			}
		}
	}
}
