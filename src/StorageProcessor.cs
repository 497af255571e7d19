/*
 * Interaction logic for a storage building. The menu always has one exchange option, which closes
 * the menu and opens the tile's inventory. The descriptor shows that same inventory through
 * StorageInfoDisplay. Both paths cast the tile to StorageTileStruct.
 */
using UnityEngine;

public class StorageProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor 
{
	public static GameObject storageDescPrefab;
	/// <summary>
	/// Lazily loads the storage description prefab into a static field shared by all instances.
	/// </summary>
	public StorageProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
		if(StorageProcessor.storageDescPrefab == null)
			StorageProcessor.storageDescPrefab = Resources.Load("buildinginfo/storage", typeof(GameObject)) as GameObject; 

	}

	public BuildingOptionList getBuildingOptions()
	{
		BuildingOptionList result = new BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);
		IslandMapStruct relatedStruct = Profile.getInstance().activeSession.currentMap.islands[tile.islandId];
		// The exchange option is added with no conditions.
		result.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_item_exchange"), StartExchange));
		return result;
	}

	public GameObject getDescriptor()
	{
		GameObject result = ColdwildPoolManager.Create(StorageProcessor.storageDescPrefab, Vector3.zero, Quaternion.identity);
		// Requires the tile to be a StorageTileStruct; any other tile type throws
		// InvalidCastException here.
		result.GetComponent<StorageInfoDisplay>().Init(((StorageTileStruct)tile).inventory, BuildingProcessor.FormatTitle(tile));
		return result;
	}

	private void StartExchange()
    {
		// The storage view opens only in the menu-close callback, after the menu has finished
		// closing.
		BuildingInteractionMenu.activeMenu.CloseMenu(() =>
		{
			LocalMapScene.instance.OpenStorage(((StorageTileStruct)tile).inventory);
		});
	}
}
