/*
 * Carrot building tile that keeps a day countdown. The countdown drops by one on each NewDay until
 * it reaches zero, and it is saved as a 16-bit value after the base fields.
 */
using System.IO;
using UnityEngine;

public class CarrotTileStruct : IslandTileStruct
{
	public const int RELOAD_TIME = 3;

	public short daysLeft;

	public CarrotTileStruct()
	{
	}

	public CarrotTileStruct(string _buildingType, int _buildingLevel, int _islandId)
		: base(_buildingType, _buildingLevel, _islandId, 0)
	{
		daysLeft = 0;
	}

	public override void NewDay(int dayNum)
	{
		if (daysLeft > 0)
		{
			daysLeft--;
		}
	}

	public override void Load(BinaryReader reader, int saveVer)
	{
		base.Load(reader, saveVer);
		daysLeft = reader.ReadInt16();
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(daysLeft);
	}
}
