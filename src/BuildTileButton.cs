/*
 * Holds one building choice in the build menu, namely its key, its requirement check result and
 * the build callback. On selection it shows either a resource-cost hint or an error hint
 * explaining why the building is blocked. On press it forwards the key to the callback only when
 * the check passed and the island still has free tiles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

public class BuildTileButton : MonoBehaviour
{
    MultirowMenuButton button;
    public string building_key;
    public delegate void OnBuildRequest(string building_key);
    public Image buttonImage;

    public BuildingRequirements.CheckResult reason;

    OnBuildRequest onBuildRequest;

    /// <summary>
    /// Init only ever sets the Button to interactable when the check result is OK; it never sets it
    /// to false, so other results keep the button's existing state.
    /// </summary>
    public void Init(string _building_key,BuildingRequirements.CheckResult _reason, OnBuildRequest _buildRequest,Sprite buttonSprite)
    {
        buttonImage.sprite = buttonSprite;
        button = GetComponent<MultirowMenuButton>();
        building_key = _building_key;
        reason = _reason;
        onBuildRequest = _buildRequest;
        if (reason.reason == BuildingRequirements.CheckResult.reasonType.OK)
        {
            GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Both hints anchor on the parent transform with pivot (0, 0.5) and use the grandparent as the
    /// outside element.
    /// </summary>
    public void OnSelect()
    {

        GameObject hintObj = null;
        string content_message = @"";
        switch (reason.reason)
        {
            case BuildingRequirements.CheckResult.reasonType.OK:
                // For OK the resource-cost prefab is shown with a placeholder description; the
                // else branch below then calls ResourceCostHint.Init on it with the real
                // description and costs.
                hintObj = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, transform.parent as RectTransform,
                    transform.parent.position, TranslationHandler.Translate(building_key), TranslationHandler.Translate("find_blueprints_first"), 
                    closePrevious: true, pivot: new Vector2(0,.5f), outsideElement : (transform.parent.transform.parent).transform as RectTransform, outsideElementPositionMultipliers: new Vector2(0.5f, 0f));
                break;
            case BuildingRequirements.CheckResult.reasonType.REQUIRED_BUILDING_MISSING:
                content_message = string.Format(TranslationHandler.Translate("build_building_first"), TranslationHandler.Translate(reason.message));
                break;
            case BuildingRequirements.CheckResult.reasonType.QUEST_FLAG_MISSING:
                content_message = TranslationHandler.Translate("technology_not_available_yet");
                break;
            case BuildingRequirements.CheckResult.reasonType.ALREADY_PRESENT:
                content_message = TranslationHandler.Translate("can_have_only_one_building");
                break;
        }
        // Any reason without a case above, for example WRONG_ISLAND_TYPE, reaches here with an
        // empty message.
        if (reason.reason != BuildingRequirements.CheckResult.reasonType.OK)
        {
            hintObj = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, transform.parent as RectTransform,
                transform.parent.position, TranslationHandler.Translate(building_key), content_message ,
                closePrevious: true, pivot: new Vector2(0,.5f), outsideElement : (transform.parent.transform.parent).transform as RectTransform, outsideElementPositionMultipliers: new Vector2(0.5f, 0f));
        }
        
        else
        {
            Debug.Log("Showing resource cost hint");
            // Costs come from the building's POSSIBLE_BUILDINGS entry and are shown against the
            // session resources and the player ship's main container.
            hintObj.GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(building_key), string.Format(TranslationHandler.Translate("build_building_desc"),TranslationHandler.Translate(building_key+"_desc")),
                BuildingRequirements.POSSIBLE_BUILDINGS[building_key].costs,
                Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
        }
    }
    /// <summary>
    /// Non-OK buttons ignore presses entirely; for OK ones, the tile count check means the callback
    /// never fires once the island's tiles reach GetMaxBuildTiles, and a toast is shown instead.
    /// </summary>
    public void OnPress()
    {
        if(reason.reason == BuildingRequirements.CheckResult.reasonType.OK)
        {
            var profile = Profile.getInstance();


            //safety check.
            if (profile.activeSession.currentMap.islands[profile.activeSession.islandId].tiles.Count < profile.activeSession.GetMaxBuildTiles())
            {
                onBuildRequest(building_key);
            }
            else
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_build_anymore_buildings_on_this_island"), false);
            }
        }
    }

}
