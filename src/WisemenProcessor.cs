/*
 * Builds the wise men's menu from session flags and acts on each choice. Each story row shows
 * while its prerequisite holds and its own flag is absent. Choosing it adds that flag, so the row
 * disappears when the menu is rebuilt. The two talks refresh the open menu and show the
 * character's line in place, while the seed and the trade first close the menu and continue in its
 * close callback. The trade row is shown disabled when the inventory is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

// The wise men: they sell their remedies, point the scroll's owner to the giants (flag 10),
// hand out the second seed once the hands are restored (S2) and tell about the botanical garden once all seeds are found (17)
public class WisemenProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject wisemenDescPrefab;

    WisemenTileStruct wisemenTile;

    public WisemenProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        wisemenTile = relatedStruct as WisemenTileStruct;
        if (wisemenDescPrefab == null)
        {
            wisemenDescPrefab = (GameObject)Resources.Load("buildinginfo/wisemen", typeof(GameObject));
        }
    }

    public BuildingOptionList getBuildingOptions()
    {
        GameSession session = Profile.getInstance().activeSession;
        BuildingOptionList options = new BuildingOptionList(TranslationHandler.Translate("coldwild_wisemen"), tile);

        if (session.hasFlag("SA") && !session.hasFlag("10"))
        {
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("wisemen_ask_scroll"), AskAboutScroll, null));
        }
        if (session.hasFlag("HR") && !session.hasFlag("S2"))
        {
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("wisemen_receive_seed"), ReceiveSeed, null));
        }
        // The garden row depends on BotanicalGardenProcessor's check rather than on a flag in this
        // session, and it stays until 17 is added.
        if (BotanicalGardenProcessor.botanicalLetterAvailable(Profile.getInstance()) && !session.hasFlag("17"))
        {
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("wisemen_ask_garden"), AskAboutGarden, null));
        }

        if (wisemenTile.inventory.IsEmpty())
        {
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("wisemen_sold_out"), null, null, true));
        }
        else
        {
            options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("wisemen_trade"), StartTrade, null));
        }

        return options;
    }

    public void StartTrade()
    {
        // The purchase screen opens only after the menu has finished closing.
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
        {
            // A price is built for every ware in WARES, not just those in stock. Each price is the
            // resource's base bronze-coin price, charged in the gold resource.
            Dictionary<string, ResourceCostHint.ResourceCostRecord[]> priceLookup = new Dictionary<string, ResourceCostHint.ResourceCostRecord[]>();
            foreach (ResourceContainer.StoredItem ware in WisemenTileStruct.WARES)
            {
                priceLookup[ware.key] = new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(wisemenTile.getPrice(ware.key), ResourceCostHint.ResourceCostRecord.resType.resource, "gold") };
            }
            LocalMapScene.instance.OpenPurchase(tile.tileId, 0, priceLookup, wisemenTile.inventory);
        });
    }

    public void AskAboutScroll()
    {
        // The flag is added before Refresh, so the rebuilt list already lacks this row;
        // AskAboutGarden does the same with 17.
        Profile.getInstance().activeSession.flagList.Add("10");
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("wisemen_scroll_giants"));
    }

    public void AskAboutGarden()
    {
        Profile.getInstance().activeSession.flagList.Add("17");
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("wisemen_garden_story"));
    }

    public void ReceiveSeed()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
        {
            // S2 is added before the award dialogue is shown. The seed picture appears only from
            // the dialogue's button callback, after the player confirms.
            Profile.getInstance().activeSession.flagList.Add("S2");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_seed_award"), TranslationHandler.Translate("button_thank_you_generic"), delegate
            {
                LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed2Sprite, null);
            });
        });
    }

    public GameObject getDescriptor()
    {
        GameObject descriptor = ColdwildPoolManager.Create(wisemenDescPrefab, Vector3.zero, Quaternion.identity);
        // This descriptor shows only the translated name, set on its first TextMeshProUGUI child.
        descriptor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_wisemen");
        return descriptor;
    }
}
