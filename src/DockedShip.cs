/*
 * Stores the exit path assigned to a docked ship in the inspector.
 */
using UnityEngine;

public class DockedShip : MonoBehaviour
{
    public WaypointPathHolder exitPath;
}
