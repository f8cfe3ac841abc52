/*
 * Drives the character select and track list scenes from a loaded slot 0 and checks the printed
 * lines, the scene sequence and what the save keeps. run writes the given save before each run, so
 * every test starts from its own data. After a run the tests read back the save or run again,
 * which checks that sort, speed and the first-time flag last to the next visit.
 */
using System.Linq;
using Xunit;

public class SelectTests
{
    static string[] load = { "set SaverLoader.global_saveindex 0", "call SaverLoader.loadSavedGame" };

    /// <summary>
    /// Writes the save to slot 0 and then loads it before the test's own commands.
    /// </summary>
    static string run(Game g, SavedCardCollection save, params string[] commands)
    {
        g.write(0, save);
        return g.run(load.Concat(commands).ToArray());
    }

    /// <summary>
    /// A save that has been played three times, has seen the track list, and holds an A with three
    /// scores for ballgame.
    /// </summary>
    static SavedCardCollection played()
    {
        var save = Game.newSave();
        save.tracks_played = 3;
        save.first_time_in_tracklist = false;
        save.data_trackscores[1] = new[] { "ballgame", "A", "5000", "4000", "3000", "0", "0" };
        return save;
    }

    /// <summary>
    /// Uses the last occurrence, so a revisit's output is read apart from the first visit's.
    /// </summary>
    static string after(string output, string marker) => output.Substring(output.LastIndexOf(marker));

    [Fact]
    public void charselect_on_a_new_save_ignores_locked_clicks_and_sets_unlocked_choices()
    {
        using var g = new Game();
        // On a new save, the clicks on character 3, trombone 5 and sound set 4 print nothing.
        // Trombone 0 and sound set 1 are logged, and the colour and vibe clicks each save
        // character 6.
        var output = run(g, Game.newSave(), "scene charselect",
            "call CharSelectController.clickChr3", "call CharSelectController.clickTmb5", "call CharSelectController.clickSfx4",
            "show", "call CharSelectController.clickTmb0", "call CharSelectController.clickSfx1",
            "call CharSelectController.clickColor6", "call CharSelectController.clickVibe2", "wait 0.5", "show");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("scene: charselect\nsoundset 0 is unlocked\nsoundset 1 is unlocked\nallcharacterportraits0/4: Appaloosa\nallcharacterportraits0/4/0: Appaloosa\n"
            + "CLICKED TROMBONE 0\nCLICKED SOUND_SET 1\nSAVED CHARACTER: 6\nSAVED CHARACTER: 6\n"
            + "allcharacterportraits1/4: Horn Lord", output);
    }

    [Fact]
    public void charselect_unlocks_follow_demon_sets_and_awakenings()
    {
        using var g = new Game();
        var save = Game.newSave();
        save.progression_demon_sets = 2;
        save.progression_treble_awakenings = 2;
        save.progression_bass_awakenings = 1;
        // With this progression, character 3, trombone 3 and sound sets 3 and 5 stay refused,
        // while character 2, trombone 2 and sound set 4 are accepted.
        var output = run(g, save, "scene charselect", "call CharSelectController.clickChr3", "call CharSelectController.clickTmb3",
            "call CharSelectController.clickSfx3", "call CharSelectController.clickSfx5", "call CharSelectController.clickChr2",
            "call CharSelectController.clickTmb2", "call CharSelectController.clickSfx4");
        Assert.Contains("scene: charselect\n2 is unlocked\ntrombone 1 is unlocked\ntrombone 2 is unlocked\n"
            + "soundset 0 is unlocked\nsoundset 1 is unlocked\nsoundset 2 is unlocked\nsoundset 4 is unlocked\n"
            + "SAVED CHARACTER: 8\nCLICKED TROMBONE 2\nCLICKED SOUND_SET 4\n", output);
    }

