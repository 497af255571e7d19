/*
 * Handles interaction with a market building. It offers a "start selling" option only while the
 * scene has no TRADING flag, and builds the info descriptor from the tile's visitor data.
 */
using UnityEngine;

public class MarketProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {
    public const string TRADE_FLAG = "TRADING";

    /// <summary>
    /// Static and loaded on first construction, so every market instance shares one prefab.
    /// </summary>
    public static GameObject marketDescriptorPrefab;

    public MarketProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        if(marketDescriptorPrefab == null) {
            marketDescriptorPrefab = (GameObject)Resources.Load("buildinginfo/market", typeof(GameObject));
        }
    }

    private void StartTrade() {
        // The flag is checked again after the menu has closed, so a trade started in the meantime
        // is not opened twice.
        BuildingInteractionMenu.activeMenu.CloseMenu(() => {
            if(!ResourceGatheringSceneControls.instance.sceneFlags.ContainsKey(TRADE_FLAG)) {
                LocalMapScene.instance.OpenTrade(tile.tileId, 0);
            }
        });
    }

    public BuildingOptionList getBuildingOptions() {
        BuildingOptionList options = new BuildingOptionList(TranslationHandler.Translate("market_welcome_header"),tile);
        if (!ResourceGatheringSceneControls.instance.sceneFlags.ContainsKey(TRADE_FLAG)) {
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_selling_items"), StartTrade,null,false));
        }
        return options;
    }

    public GameObject getDescriptor() {
        GameObject gameObject=ColdwildPoolManager.Create(marketDescriptorPrefab,Vector3.zero,Quaternion.identity);
        // The tile must be a MarketTileStruct; the cast yields null for any other tile, and Init
        // reads its indicators.
        gameObject.GetComponent<MarketInfoDisplay>().Init(tile as MarketTileStruct);
        return gameObject;
    }


}
