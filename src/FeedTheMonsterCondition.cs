/*
 * Goal of giving the huge fish enough water. The default constructor pairs each ConditionLength
 * with a target amount, from SHORT 400 up to VERY_LONG 1000, and the other constructor takes the
 * target directly. The condition reports its progress text and the island to head for.
 */
using System.Collections.Generic;

/// <summary>
/// Wincondition that is fulfilled when Sam, the frozen fish, has been given enough water.
/// </summary>
public class FeedTheMonsterCondition : Wincondition
{
    public FeedTheMonsterCondition() : base(ConditionType.FEED_THE_MONSTER, new List<KeyValuePair<ConditionLength, int>> {
        new KeyValuePair<ConditionLength, int>(ConditionLength.SHORT, 400),
        new KeyValuePair<ConditionLength, int>(ConditionLength.MEDIUM, 600),
        new KeyValuePair<ConditionLength, int>(ConditionLength.LONG, 800),
        new KeyValuePair<ConditionLength, int>(ConditionLength.VERY_LONG, 1000)
    })
    {
    }

    public FeedTheMonsterCondition(int targetAmount, bool _revealed) : base(ConditionType.FEED_THE_MONSTER, targetAmount, _revealed)
    {
    }

    public override string getProgress(GameSession session)
    {
        if (triggered)
        {
            return TranslationHandler.Translate("fish_goal_progress_done");
        }
        // Until the goal is triggered, the text is the translated template filled with the current
        // progress and the target, e.g. 250 and 400.
        return string.Format(TranslationHandler.Translate("fish_goal_progress"), progress, targetProgress);
    }

    public override int GetTargetIslandId(GameSession session)
    {
        // Only the first island that carries the huge fish building counts; -1 means the map has
        // no such island.
        List<IslandMapStruct> fishIsles = session.currentMap.getIslandsWithBuilding(IslandTileStruct.HUGE_FISH_IDENTIFICATOR);
        if (fishIsles.Count > 0)
            return fishIsles[0].islandId;
        return -1;
    }
}