    [Fact]
    public void charselect_portrait_click_keeps_the_colour_chosen_before()
    {
        using var g = new Game();
        var output = run(g, Game.newSave(), "set GlobalVariables.chosen_character 2", "scene charselect",
            "call CharSelectController.clickChr1", "call CharSelectController.clickChr0", "wait 0.5", "show");
        // The two portrait clicks save 4 and then 2, the same as the character chosen beforehand.
        Assert.Contains("SAVED CHARACTER: 4\nSAVED CHARACTER: 2\nallcharacterportraits0/4: Kaizyle II", output);
    }

    [Fact]
    public void charselect_ok_and_back_navigate_once()
    {
        using var g = new Game();
        // OK goes to levelselect by default and to gameplay when scene_destination is freeplay.
        // After Escape goes home, the OK that follows adds no second move.
        var output = run(g, Game.newSave(), "scene charselect", "call CharSelectController.clickOk", "wait 1",
            "set GlobalVariables.scene_destination freeplay", "scene charselect", "call CharSelectController.clickOk", "wait 1",
            "set GlobalVariables.scene_destination freeplay", "scene charselect", "key Escape", "call CharSelectController.clickOk", "wait 1",
            "scene charselect", "call CharSelectController.clickOk", "wait 1");
        var scenes = output.Split('\n').Where(l => l.StartsWith("scene: ")).Skip(2).ToArray();
        Assert.Equal(new[] { "scene: levelselect", "scene: charselect", "scene: gameplay", "scene: charselect", "scene: home",
            "scene: charselect", "scene: levelselect" }, scenes);
    }

    [Fact]
    public void tracklist_shows_the_track_and_its_scores_and_browses_every_way()
    {
        using var g = new Game();
        var output = run(g, played(), "scene levelselect", "press LevelSelectController.ui_btnnext", "wait 0.2", "show",
            "key DownArrow", "wait 0.2", "key UpArrow", "wait 0.2", "key RightArrow", "wait 0.2", "key LeftArrow", "wait 0.2",
            "scroll 1", "wait 0.2", "scroll -1", "wait 0.2", "press LevelSelectController.ui_testbtn3", "wait 0.2",
            "press LevelSelectController.ui_testbtn5", "wait 0.2", "press LevelSelectController.ui_btnprev", "wait 0.2",
            "press LevelSelectController.ui_testbtn6", "wait 0.2", "press LevelSelectController.ui_testbtn2", "wait 0.2");
        Assert.DoesNotContain("Exception", output);
        // Zero scores show as "-" and scores use thousands separators, as with "5,000".
        foreach (var line in new[] { "topscores0: 5,000", "topscores2: 3,000", "topscores3: -", "longsongtitle: Take Me Out To The Ball Game",
            "songgenre: Singalong", "songyear: 1908", "songcomposer: Norworth & Von Tilzer", "songduration: 1:26",
            "songtempo: 60<size=14>bpm</size>", "btns0/2: A", "btns0/3: Ball Game", "btns5/3: Jarabe Tapatío", "btns6/3: Warm-Up" })
            Assert.Contains(line + "\n", output);
        Assert.Contains("songdesctext: This has become the theme song", output);
        // Twelve inputs give twelve pairs, one per input in order.
        var moves = output.Split('\n').Where(l => l.Length > 0 && char.IsDigit(l[0]) && l.Contains(','));
        Assert.Equal(new[] { "0,1", "1,2", "2,1", "1,2", "2,1", "1,2", "2,1", "1,4", "4,2", "2,1", "1,0", "0,2" }, moves);
    }

    [Fact]
    public void tracklist_before_any_play_stays_on_the_first_track_and_play_goes_to_the_tutorial()
    {
        using var g = new Game();
        var save = Game.newSave();
        save.first_time_in_tracklist = false;
        // With no track played, next and the list button leave the selection at 0,0, and Return
        // goes straight to the tutorial.
        var output = run(g, save, "scene levelselect", "press LevelSelectController.ui_btnnext", "wait 0.2",
            "press LevelSelectController.ui_testbtn3", "wait 0.2", "key Return", "key Escape", "wait 1");
        Assert.Equal(new[] { "0,0", "0,0" }, output.Split('\n').Where(l => l.Contains(',') && char.IsDigit(l[0])));
        Assert.Contains("0,0\nscene: tutorial\n", output);
        Assert.DoesNotContain("scene: charselect", output);
    }

