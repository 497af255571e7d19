using System.IO;
using UnityEngine;

// Holds water brought by ships or caravans; while it has water, the farms and gatherers of its island produce more (IslandTileStruct.getWaterBonus)
public class WaterTowerTileStruct : IslandTileStruct
{
    public const int WATER_PER_LEVEL = 100;
    public const int WATER_USED_PER_DAY = 5;

    public int waterLeft;

    public WaterTowerTileStruct() : base() { }

    public WaterTowerTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        waterLeft = reader.ReadInt32();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(waterLeft);
    }

    public int getMaxWater()
    {
        return WATER_PER_LEVEL * (buildingLevel + 1);
    }

    // +50% per tower level while there is water left
    public float getBonus()
    {
        return waterLeft > 0 ? 1.0f + 0.5f * (buildingLevel + 1) : 1.0f;
    }

    public override void NewDay(int dayNum)
    {
        waterLeft = Mathf.Max(0, waterLeft - WATER_USED_PER_DAY);
    }
}
