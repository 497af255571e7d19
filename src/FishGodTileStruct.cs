using System.IO;
using UnityEngine;

// Sam the frozen fish: the island swims around the spot it was found at each day, until it has been fed all the water it needs
public class FishGodTileStruct : IslandTileStruct
{
    public const float SWIM_RADIUS = 40f;

    public float originX;
    public float originY;
    public float swimAngle;
    public bool stopMovement;

    public FishGodTileStruct() : base() { }

    public FishGodTileStruct(string _buildingType, int _buildingLevel, int _islandId, Vector2 _origin) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        originX = _origin.x;
        originY = _origin.y;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        originX = reader.ReadSingle();
        originY = reader.ReadSingle();
        swimAngle = reader.ReadSingle();
        stopMovement = reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(originX);
        writer.Write(originY);
        writer.Write(swimAngle);
        writer.Write(stopMovement);
    }

    // GameMap.NewDay sends the reposition message afterwards unless stopMovement
    public override void NewDay(int dayNum)
    {
        GameMap map = Profile.getInstance().activeSession.currentMap;
        Wincondition feeding = map.gamemodeSettings.GetCondition(Wincondition.ConditionType.FEED_THE_MONSTER);
        stopMovement = feeding == null || feeding.getRemainingProgress() <= 0;
        if (!stopMovement)
        {
            swimAngle = (swimAngle + Random.Range(10f, 20f)) % 360f;
            map.islands[islandId].mapPos = new Vector2(SwimCentre(originX, MapGenerator.TILE_W) + Mathf.Sin(swimAngle * Mathf.Deg2Rad) * SWIM_RADIUS, SwimCentre(originY, MapGenerator.TILE_H) + Mathf.Cos(swimAngle * Mathf.Deg2Rad) * SWIM_RADIUS);
        }
    }

    // the swim circle stays inside the map cell the fish was generated in (its origin may lie near the cell's edge)
    static float SwimCentre(float origin, int cell)
    {
        float cellStart = Mathf.Floor(origin / cell) * cell;
        return Mathf.Clamp(origin, cellStart + SWIM_RADIUS, cellStart + cell - SWIM_RADIUS - 1f);
    }
}
