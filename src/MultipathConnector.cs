/*
 * Joins the waypoint paths of a chain of connected holders into one list. GetPathTo walks the
 * chain from one holder to the other in either direction and appends each holder's named path,
 * reversed when walking backwards. It returns null if either object is not in connectedPaths.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultipathConnector : MonoBehaviour {
	[HideInInspector]
	public List<WaypointPathHolder> connectedPaths;

	void Start () {
		
	}
	
	void Update () {
		
	}

	public List<Waypoint> GetPathTo(GameObject from, GameObject to, bool isReturnPath = false, string pathName = "")
	{
		int fromI = -1;
		int toI = -1;
		List<Waypoint> list = null;
		for(int i=0; i<connectedPaths.Count; i++)
		{
			// If a holder appears more than once, its last index wins.
			if (connectedPaths[i].gameObject == from)
			{
				fromI = i;
			}
			if(connectedPaths[i].gameObject == to)
			{
				toI = i;
			}
		}
		Debug.Log("Getting path... FROM:" + fromI + " TO:" + toI);
		if(fromI != -1 && toI != -1)
		{
			list = new List<Waypoint>();
			int offset = 1;
			if(fromI > toI)
			{
				offset = -1;
			}

			// Both ends are included; for example, fromI 3 and toI 1 give offset -1, visit 3, 2, 1
			// and stop when i reaches 0.
			for (int i = fromI; i != toI+offset; i = i+offset)
			{
				//Add current connected path
				WaypointPath cp = connectedPaths[i].GetPath(pathName);
				if (offset == -1)
				{
					//Add reversed
					for (int j = cp.pathWaypoints.Count - 1; j >= 0; j--)
					{
						list.Add(cp.pathWaypoints[j]);
					}
				}
				else
				{
					for (int j = 0; j < cp.pathWaypoints.Count; j++)
					{
						list.Add(cp.pathWaypoints[j]);
					}
				}
			}
			if (isReturnPath)
			{
				//Create a return path by copying every index but ignore the last
				for(int i = list.Count - 2; i >= 0; i--)
				{
					list.Add(list[i]);
				}
			}
		}
		return list;
	}
}