    [Fact]
    public void sorting_reorders_the_list_and_comes_back_on_the_next_visit()
    {
        using var g = new Game();
        // The revisit restores the length order and the track chosen under it. The difficulty sort
        // followed by the default sort restores the original order.
        var output = run(g, played(), "scene levelselect", "call Songselect_Sort.clickSortAlpha", "wait 0.3", "show",
            "call LevelSelectController.clickSortLength", "wait 0.3", "press LevelSelectController.ui_btnnext", "wait 0.2",
            "key Escape", "wait 1", "scene levelselect", "show", "call Songselect_Sort.clickSortDiff", "call Songselect_Sort.clickSortDefault", "show");
        Assert.Contains("sortlabel: Sort: alpha\nbtns0/2: -\nbtns0/3: Are U Ready\nbtns1/2: -\nbtns1/3: Auld Lang Syne", output);
        var revisit = after(output, "scene: levelselect");
        Assert.Contains("longsongtitle: O Canada\n", revisit);
        Assert.Contains("sortlabel: Sort: length\nbtns0/2: -\nbtns0/3: O Canada\nbtns1/2: -\nbtns1/3: Warm-Up", revisit);
        Assert.Contains("sortlabel: Sort: default\nbtns0/2: -\nbtns0/3: Warm-Up\nbtns1/2: A\nbtns1/3: Ball Game", revisit);
    }

    [Fact]
    public void first_visit_shows_the_popup_and_hiding_it_is_saved()
    {
        using var g = new Game();
        var output = run(g, Game.newSave(), "scene levelselect", "call LevelSelectController.hideFirstTimePop", "wait 0.5");
        Assert.Contains("first time in this menu?: True", output);
        Assert.False(g.save(0).first_time_in_tracklist);
        // The second run writes no save, so it reads the flag the first run stored.
        output = g.run(load.Concat(new[] { "scene levelselect" }).ToArray());
        Assert.Contains("first time in this menu?: False", output);
    }

    [Fact]
    public void scroll_speed_slider_sets_the_speed_kept_for_the_next_visit()
    {
        using var g = new Game();
        var output = run(g, played(), "scene levelselect", "set LevelSelectController.gamespeedslider 1.5",
            "call LevelSelectController.changeSpeedSlider", "key Escape", "wait 1", "scene levelselect", "call LevelSelectController.changeSpeedSlider");
        // The second visit prints 1.5 without setting the slider, so the speed was kept.
        Assert.Equal(2, output.Split('\n').Count(l => l == "1.5"));
    }

    [Fact]
    public void play_hands_the_chosen_track_to_the_loader_and_navigates_once()
    {
        using var g = new Game();
        // Under the alpha sort the list button selects 0,3. Play goes through the loader into
        // gameplay, and the back button, Return and Escape pressed after it add no extra
        // navigation.
        var output = run(g, played(), "scene levelselect", "call Songselect_Sort.clickSortAlpha", "wait 0.3",
            "press LevelSelectController.ui_testbtn3", "wait 0.2", "press LevelSelectController.playbtn",
            "press LevelSelectController.backbutton", "key Return", "key Escape", "wait 1",
            "scene points", "wait 1", "show", "scene levelselect", "show");
        Assert.Contains("0,3\nscene: loader\nscene: gameplay\n", output);
        Assert.DoesNotContain("scene: charselect", output);
        Assert.Contains("txt_trackname: Take Me Out To The Ball Game", output);
        Assert.Contains("longsongtitle: Take Me Out To The Ball Game", after(output, "scene: levelselect"));
    }
}
