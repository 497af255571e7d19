/*
 * Trade guild tile data that adds a persisted mailbox flag to the base tile. Biome 0 guilds start
 * with a mailbox, and InstallMailbox sets it for others.
 */
using System.IO;
using UnityEngine;

public class TradeGuildTileStruct : IslandTileStruct {
    public bool hasMailbox;

    public TradeGuildTileStruct() : base()
    {

    }
    public TradeGuildTileStruct(string _buildingType, int _buildingLevel, int _islandId,int _biome):base(_buildingType,_buildingLevel,_islandId,0)
    {
        biome = _biome;
        if(biome == 0)
        {
            hasMailbox = true;
        }
        else
        {
            hasMailbox = false;
        }
    }
    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Saves from before FULL_RELEASE have no stored flag, so it is derived from the biome, as
        // in the constructor.
        if (saveVer >= Profile.Version.FULL_RELEASE)
        {
            hasMailbox = reader.ReadBoolean();
        }
        else
        {
            hasMailbox = biome == 0;
        }
    }
    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        // Written after the base data, matching the order Load reads it in.
        writer.Write(hasMailbox);
    }

    public void InstallMailbox()
    {
        hasMailbox = true;
    }
}
