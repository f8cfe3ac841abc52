/*
 * Unlocks Steam achievements. setAchievement sets one and stores the stats right away.
 * checkAllCheevos reads GlobalVariables.localsave and counts collected cards, finished tracks and
 * S or SS ranks, then calls setAchievement for each achievement whose condition holds. It only
 * ever unlocks, never locks, so running it on any save leaves earlier unlocks in place.
 */
using Steamworks;

public static class AchievementSetter
{
    public static void setAchievement(string cheevo)
    {
        SteamUserStats.SetAchievement(cheevo);
        SteamUserStats.StoreStats();
    }

    //after a save is loaded: every achievement whose condition holds for it
    public static void checkAllCheevos()
    {
        SavedCardCollection save = GlobalVariables.localsave;
        int cards = 0;
        // Only the first 50 entries of cardcollectionstatus are read, and any nonzero status
        // counts as collected; an array shorter than 50 throws.
        for (int i = 0; i < 50; i++)
        {
            if (save.cardcollectionstatus[i] != 0)
                cards++;
        }
        int finished = 0;
        int sranks = 0;
        for (int i = 0; i < save.data_trackscores.Length; i++)
        {
            // Column 2 of each row must parse as an integer or int.Parse throws; a value above 0
            // counts the track as finished, and column 1 holds the rank letter tested below.
            if (int.Parse(save.data_trackscores[i][2]) > 0)
                finished++;
            if (save.data_trackscores[i][1] == "S" || save.data_trackscores[i][1] == "SS")
                sranks++;
        }
        if (cards >= 50)
            setAchievement("CARD_CHAMP");
        if (save.progression_demon_met)
            setAchievement("CARD_FRIEND");
        if (save.progression_trombone_champ)
            setAchievement("TROMBONE_CHAMP");
        if (save.baboons_tootvessel_seen)
            setAchievement("TOOTMASTER");
        if (save.baboons_bass_tootvessel_seen)
            setAchievement("BASSMASTER");
        if (finished >= 20)
            setAchievement("PLAY_ALL_SONGS");
        string[] srankcheevos = { "S_RANK_01", "S_RANK_05", "S_RANK_10", "S_RANK_15", "S_RANK_20" };
        int[] sranksneeded = { 1, 5, 10, 15, 20 };
        // The two arrays pair by index. With 12 S or SS ranks, thresholds 1, 5 and 10 pass,
        // unlocking S_RANK_01, S_RANK_05 and S_RANK_10 but not S_RANK_15.
        for (int i = 0; i < 5; i++)
        {
            if (sranks >= sranksneeded[i])
                setAchievement(srankcheevos[i]);
        }
        if (save.progression_demon_sets >= 1)
            setAchievement("COLOR_ONE");
        if (save.progression_demon_sets >= 7)
            setAchievement("COLOR_ALL");
        // Treble needs higher counts than bass here: treble 2 with bass 0 gives SOUND_ONE, while
        // SOUND_ALL needs treble of at least 3 and bass of at least 2.
        if (save.progression_treble_awakenings > 1 || save.progression_bass_awakenings > 0)
            setAchievement("SOUND_ONE");
        if (save.progression_treble_awakenings > 2 && save.progression_bass_awakenings > 1)
            setAchievement("SOUND_ALL");
    }
}
