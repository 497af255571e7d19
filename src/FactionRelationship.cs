using System.Collections.Generic;
using System.IO;

/// <summary>
/// The factions of a map (trade guilds, shipwrights, the carrot) by key, and the player's standing with each.
/// </summary>
public class FactionRelationship
{
    // Relationship levels of a faction with two ranks (e.g. the shipwrights)
    public enum FACTION_RELATIONSHIP
    {
        HOSTILE,
        NEUTRAL,
        FRIEND
    }

    public class Faction
    {
        // A rank of the faction and the reputation needed to reach it from the rank below
        public class RelationshipLevel
        {
            public string relationshipLevelNameKey;
            public string relationshipLevelDescKey;
            public int reputationNeeded;

            public RelationshipLevel(string _nameKey, string _descKey, int _reputationNeeded)
            {
                relationshipLevelNameKey = _nameKey;
                relationshipLevelDescKey = _descKey;
                reputationNeeded = _reputationNeeded;
            }
        }

        // What a reputation gain did: amount gained, the rank worked towards (repLevel), the score before and
        // after on that rank's bar (scoreAfter is the full bar when the rank was reached)
        public class ReputationIncreaseResult
        {
            public int amount;
            public bool reachedNewRep;
            public RelationshipLevel repLevel;
            public int scoreBefore;
            public int scoreAfter;
        }

        public string factionKey;
        public string factionName;
        public List<RelationshipLevel> relationshipTiers;
        // Number of ranks reached, 0 .. relationshipTiers.Count
        public short relationshipLevel;
        // Reputation gathered towards the next rank
        public int reputation;

        public Faction(string _factionKey, string _factionName, List<RelationshipLevel> _relationshipTiers)
        {
            factionKey = _factionKey;
            factionName = _factionName;
            relationshipTiers = _relationshipTiers;
        }

        public ReputationIncreaseResult IncreaseReputation(int amount)
        {
            ReputationIncreaseResult result = new ReputationIncreaseResult();
            if (relationshipLevel >= relationshipTiers.Count)
                return result;

            result.amount = amount;
            result.repLevel = relationshipTiers[relationshipLevel];
            result.scoreBefore = reputation;
            reputation += amount;
            if (reputation >= result.repLevel.reputationNeeded)
            {
                reputation -= result.repLevel.reputationNeeded;
                relationshipLevel++;
                result.reachedNewRep = true;
                result.scoreAfter = result.repLevel.reputationNeeded;
            }
            else
            {
                result.scoreAfter = reputation;
            }
            return result;
        }
    }

    public Dictionary<string, Faction> availableFactions = new Dictionary<string, Faction>();

    public void Write(BinaryWriter writer)
    {
        writer.Write(availableFactions.Count);
        foreach (KeyValuePair<string, Faction> pair in availableFactions)
        {
            Faction faction = pair.Value;
            writer.Write(pair.Key);
            writer.Write(faction.factionName);
            writer.Write(faction.relationshipLevel);
            writer.Write(faction.reputation);
            writer.Write(faction.relationshipTiers.Count);
            foreach (Faction.RelationshipLevel tier in faction.relationshipTiers)
            {
                writer.Write(tier.relationshipLevelNameKey);
                writer.Write(tier.relationshipLevelDescKey);
                writer.Write(tier.reputationNeeded);
            }
        }
    }

    public void Load(BinaryReader reader, int loadedSaveVer)
    {
        availableFactions = new Dictionary<string, Faction>();
        int amount = reader.ReadInt32();
        for (int i = 0; i < amount; i++)
        {
            string key = reader.ReadString();
            string name = reader.ReadString();
            short level = reader.ReadInt16();
            int reputation = reader.ReadInt32();
            int tierCount = reader.ReadInt32();
            List<Faction.RelationshipLevel> tiers = new List<Faction.RelationshipLevel>();
            for (int t = 0; t < tierCount; t++)
            {
                tiers.Add(new Faction.RelationshipLevel(reader.ReadString(), reader.ReadString(), reader.ReadInt32()));
            }
            Faction faction = new Faction(key, name, tiers);
            faction.relationshipLevel = level;
            faction.reputation = reputation;
            availableFactions.Add(key, faction);
        }
    }
}
