/*
 * Win condition for supplying inns. Progress runs in two phases. First the player finds enough
 * islands with an inn. Then they raise enough visited inns to a trust rating of 4. getProgress
 * chooses the text for the current phase, and RefreshProgress recounts the supplied inns.
 */
using UnityEngine;
using System.Collections.Generic;

public class SupplyInnsCondition : Wincondition
{
    public const string SUPPLY_INNS_KEY = "INNS_SUPPLIED";

    public SupplyInnsCondition(int targetAmount, bool _revealed) : base(ConditionType.SUPPLY_INNS, targetAmount, _revealed) { }

    /// <summary>
    /// Default targets by game length: 2, 3, 4 or 5 inns.
    /// </summary>
    public SupplyInnsCondition() : base(ConditionType.SUPPLY_INNS, new List<KeyValuePair<ConditionLength, int>> {
        new KeyValuePair<ConditionLength, int>(ConditionLength.SHORT, 2),
        new KeyValuePair<ConditionLength, int>(ConditionLength.MEDIUM, 3),
        new KeyValuePair<ConditionLength, int>(ConditionLength.LONG, 4),
        new KeyValuePair<ConditionLength, int>(ConditionLength.VERY_LONG, 5)
    }) { }

    public override string getProgress(GameSession session)
    {
        List<IslandMapStruct> relatedIslands = session.currentMap.getIslandsWithBuilding("coldwild_inn");
        // With no inn islands on the map, this returns an untranslated text.
        if (relatedIslands.Count <= 0)
            return "Not found";
        if (this.triggered)
            return TranslationHandler.Translate("inn_progress_done"); 

        int alreadyVisitedInns = 0;
        for (int i = 0; i < relatedIslands.Count; i++)
        {
            if(relatedIslands[i].visited)
                alreadyVisitedInns += 1;
        }

        // Once enough inns are visited, the text switches to supply progress. For a target of 3
        // with 2 visited, it still shows finding progress with 2 and 3.
        if(alreadyVisitedInns >= this.targetProgress)
            return string.Format(TranslationHandler.Translate("inn_progress"), this.progress, this.targetProgress);
        return string.Format(TranslationHandler.Translate("find_inns_island_progress"), alreadyVisitedInns, this.targetProgress);
    }

    /// <summary>
    /// Leaves progress unchanged when the map has no inn islands.
    /// </summary>
    public void RefreshProgress(GameSession session)
    {
        List<IslandMapStruct> relatedIslands = session.currentMap.getIslandsWithBuilding("coldwild_inn");
        if (relatedIslands.Count > 0)
        {
            int alreadySuppliedInns = 0;
			for (int i = 0; i < relatedIslands.Count; i++)
			{
				if (relatedIslands[i].visited)
				{
					// Only the first inn tile of each island counts, and it must be an
					// InnTileStruct; otherwise the as-cast gives null and the next line throws.
					InnTileStruct innStruct = relatedIslands[i].GetFirstTileWithType("coldwild_inn") as InnTileStruct;
					// Only the exact rating 4 counts as supplied.
					if (innStruct.trustRating == 4)
						alreadySuppliedInns += 1;
				}
			}
            SetProgress(alreadySuppliedInns);
        }
    }

	/// <summary>
	/// With trueIfRevealed set, an inn island counts only while the condition is revealed;
	/// otherwise any island with an inn tile counts.
	/// </summary>
	public override bool IsGoalIsland(GameSession session, IslandMapStruct its, bool trueIfRevealed)
	{
        if (trueIfRevealed)
            return revealed && its.HasTile("coldwild_inn");

        return its.HasTile("coldwild_inn");
	}
}
