/*
 * Stores a windmill's flour and dye switches, both on by default, and saves and loads them after
 * the base tile data. It reports the expected daily output, which is scaled by buildingLevel + 1.
 * Each day it crafts the enabled goods into the island's first storage tile.
 */
using System.IO;

public class WindmillTileStruct : IslandTileStruct
{
	public bool flourProductionTurnedOn = true;
	public bool dyeProductionTurnedOn = true;

	public WindmillTileStruct() : base() {}

	public WindmillTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 3)
	{
	}

	public override void Load(BinaryReader reader, int saveVer)
	{
		base.Load(reader, saveVer);
		flourProductionTurnedOn = reader.ReadBoolean();
		// Older saves have no dye flag. Dyes default to on and no byte is read, which keeps the
		// stream aligned.
		if (saveVer < Profile.Version.NEW_SETTINGS)
		{
			dyeProductionTurnedOn = true;
		}
		else
		{
			dyeProductionTurnedOn = reader.ReadBoolean();
		}
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		// The write order must match the read order in Load.
		writer.Write(flourProductionTurnedOn);
		writer.Write(dyeProductionTurnedOn);
	}

	public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
	{
		// A good yields zero unless staffing meets peopleToOperate and its flag is on. Otherwise
		// the recipe output is multiplied by buildingLevel + 1, so level 1 doubles it.
		return new ResourceCostHint.ResourceCostRecord[]
		{
			new ResourceCostHint.ResourceCostRecord(( (peopleAssigned >= peopleToOperate) && flourProductionTurnedOn ) ? GetRecipeOutput("res_flour", string.Empty)*(buildingLevel+1) : 0, ResourceCostHint.ResourceCostRecord.resType.item, "res_flour"),
			new ResourceCostHint.ResourceCostRecord(( (peopleAssigned >= peopleToOperate) && dyeProductionTurnedOn ) ? GetRecipeOutput("res_dyes", string.Empty)*(buildingLevel+1) : 0, ResourceCostHint.ResourceCostRecord.resType.item, "res_dyes"),
		};
	}

	public override void NewDay(int dayNum)
	{
		if (canOperate())
		{
			// With both switches off, the storage lookup is skipped.
			if (!flourProductionTurnedOn && !dyeProductionTurnedOn)
			{
				return;
			}
			StorageTileStruct store = Profile.getInstance().activeSession.currentMap.islands[islandId].GetFirstTileWithType(STORAGE_IDENTIFICATOR,false) as StorageTileStruct;
			// An island with no storage tile produces nothing that day.
			if (store != null)
			{
				if (flourProductionTurnedOn)
				{
					CraftResource("res_flour", buildingLevel+1, store.inventory);
				}

				if (dyeProductionTurnedOn)
				{
					CraftResource("res_dyes", buildingLevel+1, store.inventory);
				}
			}
		}
	}
}
