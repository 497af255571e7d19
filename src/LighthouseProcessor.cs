/*
 * Drives the lighthouse tile's interaction menu, info panel and cost tooltip from the session's
 * BUILD_A_LIGHTHOUSE goal. Each view looks the goal up again at the moment it is used, and uses
 * goal.progress as the index into the step cost table in getStepCosts. A rebuild pays the current
 * step's cost from the session resources and the player ship's main container. It then sends a
 * "buildprogress" message holding the next step number on the "lighthouse" channel; goal.progress
 * itself is never changed here.
 */
using UnityEngine;

public class LighthouseProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    /// <summary>
    /// Shared by every lighthouse processor; only the first constructor call finds it null and
    /// loads it, so later instances reuse the cached prefab.
    /// </summary>
    public static GameObject lighthouseDescPrefab;

    public LighthouseProcessor(IslandTileStruct relatedStruct)  : base(relatedStruct)
    {
        if (lighthouseDescPrefab == null)
        {
            lighthouseDescPrefab = (GameObject)Resources.Load("buildinginfo/lighthouse", typeof(GameObject));
        }
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        // With no lighthouse goal in the session, the list returned holds only this title and no
        // entries.
        BuildingProcessor.BuildingOptionList options = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("coldwild_lighthouse"), tile);

        BuildLighthouseWincondition goal = Profile.getInstance().activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) as BuildLighthouseWincondition;

        if (goal != null)
        {
            // Progress entry: it shows goal.getProgress text and passes null for both callbacks.
            options.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, goal.getProgress(Profile.getInstance().activeSession), null, null, true));
            
            // The rebuild entry appears only while steps remain, so a finished lighthouse shows
            // progress alone.
            if (goal.getRemainingProgress() > 0)
            {
                options.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("rebuild_lighthouse"), UpgradeLighthouse, ShowLighthouseCostTooltip, false));
            }
        }

        return options;
    }

    public GameObject getDescriptor()
    {
        // Pooled instance; its LighthouseInfoDisplay is re-initialised on every call, so reused
        // objects get fresh data.
        GameObject descriptor = ColdwildPoolManager.Create(lighthouseDescPrefab, Vector3.zero, Quaternion.identity);

        // Stays null when there is no goal or no remaining progress, which Init receives as "no
        // cost to show".
        ResourceCostHint.ResourceCostRecord[] buildCost = null;
        BuildLighthouseWincondition goal = Profile.getInstance().activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) as BuildLighthouseWincondition;

        if (goal != null && goal.getRemainingProgress() > 0)
        {
            buildCost = LighthouseProcessor.getStepCosts(goal.progress);
        }

        descriptor.GetComponentInChildren<LighthouseInfoDisplay>().Init(TranslationHandler.Translate("coldwild_lighthouse"), buildCost);
        return descriptor;
    }

    public void Upgrade()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
        {
        });
    }

    /// <summary>
    /// Cost of building step number step, for steps 0 to 4; any other value returns null. For
    /// example, step 2 costs 10 res_brick plus 30 res_lumber.
    /// </summary>
    public static ResourceCostHint.ResourceCostRecord[] getStepCosts(int step)
    {
        switch(step)
        {
            case 0:
                return new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(15, ResourceCostHint.ResourceCostRecord.resType.item, "res_wood"),
                                                                 new ResourceCostHint.ResourceCostRecord(30, ResourceCostHint.ResourceCostRecord.resType.item, "res_sand")};

            case 1:
                return new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(20, ResourceCostHint.ResourceCostRecord.resType.item, "res_stone")};

            case 2:
                return new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.item, "res_brick"),
                                                                 new ResourceCostHint.ResourceCostRecord(30, ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber")};

            case 3:
                return new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(25, ResourceCostHint.ResourceCostRecord.resType.item, "res_brick"),
                                                                 new ResourceCostHint.ResourceCostRecord(25, ResourceCostHint.ResourceCostRecord.resType.item, "res_glass")};

            case 4:
                return new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.item, "res_dyes"),
                                                                 new ResourceCostHint.ResourceCostRecord(20, ResourceCostHint.ResourceCostRecord.resType.item, "res_gear"),
                                                                 new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.item, "res_gem")};
        }

        return null;
    }

    public void UpgradeLighthouse()
    {
        // The purchase runs in the close callback, after the menu has closed, and the goal and its
        // progress are read at that moment rather than when the option was built.
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
        {
            BuildLighthouseWincondition goal = Profile.getInstance().activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) as BuildLighthouseWincondition;
            if (goal != null)
            {
                Profile session = Profile.getInstance();

                ResourceCostHint.ResourceCostRecord[] cost = LighthouseProcessor.getStepCosts(goal.progress);

                // Affordability is judged against the session resources and the ship container
                // together, and Purchase takes from the same pair.
                if (ResourceCostHint.CanAfford(cost, session.activeSession.resources, session.activeSession.getPlayerShip().mainShipContainer))
                {
                    ResourceCostHint.Purchase(cost, session.activeSession.resources, session.activeSession.getPlayerShip().mainShipContainer);
                    ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage("buildprogress");
                    // Carries the step being completed: at progress 3 the message holds 4.
                    msg.data[0] = goal.progress + 1;
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("lighthouse", msg);
                }
                else
                {
                    ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_lighthouse_rebuilding"), false, false);
                }
            }
        });
    }

    public void ShowLighthouseCostTooltip()
    {
        // The hint is parented and positioned on the interaction menu's container, so it opens
        // beside the menu that holds the rebuild option.
        GameObject dialog = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, ((Component)BuildingInteractionMenu.activeMenu.menuContainer).transform as RectTransform, (Vector2)((Component)BuildingInteractionMenu.activeMenu.menuContainer).transform.position,
                                                                                        TranslationHandler.Translate(tile.buildingType), string.Empty, true, new Vector2(0, 0.5f), ((Component)BuildingInteractionMenu.activeMenu.menuContainer).transform as RectTransform, new Vector2(0.5f, 0), false);

        BuildLighthouseWincondition goal = Profile.getInstance().activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) as BuildLighthouseWincondition;

        // The subtitle formats "upgrade_to_level" with the building's translated name and the next
        // level. For example, progress 1 shows level 2, alongside the costs of step 1.
        dialog.GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(tile.buildingType),
                                                     string.Format(TranslationHandler.Translate("upgrade_to_level"), TranslationHandler.Translate(tile.buildingType), goal.progress + 1),
                                                     LighthouseProcessor.getStepCosts(goal.progress),
                                                     Profile.getInstance().activeSession.resources,
                                                     Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }
}
