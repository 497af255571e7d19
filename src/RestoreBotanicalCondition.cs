/*
 * Ties a PLANT_PLANTS condition to the botanical garden. The progress text switches to the
 * finished key once triggered, and the target island is looked up on the current map.
 */
using System.Collections.Generic;

/// <summary>
/// Campaign goal fulfilled when the botanical garden has been restored and its seeds planted.
/// </summary>
public class RestoreBotanicalCondition : Wincondition
{
    public RestoreBotanicalCondition(bool _revealed) : base(ConditionType.PLANT_PLANTS, 1, _revealed)
    {
    }

    public override string getProgress(GameSession session)
    {
        if (triggered)
        {
            return TranslationHandler.Translate("botanical_goal_progress_done");
        }
        return TranslationHandler.Translate("botanical_goal_progress");
    }

    public override int GetTargetIslandId(GameSession session)
    {
        List<IslandMapStruct> gardenIsles = session.currentMap.getIslandsWithBuilding(IslandTileStruct.BOTANICAL_GARDEN_IDENTIFICATOR);
        // When several islands hold a garden the first listed one is used; -1 is returned when the
        // map has none.
        if (gardenIsles.Count > 0)
            return gardenIsles[0].islandId;
        return -1;
    }
}
