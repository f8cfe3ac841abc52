/*
 * Static helpers that persist the game with BinaryFormatter: numbered save slots, one settings
 * file, and a read-only song catalogue, each pushed into GlobalVariables once loaded.
 * global_saveindex is shared state that every slot path is built from, and tempLoad, doesFileExist
 * and deleteSavedGame overwrite it, so calling them changes which slot later saves write to.
 * loadLevelData has to run before createNewSave, because genBlankScores keys the blank score rows
 * off GlobalVariables.data_trackrefs. The score helpers only change GlobalVariables.localsave in
 * memory; updateSavedGame or updateCardCollection is what writes it back. Loading settings also
 * rebuilds the list of offered resolutions and can apply screen and audio configuration.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class SaverLoader : MonoBehaviour
{
    
    /// <summary>
    /// Slot number built into every slot file name; slot 2 maps to tchamp_savev100_2.dat and its
    /// copy tchamp_savev100_2_BACKUP.dat.
    /// </summary>
    public static int global_saveindex = 0;
    private static string save_filename = "tchamp_savev100_";
    private static string settings_filename = "tchamp_settingsv100";

    /// <summary>
    /// Rebuilt on every call, so it always follows the current global_saveindex.
    /// </summary>
    static string saveLocation()
    {
        return (Application.persistentDataPath + "/" + save_filename + global_saveindex.ToString() + ".dat");
    }

    static string saveLocationBackup()
    {
        return (Application.persistentDataPath + "/" + save_filename + global_saveindex.ToString() + "_BACKUP.dat");
    }

    /// <summary>
    /// Reads the current slot into GlobalVariables.localsave and then mirrors it to the backup
    /// file. When no file exists, localsave is left as it was, and the currency log lines below
    /// still read it, so it must already be non-null in that case.
    /// </summary>
    public static void loadSavedGame()
    {
        Debug.Log("--- Called 'loadSavedGame()' ---");
        if (File.Exists(saveLocation()))
        {
            Debug.Log(" --- FILE FOUND: " + saveLocation());
            BinaryFormatter bin = new BinaryFormatter();
            bin.Binder = new SaveFileBinder(typeof(SavedCardCollection));
            SavedCardCollection thesave;
            // The using block closes the stream even if Deserialize throws.
            using (FileStream file = File.Open(saveLocation(), FileMode.Open))
                thesave = (SavedCardCollection)bin.Deserialize(file);

            GlobalVariables.localsave = thesave;

            // Runs only after deserialization succeeded, so an unreadable slot file throws before
            // it can overwrite the last good backup.
            checkForAndCreateBackup(thesave);
        }
        else
        {
            Debug.Log("--- Tried to load but no file exists at location: " + saveLocation());
        }

        Debug.Log("--- > toots: " + GlobalVariables.localsave.currency_toots);
        Debug.Log("--- > turds: " + GlobalVariables.localsave.currency_turds);

    }

    /// <summary>
    /// No check is made: File.Create creates or truncates the backup path every time, and the save
    /// is serialized into it.
    /// </summary>
    static void checkForAndCreateBackup(SavedCardCollection thesave)
    {
        Debug.Log("creating save backup at " + saveLocationBackup());
        BinaryFormatter bin = new BinaryFormatter();

        FileStream file = File.Create(saveLocationBackup());

        bin.Serialize(file, thesave);
        file.Close();
    }

    /// <summary>
    /// Writes to whichever slot global_saveindex points at, so any earlier tempLoad or
    /// doesFileExist call decides the target.
    /// </summary>
    public static void updateSavedGame()
    {
        saveFile(GlobalVariables.localsave);
    }


    /// <summary>
    /// Reads the song catalogue from streaming assets rather than persistentDataPath. When the file
    /// is missing the two GlobalVariables arrays keep their previous values, which can leave
    /// data_trackrefs unset for genBlankScores.
    /// </summary>
    public static void loadLevelData()
    {
        string srch = Application.streamingAssetsPath + "/leveldata/songdata.tchamp";
        if (File.Exists(srch))
        {
            Debug.Log("found global data file");
            BinaryFormatter bin = new BinaryFormatter();
            bin.Binder = new SaveFileBinder(typeof(SongData), typeof(SongDataPlaytest));
            FileStream file = File.Open(srch, FileMode.Open);
            
            // playtest_mode picks the type the stream is cast to, so the file on disk must have
            // been written as that same type or the cast throws.
            if (!GlobalVariables.playtest_mode)
            {
                SongData thesave = (SongData)bin.Deserialize(file);
                file.Close();
                file = null;
                bin = null;

                GlobalVariables.data_trackrefs = thesave.data_trackrefs;
                GlobalVariables.data_tracktitles = thesave.data_tracktitles;
            } else
            {
                SongDataPlaytest thesave = (SongDataPlaytest)bin.Deserialize(file);
                file.Close();
                file = null;
                bin = null;

                GlobalVariables.data_trackrefs = thesave.data_trackrefs;
                GlobalVariables.data_tracktitles = thesave.data_tracktitles;
            }

        } else
        {
            Debug.Log("could not find global data file");
        }
    }

    /// <summary>
    /// Switches global_saveindex as a side effect. File.Delete does not throw when the file is
    /// already absent, and the _BACKUP copy is left on disk.
    /// </summary>
    public static void deleteSavedGame(int whichindex)
    {
        global_saveindex = whichindex;
        File.Delete(saveLocation());
    }

    /// <summary>
    /// Returns the slot's data without touching GlobalVariables.localsave, or null when the file is
    /// missing; global_saveindex stays at i afterwards.
    /// </summary>
    public static SavedCardCollection tempLoad(int i)
    {
        Debug.Log("--- Called 'tempLoad (for save slot screen only): slot " + i);
        global_saveindex = i;
        if (File.Exists(saveLocation()))
        {
            Debug.Log("FILE FOUND: " + saveLocation());
            BinaryFormatter bin = new BinaryFormatter();
            bin.Binder = new SaveFileBinder(typeof(SavedCardCollection));
            SavedCardCollection thesave;
            using (FileStream file = File.Open(saveLocation(), FileMode.Open))
                thesave = (SavedCardCollection)bin.Deserialize(file);

            return thesave;

        }
        else
        {
            Debug.Log("No file exists at location: " + saveLocation());
        }

        return null;

    }

    /// <summary>
    /// Loads settings, fills defaults for zero fields, mirrors four fields into GlobalVariables,
    /// and applies screen and audio only when apply is true. With no file, a fresh settings object
    /// is created, applied and returned, apply is ignored, and the four mirrored globals and the
    /// audio buffer are not set.
    /// </summary>
    public static SavedSettings tryToLoadSettings(bool apply)
    {
        if (File.Exists(Application.persistentDataPath + "/" + settings_filename + ".dat"))
        {
            Debug.Log("settings FOUND, LOADING: " + Application.persistentDataPath + "/" + settings_filename + ".dat");
            BinaryFormatter bin = new BinaryFormatter();
            bin.Binder = new SaveFileBinder(typeof(SavedSettings));
            SavedSettings thesettings;
            using (FileStream file = File.Open(Application.persistentDataPath + "/" + settings_filename + ".dat", FileMode.Open))
                thesettings = (SavedSettings)bin.Deserialize(file);

            // Refreshes the available resolution lists on every load, even though the stored
            // resolution is used as it is.
            checkResolutions();

            Debug.Log("res_w: " + thesettings.res_w);
            Debug.Log("res_h: " + thesettings.res_h);
            Debug.Log("fulls: " + thesettings.fullscreenmode);
            Debug.Log("vsync: " + thesettings.vsync);
            Debug.Log("vol: " + thesettings.maxvolume);
            Debug.Log("bab_qty: " + thesettings.baboonqty);
            Debug.Log("bab_pref: " + thesettings.baboonpref);
            Debug.Log("latency: " + thesettings.latencyadjust);
            Debug.Log("ACC jumpscares: " + thesettings.jumpscare);
            Debug.Log("ACC reduceflashing: " + thesettings.acc_reduceflashing);
            Debug.Log("ACC reducechestclicks: " + thesettings.acc_reducechestclicks);
            Debug.Log("ACC disablesongbgs: " + thesettings.acc_disablesongbgs);
            Debug.Log("ACC unlockhatches: " + thesettings.acc_unlockhatches);
            Debug.Log("MOUSE_controldir: " + thesettings.mousecontrolmode);
            Debug.Log("MOUSE_sensitivity: " + thesettings.sensitivity);
            Debug.Log("MOUSE_movement_mode: " + thesettings.mouse_movementmode);
            Debug.Log("MOUSE_smooth: " + thesettings.mouse_smoothing);
            Debug.Log("MOUSE_calibrationscreen: " + thesettings.calibrationscreen);
            Debug.Log("AUD_buffersize: " + thesettings.aud_buffersize);

            // A stored 0 is treated as unset: smoothing 0 becomes 50 and buffer 0 becomes 512.
            // These fixes stay in memory unless the sensitivity branch below saves the whole
            // object.
            if (thesettings.mouse_smoothing == 0f)
                thesettings.mouse_smoothing = 50;

            if (thesettings.aud_buffersize == 0)
                thesettings.aud_buffersize = 512;

            GlobalVariables.localsettings = thesettings;

            GlobalVariables.jumpscares = thesettings.jumpscare;
            GlobalVariables.bab_pref_loaded = thesettings.baboonpref;
            GlobalVariables.bab_qty_loaded = thesettings.baboonqty;
            GlobalVariables.mousecontrolmode = thesettings.mousecontrolmode;

            if (apply)
            {
                applySavedSettings(thesettings);
                setAudioBuffer(thesettings.aud_buffersize);
            }

            // Runs after apply, so the screen is already configured. saveUpdatedSettings writes
            // the entire object, which also persists the smoothing and buffer defaults filled in
            // above.
            if (thesettings.sensitivity == 0f)
            {
                Debug.Log("Player didn't have sensitivity setting... adding!");
                thesettings.sensitivity = 1;
                saveUpdatedSettings(thesettings);
            }
                

            return thesettings;
        } else
        {
            Debug.Log("Tried to load settings but no file exists at:" + Application.persistentDataPath + "/" + settings_filename + ".dat");
            return GlobalVariables.localsettings = createNewSettings();
        }
    }

    public static void applySavedSettings(SavedSettings savesets)
    {
        applySettings(savesets.res_w, savesets.res_h, savesets.fullscreenmode, savesets.vsync);
    }

    /// <summary>
    /// fsm 0 to 3 select borderless fullscreen, exclusive fullscreen, maximized window and
    /// windowed. Any other value leaves the resolution unchanged, but vsync is still set.
    /// </summary>
    public static void applySettings(int resw, int resh, int fsm, bool vsyncsetting)
    {
        Debug.Log("applying settings: " + resw + "x" + resh + " / " + fsm + " / " + vsyncsetting);

        if (fsm == 0)
            Screen.SetResolution(resw, resh, FullScreenMode.FullScreenWindow);
        if (fsm == 1)
            Screen.SetResolution(resw, resh, FullScreenMode.ExclusiveFullScreen);
        if (fsm == 2)
            Screen.SetResolution(resw, resh, FullScreenMode.MaximizedWindow);
        if (fsm == 3)
            Screen.SetResolution(resw, resh, FullScreenMode.Windowed);

        // vSyncCount 1 syncs each frame to one vertical blank; 0 turns sync off.
        if (vsyncsetting)
            QualitySettings.vSyncCount = 1;
        else
            QualitySettings.vSyncCount = 0;

    }

    /// <summary>
    /// Mirrors the same four fields that tryToLoadSettings mirrors into GlobalVariables, then
    /// truncates and rewrites the settings file.
    /// </summary>
    public static void saveUpdatedSettings(SavedSettings updatedsettings)
    {
        Debug.Log("Updating settings file.");
        GlobalVariables.localsettings = updatedsettings;

        GlobalVariables.bab_pref_loaded = updatedsettings.baboonpref;
        GlobalVariables.bab_qty_loaded = updatedsettings.baboonqty;
        GlobalVariables.mousecontrolmode = updatedsettings.mousecontrolmode;
        GlobalVariables.jumpscares = updatedsettings.jumpscare;
        
        BinaryFormatter bin = new BinaryFormatter();
        
        FileStream file = File.Create(Application.persistentDataPath + "/" + settings_filename + ".dat");

        bin.Serialize(file, updatedsettings);
        file.Close();
        Debug.Log("Updated settings file saved at: " + Application.persistentDataPath + "/" + settings_filename + ".dat");
    }

    /// <summary>
    /// Moves global_saveindex to saveindex as a side effect, so probing several slots leaves the
    /// last one probed selected.
    /// </summary>
    public static bool doesFileExist(int saveindex)
    {
        global_saveindex = saveindex;
        if (File.Exists(saveLocation()))
        {
            return true;
        } else
        {
            return false;
        }
    }

    /// <summary>
    /// Stores the given arrays by reference, so later changes the caller makes to them also land in
    /// localsave, and then writes the current slot.
    /// </summary>
    public static void updateCardCollection(int[] newdemon, int[] newcards, int newtoots, int newturds)
    {
        GlobalVariables.localsave.cardcollectionstatus = newcards;
        GlobalVariables.localsave.demonask = newdemon;
        GlobalVariables.localsave.currency_toots = newtoots;
        GlobalVariables.localsave.currency_turds = newturds;

        updateSavedGame();
    }

    /// <summary>
    /// File.Create truncates the existing slot file before writing; the _BACKUP copy from the last
    /// load stays separate.
    /// </summary>
    public static void saveFile(SavedCardCollection newsave)
    {
        Debug.Log("Saving in slot #" + global_saveindex);
        
        BinaryFormatter bin = new BinaryFormatter();
        
        FileStream file = File.Create(saveLocation());

        bin.Serialize(file, newsave);
        file.Close();
        Debug.Log("Save completed.");

    }

    /// <summary>
    /// Builds three distinct demon picks and 100 blank score rows, then writes them to the current
    /// slot. It then calls loadSavedGame, which sets localsave and the backup. This assumes
    /// SavedCardCollection already allocates cardcollectionstatus with at least 100 entries.
    /// </summary>
    public static void createNewSave()
    {
        Debug.Log("Creating blank new save.");
        SavedCardCollection newsave = new SavedCardCollection();
        int[] demonask = new int[3];
        demonask = genDemonAsk();

        newsave.demonask = demonask;
        Debug.Log("Saved demon ask: " + newsave.demonask[0] + "," + newsave.demonask[1] + "," + newsave.demonask[2]);

        string[][] newbiesongdata = new string[100][];
        newbiesongdata = genBlankScores();
        newsave.data_trackscores = newbiesongdata;
        for (int i = 0; i < 100; i++)
        {
            newsave.cardcollectionstatus[i] = 0;
        }

        BinaryFormatter bin = new BinaryFormatter();
        FileStream file = File.Create(saveLocation());
        bin.Serialize(file, newsave);
        file.Close();
        demonask = null;
        newbiesongdata = null;

        Debug.Log("New Collection Saved at: " + saveLocation());

        loadSavedGame();

    }

    /// <summary>
    /// AudioSettings.Reset reinitialises Unity's audio output using the new DSP buffer size.
    /// </summary>
    public static void setAudioBuffer(int buffsize)
    {
        Debug.Log("Setting audio buffer to " + buffsize);
        AudioConfiguration config = AudioSettings.GetConfiguration();
        config.dspBufferSize = buffsize;
        AudioSettings.Reset(config);
    }

    /// <summary>
    /// Linear scan for the row whose column 0 equals songtag. The row layout is [0] key, [1] letter
    /// grade, [2..6] five scores with the best first, so column 2 is the best score. Returns 0 when
    /// no row matches.
    /// </summary>
    public static int grabHighestScore(string songtag)
    {
        int theindex = 0;
        bool found = false;
        for (int i = 0; i < 100; i++)
        {
            if (GlobalVariables.localsave.data_trackscores[i][0] == songtag)
            {
                Debug.Log("FOUND the song: index " + i);
                theindex = i;
                found = true;
                break;
            }
        }

        if (!found)
        {
            Debug.Log("ERROR: For some reason, could not find an entry in data_trackscores matching " + songtag);
            return 0;
        }

        return int.Parse(GlobalVariables.localsave.data_trackscores[theindex][2]);
    }

    /// <summary>
    /// Merges one result into the song's top-five list and its best letter, changing localsave in
    /// place; nothing is written to disk here.
    /// </summary>
    public static void checkForUpdatedScore(string songtag, int newscore, string newletterscore)
    {
        Debug.Log("Called checkForUpdatedScore(" + songtag + "," + newscore + "," + newletterscore + ")");


        SavedCardCollection thesave = GlobalVariables.localsave;

        int theindex = 0;
        bool found = false;
        for (int i = 0; i < 100; i++)
        {
            if (thesave.data_trackscores[i][0] == songtag)
            {
                Debug.Log("FOUND the song: index " + i);
                theindex = i;
                found = true;
                break;
            }
        }

        if (!found)
        {
            Debug.Log("ERROR: For some reason, could not find an entry in data_trackscores matching " + songtag);
            return;
        }
        List<int> oldscores = new List<int>();
        Debug.Log("OLD SCORES:");
        for (int i = 2; i < 7; i++)
        {
            Debug.Log("--> " + int.Parse(thesave.data_trackscores[theindex][i]) + " (" + thesave.data_trackscores[theindex][1] + ")");
            oldscores.Add(int.Parse(thesave.data_trackscores[theindex][i]));
        }

        // Insert-then-trim keeps five scores in descending order. For old scores 900,500,300,0,0
        // and a new 600, the 600 goes in at index 1 and the last 0 is dropped, giving
        // 900,600,500,300,0. A score not strictly above any entry changes nothing.
        for (int i = 0; i < 5; i++)
        {
            if (newscore > oldscores[i])
            {
                oldscores.Insert(i, newscore);
                oldscores.RemoveAt(oldscores.Count - 1);
                break;
            }
        }


        thesave.data_trackscores[theindex][2] = oldscores[0].ToString();
        thesave.data_trackscores[theindex][3] = oldscores[1].ToString();
        thesave.data_trackscores[theindex][4] = oldscores[2].ToString();
        thesave.data_trackscores[theindex][5] = oldscores[3].ToString();
        thesave.data_trackscores[theindex][6] = oldscores[4].ToString();

        //compare letter scores.
        string oldletterscore = thesave.data_trackscores[theindex][1];
        Debug.Log("old score: " + oldletterscore + " / new score: " + newletterscore);

        // Array position is the rank, from "-" (0) up to S (6). A letter not found counts as 0,
        // and a tie keeps the old letter. For example, old B (4) and new A (5) store A.
        string[] lettrs = {"-", "F", "D", "C", "B", "A", "S"};
        int ltooscore = 0;
        int lnoobscore = 0;

        for (int i = 0; i < 7; i++)
        {
            if (lettrs[i] == oldletterscore)
                ltooscore = i;
            if (lettrs[i] == newletterscore)
                lnoobscore = i;
        }

        string newscoretotheworld = "";

        if (lnoobscore > ltooscore)
        {
            Debug.Log("new letter score is higher.");
            newscoretotheworld = lettrs[lnoobscore];
        } else
        {
            Debug.Log("old letter score is higher.");
            newscoretotheworld = lettrs[ltooscore];
        }

        Debug.Log("letter score returned: " + newscoretotheworld);

        thesave.data_trackscores[theindex][1] = newscoretotheworld;

        // Only drops the local reference; the edits above already live in
        // GlobalVariables.localsave.
        thesave = null;
        
    }
    
    /// <summary>
    /// Keeps only monitor modes whose width and height pair also appears, at the same index, in
    /// all_res_w/all_res_h. The listed check stops a size from being added again when the monitor
    /// reports it more than once, for example at different refresh rates.
    /// </summary>
    public static void checkResolutions()
    {
        GlobalVariables.available_res_w.Clear();
        GlobalVariables.available_res_h.Clear();

        Resolution[] resmaybe = Screen.resolutions;
        foreach(Resolution r in resmaybe)
        {
            bool listed = false;
            for (int j = 0; j < GlobalVariables.available_res_w.Count; j++)
                listed |= GlobalVariables.available_res_w[j] == r.width && GlobalVariables.available_res_h[j] == r.height;
            for (int i = 0; i < GlobalVariables.all_res_w.Length; i++)
            {
                if (!listed && GlobalVariables.all_res_w[i] == r.width && GlobalVariables.all_res_h[i] == r.height)
                {
                    GlobalVariables.available_res_w.Add(GlobalVariables.all_res_w[i]);
                    GlobalVariables.available_res_h.Add(GlobalVariables.all_res_h[i]);
                }
            }
            
            
        }

        // Both lists are reversed together so the pairs stay aligned; the last match found becomes
        // index 0, which createNewSettings takes as its default.
        GlobalVariables.available_res_w.Reverse();
        GlobalVariables.available_res_h.Reverse();

    }
    private static SavedSettings createNewSettings()
    {
        Debug.Log("Creating blank new settings file.");

        SavedSettings newsave = new SavedSettings();
        
        checkResolutions();

        // Adding 1920x1080 when nothing matched guarantees that index 0 exists below.
        if (GlobalVariables.available_res_w.Count == 0)
        {
            Debug.Log("No resolutions matching 16:9 available. Just default to 1920x1080.");
            GlobalVariables.available_res_w.Add(1920);
            GlobalVariables.available_res_h.Add(1080);
        } else
        {
            Debug.Log("resolutions available. Choosing " + GlobalVariables.available_res_w[0] + "x" + GlobalVariables.available_res_h[0]);
        }
        newsave.res_w = GlobalVariables.available_res_w[0];
        newsave.res_h = GlobalVariables.available_res_h[0];

        Debug.Log("found and saved highest possible res: " + newsave.res_w + "x" + newsave.res_h);

        BinaryFormatter bin = new BinaryFormatter();

        FileStream file = File.Create(Application.persistentDataPath + "/" + settings_filename + ".dat");
        bin.Serialize(file, newsave);
        file.Close();
        Debug.Log("New settings file saved at: " + Application.persistentDataPath + "/" + settings_filename + ".dat");

        applySavedSettings(newsave);

        return newsave;
    }

    /// <summary>
    /// Shuffles 0..49 and takes the first three, so the picks are always three distinct values in
    /// 0..49.
    /// </summary>
    private static int[] genDemonAsk()
    {
        int[] randoms = new int[3];
        int[] wholepool = new int[50];
        for (int i=0; i<50; i++)
        {
            wholepool[i] = i;
        }
        wholepool = ShuffleArray(wholepool);

        for (int i=0; i<3; i++)
        {
            
            randoms[i] = wholepool[i];
            Debug.Log("demon ask " + (i+1) + ": " + randoms[i]);
        }
        return randoms;
    }

    /// <summary>
    /// Makes 100 rows of key, "-", and five zero scores. Rows beyond the catalogue length get an
    /// empty key; with the 30-song list, rows 30 to 99 are keyed "". data_trackrefs must be
    /// non-null here.
    /// </summary>
    private static string[][] genBlankScores()
    {
        string[][] returnme = new string[100][];
        for (int i = 0; i < 100; i++)
        {
            string thistag = "";
            
            if (i < GlobalVariables.data_trackrefs.Length)
                thistag = GlobalVariables.data_trackrefs[i];
            
            returnme[i] = new string[] { thistag, "-" ,"0","0","0","0","0"};
            Debug.Log(returnme[i][0]);
        }


        return returnme;
    }

    /// <summary>
    /// Fisher–Yates in place. UnityEngine.Random.Range(int,int) excludes its max, so r runs from t
    /// to Length-1. The same array is returned.
    /// </summary>
    private static int[] ShuffleArray(int[] intarray)
    {
        for (int t = 0; t < intarray.Length; t++)
        {
            int tmp = intarray[t];
            int r = Random.Range(t, intarray.Length);
            intarray[t] = intarray[r];
            intarray[r] = tmp;
        }
        return intarray;
    }

}
