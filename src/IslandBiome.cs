// Names of the biome numbers kept in IslandTileStruct.biome (MapGenerator.BIOME_*).
public static class IslandBiome
{
    // the light blue zone is the snowy one
    public const int SNOW = MapGenerator.BIOME_LIGHTBLUE;
}
