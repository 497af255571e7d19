using System.Collections.Generic;

// A captain skill: registers itself in the skill list under the hash of its key and hands that id back by reference.
public class UnlockableSkill
{
    public string skillKey;
    public string nameKey;
    public string descKey;
    public int requiredSkillId;
    public int maxLevel;
    // percentage effect reached at each level (index 0 = level 1)
    public int[] levelEffects;
    public int level;

    public UnlockableSkill(string _skillKey, string _nameKey, string _descKey, int _requiredSkillId, int _maxLevel, ref Dictionary<int, UnlockableSkill> skillList, ref int skillId, params int[] _levelEffects)
    {
        skillKey = _skillKey;
        nameKey = _nameKey;
        descKey = _descKey;
        requiredSkillId = _requiredSkillId;
        maxLevel = _maxLevel;
        levelEffects = _levelEffects;
        skillId = GetHashCode(_skillKey);
        skillList[skillId] = this;
    }

    // the effect of the current level as a fraction (15 -> 0.15), 0 when not learnt
    public float getPercentageBasedOnLevelEffects()
    {
        if (level <= 0)
        {
            return 0f;
        }
        return levelEffects[level - 1] / 100f;
    }

    // stable across runs, as skill ids are saved
    public static int GetHashCode(string key)
    {
        int hash = 17;
        foreach (char c in key)
        {
            hash = unchecked(hash * 31 + c);
        }
        return hash;
    }
}
