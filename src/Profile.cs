/*
 * Singleton that owns settings and a fixed array of GameSession slots, and reads and writes them
 * in one binary file under Application.persistentDataPath. getInstance builds the profile on first
 * use, which resets to defaults and then loads. A failed load keeps a numbered .bak copy, resets
 * again, and sets restoreBackup if an emergency backup exists. Save copies the file to .old and
 * rotates emergency backups once 15 minutes have passed since the last one. It then writes
 * version, flags, language, settings and every session, the order LoadData reads with version
 * checks. PreloadLanguage reads only the header up to the language string.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

// Disk storage wrapper for persisent savedata
public class Profile {
    /// <summary>
    /// Each constant marks a save-format step; LoadData compares the stored version against these
    /// to know which fields were written.
    /// </summary>
    public struct Version {
        public const int BASE = 0;
        public const int FIRST_LAUNCH_MARKER_ADDED = 1;
        public const int EXTRA_TUTORIAL_SETTINGS_ADDED = 2;
        public const int COMMON_GUILD_FACTION = 3;
        public const int MARKED_ITEM_LIST = 4;
        public const int INFINITE_PLAY = 5;
        public const int GUILD_TICKETS = 6;
        public const int REBALANCING = 7;
        public const int CARAVANS = 8;
        public const int EXPANDED_MAP = 9;
        public const int NEW_SETTINGS = 10;
        public const int MANSION = 11;
        public const int MANSION_UPDATE = 12;
        public const int SANDBOX_SETTING_UPDATE = 13;
        public const int MULTILAYER_QUEST_KEYS = 14;
        public const int FULL_RELEASE = 15;
    }

    /// <summary>
    /// When non-empty, this overrides the stored language in LoadData and is then cleared;
    /// PreloadLanguage falls back to it when no language is read.
    /// </summary>
    public static string preliminaryLanguage = string.Empty;

    public static readonly string SAVE_FILE_NAME = "session";
    public static readonly string SAVE_FILE_PATH = Application.persistentDataPath + '/' + SAVE_FILE_NAME + ".sav";
    public static readonly string EXPERIMENTAL_TRANSLATION_PATH = Application.persistentDataPath + '/' + "experimental.xml";
    public const int CURRENT_SAVE_FILE_VERSION = Version.FULL_RELEASE;

    private static Profile profileInstance;

    // have they played the game earlier?
    public bool startedFirstGame;

    // has the player been prompted to buy premium goods yet?
    public bool islandPurchaseTipShown;

    /// <summary>
    /// Indexes 0 to 2 are rotated up by one on each backup, so files .bkp, .bk1, .bk2 and .bk3 can
    /// exist.
    /// </summary>
    private const int EMERGENCY_BACKUP_AMOUNT = 3;

    public Settings settings;
    public GameSession activeSession;
    private int loadedSaveVer;
    public GameSession[] sessions;
    public bool restoreBackup;

    private float lastSaveBackupTime;
    private bool saveInProgress;

    /// <summary>
    /// This sizes the sessions array. The file stores one block per slot with no count, so loading
    /// expects the same number of slots that were saved.
    /// </summary>
    public int MAX_SESSIONS = 3;

    // safety measure, don't allow saves between a certain time frame
    private const float SAVE_SAFETY_INTERVAL = 5.0f;
    /// <summary>
    /// This is 900 seconds of real time since startup.
    /// </summary>
    private const float EMERGENCY_BACKUP_INTERVAL = 15.0f * 60.0f;
    private float lastSaveTime = -100.0f;


    public SteamWrapper steamWrapper;


    private Profile()
    {
        steamWrapper = null;
        Debug.Log("Steam API initialized");

        // The backup timer starts at construction, so the first emergency backup happens on a save
        // more than 15 minutes later.
        lastSaveBackupTime = Time.realtimeSinceStartup;
        restoreBackup = false;

        PerformLoad();
    }

    public static Profile getInstance()
    {
        if (profileInstance == null) profileInstance = new Profile();
        return profileInstance;
    }

    private void PerformLoad()
    {
        // initialize a default profile before loading
        Reset();

        // Reset runs first so LoadData has settings and session objects to fill. On failure those
        // may be partly filled, hence the second Reset below.
        bool loadSuccess = Load();

        // potential save file corruption??
        if (!loadSuccess)
        {
            Debug.Log("Failed to load save file properly");

            // make a backup
            makeBackup();
            // reset to base, overwrite save file
            Reset();

            // This is the .bkp file, the newest emergency backup.
            if (File.Exists(emergencyBackupString(0)))
            {
                Debug.Log("Offering to restore backup");
                restoreBackup = true;
            }
        }
    }

    private void makeBackup()
    {
        if (hasSaveFile())
        {
            // The first unused number from 1 is taken; for example, with session.sav1.bak and
            // session.sav2.bak present, the copy becomes session.sav3.bak.
            int backupNumber = 1;
            string extension = ".bak";
            while (File.Exists(SAVE_FILE_PATH + backupNumber.ToString() + extension))
            {
                backupNumber++;
            }

            // make backup by simply making an identical save file under a diff name
            File.Copy(SAVE_FILE_PATH, SAVE_FILE_PATH + backupNumber.ToString() + extension, true);

        }
    }

    // double back ups over intervals, ie live save, bkp0, bk1, bk2, drop bk2 at next interval and bk1 becomes bk2 and so on
    private string emergencyBackupString (int idx)
    {
        // Index 0 maps to ".bkp" and index n to ".bkn"; for example, 2 gives session.sav.bk2.
        string extension = ".bkp";
        if (idx != 0)
        {
            extension = ".bk" + idx.ToString();
        }
        return SAVE_FILE_PATH + extension;
    }

    private void makeEmergencyBackup()
    {
        // Copying runs from highest to lowest so each file moves up before its slot is
        // overwritten; the live save then becomes .bkp.
        for (int i = EMERGENCY_BACKUP_AMOUNT - 1; i >= 0; i--)
        {
            if (File.Exists(emergencyBackupString(i)))
            {
                File.Copy(emergencyBackupString(i), emergencyBackupString(i + 1), true);
            }
        }

        // make backup by simply making an identical save file under a diff name
        File.Copy(SAVE_FILE_PATH, emergencyBackupString(0), true);
        // The timer is reset only after the copies succeed, so a throwing copy makes the next save
        // try again.
        lastSaveBackupTime = Time.realtimeSinceStartup;
    }

    public void RestoreEmergencyBackup()
    {
        // Only the file is replaced; in-memory profile data stays as it is.
        File.Copy(emergencyBackupString(0), SAVE_FILE_PATH, true);
        restoreBackup = false;
    }

    private void initBaseData()
    {
        settings = new Settings();
    }

    // should be a part of init functionality, for now it just resets the profile for the first time player
    public void Reset()
    {
        initBaseData();

        refreshSessions();
    }

    public void PrepareNewSession(int index, bool skipGeneration, GameSession.SessionSettings settings)
    {
        // The slot is replaced with a newly initialised session, which becomes the active one.
        sessions[index] = new GameSession();
        sessions[index].init(skipGeneration, settings);
        SetSession(index);
    }

    public void SetSession(int index)
    {
        Debug.Log("setting active session to " + index);
        activeSession = sessions[index];
    }

    private void refreshSessions()
    {
        // Every slot is rebuilt with the same default session settings.
        sessions = new GameSession[MAX_SESSIONS];

        for (int i = 0; i < sessions.Length; i++)
        {
            sessions[i] = new GameSession();
            sessions[i].init(false, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER,150,true,1, false));
        }
    }

    // saves the profile to disk, if possible
    public void Save(bool force = false)
    {
        // saveInProgress blocks re-entry; SaveOnDesktop clears it on both the success and the
        // failure path.
        if (saveInProgress) return;
        lastSaveTime = Time.realtimeSinceStartup;

        saveInProgress = true;
        SaveOnDesktop();
    }

    // loads the profile from disk, if possible
    public bool Load()
    {
        return LoadDesktop();
    }


    private static bool hasSaveFile()
    {
        return File.Exists(GetFileSavePath());
    }

    public static string PreloadLanguage()
    {
        // The fallback to preliminaryLanguage covers a missing or unreadable file as well as an
        // empty stored language.
        string returnval = PreloadLanguageDesktop();
        if (returnval == string.Empty) return preliminaryLanguage;
        return returnval;
    }

    private static string PreloadLanguageDesktop()
    {
        string returnval = string.Empty;
        // remove corrupted or stale files
        try
        {
            if (hasSaveFile())
            {
                Debug.Log("Has save file, trying to read it");
                BinaryReader reader = new BinaryReader(new FileStream(GetFileSavePath(), FileMode.Open));
                returnval = LoadLanguageData(reader);
                return returnval;
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Game language loading error!" + ex.Message + "\n" + ex.StackTrace);
            Debug.Log(ex.Message);
        }
        return returnval;
    }

    // Desktop persistent data loading
    private bool LoadDesktop()
    {
        try
        {
            if (hasSaveFile())
            {
                Debug.Log("Has save file, trying to read it");
                // The using block disposes the reader, and LoadData also closes it.
                using (BinaryReader reader = new BinaryReader(new FileStream(GetFileSavePath(), FileMode.Open)))
                    return LoadData(reader);
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Game loading error!" + ex.Message + "\n" + ex.StackTrace);
            Debug.Log(ex.Message);
        }
        // A missing file also returns false, so a first launch goes through PerformLoad's failure
        // path; makeBackup then does nothing without a file.
        return false;
    }

    // Desktop persistent data saving
    private void SaveOnDesktop()
    {
        try
        {
            // The previous file is kept as .old; with no file yet, the copy throws and is only
            // logged.
            File.Copy(GetFileSavePath(), GetFileSavePath()+".old", true);
        }
        catch (Exception)
        {
            Debug.Log("Could not make file backup to path: " + GetFileSavePath() + ".old");
        }

        if (Time.realtimeSinceStartup - lastSaveBackupTime > EMERGENCY_BACKUP_INTERVAL)
        {
            try
            {
                makeEmergencyBackup();
            }
            catch (Exception)
            {
                Debug.Log("Could not make a 15 minute backup to path: " + emergencyBackupString(0));
            }
        }

        try
        {
            // FileMode.Create truncates any existing file, and WriteGameData closes the writer.
            BinaryWriter writer = new BinaryWriter(new FileStream(GetFileSavePath(), FileMode.Create), Encoding.UTF8);
            WriteGameData(writer);
            saveInProgress = false;
        }
        catch (Exception arg)
        {
            Debug.Log(arg);
            // The flag is cleared even on failure so that later saves can run.
            saveInProgress = false;
        }
    }

    // Gets a filepath for savefile
    public static string GetFileSavePath()
    {
        return SAVE_FILE_PATH;
    }

    // Quit the game
    public static void Quit()
    {
        getInstance().Save();
        Application.Quit();
    }

    // Data buffer generation for save method
    private void WriteGameData(BinaryWriter writer)
    {
        // This write order must match LoadData and LoadLanguageData.
        writer.Write(CURRENT_SAVE_FILE_VERSION);
        writer.Write(startedFirstGame);
        writer.Write(TranslationHandler.getInstance().language);
        writer.Write(islandPurchaseTipShown);

        settings.Save(writer);

        foreach (GameSession session in sessions)
        {
            session.Save(writer);
        }
        writer.Close();
    }
    // Data buffer pickup for load method
    private static string LoadLanguageData(BinaryReader reader)
    {
        // Version 0 files have no first-launch boolean, so the language string follows the version
        // directly.
        int savefileversion = reader.ReadInt32();

        // skip the first launch marker, absent in version 0
        if (savefileversion != 0)
        {
            bool garbage = reader.ReadBoolean();
        }

        // load only the language
        string lang = reader.ReadString();

        reader.Close();
        return lang;
    }

    private bool LoadData(BinaryReader reader)
    {
        loadedSaveVer = reader.ReadInt32();
        // Version 0 files lack the marker, so they count as having started a game.
        if (loadedSaveVer == Version.BASE) {
            startedFirstGame = true;
        }
        else
        {
            startedFirstGame = reader.ReadBoolean();
        }

        string language = reader.ReadString();

        // The flag is stored only from version 2 onward.
        if (loadedSaveVer < Version.EXTRA_TUTORIAL_SETTINGS_ADDED)
        {
            islandPurchaseTipShown = false;
        }
        else
        {
            islandPurchaseTipShown = reader.ReadBoolean();
        }
        settings.Load(reader, loadedSaveVer);

        for (int i = 0; i <sessions.Length; i++)
        {
            sessions[i].Load(reader, loadedSaveVer);
        }

        // The language falls back to "en" when none was stored.
        if (string.IsNullOrEmpty(language))
        {
            language = "en";
        }

        if (!string.IsNullOrEmpty(preliminaryLanguage))
        {
            language = preliminaryLanguage;
            preliminaryLanguage = string.Empty;
        }

        // When the experimental file is present, it is loaded as "en" instead of the stored
        // language.
        if (File.Exists(EXPERIMENTAL_TRANSLATION_PATH))
        {
            Debug.Log("Setting experimental file");
            TranslationHandler.getInstance().SetLanguage("en", EXPERIMENTAL_TRANSLATION_PATH);
        }
        else
        {
            Debug.Log("Experimental translation file " + EXPERIMENTAL_TRANSLATION_PATH + " not found, loading default one");
            TranslationHandler.getInstance().SetLanguage(language);
        }


        reader.Close();
        // If we made it this far, I guess everything is okay!
        return true;
    }


}
