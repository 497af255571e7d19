using System.Collections.Generic;
using UnityEngine;

//the walking paths over one island (or ship); the first one is the default path
public class WaypointPathHolder : MonoBehaviour
{
    public List<WaypointPath> paths;

    public WaypointPath GetPath(string pathName)
    {
        for (int i = 0; i < paths.Count; i++)
        {
            if (paths[i].pathName == pathName)
            {
                return paths[i];
            }
        }
        return paths[0];
    }
}
