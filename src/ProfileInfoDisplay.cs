/*
 * Fills a label summarising a save slot. A null or unstarted slot shows a prompt to start a new
 * game. Otherwise the label shows the mode description, or infinite mode when there is no win
 * condition, followed by a line with the slot's gold.
 */
using TMPro;
using UnityEngine;

public class ProfileInfoDisplay : MonoBehaviour {
    public TextMeshProUGUI info;

    public void Refresh(GameSession data)
    {
        if (data == null || !data.gameStarted)
        {
            info.text = TranslationHandler.Translate("start_new_game");
        }
        else
        {
            bool deprecatedCampaign = false;

            if (data.currentMap.gamemodeSettings.wincondition != null)
            {
                // Only a STORY_CAMPAIGN_MULTIPLE session carrying flag "CO" gets the translated
                // deprecated marker before its description.
                if (data.currentMap.gamemodeSettings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE &&
                    data.hasFlag("CO"))
                {
                    deprecatedCampaign = true;
                }

                if (deprecatedCampaign)
                {
                    info.text = TranslationHandler.TranslateRichText("deprecated_indicator") + " " + TranslationHandler.Translate(data.currentMap.gamemodeSettings.wincondition.getModeDescription(data));
                }
                else
                {
                    info.text = TranslationHandler.Translate(data.currentMap.gamemodeSettings.wincondition.getModeDescription(data));
                }
            }
            else
            {
                info.text = TranslationHandler.Translate("infinite_mode");
            }

            // The gold line is appended in both the win-condition and infinite cases.
            info.text += "\n" + string.Format(TranslationHandler.Translate("game_gold"), data.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        }
    }
}
