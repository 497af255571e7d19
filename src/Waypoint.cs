using UnityEngine;

//a point of a walking path; whoever follows the path calls reachWaypointCallback on arrival
public class Waypoint : MonoBehaviour
{
    public delegate void OnReached(GameObject visitor);

    public OnReached reachWaypointCallback;
}
