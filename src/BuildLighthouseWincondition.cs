/*
 * Win condition of type BUILD_A_LIGHTHOUSE, which defaults to 5 build steps and starts revealed.
 * It finds the lighthouse island through the "coldwild_lighthouse" building and reports progress
 * on it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildLighthouseWincondition : Wincondition {

    public const int MAX_LIGHTHOUSE_STEP_PROGRESS = 5;
    public const int PROGRESS_IDX = 0;
    public const string LIGHTHOUSE_CHANNEL = "lighthouse";
    public const string BUILD_PROGRESS_KEY = "buildprogress";

    public BuildLighthouseWincondition(int maxBuildSteps, bool _revealed)
        : base(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE, maxBuildSteps, _revealed)
    {
    }

    public BuildLighthouseWincondition() : this(MAX_LIGHTHOUSE_STEP_PROGRESS, true) { }

    /// <summary>
    /// Only the first island with the lighthouse building is used. With none it returns the
    /// untranslated "Not found", and once triggered it returns the done text. On a visited island
    /// it shows progress/target and the island name; otherwise it gives a direction relative to the
    /// capital island.
    /// </summary>
    public override string getProgress(GameSession session)
    {
        List<IslandMapStruct> lighthouseIsles =
            session.currentMap.getIslandsWithBuilding("coldwild_lighthouse");
        if (lighthouseIsles.Count <= 0)
        {
            return "Not found";
        }
        if (triggered)
        {
            return TranslationHandler.Translate("lighthouse_island_progress_done");
        }

        if (lighthouseIsles[0].visited)
            return string.Format(TranslationHandler.Translate("lighthouse_progress"), progress, targetProgress,
                lighthouseIsles[0].name);
        return string.Format(TranslationHandler.Translate("lighthouse_island_progress"), session.currentMap.capitalIsland.RelativePositionOfOtherCoordinatesAgainstThisIsle(lighthouseIsles[0].mapPos.x, lighthouseIsles[0].mapPos.y));
    }
    /// <summary>
    /// Returns the first lighthouse island's id, or -1 when the list is null or empty.
    /// </summary>
    public override int GetTargetIslandId(GameSession session)
    {
        List<IslandMapStruct> lighthouseIsles = session.currentMap.getIslandsWithBuilding("coldwild_lighthouse");
        if(lighthouseIsles != null && lighthouseIsles.Count > 0)
            return lighthouseIsles[0].islandId;
        return -1;
    }
}
