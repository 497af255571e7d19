/*
 * Storage building tile that owns a resource container. The container is saved and loaded after
 * the base tile data, and it grows when the building is upgraded.
 */
using UnityEngine;

using System.IO;

[System.Serializable]
public class StorageTileStruct : IslandTileStruct 
{
	public ResourceContainer inventory;

	#region Constructors
	/// <summary>
	/// The parameterless constructor leaves inventory null until Load fills it.
	/// </summary>
	public StorageTileStruct(): base() { }
	public StorageTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0) { inventory = new ResourceContainer(4); }
	#endregion

	public override void Load(BinaryReader reader, int saveVer)
	{
		base.Load(reader, saveVer);
		// Must read in the same order Save writes: base fields first, then the container.
		inventory = new ResourceContainer(reader, saveVer);
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		inventory.Save(writer);
	}

	public override void Upgrade()
	{
		base.Upgrade();
		// Uses buildingLevel as it stands after base.Upgrade; at level 1 the container expands to
		// 6.
		inventory.Expand(4 + buildingLevel * 2);
	}
}
