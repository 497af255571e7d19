/*
 * Holds the options as public fields with defaults and writes them all in one fixed order; Load
 * must read them back in the same order and with the same types.
 */
using System.IO;
using UnityEngine;

// Profile-wide game and graphics settings.
public class Settings
{
    // frame caps for frameLimitIndex, the last one is "cap_none"
    public static readonly int[] FRAMERATE_CAPS = new int[] { 30, 60, 90, 120, 144, -1 };

    #region Graphics
    /// <summary>
    /// Index into FRAMERATE_CAPS; the default 1 means 60.
    /// </summary>
    public int frameLimitIndex = 1;
    public bool hardwareCursor = false;
    public int displayIndex = 0;
    public bool fullScreenMode = true;
    /// <summary>
    /// The defaults are taken from the monitor's current resolution when a Settings object is
    /// created.
    /// </summary>
    public int screenW = Screen.currentResolution.width;
    public int screenH = Screen.currentResolution.height;
    #endregion

    #region Game
    public bool showUpgradeCosts = true;
    public bool dockingAnimations = true;
    public bool showWeeklySummary = true;
    public bool fixedIslandScrollSpeed = false;
    public int mouseScrollwheelSensitivity = 5;
    public int islandScrollSensitivity = 10;
    #endregion

    public void Save(BinaryWriter writer)
    {
        // The order here is the file layout: six graphics values, then six game values, matching
        // Load field by field.
        writer.Write(frameLimitIndex);
        writer.Write(hardwareCursor);
        writer.Write(displayIndex);
        writer.Write(fullScreenMode);
        writer.Write(screenW);
        writer.Write(screenH);
        writer.Write(showUpgradeCosts);
        writer.Write(dockingAnimations);
        writer.Write(showWeeklySummary);
        writer.Write(fixedIslandScrollSpeed);
        writer.Write(mouseScrollwheelSensitivity);
        writer.Write(islandScrollSensitivity);
    }

    // the game settings came with Version.NEW_SETTINGS; older files keep the defaults
    public void Load(BinaryReader reader, int loadedSaveVer)
    {
        frameLimitIndex = reader.ReadInt32();
        hardwareCursor = reader.ReadBoolean();
        displayIndex = reader.ReadInt32();
        fullScreenMode = reader.ReadBoolean();
        screenW = reader.ReadInt32();
        screenH = reader.ReadInt32();
        // Older files end after screenH, so these reads happen only for newer files.
        if (loadedSaveVer >= Profile.Version.NEW_SETTINGS)
        {
            showUpgradeCosts = reader.ReadBoolean();
            dockingAnimations = reader.ReadBoolean();
            showWeeklySummary = reader.ReadBoolean();
            fixedIslandScrollSpeed = reader.ReadBoolean();
            mouseScrollwheelSensitivity = reader.ReadInt32();
            islandScrollSensitivity = reader.ReadInt32();
        }
    }
}
