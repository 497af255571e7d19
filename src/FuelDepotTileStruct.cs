/*
 * Tile state for a fuel depot: a per-unit fuel price stored as one byte after the base tile data,
 * with no staff needed.
 */
using UnityEngine;

public class FuelDepotTileStruct : IslandTileStruct
{
    /// <summary>
    /// Being a byte limits the price to 0–255 gold per unit.
    /// </summary>
    public byte costPerFuel;

    public FuelDepotTileStruct()
    {
        //serialization ctor    
    }

    public FuelDepotTileStruct(string _buildingType, int _buildingLevel, int _islandId, byte _costPerFuel) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        costPerFuel = _costPerFuel;
    }

    /// <inheritdoc />
    public override void Load(System.IO.BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        costPerFuel = reader.ReadByte();
    }

    /// <inheritdoc />
    public override void Save(System.IO.BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(costPerFuel);
    }
}
