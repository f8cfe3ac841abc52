/*
 * Holds the game's shared state in static fields that live as long as the process: the loaded save
 * and settings, the track lists, the offered resolutions, the player's current choices and the
 * results gameplay passes on. Scripts share values by writing and reading these fields, and each
 * field keeps its start value until some script writes it.
 */
using System.Collections.Generic;

public static class GlobalVariables
{
    public static SavedCardCollection localsave = new SavedCardCollection();
    public static SavedSettings localsettings = new SavedSettings();

    //track data: SongData's own, until SaverLoader.loadLevelData finds songdata.tchamp
    public static string[] data_trackrefs = new SongData().data_trackrefs;
    /// <summary>
    /// Each of these two fields builds its own SongData instance.
    /// </summary>
    public static string[][] data_tracktitles = new SongData().data_tracktitles;

    //16:9 resolutions the settings offer
    public static int[] all_res_w = { 1280, 1600, 1920, 2560, 3840 };
    /// <summary>
    /// Pairs with all_res_w by index, so index 2 is 1920 by 1080; both arrays must keep the same
    /// length.
    /// </summary>
    public static int[] all_res_h = { 720, 900, 1080, 1440, 2160 };
    /// <summary>
    /// Both available lists start empty.
    /// </summary>
    public static List<int> available_res_w = new List<int>();
    public static List<int> available_res_h = new List<int>();

    public static string screenratio = "";
    public static string scene_destination = "";
    public static string tootscene = "";
    public static string chosen_track = "";
    public static string sortmode = "default";
    public static string playtest_origin = "start";
    public static bool playtest_mode = false;
    public static bool jumpscares = true;

    /// <summary>
    /// The ints and the float from here down start at 0 until a script sets them.
    /// </summary>
    public static int bab_pref_loaded;
    public static int bab_qty_loaded;
    public static int mousecontrolmode;
    public static int chosen_character;
    public static int chosen_trombone;
    public static int chosen_vibe;
    public static int chosen_soundset;
    public static int chosen_track_index;
    public static int levelselect_index;
    public static float gamescrollspeed;

    //gameplay hand-over, read by PointSceneController
    public static int gameplay_scoretotal;
    public static float gameplay_scoreperc;
    /// <summary>
    /// Starts with five entries, while gameplay_allnotescores starts empty.
    /// </summary>
    public static int[] gameplay_notescores = new int[5];
    public static List<float[]> gameplay_allnotescores = new List<float[]>();
}
