/*
 * Swaps the workshop sprite to its built version, either at start when the tile is already marked
 * built or when the processor calls MarkAsBuilt.
 */
using UnityEngine;

public class OraWorkshop : MonoBehaviour {

    public SpriteRenderer sr;
    public BuildingInteractionIcon icon;
    public Sprite builtWorkshopSprite;

    void Start()
    {
        if ((icon.islandTile as OrasWorkshopTileStruct).isBuilt)
        {
            MarkAsBuilt();
        }
    }

    public void MarkAsBuilt()
    {
        sr.sprite = builtWorkshopSprite;
    }
}
