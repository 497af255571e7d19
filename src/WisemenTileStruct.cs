/*
 * Holds the wise men's tile state: a shop inventory that is topped up to fixed amounts, and an
 * elliptical orbit (centre, x and y radii and current angle). The constructor does not set angle,
 * so a new tile starts at 0. Load reads the fields in exactly the order Save writes them, after
 * the base data, so any added field must go in the same place in both methods.
 */
using System.IO;
using UnityEngine;

// The wise men's island: it circles the map's centre (moved by GameMap.NewDay) and they sell their remedies from inventory
public class WisemenTileStruct : IslandTileStruct
{
    /// <summary>
    /// These are the stock targets: on restock, each ware is topped up to its amount.
    /// </summary>
    public static readonly ResourceContainer.StoredItem[] WARES = new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_medicine", 5) };

    public ResourceContainer inventory;
    public int refreshDay;
    public float angle;
    public float centerPosX;
    public float centerPosY;
    public float rotationRadiusX;
    public float rotationRadiusY;

    public WisemenTileStruct() : base() { }

    public WisemenTileStruct(string _buildingType, int _buildingLevel, int _islandId, ResourceContainer _inventory, int _refreshDay, Vector2 _center, Vector2 _rotationRadius) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        inventory = _inventory;
        refreshDay = _refreshDay;
        centerPosX = _center.x;
        centerPosY = _center.y;
        rotationRadiusX = _rotationRadius.x;
        rotationRadiusY = _rotationRadius.y;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        inventory = new ResourceContainer(reader, saveVer);
        refreshDay = reader.ReadInt32();
        angle = reader.ReadSingle();
        centerPosX = reader.ReadSingle();
        centerPosY = reader.ReadSingle();
        rotationRadiusX = reader.ReadSingle();
        rotationRadiusY = reader.ReadSingle();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        inventory.Save(writer);
        writer.Write(refreshDay);
        writer.Write(angle);
        writer.Write(centerPosX);
        writer.Write(centerPosY);
        writer.Write(rotationRadiusX);
        writer.Write(rotationRadiusY);
    }

    // refills the wares once a week, on its refresh day
    public override void NewDay(int dayNum)
    {
        // Restocks only when dayNum equals refreshDay exactly.
        if (dayNum == refreshDay)
        {
            foreach (ResourceContainer.StoredItem ware in WARES)
            {
                // Tops up rather than adds. With 2 medicine left, missing is 5 − 2 = 3. A stock at
                // or above 5 is left as it is.
                int missing = ware.amount - inventory.CountAmount(ware.key);
                if (missing > 0)
                    inventory.Add(ware.key, missing, ResourceLoader.GetMaxStackSize(ware.key));
            }
        }
    }

    public int getPrice(string key)
    {
        // The price is the resource's base bronze-coin price, with no markup from this tile.
        return ResourceLoader.activeLoader.GetResource(key).basePriceBronzeCoins;
    }
}
