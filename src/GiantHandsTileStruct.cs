/*
 * Keeps the giveout countdown for the hands. It starts at zero, is set to RELOAD_TIME elsewhere,
 * and drops by one each new day without going below zero. It is saved and loaded as a 16-bit value
 * right after the base fields, in matching order.
 */
using System.IO;

public class GiantHandsTileStruct : IslandTileStruct {
	public const int RELOAD_TIME = 5;
	public short daysLeft;

	public GiantHandsTileStruct() {
	}

	public GiantHandsTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0) {
		this.daysLeft = 0;
	}

	public override void NewDay(int dayNum) {
		if(this.daysLeft > 0) {
			this.daysLeft--;
		}
	}

	public override void Load(BinaryReader reader, int saveVer) {
		base.Load(reader, saveVer);
		this.daysLeft = reader.ReadInt16();
	}

	public override void Save(BinaryWriter writer) {
		base.Save(writer);
		writer.Write(this.daysLeft);
	}
}
