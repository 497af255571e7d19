/*
 * Holds per-player stat counters and a lookup from achievement types to string achievement keys.
 * The stat dictionary starts every listed key at zero, and the achievement table is static, so all
 * instances share it. The constructor marks user stats as not yet received.
 */
using UnityEngine;
using System.Collections.Generic;


public class SteamWrapper 
{
    /// <summary>
    /// Flags for the stat exchange: whether stats were asked for and whether they have arrived.
    /// </summary>
    private bool m_bRequestedStats;
    private bool m_bUserStatsReceived;

	/// <summary>
	/// Every stat key starts at zero, so reading a listed key before any update returns 0 rather
	/// than throwing.
	/// </summary>
	Dictionary<string, int> INT_STAT_VALUES = new Dictionary<string, int>()
	{
        { "stat_systems", 0 },
        { "stat_bosses_destroyed", 0 },
        { "stat_candy", 0 },
        { "stat_meteors_crushed", 0 }
	};
	/// <summary>
	/// Time of the last stat push, meant to be compared against the 60-second interval below.
	/// </summary>
	private float tLastStatUpdate;
    private const float STAT_UPDATE_INTERVAL = 60f;

    public SteamWrapper()
    {
        m_bUserStatsReceived = false;
    }

    #region Achievements

	/// <summary>
	/// Static and read-only, so every wrapper shares one table; an achievement type missing from it
	/// has no key to look up.
	/// </summary>
	private static readonly Dictionary<AchievementWrapper.AType, string> UNLOCKABLE_STEAM_ACHIEVEMENTS = new Dictionary<AchievementWrapper.AType, string>
	{
        { AchievementWrapper.AType.FEED_FISH_GOD, "achievement_fish_god_fed" },
		{ AchievementWrapper.AType.GET_RICH, "achievement_got_rich" },
		{ AchievementWrapper.AType.FIND_GIANT_ISLAND, "achievement_giants_found" },
		{ AchievementWrapper.AType.BOUGHT_AN_ISLAND, "achievement_island_bought" },
		{ AchievementWrapper.AType.INVESTED_INTO_BANK, "achievement_bank_invested" },
		{ AchievementWrapper.AType.BOUGHT_A_SHIP, "achievement_ship_bought" },
		{ AchievementWrapper.AType.FUELED_A_SHIP, "achievement_ship_fueled" },
        { AchievementWrapper.AType.COMPLETED_A_QUEST, "achievement_quest_completed" },
        { AchievementWrapper.AType.TOO_BIG_TO_FAIL, "achievement_too_big_to_fail" },
        { AchievementWrapper.AType.SUPPLIER, "achievement_inn_supplier" },
        { AchievementWrapper.AType.LIGHTHOUSE_BUILDER, "achievement_lighthouse" },
        { AchievementWrapper.AType.BOTANICAL, "achievement_botanical" }
	};
    #endregion
}
