/*
 * Holds a tile id, two draw-coordinate vectors and a docking Y value, with no logic.
 */
using UnityEngine;

public class BuildingCoordinateAdjuster : MonoBehaviour
{
    [HideInInspector] public int tileId;
    public Vector2 adjustedDrawCoordinates;
    public Vector2 adjustedDrawCoordinatesAfter;
    public float dockingYAdjuster;

}
