/*
 * Opens a grid of building buttons for the current island, one per building in POSSIBLE_BUILDINGS
 * except those whose check fails on island type. It adds them row by row to the gamepad menu and
 * ends with an exit button on its own row. Opening and closing go through MenuManager's overlay
 * helpers. The actionTaken flag makes closing happen once per Show, whether from the Y special
 * button or from Close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Rewired;

public class BuildTileMenu : MonoBehaviour {

    public GamepadMultiRowMenu buildingMenu;
    public GameObject buildingButtonPrefab;
    public Button exitButton;

    [System.Serializable]
    public struct BuildingSpriteStruct
    {
        public string buildingName;
        public Sprite buildingSprite;
    }
    public TextMeshProUGUI header;
    public RectTransform buildingButtonContainer;
    private Player inputHandler;
    public BuildingSpriteStruct[] possibleBuildingButtonImages;
    private static readonly Vector2 HiddenPos = new Vector2(0f, -1024f);
    bool actionTaken;
    public int buttons_per_row= 5;

    public void Show(BuildTileButton.OnBuildRequest buildRequest)
    {
        gameObject.SetActive(true);
        inputHandler = ReInput.players.GetPlayer(0);

        actionTaken = false;
        Profile profile = Profile.getInstance();
        // The selection indicator is scaled to zero while the menu is rebuilt and opened, and the
        // open callback restores it to full size.
        buildingMenu.selectionIndicator.transform.localScale = Vector3.zero;
        buildingMenu.ClearButtons();
        // Clearing the menu and returning the old children before creating new pooled buttons
        // keeps buttons from earlier Shows out of the grid.
        buildingButtonContainer.ReturnAllChildren();
        header.text = string.Format(TranslationHandler.Translate("build_header"), profile.activeSession.currentMap.islands[profile.activeSession.islandId].tiles.Count,
            profile.activeSession.GetMaxBuildTiles());
        int counter = 0;
        int row = -1;
        foreach (KeyValuePair<string, BuildingRequirements> buildKVP in BuildingRequirements.POSSIBLE_BUILDINGS)
        {
            BuildingRequirements.CheckResult result = buildKVP.Value.Check(profile);

            if (result.reason == BuildingRequirements.CheckResult.reasonType.WRONG_ISLAND_TYPE)
            {
                continue;
            }

            Button button = ColdwildPoolManager.Create(buildingButtonPrefab, Vector3.zero, Quaternion.identity).GetComponent<Button>();

            // Buttons fill rows of buttons_per_row. Spacing divides the menu width into
            // buttons_per_row + 2 slots, and columns start at slot 1. For example, a width of 700
            // with 5 per row gives spacing 100, so counter 7 is row 1, column 2, placed at (300,
            // -120).
            row = counter / buttons_per_row;
            buildingMenu.Add(button, row);

            float spacing = (buildingMenu.transform as RectTransform).sizeDelta.x / (buttons_per_row+2);

            button.transform.SetParent(buildingButtonContainer);
            button.transform.localScale = Vector3.one;
            button.image.rectTransform.anchoredPosition = new Vector2(spacing * ((counter % buttons_per_row)+1), -50 - (counter / buttons_per_row)* 70);
            // The sprite stays null when no entry's buildingName matches the key.
            Sprite tempSprite = null;
            for (int ii = 0; ii < possibleBuildingButtonImages.Length; ii++)
            {
                    if (possibleBuildingButtonImages[ii].buildingName == buildKVP.Key)
                {
                    tempSprite = possibleBuildingButtonImages[ii].buildingSprite;
                    break;
                }
            }
            button.GetComponent<BuildTileButton>().Init(buildKVP.Key, result, buildRequest,tempSprite);
            counter++;
        }
        // The exit button goes on the row after the last building; with no buildings row is still
        // -1, so it lands on row 0.
        buildingMenu.Add(exitButton, row+1);
        MenuManager.OpenWithOverlay(gameObject, buildingMenu.gameObject, buildingMenu, HiddenPos, openCallback: () =>
        {
            buildingMenu.selectionIndicator.transform.localScale = Vector3.one; });

    }
    private void Update()
    {
        if (!actionTaken && inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
        {
            Close();
        }
    }

    public void Close()
    {
        // Guarded by actionTaken so repeated calls, or a Y press after a button-driven close, do
        // not close twice; Show resets the flag.
        if (!actionTaken)
        {
            HideHint();
            buildingMenu.interactable = false;
            actionTaken = true;
            buildingMenu.selectionIndicator.transform.localScale = Vector3.zero;
            MenuManager.CloseWithOverlay(gameObject, buildingMenu.gameObject, buildingMenu, HiddenPos);
        }
    }

    public void HideHint()
    {
        EffectDirector.activeDirector.HideHint();
    }
}
