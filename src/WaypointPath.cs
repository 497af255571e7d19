/*
 * A named list of waypoints. getFlippedWaypoints returns a reversed copy and leaves pathWaypoints
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaypointPath : MonoBehaviour
{
    public string pathName;
    public List<Waypoint> pathWaypoints;

    public List<Waypoint> getFlippedWaypoints()
    {
        List<Waypoint> flipped = new List<Waypoint>(pathWaypoints);
        flipped.Reverse();
        return flipped;
    }
}
