/*
 * Moves its GameObject toward each waypoint in turn at a fixed speed each frame, keeping its own
 * z. Init sets the path and resets progress, and HoldUp pauses the walk. Callbacks run on each
 * arrival, after a pause ends and once at the end of the path. These callbacks may call HoldUp or
 * Init, so Update re-checks the state after each callback before it continues.
 */
using System.Collections.Generic;
using UnityEngine;

//walks its object along a list of waypoints, calling each waypoint's callback on arrival and the last-waypoint callback at the end
public class WaypointFollower : MonoBehaviour
{
    public delegate void OnLastWaypointCallback(GameObject follower);

    private List<Waypoint> waypoints;
    private int currentWaypoint;
    private float speed;
    private OnLastWaypointCallback lastWaypointCallback;
    private float holdUpTime;
    private OnLastWaypointCallback holdUpCallback;

    public void Init(List<Waypoint> _waypoints, float _speed, OnLastWaypointCallback _lastWaypointCallback)
    {
        waypoints = _waypoints;
        speed = _speed;
        lastWaypointCallback = _lastWaypointCallback;
        currentWaypoint = 0;
        holdUpTime = 0f;
        holdUpCallback = null;
    }

    //stops walking for a while, then calls back and walks on
    public void HoldUp(float time, OnLastWaypointCallback onHoldUpDone = null)
    {
        holdUpTime = time;
        holdUpCallback = onHoldUpDone;
    }

    void Update()
    {
        if (holdUpTime > 0f)
        {
            holdUpTime -= Time.deltaTime;
            if (holdUpTime > 0f)
            {
                return;
            }
            // The hold-up callback is taken and cleared before it runs, so a HoldUp called from
            // inside it keeps its own callback. Walking resumes in this same frame unless that
            // callback starts a new pause.
            OnLastWaypointCallback holdUpDone = holdUpCallback;
            holdUpCallback = null;
            if (holdUpDone != null)
            {
                holdUpDone(gameObject);
            }
            if (holdUpTime > 0f)
            {
                return;
            }
        }

        if (waypoints == null)
        {
            return;
        }

        if (currentWaypoint < waypoints.Count)
        {
            Vector3 target = waypoints[currentWaypoint].transform.position;
            // Target z is the follower's own, so only x and y decide arrival.
            target.z = transform.position.z;
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            // MoveTowards lands exactly on the target once the remaining distance is within one
            // step, so this equality detects arrival.
            if (transform.position != target)
            {
                return;
            }
            Waypoint reached = waypoints[currentWaypoint];
            currentWaypoint++;
            if (reached.reachWaypointCallback != null)
            {
                reached.reachWaypointCallback(gameObject);
            }
            // Stops here if the callback paused the walk, cleared the path, or restarted it with
            // Init, or if more waypoints remain. Otherwise the end is handled in this same frame.
            if (holdUpTime > 0f || waypoints == null || currentWaypoint < waypoints.Count)
            {
                return;
            }
        }

        // Path and callback are cleared before the callback runs, so the end fires once and the
        // callback can start a new path with Init. An empty list reaches here on the first update.
        OnLastWaypointCallback lastReached = lastWaypointCallback;
        waypoints = null;
        lastWaypointCallback = null;
        if (lastReached != null)
        {
            lastReached(gameObject);
        }
    }
}
