/*
 * Stacks crates delivered at a waypoint into a grid and records their contents in
 * relevantContainer. Start hooks PutCrate up to the waypoint. PutCrate takes the visiting Human's
 * carried item, reparents its crate here, places it in the next grid cell and adds the item to the
 * container. TakeCrate removes the most recently stored crate. relevantContainer is hidden in the
 * inspector, so code must assign it before a delivery arrives.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrateStorage : MonoBehaviour
{
    public int cratesPerRow;
    public int maxCrateRows; // Unimplemented
    public List<GameObject> crates;

    public Waypoint activeWaypoint;
    public Vector3 baseCratePos;
    [HideInInspector]
    public ResourceContainer relevantContainer;

    // Start is called before the first frame update
    void Start()
    {
        activeWaypoint.reachWaypointCallback = PutCrate;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PutCrate(GameObject visitingObject)
    {
        Human deliveryMan = visitingObject.GetComponent<Human>();
        if(deliveryMan != null)
        {
            Human.CarriedItem placedItem = deliveryMan.TakeItem();

            if(placedItem != null)
            {
                placedItem.crateObject.transform.SetParent(transform);

                SpriteRenderer placedspr = placedItem.crateObject.GetComponent<SpriteRenderer>();
                placedItem.crateObject.transform.localScale = Vector3.one;
                // The cell comes from crates.Count before the Add, so the new crate takes the next
                // free slot. Example: with cratesPerRow 4 and 5 crates stored, the column is 5 % 4
                // = 1 and the row is 5 / 4 = 1, so the crate goes one sprite width right and one
                // sprite height up from baseCratePos. A cratesPerRow of 0 throws
                // DivideByZeroException.
                placedItem.crateObject.transform.localPosition = new Vector3(baseCratePos.x + placedspr.sprite.rect.width * (crates.Count % cratesPerRow), baseCratePos.y + placedspr.sprite.rect.height * (crates.Count / cratesPerRow));

                crates.Add(placedItem.crateObject);

                if (placedItem != null)
                {
                    // The item's stack limit is looked up from the active ResourceLoader by the
                    // item key.
                    relevantContainer.Add(placedItem.itemData.key, placedItem.itemData.amount, ResourceLoader.activeLoader.GetResource(placedItem.itemData.key).maxStackSize);
                }
            }
            

        }
    }

    public GameObject TakeCrate()
    {
        GameObject takenGO = null;

        // Returns null when empty and otherwise removes the last crate in the list, which is last
        // in, first out. The crate is not reparented or moved here. The next PutCrate reuses its
        // grid slot.
        if (crates.Count > 0)
        {
            takenGO = crates[crates.Count - 1];
            crates.RemoveAt(crates.Count - 1);
        }

        return takenGO;
    }
}
