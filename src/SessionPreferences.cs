/*
 * Written and read as a single bool, so the reading constructor must consume exactly what Save
 * writes.
 */
using System.IO;

// Per-session UI preferences.
public class SessionPreferences
{
    public bool bottomShipMenuOpen;

    public SessionPreferences()
    {
    }

    public SessionPreferences(BinaryReader reader, int loadedSaveVer)
    {
        bottomShipMenuOpen = reader.ReadBoolean();
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(bottomShipMenuOpen);
    }
}
