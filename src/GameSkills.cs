/*
 * Builds the fixed set of unlockable captain skills, each one registered into availableSkills and
 * given a shared static ID, then saves and restores only their levels. Every construction goes
 * through the same eighteen UnlockableSkill calls, which fill the dictionary and the static ID
 * fields. Load and Save use the same binary layout: a count followed by ID/level pairs. The lookup
 * helpers read that dictionary by numeric ID or by string key, and return null or 0 when nothing
 * matches.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
public class GameSkills
{
    /// <summary>
    /// Shared by every GameSkills instance; each is passed by ref to an UnlockableSkill
    /// constructor, and other code such as GemMineProcessor indexes availableSkills with them.
    /// </summary>
    public static int SHIP_SPEED_ID;
    public static int FUEL_EFFICIENCY_ID;
    public static int MARKET_SUCCESS_PERCENTAGE_SKILL_ID;
    public static int MARKET_PRICE_SKILL_ID;
    public static int OPTIMIZATION_SKILL_ID;
    public static int ECONOMICAL_SKILL_ID;
    public static int FARMER_SKILL_ID;
    public static int MINE_SUPERVISOR_SKILL_ID;
    public static int ISLAND_EXPANSION_SKILL_ID;
    public static int GATHERER_SKILL_ID;
    public static int TOOL_DURABILITY_SKILL_ID;
    public static int GLASSMAKER_SKILL_ID;
    public static int BLACKSMITHY_SKILL_ID;
    public static int BAKER_SKILL_ID;
    public static int RECRUITER_SKILL_ID;
    public static int UPGRADE_EFFICIENCY_SKILL_ID;
    public static int PLENTIFUL_SKILL_ID;
    public static int BANKING_SKILL_ID;

    /// <summary>
    /// Keyed by skill ID; filled only by the UnlockableSkill constructors, which receive it by ref.
    /// </summary>
    public Dictionary<int, UnlockableSkill> availableSkills = new Dictionary<int, UnlockableSkill>();

    //constructor
    public GameSkills()
    {
        // In every call, the fifth argument equals the number of trailing values: 2 here with 10
        // and 20, 1 with a single value, 3 with three.
        UnlockableSkill ss1 = new UnlockableSkill("travel_time", "travel_time_name", "travel_time_desc", 0, 2, ref availableSkills, ref SHIP_SPEED_ID, 10, 20);
        // The fourth argument reads SHIP_SPEED_ID after ss1's construction received it by ref, so
        // these calls must stay in this order for a prerequisite to see its parent's value; 0 is
        // passed where a skill has no parent ID.
        UnlockableSkill ss2 = new UnlockableSkill("fuel_efficiency", "fuel_efficiency_name", "fuel_efficiency_desc", SHIP_SPEED_ID, 2, ref availableSkills, ref FUEL_EFFICIENCY_ID, 10, 20);
        UnlockableSkill ss3 = new UnlockableSkill("tax_optimization", "tax_optimization_skill_name", "tax_optimization_skill_desc", 0, 2, ref availableSkills, ref OPTIMIZATION_SKILL_ID, 25, 50);
        UnlockableSkill ss4 = new UnlockableSkill("plentiful", "plentiful_skill_name", "plentiful_skill_desc", OPTIMIZATION_SKILL_ID, 1, ref availableSkills, ref PLENTIFUL_SKILL_ID, 25);
        UnlockableSkill ss5 = new UnlockableSkill("market_percentage", "market_percentage_skill_name", "market_percentage_skill_desc", PLENTIFUL_SKILL_ID, 3, ref availableSkills, ref MARKET_SUCCESS_PERCENTAGE_SKILL_ID, 5, 10, 15);
        UnlockableSkill ss6 = new UnlockableSkill("market_bargaining", "market_bargaining_skill_name", "market_bargaining_skill_desc", MARKET_SUCCESS_PERCENTAGE_SKILL_ID, 3, ref availableSkills, ref MARKET_PRICE_SKILL_ID, 13, 25, 40);
        UnlockableSkill ss7 = new UnlockableSkill("recruiter", "recruiter_skill_name", "recruiter_skill_desc", 0, 1, ref availableSkills, ref RECRUITER_SKILL_ID, 50);
        UnlockableSkill ss8 = new UnlockableSkill("economical", "economical_skill_name", "economical_skill_desc", 0, 2, ref availableSkills, ref ECONOMICAL_SKILL_ID, 10, 20);
        UnlockableSkill ss9 = new UnlockableSkill("island_expansion", "island_expansion_skill_name", "island_expansion_skill_desc", 0, 1, ref availableSkills, ref ISLAND_EXPANSION_SKILL_ID, 1);
        UnlockableSkill ss10 = new UnlockableSkill("upgrade_efficiency", "upgrade_skill_name", "upgrade_skill_desc", 0, 1, ref availableSkills, ref UPGRADE_EFFICIENCY_SKILL_ID, 25);
        UnlockableSkill ss11 = new UnlockableSkill("gatherer", "gatherer_skill_name", "gatherer_skill_desc", 0, 2, ref availableSkills, ref GATHERER_SKILL_ID, 1, 2);
        UnlockableSkill ss12 = new UnlockableSkill("tool_durability", "tool_durability_skill_name", "tool_durability_skill_desc", GATHERER_SKILL_ID, 2, ref availableSkills, ref TOOL_DURABILITY_SKILL_ID, 25, 50);
        UnlockableSkill ss13 = new UnlockableSkill("farmer", "farmer_skill_name", "farmer_skill_desc", GATHERER_SKILL_ID, 1, ref availableSkills, ref FARMER_SKILL_ID, 15);
        UnlockableSkill ss14 = new UnlockableSkill("glassmaker", "glassmaker_skill_name", "glassmaker_skill_desc", 0, 2, ref availableSkills, ref GLASSMAKER_SKILL_ID, 20, 40);
        UnlockableSkill ss15 = new UnlockableSkill("blacksmith", "blacksmith_skill_name", "blacksmith_skill_desc", 0, 2, ref availableSkills, ref BLACKSMITHY_SKILL_ID, 20, 40);
        UnlockableSkill ss16 = new UnlockableSkill("baker", "baker_skill_name", "baker_skill_desc", 0, 1, ref availableSkills, ref BAKER_SKILL_ID, 50);
        UnlockableSkill ss17 = new UnlockableSkill("mine_supervisor", "mine_supervisor_skill_name", "mine_supervisor_skill_desc", 0, 2, ref availableSkills, ref MINE_SUPERVISOR_SKILL_ID, 15, 30);
        UnlockableSkill ss18 = new UnlockableSkill("banking", "banking_skill_name", "banking_skill_desc", 0, 2, ref availableSkills, ref BANKING_SKILL_ID, 1, 2);
    }

    //load
    public void Load(BinaryReader reader, int loadedSaveVer)
    {
        // The count is read first, then that many ID/level pairs, the same layout Save writes.
        int amountOfSkills = reader.ReadInt32();
        for (int i = 0; i < amountOfSkills; i++)
        {
            int skillId = reader.ReadInt32();
            int skillLevel = reader.ReadInt32();
            // Both ints of an unknown ID are still read, so the stream stays aligned, but the pair
            // is dropped; skills absent from the save keep the level their constructor gave them.
            if (availableSkills.ContainsKey(skillId))
            {
                availableSkills[skillId].level = skillLevel;
            }
        }
    }

    //save
    public void Save(BinaryWriter writer)
    {
        // Pairs are written in dictionary enumeration order; Load matches by ID, so the order does
        // not matter.
        writer.Write(availableSkills.Count);
        foreach (KeyValuePair<int, UnlockableSkill> skillEntry in availableSkills)
        {
            writer.Write(skillEntry.Key);
            writer.Write(skillEntry.Value.level);
        }
    }

    public UnlockableSkill getSkill(string skill_id)
    {
        // Turns the string key into a numeric key with UnlockableSkill's static GetHashCode;
        // returns null when no skill is registered under it.
        int skillId = UnlockableSkill.GetHashCode(skill_id);
        if (availableSkills.ContainsKey(skillId))
        {
            return availableSkills[skillId];
        }
        return null;
    }

    /// <summary>
    /// Unknown IDs read as level 0 instead of throwing.
    /// </summary>
    public int GetSkillLevel(int SKILL_ID)
    {
        if (availableSkills.ContainsKey(SKILL_ID))
        {
            return availableSkills[SKILL_ID].level;
        }
        return 0;
    }

    /// <summary>
    /// Sums every skill's level; for example, travel_time at 2 and banking at 1 with all others at
    /// 0 gives 3.
    /// </summary>
    public int totalSkillLevel()
    {
        int returnValue = 0;
        foreach (KeyValuePair<int, UnlockableSkill> skillEntry in availableSkills)
        {
            returnValue += skillEntry.Value.level;
        }
        return returnValue;
    }
}
