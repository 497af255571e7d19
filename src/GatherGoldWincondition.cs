using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Wincondition that is fulfilled when gold goal is met.
/// </summary>
public class GatherGoldWincondition : Wincondition
{
    public GatherGoldWincondition(int targetAmount, bool _revealed) : base(ConditionType.GET_RICH, targetAmount, _revealed)
    {
    }

    /// <summary>
    /// Default gold targets per game length: 5000, 10000, 15000 and 20000 from SHORT to VERY_LONG.
    /// </summary>
    public GatherGoldWincondition() : base(ConditionType.GET_RICH, new List<KeyValuePair<ConditionLength, int>> {
        new KeyValuePair<ConditionLength, int>(ConditionLength.SHORT, 5000),
        new KeyValuePair<ConditionLength, int>(ConditionLength.MEDIUM, 10000),
        new KeyValuePair<ConditionLength, int>(ConditionLength.LONG, 15000),
        new KeyValuePair<ConditionLength, int>(ConditionLength.VERY_LONG, 20000)
    }) { }
    /// <summary>
    /// Shows the players total gold and how much they need to reach the target amount
    /// </summary>
    /// <returns>X/Y gold</returns>
    /// <param name="session"></param>
    public override string getProgress(GameSession session)
    {
        // Once triggered, only the target is shown; before that, current progress is shown against
        // the target.
        if (triggered)
        {
            return string.Format(TranslationHandler.Translate("gold_goal_progress_done"), targetProgress);
        }
        return string.Format(TranslationHandler.Translate("gold_goal_progress"), progress, targetProgress);
    }

}
