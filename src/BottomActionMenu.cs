/*
 * Builds and drives the bottom button bar for the gamepad multi-row menu. Refresh rebuilds the
 * button list from the map/island state and sizes the bar, and Show opens it through MenuManager.
 * Hide closes it after a short delay. The Show...Hint methods pop a translated hint anchored on
 * one button each. Refresh must run before Show and before ShowPurchaseManageHint, because both
 * rely on the btnCount and ownsIsland values it sets.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BottomActionMenu : MonoBehaviour
{
    public Sprite manageIslandSprite;
    public Sprite manageIslandSpritePressed;
    public Sprite buyIslandSprite;
    public Button addCaravanButton;
    public Button pauseButton;
    public Button characterPerkButton;
    public Button travelButton;
    public Button manageIslandButton;
    public Button questButton;
    public Button priceTableButton;
    public GamepadMultiRowMenu bottomMenu;

    /// <summary>
    /// True from the moment Hide is called until the delayed close has run, so other code can tell
    /// a close is pending during that 0.05-second gap.
    /// </summary>
    public bool closing;
    /// <summary>
    /// Set by Refresh from the island ownership; only the ByPlayer and Purchasable cases change it,
    /// so other ownerships keep the previous value.
    /// </summary>
    private bool ownsIsland;

    /// <summary>
    /// Number of buttons Refresh put in the bar, used both for its width and for the starting
    /// selection index.
    /// </summary>
    private int btnCount;

    /// <summary>
    /// Does nothing while this component is inactive or disabled, so a hidden bar cannot be opened;
    /// when it does open, the selection is reset to index btnCount - 1.
    /// </summary>
    public void Show()
    {
        if (isActiveAndEnabled)
        {
            MusicHolder.instance.PlayButtonConfirm();
            MenuManager.AttemptOpen(bottomMenu);
            bottomMenu.SetX(btnCount - 1);
        }
    }

    /// <summary>
    /// With showMenu false the whole bar is just deactivated and no other argument is used.
    /// </summary>
    public void Refresh(bool showMenu, IslandMapStruct.Ownership ownership, bool mapMode, bool hasCaravans,
        bool canAddBuildings)
    {
        if (showMenu)
        {
            gameObject.SetActive(true);
            bottomMenu.ClearButtons();
            // Pause is always the first button added, and every later Add appends after it in
            // left-to-right order.
            bottomMenu.Add(pauseButton);
            if (mapMode)
            {
                // In map mode the base count of 4 covers pause, perk, price table and quest; the
                // caravan button adds one more when hasCaravans is true.
                btnCount = 4;
                if (hasCaravans)
                {
                    addCaravanButton.gameObject.SetActive(true);
                    btnCount++;
                    bottomMenu.Add(addCaravanButton);
                }
                else
                {
                    addCaravanButton.gameObject.SetActive(false);
                }
            }
            else
            {
                // Outside map mode the base count of 5 covers pause, perk, price table, quest and
                // travel; travel is added only later, after the manage button.
                btnCount = 5;
                addCaravanButton.gameObject.SetActive(false);
            }


            bottomMenu.Add(characterPerkButton);
            bottomMenu.Add(priceTableButton);
            questButton.gameObject.SetActive(true);
            bottomMenu.Add(questButton);

            if (!mapMode)
            {
                // The manage button doubles as a buy button: owned islands show the manage sprite
                // and pressed sprite, but only when canAddBuildings is true, while purchasable
                // islands show the buy sprite.
                switch (ownership)
                {
                    case IslandMapStruct.Ownership.ByPlayer:
                        ownsIsland = true;
                        if (canAddBuildings)
                        {
                            manageIslandButton.gameObject.SetActive(true);
                            manageIslandButton.GetComponent<Image>().sprite = manageIslandSprite;
                            SpriteState ss = manageIslandButton.GetComponent<Button>().spriteState;
                            ss.pressedSprite = manageIslandSpritePressed;
                            ss.disabledSprite = manageIslandSpritePressed;
                            manageIslandButton.GetComponent<Button>().spriteState = ss;
                        }
                        else
                        {
                            manageIslandButton.gameObject.SetActive(false);
                        }

                        break;
                    case IslandMapStruct.Ownership.Purchasable:
                        ownsIsland = false;
                        manageIslandButton.gameObject.SetActive(true);
                        manageIslandButton.GetComponent<Image>().sprite = buyIslandSprite;
                        break;
                    // Any other ownership hides the button and leaves ownsIsland unchanged.
                    default:
                        manageIslandButton.gameObject.SetActive(false);
                        break;
                }
            }
            else
            {
                manageIslandButton.gameObject.SetActive(false);
            }

            // activeInHierarchy also needs every parent to be active, so the button is counted
            // only when it and its ancestors are shown; this makes it the single place where the
            // manage button joins the menu.
            if (manageIslandButton.gameObject.activeInHierarchy)
            {
                bottomMenu.Add(manageIslandButton);
                btnCount++;
            }

            if (!mapMode)
            {
                travelButton.gameObject.SetActive(true);
                bottomMenu.Add(travelButton);
            }
            else
            {
                travelButton.gameObject.SetActive(false);
            }

            (bottomMenu.transform as RectTransform).sizeDelta = new Vector2(68 * btnCount, 64);
            // Each button takes 68 units of width, e.g. an owned island with building allowed
            // gives 6 buttons, so the bar is 408 by 64. The selection then starts on the
            // last-added index, 5 in that case.
            bottomMenu.SetX(btnCount - 1);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each Show...Hint method uses the error hint prefab anchored on its own button, with pivot
    /// (1, 0) and outside multipliers (0.5, 1.5), and differs only in button and translation keys.
    /// </summary>
    public void ShowTravelHint()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab,
            travelButton.transform.transform as RectTransform, travelButton.transform.position,
            TranslationHandler.Translate("fly_somewhere_else"),
            TranslationHandler.Translate("fly_somewhere_else_explanation"), true, new Vector2(1f, 0f),
            travelButton.transform as RectTransform, new Vector2(.5f, 1.5f), false);
    }


    /// <summary>
    /// Chooses the purchase or manage text from ownsIsland, so it reflects the ownership seen by
    /// the last Refresh.
    /// </summary>
    public void ShowPurchaseManageHint()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab,
            manageIslandButton.transform as RectTransform, manageIslandButton.transform.position,
            !ownsIsland ? TranslationHandler.Translate("purchase_island") : TranslationHandler.Translate("manage_island"),
            !ownsIsland ? TranslationHandler.Translate("purchase_island_desc") : TranslationHandler.Translate("manage_island_desc"), 
            true, new Vector2(1f, 0f),
            manageIslandButton.transform as RectTransform, new Vector2(.5f, 1.5f), false);
    }

    public void ShowPriceTableHint()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab,
            priceTableButton.transform as RectTransform, priceTableButton.transform.position,
            TranslationHandler.Translate("view_known_prices"),
            TranslationHandler.Translate("view_known_prices_desc"), true, new Vector2(1f, 0f),
            priceTableButton.transform as RectTransform, new Vector2(.5f, 1.5f), false);
    }

    public void ShowPerkButtonHint()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab,
            characterPerkButton.transform as RectTransform, characterPerkButton.transform.position,
            TranslationHandler.Translate("view_skills_and_perks"),
            TranslationHandler.Translate("view_skills_and_perks_desc"), true, new Vector2(1f, 0f),
            characterPerkButton.transform as RectTransform, new Vector2(.5f, 1.5f), false);
    }

    public void ShowPauseButtonHint()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab,
            pauseButton.transform as RectTransform, pauseButton.transform.position,
            TranslationHandler.Translate("pause_menu"),
            TranslationHandler.Translate("pause_menu_desc"), true, new Vector2(1f, 0f),
            pauseButton.transform as RectTransform, new Vector2(.5f, 1.5f),false);
    }
    
    public void ShowCaravanButtonHint()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab,
            addCaravanButton.transform as RectTransform, addCaravanButton.transform.position,
            TranslationHandler.Translate("start_new_caravan"),
            TranslationHandler.Translate("start_new_caravan_desc"), true, new Vector2(1f, 0f),
            addCaravanButton.transform as RectTransform, new Vector2(.5f, 1.5f), false);
    }
    
    public void ShowQuestHint()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab,
            questButton.transform as RectTransform, questButton.transform.position,
            TranslationHandler.Translate("journal"),
            TranslationHandler.Translate("journal_desc"), true, new Vector2(1f, 0f),
            questButton.transform as RectTransform, new Vector2(.5f, 1.5f),false);
    }

    public void HideHint()
    {
        EffectDirector.activeDirector.HideHint();
    }

    /// <summary>
    /// closing is set before the delayed close and cleared inside it, so the flag stays true for
    /// the 0.05 seconds until MenuManager.AttemptClose has run.
    /// </summary>
    public void Hide()
    {
        HideHint();
        Sequence buttonSequence = DOTween.Sequence();

        closing = true;
        buttonSequence.AppendInterval(0.05f).OnComplete(() =>
        {
            MenuManager.AttemptClose(bottomMenu);
            closing = false;
        });
    }
}
