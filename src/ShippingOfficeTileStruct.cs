/*
 * Stores the ships waiting at a shipping office tile; building level sets the capacity, and the
 * list is saved after the base tile data. A ship counts as unused when it has no route.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ShippingOfficeTileStruct : IslandTileStruct {
    private const int SHIPS_PER_LEVEL = 2;

    public List<ShipData> availableShipList;

    public ShippingOfficeTileStruct() {
        this.availableShipList = new List<ShipData>();
    }

    public ShippingOfficeTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel,_islandId,25) {
        this.availableShipList = new List<ShipData>();
    }

    /// <summary>
    /// Two ships per level, counting from level 0: level 0 holds 2 and level 2 holds (2 + 1) * 2 =
    /// 6.
    /// </summary>
    public int GetMaxShips() {
        return (this.buildingLevel + 1) * ShippingOfficeTileStruct.SHIPS_PER_LEVEL;
    }

    public int GetFreeShipSlots() {
        return this.GetMaxShips() - this.availableShipList.Count;
    }

    public void AddShip(ShipData ship) {
        this.availableShipList.Add(ship);
    }

    /// <summary>
    /// Takes a list index rather than an id on the ship, so every later ship moves down one place.
    /// </summary>
    public void RemoveShip(int id) {
        this.availableShipList.RemoveAt(id);
    }

    /// <summary>
    /// Replaces the list with exactly as many ships as the count read; the count comes before the
    /// ship records, matching Save.
    /// </summary>
    public override void Load(BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);

        int shipCount = reader.ReadInt32();

        this.availableShipList = new List<ShipData>();

        for (int i = 0; i < shipCount; i++) {
            this.availableShipList.Add(new ShipData(reader, saveVer));
        }
    }

    public override void Save(BinaryWriter writer) {
        base.Save(writer);

        writer.Write(this.availableShipList.Count);

        for (int i = 0; i < this.availableShipList.Count; i++) {
            this.availableShipList[i].Save(writer);
        }

    }

    public int GetUnusedShips() {
        int unlinkedCount = 0;

        foreach (ShipData sd in this.availableShipList) {
            if (! sd.HasRoute()) {
                unlinkedCount++;
            }
        }

        return unlinkedCount;
    }
}
