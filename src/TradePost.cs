/*
 * Trade post behaviour that finds its tile struct from the active session and shows storage
 * visuals up to the tile's building level. The two exchange containers are each constructed with
 * 6.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TradePost : MonoBehaviour
{
    [HideInInspector]
    public TradePostTileStruct tile;
    public ResourceContainer exchangeContainerPlayerBuying= new ResourceContainer(6);
    public ResourceContainer exchangeContainerPlayerSelling=new ResourceContainer(6);
    BuildingCoordinateAdjuster adjuster;
    public GameObject[] storageTiles;
    // Start is called before the first frame update
    void Start()
    {
        adjuster = GetComponent<BuildingCoordinateAdjuster>();
        Profile p = Profile.getInstance();
        tile = (p.activeSession.currentMap.islands[p.activeSession.islandId].tiles[adjuster.tileId] as TradePostTileStruct);
        // Indices up to and including buildingLevel stay active, so level 1 shows storage tiles 0
        // and 1 and hides the rest.
        for (int i = 0; i < storageTiles.Length; i++)
        {
            if (i > tile.buildingLevel)
            {
                storageTiles[i].gameObject.SetActive(false);
            }
            else
            {
                storageTiles[i].gameObject.SetActive(true);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
