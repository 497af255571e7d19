/*
 * A campaign win condition made of five sub-conditions, one of which is selected by index.
 * Progress text, the target island and goal-island checks are forwarded to the selected entry. The
 * mode description counts how many entries have triggered. Save writes the base data, the selected
 * index, the count and then each entry's type and data. Load reads the base data, index and count
 * back, then loads each entry through loadWincondition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MultipleConditions : Wincondition{
	public const int MAX_LIGHTHOUSE_STEP_PROGRESS = 5;
	public const int PROGRESS_IDX = 0;

	public const string LIGHTHOUSE_CHANNEL = "lighthouse";
	public const string BUILD_PROGRESS_KEY = "buildprogress";



	public Wincondition currentlySelectedCondition;
	public List<Wincondition> allConditions;
	public int currentlySelectedConditionIndex;

	public MultipleConditions(int duration) : base(ConditionType.STORY_CAMPAIGN_MULTIPLE, duration, true)
	{
		allConditions = new List<Wincondition>();
		allConditions.Add(new BuildLighthouseWincondition(MAX_LIGHTHOUSE_STEP_PROGRESS,false));
		allConditions.Add(new SupplyInnsCondition(4,false));
		allConditions.Add(new FeedTheMonsterCondition(800, false));
		allConditions.Add(new GatherGoldWincondition(15000, true));
		allConditions.Add(new RestoreBotanicalCondition(false));

		// Starts at Count - 2: with five entries that is index 3, the gold condition.
		currentlySelectedConditionIndex = allConditions.Count - 2;
	}



	public override string getProgress(GameSession session)
	{
		return allConditions[currentlySelectedConditionIndex].getProgress(session);
	}

	public override int GetTargetIslandId(GameSession session)
	{
		return allConditions[currentlySelectedConditionIndex].GetTargetIslandId(session);
	}

	public override string getModeDescription(GameSession session)
	{
		int triggeredAmount = 0;
		for(int i=0; i<allConditions.Count; i++)
		{
			if (allConditions[i].triggered)
			{
				triggeredAmount++;
			}
		}
		// For example, two triggered entries out of five give the name followed by " (2/5)".
		return GetName() + " (" + triggeredAmount + "/" + allConditions.Count + ")";
	}


	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(currentlySelectedConditionIndex);
		writer.Write(allConditions.Count);
		for(int i=0; i<allConditions.Count; i++)
		{
			// Each entry is prefixed with its type as an Int32 before its own data.
			writer.Write((Int32)allConditions[i].conditionType);
			allConditions[i].Save(writer);
		}
	}


	public override void Load(BinaryReader reader, int loadedSaveVer)
	{
		// The base data is read first, matching the order Save wrote it in.
		base.Load(reader, loadedSaveVer);
		currentlySelectedConditionIndex = reader.ReadInt32();
		int amount = reader.ReadInt32();
		// Replaces the constructor-built list entirely with the loaded entries.
		allConditions = new List<Wincondition>();
		for(int i=0; i<amount; i++)
		{
			allConditions.Add(loadWincondition(reader, loadedSaveVer));
		}
	}



	public override bool IsGoalIsland(GameSession session, IslandMapStruct its, bool trueIfRevealed)
	{
		return allConditions[currentlySelectedConditionIndex].IsGoalIsland(session, its, trueIfRevealed);
	}


}
