/*
 * Extends the island tile record with a mansion inventory, a parts counter and one tile map per
 * editor layer. These are read and written after the base fields, in a fixed order.
 */
using System.Collections.Generic;
using System.IO;

public class MansionTileStruct : IslandTileStruct
{
	public enum MansionLayer
	{
		STRUCTURE_BASICS,
		STRUCTURE_DECORATIONS,
		STRUCTURE_FACADE,
		FACADE_COLUMNS,
		GROUND_DECOR,
		LAYER_AMOUNT
	}

	public ResourceContainer inventory;

	/// <summary>
	/// One dictionary per MansionLayer value except LAYER_AMOUNT, mapping an int key to a tile
	/// index. The parameterless constructor leaves this and inventory null until Load runs.
	/// </summary>
	public Dictionary<int, int>[] layerTiles;

	public int partsBought = 3;

	public MansionTileStruct()
	{
	}

	public MansionTileStruct(string _buildingType, int _buildingLevel, int _islandId)
		: base(_buildingType, _buildingLevel, _islandId)
	{
		InitLayers();
		inventory = new ResourceContainer(16);
	}

	private void InitLayers()
	{
		layerTiles = new Dictionary<int, int>[5];
		for (int i = 0; i < 5; i++)
		{
			layerTiles[i] = new Dictionary<int, int>();
		}
	}

	public override void Load(BinaryReader reader, int saveVer)
	{
		base.Load(reader, saveVer);
		inventory = new ResourceContainer(reader, saveVer);
		partsBought = reader.ReadInt32();
		// Layers are recreated before reading, so saves older than version 12, which hold no layer
		// data, load with every layer empty. Zero tile indexes are dropped, and a repeated key
		// makes Add throw.
		InitLayers();
		if (saveVer >= 12)
		{
			for (int i = 0; i < layerTiles.Length; i++)
			{
				int tileCount = reader.ReadInt32();
				for (int j = 0; j < tileCount; j++)
				{
					int key = reader.ReadInt32();
					int tileIndex = reader.ReadInt32();
					if (tileIndex != 0)
					{
						layerTiles[i].Add(key, tileIndex);
					}
				}
			}
		}
	}

	public override void Save(BinaryWriter writer)
	{
		// Always writes the layer block, matching the version-12 read path: per layer a count,
		// then key and value pairs.
		base.Save(writer);
		inventory.Save(writer);
		writer.Write(partsBought);
		for (int i = 0; i < layerTiles.Length; i++)
		{
			writer.Write(layerTiles[i].Count);
			foreach (KeyValuePair<int, int> item in layerTiles[i])
			{
				writer.Write(item.Key);
				writer.Write(item.Value);
			}
		}
	}

	public void LevelUp()
	{
		// Inventory grows only while partsBought stays below 10. Raising it from 3 to 4 passes 4 +
		// 4*4 = 20 to Expand.
		partsBought++;
		if (partsBought < 10)
		{
			inventory.Expand(4 + partsBought * 4);
		}
	}
}
