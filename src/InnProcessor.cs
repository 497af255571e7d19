/*
 * Builds the interaction menu and info panel for an inn tile by wrapping an InnTileStruct that
 * holds its bread, juice and trust values. getBuildingOptions reads the player ship's main
 * container. For bread and for juice it offers a provide action when that stock is below its cap
 * and the ship carries some, or a bring-it prompt when the ship carries none. It also adds a trust
 * line on every call. ProvideBread and ProvideJuice hand the transfer to the tile struct, then
 * rebuild the open menu from getBuildingOptions so the amounts shown match the new stock. The
 * descriptor prefab is loaded into a static field by the first constructor and reused by every
 * instance.
 */
using System.IO;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InnProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    /// <summary>
    /// Indexed directly by trustRating, so its five entries line up with the 0 to 4 range that
    /// InnTileStruct.NewDay keeps the rating in.
    /// </summary>
    public static readonly string[] TRUST_LEVELS = { "trust_untrusted", "trust_weary", "trust_normal", "trust_elevated", "trust_loyal" };

    public InnProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // The cast gives null when the struct is not an InnTileStruct, and every later member
        // dereferences innTile.
        innTile = relatedStruct as InnTileStruct;
        if (innDescPrefab == null)
        {
            innDescPrefab = (GameObject)Resources.Load("buildinginfo/inn", typeof(GameObject));
        }
    }

    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList bos = new BuildingOptionList(TranslationHandler.Translate("coldwild_inn"), tile);

        if (innTile.breadStored < InnTileStruct.MAX_BREAD)
        {
            //Offer to add bread.
            int amnt = Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CountAmount("res_bread");
            if (amnt > 0)
            {
                // The offer is the smaller of the free space and what the ship carries; with 14
                // stored the space is 6, and with 4 loaves aboard the label reads 4.
                int provideAmount = InnTileStruct.MAX_BREAD - innTile.breadStored;
                if (amnt < provideAmount)
                {
                    provideAmount = amnt;
                }
                bos.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE, string.Format(TranslationHandler.Translate("provide_bread"), provideAmount), ProvideBread, ExplainBread));
            }
            else
            {
                // An entry with no action or explanation callback, shown only as a prompt while
                // the ship has no bread.
                bos.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE, TranslationHandler.Translate("bring_bread_to_the_inn"), null, null, true));
            }
        }

        if (innTile.juiceStored < InnTileStruct.MAX_JUICE)
        {
            //Offer to add juice.
            int amnt = Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CountAmount("res_apple_juice");
            if (amnt > 0)
            {
                // Same capping as bread: 20 minus the stored juice, cut down to the juice aboard.
                int provideAmount = InnTileStruct.MAX_JUICE - innTile.juiceStored;
                if (amnt < provideAmount)
                {
                    provideAmount = amnt;
                }
                bos.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.LIQUIDS, string.Format(TranslationHandler.Translate("provide_juice"), provideAmount), ProvideJuice, ExplainJuice));
            }
            else
            {
                bos.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.LIQUIDS, TranslationHandler.Translate("bring_juice_to_the_inn"), null, null, true));
            }
        }

        bos.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE, string.Format(TranslationHandler.Translate("trust_level"), TranslationHandler.Translate(TRUST_LEVELS[innTile.trustRating])), null, null, true));


        return bos;
    }

    public void ProvideBread()
    {
        GameSession activeSession = Profile.getInstance().activeSession;
        int amnt = innTile.ProvideBread(activeSession.getPlayerShip().mainShipContainer);
        // Rebuilding after the transfer recomputes the offered amounts and drops the provide entry
        // once the stock reaches its cap.
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions());
    }

    public void ProvideJuice()
    {
        GameSession activeSession = Profile.getInstance().activeSession;
        int amnt = innTile.ProvideJuice(activeSession.getPlayerShip().mainShipContainer);
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions());
    }

    public GameObject getDescriptor()
    {
        // Taken from the pool on each call, so the caller owns the returned object.
        GameObject descriptionObj = ColdwildPoolManager.Create(innDescPrefab, Vector3.zero, Quaternion.identity);
        descriptionObj.GetComponent<InnInfoDisplay>().Init(TranslationHandler.Translate("coldwild_inn"), innTile.juiceStored, innTile.breadStored, string.Format(TranslationHandler.Translate("trust_level"), TranslationHandler.Translate(TRUST_LEVELS[innTile.trustRating])));
        return descriptionObj;
    }

    /// <summary>
    /// Explanation callback paired with ProvideBread in the bread option.
    /// </summary>
    void ExplainBread()
    {
        ExplainAction(TranslationHandler.Translate("provide_bread_tip"), TranslationHandler.Translate("provide_bread_explanation"));
    }

    void ExplainJuice()
    {
        ExplainAction(TranslationHandler.Translate("provide_juice_tip"), TranslationHandler.Translate("provide_juice_explanation"));
    }

    /// <summary>
    /// Shared by all inn processors; stays null until the first constructor loads it.
    /// </summary>
    public static GameObject innDescPrefab = null;

    InnTileStruct innTile;


}
