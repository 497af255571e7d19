/*
 * Checks the faction registry built from map tiles. It covers reputation overflowing into a new
 * rank, a cap once FRIEND is reached, and the levels surviving a save and reload through a fresh
 * profile.
 */
using System.Linq;
using Xunit;

public class FactionsTests : IslandTest
{
	[Fact]
	public void Factions_are_found_from_their_tiles_rank_up_with_reputation_and_survive_a_save()
	{
		GameSession s = Session;
		FactionRelationship factions = s.currentMap.factions;
		Assert.Equal(new[] { "coldwild_carrot", "coldwild_shipshop", "coldwild_tradeguild_0", "coldwild_tradeguild_1", "coldwild_tradeguild_2", "coldwild_tradeguild_3" }, factions.availableFactions.Keys.OrderBy(k => k));
		// Empty keys mark tiles that belong to no faction.
		string[] tileKeys = s.currentMap.islands.SelectMany(i => i.tiles).Select(t => t.getFactionKey()).Where(k => k != string.Empty).Distinct().ToArray();
		// The tiles carry only five distinct keys, while six factions are registered.
		Assert.Equal(5, tileKeys.Length);
		Assert.All(tileKeys, k => Assert.True(factions.availableFactions.ContainsKey(k), k));

		FactionRelationship.Faction guild = factions.availableFactions["coldwild_tradeguild_0"];
		FactionRelationship.Faction.ReputationIncreaseResult result = guild.IncreaseReputation(300);
		// 300 does not yet reach the next rank, so the level stays 0.
		Assert.Equal((300, false, 0, 300, (short)0), (result.amount, result.reachedNewRep, result.scoreBefore, result.scoreAfter, guild.relationshipLevel));
		result = guild.IncreaseReputation(100);
		// Of the 100 added, 58 raise the score from 300 to the rank threshold of 358. The other 42
		// carry over as reputation at level 1 (300 + 100 = 358 + 42).
		Assert.Equal((true, "trade_guild_rank_apprentice", 300, 358, (short)1, 42), (result.reachedNewRep, result.repLevel.relationshipLevelNameKey, result.scoreBefore, result.scoreAfter, guild.relationshipLevel, guild.reputation));
		FactionRelationship.Faction shipwrights = factions.availableFactions["coldwild_shipshop"];
		shipwrights.IncreaseReputation(120);
		shipwrights.IncreaseReputation(120);
		// Two gains of 120 reach FRIEND, which is level 2, as the loaded check below shows.
		Assert.Equal((short)FactionRelationship.FACTION_RELATIONSHIP.FRIEND, shipwrights.relationshipLevel);
		// At FRIEND further reputation is refused: amount 0, and reputation stays 0.
		Assert.Equal(0, shipwrights.IncreaseReputation(50).amount);
		Assert.Equal(0, shipwrights.reputation);

		Profile.getInstance().Save(true);
		// NewProfile drops the profile held in memory, so these values come from the saved file.
		Profile loaded = NewProfile();
		loaded.SetSession(0);
		FactionRelationship.Faction loadedGuild = loaded.activeSession.currentMap.factions.availableFactions["coldwild_tradeguild_0"];
		// The reload has to bring back the same level, leftover reputation and three tiers.
		Assert.Equal((guild.factionName, (short)1, 42, 3), (loadedGuild.factionName, loadedGuild.relationshipLevel, loadedGuild.reputation, loadedGuild.relationshipTiers.Count));
		Assert.Equal((short)2, loaded.activeSession.currentMap.factions.availableFactions["coldwild_shipshop"].relationshipLevel);
	}
}
