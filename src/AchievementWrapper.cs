/*
 * Records achievements in a static set that lasts for the whole process. Complete logs an
 * achievement only the first time it is added; repeated calls change nothing, because HashSet.Add
 * returns false for a duplicate.
 */
using System.Collections.Generic;
using UnityEngine;

// Achievements of the player; recorded once, in memory (no platform service behind it here).
public static class AchievementWrapper
{
    public enum AType
    {
        FEED_FISH_GOD,
        GET_RICH,
        FIND_GIANT_ISLAND,
        BOUGHT_AN_ISLAND,
        INVESTED_INTO_BANK,
        BOUGHT_A_SHIP,
        FUELED_A_SHIP,
        COMPLETED_A_QUEST,
        TOO_BIG_TO_FAIL,
        SUPPLIER,
        LIGHTHOUSE_BUILDER,
        BOTANICAL
    }

    public static readonly HashSet<AType> completedAchievements = new HashSet<AType>();

    public static void Complete(AType achievement)
    {
        if (completedAchievements.Add(achievement))
        {
            Debug.Log("Achievement completed: " + achievement);
        }
    }
}
