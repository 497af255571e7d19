/*
 * Stores a house tile's hire price, growth day, population and abandoned state, grows the
 * population on its growth day, and reads and writes these fields after the base tile's.
 */
using System.IO;
using UnityEngine;


//Extension of island tiles, with house properties 

public class HouseTileStruct : IslandTileStruct
{
	public const int MAX_PEOPLE = 10;
	public byte costToHire;
	public int growthDay;
	public int peoplePresent;
	public bool abandoned;

	public HouseTileStruct() { }

	public HouseTileStruct(string _buildingType, int _buildingLevel, int _islandId, byte _costToHire, int _growthDay, bool _abandoned)
	: base(_buildingType, _buildingLevel, _islandId, 0)
	{
		costToHire = _costToHire;
		growthDay = _growthDay;
		abandoned = _abandoned;
	}

	//on a new day, we may add some more people to the house's population
	public override void NewDay(int dayNum)
	{
		if (dayNum == growthDay)
		{
			// Integer Random.Range excludes the upper bound, so 1 or 2 people arrive; 9 + 2 = 11
			// is capped to 10.
			peoplePresent += Random.Range(1,3);

			if (peoplePresent > MAX_PEOPLE)
			{
				peoplePresent = MAX_PEOPLE;
			}
		}
	}

	public override void Load(BinaryReader reader, int saveVer)
	{
		base.Load(reader, saveVer);
		costToHire = reader.ReadByte();
		growthDay = reader.ReadInt32();
		peoplePresent = reader.ReadInt32();

		// Saves older than version 15 carry no abandoned flag, so it defaults to false.
		if (saveVer < 15)
		{
			abandoned = false;
		}
		else
		{
			abandoned = reader.ReadBoolean();
		}
		
		return;
	}
	
	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(costToHire);
		writer.Write(growthDay);
		writer.Write(peoplePresent);
		writer.Write(abandoned);
	}

}
