/*
 * Draws the shipwreck island from its ShipWreckChickenTileStruct. Refresh picks the icon's pressed
 * and unpressed sprites, the ground sprite and the wreck effects for the current status, and
 * spawns a pooled chicken whose prefab variant follows growth. It runs on Start and again when
 * ShipWreckProcessor changes the stage, and it ends by showing the unpressed sprite on the icon
 * and its glow.
 */
using System;
using System.IO;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

public class ShipwreckChicken : MonoBehaviour {

    public BuildingInteractionIcon targetIcon;

    public SpriteRenderer sr;

    public Sprite normalEmpty;
    public Sprite pressedEmpty;

    public Sprite wreckNormal;
    public Sprite wreckPressed;

    public Sprite chickenNormal;
    public Sprite chickenPressed;

    public BasicAnimation wreckedisle;
    public GameObject debris;

    public Sprite wreckedClear;
    public Sprite chickenPrep;

    public GameObject walkingChicken;

    /// <summary>
    /// The variants are ordered: the last is used for the grown chicken and the others for growth
    /// stages.
    /// </summary>
    public GameObject[] chickenPrefabVariants;

    // Start is called before the first frame update
    void Start() {
        this.Refresh();
    }

    public void Refresh() {
        // The icon's tile must be a ShipWreckChickenTileStruct; any other type gives null here.
        ShipWreckChickenTileStruct sts = targetIcon.islandTile as ShipWreckChickenTileStruct;

        switch (sts.status) {
        case ShipWreckChickenTileStruct.ISLAND_STATUS.NORMAL:
            targetIcon.pressedSprite = pressedEmpty;
            targetIcon.unpressedSprite = normalEmpty;
            break;

        case ShipWreckChickenTileStruct.ISLAND_STATUS.SHIPWRECKED:
            targetIcon.pressedSprite = wreckPressed;
            targetIcon.unpressedSprite = wreckNormal;
            // Only the wrecked state switches the debris and the wreck animation on.
            debris.gameObject.SetActive(true);
            wreckedisle.enabled = true;
            break;

        case ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN:
            if (sts.chickenStage == ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_WHEAT) {
                sr.sprite = wreckedClear;
            } else {
                sr.sprite = chickenPrep;

                if (sts.chickenStage == ShipWreckChickenTileStruct.CHICKEN_STAGE.GROWING) {
                    // Spreads growth across all variants but the last. With 4 variants, growth 7
                    // gives floor(7 / 15 * 3) = floor(1.4) = 1, and growth 14 gives floor(2.8) =
                    // 2.
                    int variant = Mathf.FloorToInt(((float)sts.chickenGrowth / ShipWreckChickenTileStruct.MAX_CHICKEN_GROWTH) * (this.chickenPrefabVariants.Length - 1));

                    // Keeps a growing chick off the last index, which holds the grown chicken's
                    // prefab.
                    if (variant == (this.chickenPrefabVariants.Length - 1)) {
                        variant--;
                    }

                    // The pooled chick is parented to the island and given the ground sprite
                    // renderer, and walkingChicken keeps it for ShipWreckProcessor.PetChicken.
                    GameObject newChick = ColdwildPoolManager.Create(this.chickenPrefabVariants[variant],this.transform.position, Quaternion.identity);
                    newChick.transform.SetParent(this.transform);
                    newChick.GetComponent<ChickenCharacter>().Init(this.sr);
                    walkingChicken = newChick;
                }
            }

            targetIcon.pressedSprite = chickenPressed;
            targetIcon.unpressedSprite = chickenNormal;
            break;

        case ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN:
            sr.sprite = chickenPrep;
            targetIcon.pressedSprite = chickenPressed;
            targetIcon.unpressedSprite = chickenNormal;
            // The grown chicken uses the last variant every time.
            GameObject newChick2 = ColdwildPoolManager.Create(this.chickenPrefabVariants[this.chickenPrefabVariants.Length - 1], this.transform.position, Quaternion.identity);
            newChick2.transform.SetParent(this.transform);
            newChick2.GetComponent<ChickenCharacter>().Init(this.sr);
            walkingChicken = newChick2;
            break;
        }

        
        // Shows the unpressed sprite now, and the glow, when present, copies it so the two match.
        targetIcon.GetComponent<SpriteRenderer>().sprite = targetIcon.unpressedSprite;

        if (targetIcon.glow != null) {
            targetIcon.glow.sprite = targetIcon.unpressedSprite;
        }
    }
}
