/*
 * Menu and info card for a trade post tile. An abandoned post gets a single cancel-icon option
 * with no callbacks and the abandoned title. Otherwise, one option closes the building menu and
 * then opens the exchange for this tile. The descriptor prefab is loaded once into a static field,
 * and each pooled card gets the same title as the menu.
 */
using UnityEngine;
using TMPro;

// Trade post: buying from and selling to the island (LocalMapScene.OpenExchange -> ContainerControls.OpenTradeExchange)
public class TradePostProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject tradePostDescPrefab = null;

    public TradePostProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (tradePostDescPrefab == null)
        {
            tradePostDescPrefab = (GameObject)Resources.Load("buildinginfo/tradepost", typeof(GameObject));
        }
    }

    public BuildingOptionList getBuildingOptions()
    {
        bool abandoned = (tile as TradePostTileStruct).abandoned;
        BuildingOptionList options = new BuildingOptionList(getTitle(), tile);

        if (abandoned)
        {
            // Both callbacks are null, so this entry only shows the abandoned state.
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("building_abandoned"), null, null, true));
        }
        else
        {
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_trading"), StartTrade, null));
        }

        return options;
    }

    private void StartTrade()
    {
        // The exchange is opened from the close callback, so it appears only after the building
        // menu is gone.
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
        {
            LocalMapScene.instance.OpenExchange(tile.tileId, 0);
        });
    }

    private string getTitle()
    {
        // Shared by the menu and the card, so both show the same title for the same state.
        return (tile as TradePostTileStruct).abandoned ? TranslationHandler.Translate("abandoned_tradepost") : TranslationHandler.Translate("coldwild_tradepost");
    }

    public GameObject getDescriptor()
    {
        GameObject descriptor = ColdwildPoolManager.Create(tradePostDescPrefab, Vector3.zero, Quaternion.identity);
        descriptor.GetComponentInChildren<TextMeshProUGUI>().text = getTitle();
        return descriptor;
    }
}
