/*
 * Drives the menu scenes through the player and checks their printed lines and the save and
 * settings files they write. home seeds file slot 0 and walks from the save-slot screen through
 * the title to the home screen, so each call is a separate process that starts from the same new
 * save; the home tests then append their own clicks. Slot buttons are numbered from 1 and files
 * from 0: clickBtn2 and clickDel2 act on tchamp_savev100_1.dat. controlTestEnds and scenes pull
 * values out of the output for comparison.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class MenuTests
{
    // slot 1 loaded, the title passed: the home screen of that save
    static readonly string[] toHome = { "call SaveSlotController.clickBtn1", "wait 2", "call IntroController.clickStart", "wait 3" };

    static string home(Game g, params string[] commands)
    {
        // Slot 0 is rewritten on every call, so a test that calls home twice starts both runs from
        // a new save.
        g.write(0, Game.newSave());
        return g.run(toHome.Concat(commands).ToArray());
    }

    static float[] controlTestEnds(string output) =>
        Regex.Matches(output, "control test ended at: (\\S+)").Select(m => float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

    /// <summary>
    /// Each "scene: " line loses its seven-character prefix, so a run through home and charselect
    /// yields "home charselect levelselect".
    /// </summary>
    static string scenes(string output) => string.Join(" ", output.Split("\n").Where(l => l.StartsWith("scene: ")).Select(l => l.Substring(7)));

    [Fact]
    public void first_start_creates_the_settings_with_the_highest_16_9_resolution()
    {
        using var g = new Game();
        var output = g.run("show");
        // No settings file exists yet, so the first start writes one.
        Assert.Equal((2560, 1440), (g.settings().res_w, g.settings().res_h));
        Assert.Contains("applying settings: 2560x1440", output);
        // No save file exists, so no slot box is printed.
        Assert.DoesNotContain("boxes/", output);
    }

    [Fact]
    public void new_game_writes_the_slot_and_its_backup_and_plays_the_story()
    {
        using var g = new Game();
        // clickBtn2 targets file slot 1, which the confirm creates with a backup beside it.
        var output = g.run("call SaveSlotController.clickBtn2", "call SaveSlotController.clickConfirmInPopUp", "wait 6");
        var save = g.save(1);
        Assert.Equal(100, save.data_trackscores.Length);
        Assert.Equal(GlobalVariables.data_trackrefs, save.data_trackscores.Take(GlobalVariables.data_trackrefs.Length).Select(r => r[0]));
        Assert.All(save.data_trackscores, r => Assert.Equal(new[] { "-", "0", "0", "0", "0", "0" }, r.Skip(1)));
        Assert.Equal(3, save.demonask.Distinct().Count());
        Assert.All(save.demonask, a => Assert.InRange(a, 0, 49));
        Assert.True(File.Exists(g.file("tchamp_savev100_1_BACKUP.dat")));
        Assert.EndsWith("scene: first_time_story\n(scene first_time_story has no script in the sources: it is empty)\n", output);
    }

    [Fact]
    public void loading_an_older_save_adds_rows_for_new_tracks_and_goes_to_the_title()
    {
        using var g = new Game();
        var save = Game.newSave();
        // The last three track rows are blanked, as in a save made before those tracks were
        // listed.
        int old = GlobalVariables.data_trackrefs.Length - 3;
        for (int i = old; i < 100; i++)
            save.data_trackscores[i] = new[] { "", "-", "0", "0", "0", "0", "0" };
        save.currency_toots = 7;
        save.progression_demon_met = true;
        g.write(1, save);
        var output = g.run("call SaveSlotController.clickBtn2", "wait 2");
        Assert.Contains("--- > toots: 7", output);
        Assert.Contains("steam: achievement CARD_FRIEND", output);
        Assert.EndsWith("scene: titlescreen\n", output);
        var rows = g.save(1).data_trackscores.Select(r => r[0]).ToList();
        Assert.All(GlobalVariables.data_trackrefs, t => Assert.Contains(t, rows));
        // The first empty row sits at old + 3, the length of the track list, so the missing tracks
        // filled exactly the three blanked rows.
        Assert.Equal(old + 3, rows.IndexOf(""));
    }

    [Fact]
    public void a_slot_shows_its_save_summary()
    {
        using var g = new Game();
        var save = Game.newSave();
        save.tracks_played = 9;
        save.currency_toots = 123;
        save.currency_turds = 45;
        save.cardcollectionstatus[0] = 2;
        save.cardcollectionstatus[7] = -1;
        save.cardcollectionstatus[60] = 1;
        save.progression_demon_sets = 1;
        save.progression_treble_awakenings = 2;
        g.write(2, save);
        var output = g.run("show");
        // Written to file slot 2; the first three summary lines echo tracks_played, currency_toots
        // and currency_turds.
        Assert.Contains("boxes/2/2/2/0: 9\nboxes/2/2/2/1: 123\nboxes/2/2/2/2: 45\nboxes/2/2/2/3: 2 / 50\nboxes/2/2/2/4: 3\n", output);
        // Slot 0 has no file, so it gets no box.
        Assert.DoesNotContain("boxes/0/", output);
    }

    [Fact]
    public void deleting_a_slot_removes_its_file_but_not_its_backup()
    {
        using var g = new Game();
        g.write(1, Game.newSave());
        File.Copy(g.file("tchamp_savev100_1.dat"), g.file("tchamp_savev100_1_BACKUP.dat"));
        // Cancel must leave the file in place.
        g.run("call SaveSlotController.clickDel2", "call SaveSlotController.clickCancelPopUp", "wait 1");
        Assert.True(File.Exists(g.file("tchamp_savev100_1.dat")));
        var output = g.run("call SaveSlotController.clickDel2", "call SaveSlotController.clickConfirmInPopUp", "wait 1", "show");
        Assert.False(File.Exists(g.file("tchamp_savev100_1.dat")));
        Assert.True(File.Exists(g.file("tchamp_savev100_1_BACKUP.dat")));
        // After the deletion, the refreshed slots list nothing for slot 1.
        Assert.DoesNotContain("boxes/1/", output.Substring(output.IndexOf("deletesave")));
    }

    [Fact]
    public void title_start_goes_home()
    {
        using var g = new Game();
        // Starting from the title lands on home, where the settings menu matches resolution index
        // 3, which is 2560x1440, the resolution the first start writes.
        Assert.EndsWith("scene: home\nINITIALIZE SETTINGS MENU!!\nfound a matching res! index: 3\n",
            g.run("scene titlescreen", "call IntroController.clickStart", "wait 3"));
    }

    [Fact]
    public void playtest_ok_goes_to_the_slots_then_quits()
    {
        using var g = new Game();
        // The first OK shows the slots; the OK on the second visit ends the run with quit.
        var output = g.run("scene playtest", "call PlaytestAnims.clickedOK", "wait 2", "scene playtest", "call PlaytestAnims.clickedOK", "wait 2");
        Assert.Contains("scene: playtest\nscene: saveslot", output);
        Assert.EndsWith("scene: playtest\nquit\n", output);
    }

    [Fact]
    public void home_tiles_lead_to_their_scenes()
    {
        using var g = new Game();
        Assert.EndsWith("home charselect levelselect", scenes(home(g, "call HomeController.btnclick1", "wait 1", "call CharSelectController.clickOk", "wait 1")));
        // Tiles 1 and 4 both pass through charselect, whose OK leads to levelselect from tile 1
        // and to gameplay from tile 4.
        Assert.EndsWith("home charselect gameplay", scenes(home(g, "call HomeController.btnclick4", "wait 1", "call CharSelectController.clickOk", "wait 1")));
        Assert.EndsWith("scene: tootvessel\ntreb awakenings: 0\n", home(g, "call HomeController.btnclick5", "wait 1"));
        var output = home(g, "call HomeController.btnclick2", "call HomeController.btnclick1", "wait 1");
        Assert.EndsWith("home cards", scenes(output));
        // Tile 3 followed by quitApp prints a shutdown line before quit.
        Assert.EndsWith("steam: shutdown\nquit\n", home(g, "call HomeController.btnclick3", "wait 1", "call HomeController.quitApp"));
    }

    [Fact]
    public void credits_pages_and_hover_texts()
    {
        using var g = new Game();
        var output = home(g, "call HomeController.btnclick6", "wait 1", "call HomeController.clickOpenExtendedCreditsPage", "wait 0.3",
            "call HomeController.clickCreditsNext", "wait 0.3", "call HomeController.clickCreditsNext", "wait 0.3", "call HomeController.clickCreditsPrev", "wait 0.3",
            "call HomeController.clickCloseExtendedCreditsPage", "wait 0.3", "call HomeController.hideCredits", "wait 1",
            "call HomeController.btnhov3", "show", "call HomeController.btnhovout3", "call HomeController.btnhov8", "show");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("desctextobj: Scared? No shame in being a coward and quitting the fun game!", output);
        // The last hover text printed is tile 8's, after tile 3's text was hovered out.
        Assert.EndsWith("desctextobj: Learn how the game works in excruciating detail!", output.Trim().Split("\n").Last(l => l.StartsWith("desctextobj")));
    }

    [Fact]
    public void how_to_play_page_six_unlocks_scholar()
    {
        using var g = new Game();
        string[] pages = { "call HomeController.btnclick8", "wait 1", "call HomeController.clickhtbtn2", "wait 0.5", "call HomeController.clickhtbtn3", "wait 0.5",
            "call HomeController.clickhtbtn4", "wait 0.5", "call HomeController.clickhtbtn5", "wait 0.5", "call HomeController.clickhtbtn1", "wait 0.5" };
        // Pages 1 to 5 give no achievement; adding page 6 gives it.
        Assert.DoesNotContain("SCHOLAR", home(g, pages));
        Assert.EndsWith("steam: achievement SCHOLAR\n", home(g, pages.Append("call HomeController.clickhtbtn6").ToArray()));
    }

    [Fact]
    public void hiding_the_first_time_popup_clears_the_flag_in_the_save()
    {
        using var g = new Game();
        // Hiding the pop-up writes slot 0 again with the flag cleared.
        home(g, "call HomeController.hideFirstTimePopUp", "wait 1");
        Assert.False(g.save(0).first_time_in_homescreen);
    }

    [Fact]
    public void a_resolution_change_is_kept_when_confirmed_and_reverted_after_the_countdown()
    {
        using var g = new Game();
        // Settings are seeded with fullscreen mode 1 and vsync on, and every applied resolution
        // keeps both.
        g.write(new SavedSettings { fullscreenmode = 1, vsync = true });
        var output = home(g, "call HomeController.btnclick7", "wait 1", "set HomeController.set_drp_resolution 0", "call HomeController.changeGraphicSetting", "wait 2", "show", "wait 7",
            "set HomeController.set_drp_resolution 3", "call HomeController.changeGraphicSetting",
            "call HomeController.confirmResChange", "wait 9", "call HomeController.hideSettings", "wait 1");
        // Dropdown index 0 applies 1280x720 and starts a countdown from 5; the 7 s wait outlasts
        // it, so the earlier 1920x1080 returns unconfirmed.
        Assert.Contains("applying settings: 1280x720 / 1 / True\ncountdowntext: 5", output);
        Assert.Contains("reverting to last res: 1920x1080\napplying settings: 1920x1080 / 1 / True", output);
        // Index 3, confirmed before its countdown ends, is written to the settings file.
        Assert.Contains("applying settings: 2560x1440 / 1 / True\nresolution countdown CONFIRMED!\nUpdating settings file.", output);
        var s = g.settings();
        Assert.Equal((2560, 1440, 1, true), (s.res_w, s.res_h, s.fullscreenmode, s.vsync));
    }

    [Fact]
    public void hide_settings_writes_volume_accessibility_controls_and_buffer()
    {
        using var g = new Game();
        var output = home(g, "call HomeController.btnclick7", "wait 1",
            "set HomeController.set_sld_volume 0.01", "call HomeController.changeVol",
            "call HomeController.openAccessibilityPanel", "set HomeController.set_tog_accessb_jumpscare true", "set HomeController.set_tog_accessb_hatches true",
            "call HomeController.closeAccessibilityPanel", "wait 0.5",
            "call HomeController.openControlsPanel", "call HomeController.toggleRel", "set HomeController.set_sld_mousespeed 2.5", "call HomeController.setSensLabel",
            "set HomeController.set_sld_mousesmooth 20", "call HomeController.setSmoothLabel", "call HomeController.toggleCalibrate", "call HomeController.saveCloseControlsPanel", "wait 0.5",
            "call HomeController.openBufferPanel", "set HomeController.set_sld_buffer 15", "call HomeController.setBufferLabelWithSound", "call HomeController.applyBufferValues", "wait 0.5",
            "set HomeController.set_drp_baboon_qty 2", "set HomeController.set_drp_baboon_pref 3",
            "show", "call HomeController.hideSettings", "wait 1");
        // Buffer slider value 15 gives a buffer of 1024.
        Assert.Contains("Setting audio buffer to 1024", output);
        Assert.Contains("cur_acc_settings: 2 settings active", output);
        // Smoothing slider value 20 is shown as 2.00 but saved as 20.
        Assert.Contains("label_sens: mouse sensitivity: 2.50\nlabel_smooth: smoothing: 2.00", output);
        Assert.EndsWith("steam: achievement VOLUME\nsteam: achievement CHOOSE_BABOON\n", output);
        var s = g.settings();
        // toggleRel is saved as movement mode 1, and jumpscare is saved false although its toggle
        // was set true.
        Assert.Equal((0.01f, false, true, 1, 2.5f, 20f, true, 1024, 2, 3),
            (s.maxvolume, s.jumpscare, s.acc_unlockhatches, s.mouse_movementmode, s.sensitivity, s.mouse_smoothing, s.calibrationscreen, s.aud_buffersize, s.baboonqty, s.baboonpref));
    }

    [Fact]
    public void the_control_test_moves_the_slide_from_the_mouse_absolute_inverted_or_relative()
    {
        using var g = new Game();
        var output = home(g, "call HomeController.btnclick7", "wait 1", "call HomeController.openControlsPanel",
            "call HomeController.startControlTest", "mouse 960 0", "wait 1", "call HomeController.endControlTest",
            "mouse 960 540", "call HomeController.toggleRel", "call HomeController.startControlTest", "mouse 960 180", "wait 1", "call HomeController.endControlTest");
        var ends = controlTestEnds(output);
        Assert.Equal(2, ends.Length);
        // Each range allows a little float drift above the expected end position.
        Assert.InRange(ends[0], 174f, 175.01f);
        Assert.InRange(ends[1], 87f, 87.51f);
    }

    [Fact]
    public void latency_taps_and_buttons_set_the_saved_latency()
    {
        using var g = new Game();
        var output = home(g, "call HomeController.btnclick7", "wait 1", "call HomeController.openLatencyPanel", "wait 0.95", "key A", "show", "wait 0.833", "key A", "call LatencyController.avg_latency",
            "call LatencyController.clickPlus", "call LatencyController.clickPlus", "call LatencyController.clickMinus", "show",
            "call LatencyController.clickReset", "call LatencyController.clickBeatButton", "call LatencyController.clickConfirm", "wait 0.5", "show",
            "call HomeController.hideSettings", "wait 1");
        // taps 360 ms early: the latency is the mean of the last value and the new tap
        Assert.Contains("avg_latency_text: -180ms", output);
        Assert.Contains("returned: -270", output);
        // Two plus clicks and one minus take -270 to -269, a net change of 1 ms.
        Assert.Contains("avg_latency_text: -269ms", output);
        Assert.Contains("cur_latency: timing adjust: -180ms", output);
        // The confirmed value is what hideSettings saves.
        Assert.Equal(-180, g.settings().latencyadjust);
    }

    [Fact]
    public void tutorial_runs_through_five_slides_to_gameplay()
    {
        using var g = new Game();
        var output = g.run("scene tutorial", "call TutorialController.prevSlide", "show",
            "call TutorialController.nextSlide", "call TutorialController.nextSlide", "call TutorialController.nextSlide", "call TutorialController.nextSlide", "show",
            "call TutorialController.prevSlide", "show", "call TutorialController.nextSlide", "call TutorialController.nextSlide", "wait 2");
        Assert.Contains("scene: tutorial\ntutorial_textfield: <color=#FFFF00>Move the MOUSE", output);
        Assert.Contains("LAST SLIDE!\nnextbtntext: START!\ntutorial_textfield: Most of all", output);
        Assert.Contains("nextbtntext: NEXT\ntutorial_textfield: Watch the <color=#FFFF00>BREATH METER!", output);
        // Next on the last slide ends the tutorial and loads gameplay.
        Assert.Contains("LAST SLIDE!\nENDED\nscene: gameplay", output);
    }
}
