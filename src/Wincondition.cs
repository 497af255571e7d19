using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Base of the goals of a game mode. Progress counts up to targetProgress; reaching it triggers the goal.
/// A plain Wincondition of type NONE is the sandbox mode (no goal).
/// </summary>
public class Wincondition
{
    public enum ConditionType
    {
        NONE,
        GET_RICH,
        BUILD_A_LIGHTHOUSE,
        SUPPLY_INNS,
        FEED_THE_MONSTER,
        PLANT_PLANTS,
        STORY_CAMPAIGN_MULTIPLE
    }

    public enum ConditionLength
    {
        SHORT,
        MEDIUM,
        LONG,
        VERY_LONG
    }

    public ConditionType conditionType;
    public int progress;
    public int targetProgress;
    // Reached the goal
    public bool triggered;
    // Shown to the player (goal list, map marker)
    public bool revealed;
    // Target amounts the mode setup menu offers for each length
    public List<KeyValuePair<ConditionLength, int>> conditionTypes;

    public Wincondition(ConditionType _conditionType, int _targetProgress, bool _revealed)
    {
        conditionType = _conditionType;
        targetProgress = _targetProgress;
        revealed = _revealed;
    }

    public Wincondition(ConditionType _conditionType, List<KeyValuePair<ConditionLength, int>> _conditionTypes)
        : this(_conditionType, _conditionTypes[0].Value, true)
    {
        conditionTypes = _conditionTypes;
    }

    public void SetProgress(int newProgress)
    {
        progress = newProgress;
        if (!triggered && progress >= targetProgress)
        {
            Trigger();
        }
    }

    public void AddToProgress(int amount)
    {
        SetProgress(progress + amount);
    }

    public int getRemainingProgress()
    {
        return Mathf.Max(0, targetProgress - progress);
    }

    // Records the goal's achievement; a goal that is the whole game mode (not a part of the campaign) wins the game.
    // The victory shows in the island view: met elsewhere (a day turn at sea), the game's goal stays untriggered until the island view refreshes it.
    void Trigger()
    {
        bool gameGoal = Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition == this;
        triggered = !gameGoal || SingletonTemplate<ObserverEngine>.instance.listeners.ContainsKey("GAME_STATE");
        switch (conditionType)
        {
            case ConditionType.GET_RICH:
                AchievementWrapper.Complete(AchievementWrapper.AType.GET_RICH);
                break;
            case ConditionType.BUILD_A_LIGHTHOUSE:
                AchievementWrapper.Complete(AchievementWrapper.AType.LIGHTHOUSE_BUILDER);
                break;
            case ConditionType.SUPPLY_INNS:
                AchievementWrapper.Complete(AchievementWrapper.AType.SUPPLIER);
                break;
            case ConditionType.FEED_THE_MONSTER:
                AchievementWrapper.Complete(AchievementWrapper.AType.FEED_FISH_GOD);
                break;
        }
        if (gameGoal)
        {
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage("GAME_STATE", new ObserverEngine.ObserverMessage("GAME_VICTORY"));
        }
    }

    public string GetName()
    {
        return TranslationHandler.Translate("wincondition_" + conditionType.ToString().ToLower());
    }

    // Base: the sandbox, which has no goal to progress on
    public virtual string getProgress(GameSession session)
    {
        return TranslationHandler.Translate("sandbox_mode_description");
    }

    public virtual string getModeDescription(GameSession session)
    {
        return GetName();
    }

    public virtual int GetTargetIslandId(GameSession session)
    {
        return -1;
    }

    public virtual bool IsGoalIsland(GameSession session, IslandMapStruct its, bool trueIfRevealed)
    {
        if (trueIfRevealed && !revealed)
            return false;
        return its.islandId == GetTargetIslandId(session);
    }

    // The type is written by the caller before this (see loadWincondition)
    public virtual void Save(BinaryWriter writer)
    {
        writer.Write(progress);
        writer.Write(targetProgress);
        writer.Write(triggered);
        writer.Write(revealed);
    }

    public virtual void Load(BinaryReader reader, int loadedSaveVer)
    {
        progress = reader.ReadInt32();
        targetProgress = reader.ReadInt32();
        triggered = reader.ReadBoolean();
        revealed = reader.ReadBoolean();
    }

    // Reads the type written before the condition's data and rebuilds the matching condition
    public static Wincondition loadWincondition(BinaryReader reader, int loadedSaveVer)
    {
        ConditionType type = (ConditionType)reader.ReadInt32();
        Wincondition condition;
        switch (type)
        {
            case ConditionType.GET_RICH:
                condition = new GatherGoldWincondition(0, false);
                break;
            case ConditionType.BUILD_A_LIGHTHOUSE:
                condition = new BuildLighthouseWincondition(0, false);
                break;
            case ConditionType.SUPPLY_INNS:
                condition = new SupplyInnsCondition(0, false);
                break;
            case ConditionType.FEED_THE_MONSTER:
                condition = new FeedTheMonsterCondition(0, false);
                break;
            case ConditionType.PLANT_PLANTS:
                condition = new RestoreBotanicalCondition(false);
                break;
            case ConditionType.STORY_CAMPAIGN_MULTIPLE:
                condition = new MultipleConditions(0);
                break;
            default:
                condition = new Wincondition(type, 0, false);
                break;
        }
        condition.Load(reader, loadedSaveVer);
        return condition;
    }
}
