/*
 * Saves and loads a ship vendor tile: after the base tile data come the ship count, each ship and
 * the abandoned flag. Load has to read them in the same order that Save writes them.
 */
using System.IO;

// holds the array with all the available ships to order from the local ship vendor
public class ShipVendorTileStruct : IslandTileStruct {
    public ShipVendorTileStruct () {}
	public ShipVendorTileStruct (string _buildingType, int _buildingLevel, int _islandId, ShipData[] _availableShipList, bool _abandoned) : base (_buildingType, _buildingLevel, _islandId, 0) {
		availableShipList = _availableShipList;
		abandoned = _abandoned;
	}

	public override void Load (BinaryReader reader, int saveVer) {
		base.Load (reader, saveVer);

		int shipsAmnt = reader.ReadInt32 ();
		availableShipList = new ShipData[shipsAmnt];
		for (int t = 0; t < shipsAmnt; ++t) {
			availableShipList [t] = new ShipData (reader, saveVer);
		}

        // Saves older than FULL_RELEASE hold no flag, so those shops load as not abandoned.
        if (saveVer < Profile.Version.FULL_RELEASE) {
            abandoned = false;
        }
        else {
            abandoned = reader.ReadBoolean();
        }
	}
	public override void Save (BinaryWriter writer) {
		base.Save (writer);

		writer.Write (availableShipList.Length);
		for (int t = 0; t < availableShipList.Length; ++t) {
			availableShipList [t].Save (writer);
		}

		writer.Write (abandoned);
	}

	public ShipData[] availableShipList;
    public bool abandoned;
}
