/*
 * Hands crates from a fixed list to whoever reaches a waypoint. Start hooks RequestCrate up as the
 * waypoint's callback and points crateIdx at the last crate. Each call attaches the next crate to
 * the visitor until the list runs out.
 */
using UnityEngine;

public class CrateIsland : MonoBehaviour
{
    public GameObject[] crates;
    int crateIdx;
    public Waypoint activeWaypoint;

    // Start is called before the first frame update
    void Start()
    {
        activeWaypoint.reachWaypointCallback = RequestCrate;

        crateIdx = crates.Length - 1;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void RequestCrate(GameObject human)
    {
        // Crates are given out from the end of the array toward the start. Once crateIdx drops
        // below zero, further requests do nothing.
        if (crateIdx >= 0)
        {
            // The crate sits 4 units left of the human and is parented to it, so it follows the
            // human. It draws one sorting step behind the human.
            crates[crateIdx].transform.position = human.transform.position - new Vector3(4f,0);
            crates[crateIdx].transform.parent = human.transform;

            crates[crateIdx].GetComponent<SpriteRenderer>().sortingOrder = human.GetComponent<SpriteRenderer>().sortingOrder - 1;

            crateIdx--;
        }
    }
}
