/*
 * Tile data for the botanical garden, adding an upgradeProgress counter that Save writes after the
 * base tile fields and Load reads back in the same order.
 */
using System.IO;

public class BotanicalGardenTileStruct : IslandTileStruct
{
    public int upgradeProgress;

    public BotanicalGardenTileStruct()
    {

    }

    public BotanicalGardenTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId)
    { 
        upgradeProgress = 0;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        upgradeProgress = reader.ReadInt32();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(upgradeProgress);
    }
}
