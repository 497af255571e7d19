/*
 * Decides what the player can do at the botanical garden tile and carries out the purchases.
 * Session flags decide whether the garden is available. Once it is, upgradeProgress on the tile
 * struct selects the menu option, the cost shown in the descriptor and the tooltip. Rebuild and
 * ReplantSmall check and charge a cost, raise upgradeProgress by one and pass the new level to
 * LocalMapScene.RestoreGarden. At progress 2 the step is ReplantLarge, which charges nothing.
 * Costs are checked against the session's resources and the player ship's main container together.
 */
using System.IO;
using UnityEngine;

public class BotanicalGardenProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    /// <summary>
    /// Static, so the descriptor prefab is loaded from Resources once and shared by every processor
    /// instance.
    /// </summary>
    public static GameObject botanicalDescprefab;

    public BotanicalGardenTileStruct botanicalTile;

    /// <summary>
    /// Cost of moving from progress 0 to 1 through Rebuild.
    /// </summary>
    ResourceCostHint.ResourceCostRecord[] ARCHITECTURE_REQUIREMENTS = new ResourceCostHint.ResourceCostRecord[] 
    {
        new ResourceCostHint.ResourceCostRecord(15000, ResourceCostHint.ResourceCostRecord.resType.resource, "gold"), 
        new ResourceCostHint.ResourceCostRecord(200, ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber") 
    };
    /// <summary>
    /// Cost of moving from progress 1 to 2 through ReplantSmall.
    /// </summary>
    ResourceCostHint.ResourceCostRecord[] REPLANT_REQUIREMENTS = new ResourceCostHint.ResourceCostRecord[] 
    {
        new ResourceCostHint.ResourceCostRecord(40, ResourceCostHint.ResourceCostRecord.resType.item, "res_spices"),
        new ResourceCostHint.ResourceCostRecord(40, ResourceCostHint.ResourceCostRecord.resType.item, "res_tea"), 
        new ResourceCostHint.ResourceCostRecord(40, ResourceCostHint.ResourceCostRecord.resType.item, "res_wheat") 
    };

    public BotanicalGardenProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // Expects a BotanicalGardenTileStruct; with any other type the cast gives null, and the
        // upgradeProgress reads in the other members would throw.
        botanicalTile = relatedStruct as BotanicalGardenTileStruct;

        if (botanicalDescprefab == null)
            botanicalDescprefab = (GameObject)Resources.Load("buildinginfo/botanical", typeof(GameObject));
    }

    public BuildingOptionList getBuildingOptions()
    {
        var list = new BuildingOptionList(TranslationHandler.Translate("coldwild_botanical"), tile);

        // Until the flags checked by botanicalBuildingAvailable are all set, the only entry is a
        // ruins notice with no action.
        if (botanicalBuildingAvailable(Profile.getInstance()))
        {
            if (botanicalTile.upgradeProgress == 0)
            {
                // Has not seen the scene for fixing the botanical garden.
                list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("rebuild_botanical"), Rebuild, ShowBotanicalArchitectureTooltip, false));
            }
            else if (botanicalTile.upgradeProgress == 1)
            {
                // Progress 1 offers the small replant, priced by REPLANT_REQUIREMENTS.
                list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("replant_botanical_small"), ReplantSmall, ShowBotanicalReplantTooltip, false));
            }
            else if (botanicalTile.upgradeProgress == 2)
            {
                // At progress 2 the entry depends on flag CD: with it, planting seeds runs
                // ReplantLarge; without it, a hint entry with no action is shown. Progress 3 or
                // higher adds no option at all.
                if (Profile.getInstance().activeSession.hasFlag("CD"))
                    list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("plant_seeds"), ReplantLarge));
                else
                    list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("quest_22_decode_scroll_tip"), null, null, false));
            }
        }

        else
        {
            list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("garden_in_ruins"), null, null, true));
        }

        return list;
    }

    public GameObject getDescriptor()
    {
        // Takes the descriptor from the pool and fills its LighthouseInfoDisplay with the title
        // and the current cost.
        var tileDesc = ColdwildPoolManager.Create(botanicalDescprefab, Vector3.zero, Quaternion.identity);
        var descScript = tileDesc.GetComponentInChildren<LighthouseInfoDisplay>();

        // Stays null when the garden is unavailable or progress is 2 or higher, so no cost is
        // shown in those cases.
        ResourceCostHint.ResourceCostRecord[] reqs = null;

        if (botanicalBuildingAvailable(Profile.getInstance()))
        {
            if (botanicalTile.upgradeProgress == 0)
                reqs = ARCHITECTURE_REQUIREMENTS;
            else if (botanicalTile.upgradeProgress == 1)
                reqs = REPLANT_REQUIREMENTS;
        }

        descScript.Init(TranslationHandler.Translate("coldwild_botanical"), reqs);

        return tileDesc;
    }

    public void Rebuild()
    {
        // Affordability counts the session resources together with the ship's main container.
        var canAfford = ResourceCostHint.CanAfford(ARCHITECTURE_REQUIREMENTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);

        if (canAfford == true)
        {
            // Close the menu, then prepare to do the thing?
            BuildingInteractionMenu.activeMenu.CloseMenu(() =>
            {
                // Payment and the level change happen only after the menu has closed, inside its
                // callback; progress goes from 0 to 1 here and RestoreGarden receives the new
                // value.
                ResourceCostHint.Purchase(ARCHITECTURE_REQUIREMENTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
                botanicalTile.upgradeProgress = botanicalTile.upgradeProgress + 1;
                LocalMapScene.instance.RestoreGarden(botanicalTile.upgradeProgress);            
            });
        }
        else
        {
            // Can't afford? NO YOU FUCKING CAN'T

            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_garden_rebuilding"), false, false);
        }
    }

    public void ReplantSmall()
    {
        // Same flow as Rebuild, but with the replant cost; progress goes from 1 to 2.
        var canAfford = ResourceCostHint.CanAfford(REPLANT_REQUIREMENTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);

        if (canAfford == true)
        {
            // Close the menu, then prepare to do the thing?
            BuildingInteractionMenu.activeMenu.CloseMenu(() =>
            {
                ResourceCostHint.Purchase(REPLANT_REQUIREMENTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
                botanicalTile.upgradeProgress = botanicalTile.upgradeProgress + 1;
                LocalMapScene.instance.RestoreGarden(botanicalTile.upgradeProgress);
            });
        }
        else
        {
            // Can't afford? NO YOU FUCKING CAN'T

            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_garden_rebuilding"), false, false);
        }

    }

    /// <summary>
    /// Makes no cost check and leaves upgradeProgress unchanged; once the menu closes, the scene
    /// plays the botanical notes.
    /// </summary>
    public void ReplantLarge()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            LocalMapScene.instance.PlayBotanicalNotes();
        });
    }

    /// <summary>
    /// True only when all seven flags, S1 through S6 and SC, are set in the active session.
    /// </summary>
    public static bool botanicalLetterAvailable(Profile p)
    {
        return p.activeSession.hasFlag("S1") &&
                    p.activeSession.hasFlag("S2") &&
                    p.activeSession.hasFlag("S3") &&
                    p.activeSession.hasFlag("S4") &&
                    p.activeSession.hasFlag("S5") &&
                    p.activeSession.hasFlag("S6") &&
                    p.activeSession.hasFlag("SC");
    }

    /// <summary>
    /// Access to the building needs the letter flags plus flag 17.
    /// </summary>
    public static bool botanicalBuildingAvailable(Profile p)
    {
        return botanicalLetterAvailable(p) && p.activeSession.hasFlag("17");
    }

    /// <summary>
    /// Shows a cost hint anchored to the interaction menu container, listing
    /// ARCHITECTURE_REQUIREMENTS against the player's current stock.
    /// </summary>
    public void ShowBotanicalArchitectureTooltip()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab,
            BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
            BuildingInteractionMenu.activeMenu.menuContainer.transform.position,
            TranslationHandler.Translate(tile.buildingType), string.Empty,
            true, new Vector2(0f, 0.5f), BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
            new Vector2(0.5f, 0f), false)
            .GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(tile.buildingType), TranslationHandler.Translate("restore_garden_architecture"), ARCHITECTURE_REQUIREMENTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }

    /// <summary>
    /// Same hint as the architecture tooltip, but with REPLANT_REQUIREMENTS and the small-plants
    /// description.
    /// </summary>
    public void ShowBotanicalReplantTooltip()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab,
            BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
            BuildingInteractionMenu.activeMenu.menuContainer.transform.position,
            TranslationHandler.Translate(tile.buildingType), string.Empty,
            true, new Vector2(0f, 0.5f), BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
            new Vector2(0.5f, 0f), false)
        .GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(tile.buildingType), TranslationHandler.Translate("restore_garden_small_plants"), REPLANT_REQUIREMENTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }
}
