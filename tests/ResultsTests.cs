/*
 * Runs the results scene and several animated components through the scripted Game runner, then
 * checks the printed output and the save written back. Each test writes a save, runs one command
 * list and reads the text or the reloaded slot. played loads slot 0 and sets the values gameplay
 * would hand over, cmds flattens the pieces, and look wraps Transform queries between two marker
 * commands. looks, at and returned then parse the output, keeping the values read between markers
 * apart from the other calls' return values.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class ResultsTests
{
    // a save in slot 0, loaded, and the gameplay hand-over set by hand
    static string[] played(int track, int score, string perc, string notes = "1,2,3,4,5") => new[]
    {
        "set SaverLoader.global_saveindex 0", "call SaverLoader.loadSavedGame",
        "set GlobalVariables.chosen_track_index " + track, "set GlobalVariables.gameplay_scoretotal " + score,
        "set GlobalVariables.gameplay_scoreperc " + perc, "set GlobalVariables.gameplay_notescores " + notes,
    };

    /// <summary>
    /// Takes a mix of single commands and whole arrays such as played(...) or look(...); anything
    /// that is not a string is cast to string[], so any other argument type throws
    /// InvalidCastException.
    /// </summary>
    static string[] cmds(params object[] parts) =>
        parts.SelectMany(p => p is string s ? new[] { s } : (string[])p).ToArray();

    // each object's name and a Transform getter's value, between the markers "look" and "kool"
    static string[] look(string getter, int n = 400) => new[] { "look" }.Concat(Enumerable.Range(0, n)
        .SelectMany(i => new[] { $"call Transform#{i}.get_name", $"call Transform#{i}.{getter}" })).Append("kool").ToArray();

    /// <summary>
    /// The runner does not know the markers, so each one appears as an "unknown command" line.
    /// Splitting on the look line and skipping the first piece leaves one block per look, each cut
    /// at its kool line. Inside a block the returned values alternate between name and vector, and
    /// a vector such as "(1.5, -2, 0)" is trimmed, split on ", " and parsed with the invariant
    /// culture into {1.5, -2, 0}.
    /// </summary>
    static List<List<(string name, float[] v)>> looks(string output) =>
        output.Split("unknown command: look\n").Skip(1).Select(block =>
        {
            var r = block.Split("unknown command: kool")[0].Split('\n').Where(l => l.StartsWith("returned: ")).Select(l => l.Substring(10)).ToList();
            return Enumerable.Range(0, r.Count / 2).Select(i => (r[2 * i],
                r[2 * i + 1].Trim('(', ')').Split(", ").Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray())).ToList();
        }).ToList();

    /// <summary>
    /// First returns the earliest object with that name in look order and throws when none matches.
    /// </summary>
    static float[] at(List<(string name, float[] v)> seen, string name) => seen.First(s => s.name == name).v;

    // what the calls outside the looks returned
    static string[] returned(string output) =>
        Regex.Replace(output, "unknown command: look\n.*?unknown command: kool\n", "", RegexOptions.Singleline).Split('\n').Where(x => x.StartsWith("returned: ")).Select(x => x.Substring(10)).ToArray();

    [Fact]
    public void results_count_up_then_at_4s_enter_the_top_five_add_toots_and_save()
    {
        using var g = new Game();
        var save = Game.newSave();
        save.data_trackscores[3] = new[] { "eine", "B", "500", "400", "300", "200", "100" };
        save.tracks_played = 7;
        save.currency_toots = 10;
        g.write(0, save);
        // Slot 3 starts with a top five of 500 down to 100 and letter B, and this run scores 450
        // at 0.85. The first show, 2 s into the results, catches the counter mid-count; the
        // second, 5.5 s in, comes after the 4 s point where the results are committed.
        var output = g.run(cmds(played(3, 450, "0.85"), "scene points", "wait 2", "show", "mark", "wait 3.5", "show"));
        // Starting at the scene line skips the loading output, and the mark separates the two show
        // dumps.
        var parts = output.Substring(output.IndexOf("scene: points")).Split("unknown command: mark");
        Assert.Contains("txt_trackname: Eine Kleine Nachtmuzik (Trap Mix)\n", parts[0]);
        Assert.Contains("txt_prevhigh: 500\n", parts[0]);
        Assert.InRange(int.Parse(parts[0].Split("scorecountertext: ")[1].Split('\n')[0]), 1, 449);
        foreach (var t in new[] { "scorecountertext: 450", "txt_nasties: 1", "txt_mehs: 2", "txt_okays: 3", "txt_nices: 4", "txt_perfectos: 5",
            "giantscoretext: A", "tootstext: EARNED 449 TOOTS" })
            Assert.Contains(t + "\n", parts[1]);
        var after = g.save(0);
        // 450 goes in between 500 and 400, 100 drops off the end, and the better letter A replaces
        // B.
        Assert.Equal(new[] { "eine", "A", "500", "450", "400", "300", "200" }, after.data_trackscores[3]);
        Assert.Equal(8, after.tracks_played);
        // Worked through: 318.75, then 382.5, then 449.4375, of which the whole 449 is added to
        // the 10 already held.
        Assert.Equal(10 + 449, after.currency_toots); // 0.85 x 375 x 1.2 (difficulty 5) x 1.175 (115 s)
        Assert.DoesNotContain("Exception", output);
    }

    [Theory]
    [InlineData("1", "S", true)]
    [InlineData("0.85", "A", true)]
    [InlineData("0.6", "B", false)]
    [InlineData("0.4", "C", false)]
    [InlineData("0.2", "D", false)]
    [InlineData("0.19", "F", false)]
    public void the_letter_follows_scoreperc_and_confetti_falls_for_A_and_S(string perc, string letter, bool confetti)
    {
        using var g = new Game();
        g.write(0, Game.newSave());
        // Each row plays track 0 with a different scoreperc, and the two position looks are taken
        // 4.5 s and 5.5 s into the results. The rows show the cut-offs: 0.2 still earns D, 0.19
        // falls to F, and 0.85 is the lowest value here that gives A.
        var output = g.run(cmds(played(0, 1000, perc), "scene points", "wait 4.5", look("get_position"), "wait 1", look("get_position"), "show"));
        Assert.Equal(letter, g.save(0).data_trackscores[0][1]);
        Assert.Contains("giantscoretext: " + letter + "\n", output);
        // Only spawned copies, named with "(Clone)", are kept; 50 exist whatever the letter, so
        // the rank decides whether they fall, not whether they exist.
        var l = looks(output).Select(x => x.Where(s => s.name.EndsWith("(Clone)")).ToList()).ToList();
        Assert.Equal(50, l[0].Count);
        // Zip pairs objects by index, so both looks must list them in the same order; a piece
        // counts as falling when its y dropped during that second.
        Assert.Equal(confetti ? 50 : 0, l[0].Zip(l[1], (b, n) => n.v[1] < b.v[1] ? 1 : 0).Sum());
    }

    [Fact]
    public void an_S_rank_and_the_twentieth_track_give_their_achievements()
    {
        using var g = new Game();
        var save = Game.newSave();
        // Tracks 0 to 18 each get a score, four of them S, so playing track 19 at scoreperc 1
        // makes twenty tracks played and a fifth S.
        for (int i = 0; i < 19; i++)
            save.data_trackscores[i] = new[] { save.data_trackscores[i][0], i < 4 ? "S" : "B", "100", "0", "0", "0", "0" };
        g.write(0, save);
        var output = g.run(cmds(played(19, 5000, "1"), "scene points", "wait 5"));
        Assert.Equal(new[] { "steam: achievement PLAY_ALL_SONGS", "steam: achievement S_RANK_05" },
            output.Split('\n').Where(x => x.StartsWith("steam:")));
    }

    [Fact]
    public void a_score_of_0_below_the_top_five_changes_no_score_keeps_the_letter_and_gives_LOW_SCORE()
    {
        using var g = new Game();
        var save = Game.newSave();
        save.data_trackscores[3] = new[] { "eine", "B", "500", "400", "300", "200", "100" };
        g.write(0, save);
        var output = g.run(cmds(played(3, 0, "0", "0,0,0,0,0"), "scene points", "wait 5.5", "show"));
        // Nothing is inserted, and the stored letter B stays even at scoreperc 0.
        Assert.Equal(new[] { "eine", "B", "500", "400", "300", "200", "100" }, g.save(0).data_trackscores[3]);
        Assert.Equal(1, g.save(0).tracks_played);
        Assert.Equal(new[] { "steam: achievement LOW_SCORE" }, output.Split('\n').Where(x => x.StartsWith("steam:")));
        Assert.Contains("tootstext: EARNED 5 TOOTS\n", output);
    }

    [Theory]
    [InlineData("clickCont", "clickRetry", "CLICKED CONTINUE", "levelselect")]
    [InlineData("clickRetry", "clickCont", "CLICKED RETRY", "gameplay")]
    public void only_the_first_of_continue_and_retry_counts(string first, string second, string log, string scene)
    {
        using var g = new Game();
        g.write(0, Game.newSave());
        // The second click follows the first at once; the mark placed after 0.6 s shows that the
        // scene change comes only after that wait.
        var output = g.run(cmds(played(0, 100, "0.5"), "scene points", "wait 6",
            "call PointSceneController." + first, "call PointSceneController." + second, "wait 0.6", "mark", "wait 0.1"));
        var tail = output.Substring(output.IndexOf("scene: points"));
        Assert.Equal(2, tail.Split("CLICKED").Length);
        Assert.Contains(log + "\nunknown command: mark\nscene: " + scene + "\n", tail);
    }

    [Fact]
    public void the_graph_popup_opens_and_closes_once_its_click_timer_has_run_out()
    {
        using var g = new Game();
        g.write(0, Game.newSave());
        // The camera is not found before the popup opens. A close straight after opening is
        // ignored while the click timer runs, so after 0.6 s the camera is still there, and a
        // later close removes it within 0.3 s. Only the three Finds add returned lines.
        var output = g.run(cmds(played(0, 100, "0.5"), "scene points", "wait 6", "call GameObject.Find scorepopupcamera",
            "call PointSceneController.openGraphPopup", "call PointSceneController.closeGraphPopup", "wait 0.6",
            "call GameObject.Find scorepopupcamera", "call PointSceneController.closeGraphPopup", "wait 0.3",
            "call GameObject.Find scorepopupcamera"));
        Assert.Equal(new[] { "", "scorepopupcamera", "" }, returned(output));
    }

    [Fact]
    public void the_ending_saves_the_champion_tells_its_story_and_goes_home_then_the_next_finale_goes_to_points()
    {
        using var g = new Game();
        g.write(0, Game.newSave());
        string[] finish = { "scene gameplay", "wait 0.5", "set GameController.levelnum 29", "call CurtainController.loadNextScene", "wait 0.1" };
        // finish enters gameplay, sets levelnum to 29 and asks the curtain for the next scene. The
        // first time this leads to the ending, and the 129 s wait covers the story before the mark
        // shows the move home.
        var output = g.run(cmds(played(29, 100, "0.5"), finish, "wait 129", "mark", "wait 2", finish));
        var ending = output.Substring(output.IndexOf("scene: finallevel_fail"));
        Assert.StartsWith("scene: finallevel_fail\nsteam: achievement TROMBONE_CHAMP\n", ending);
        Assert.Equal(Enumerable.Range(0, 6).Select(i => "story frame " + i), ending.Split('\n').Where(x => x.StartsWith("story frame")));
        Assert.Contains("unknown command: mark\nscene: home\n", ending);
        // The second finish, after the champion flag is saved, goes from gameplay to points
        // instead of the ending.
        Assert.Equal(new[] { "finallevel_fail", "home", "gameplay", "points" },
            ending.Split('\n').Where(x => x.StartsWith("scene: ")).Select(x => x.Substring(7)));
        Assert.True(g.save(0).progression_trombone_champ);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void the_save_icon_flies_in_and_out_and_the_rainbow_starts_and_stops()
    {
        using var g = new Game();
        // The empty lock scene only hosts the added components. The Find of "0" returns nothing
        // before startRainbow, the object's name while the rainbow runs, and nothing after
        // stopRainbow.
        var output = g.run(cmds("scene lock", "add SaveIconAnimator", "add RainbowEffect", "wait 0.1", "call GameObject.Find 0",
            "call SaveIconAnimator.animateSave", "call RainbowEffect.startRainbow", "wait 1", "call GameObject.Find 0",
            look("get_position", 45), "call RainbowEffect.stopRainbow", "wait 1", "call GameObject.Find 0", look("get_position", 45)));
        var l = looks(output);
        Assert.Equal(new[] { 0f, 0f, 0f }, at(l[0], "fullpanel"));
        Assert.Equal(new[] { -900f, -900f, 0f }, at(l[1], "fullpanel"));
        Assert.InRange(at(l[0], "0")[1], -0.4f, -0.3f); // the rainbow's bottom band has slid up from -1
        Assert.Equal(new[] { "", "0", "" }, returned(output));
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void the_coin_the_cinematic_trombone_and_the_wavy_sprite_turn()
    {
        using var g = new Game();
        // Looks are taken 1 s, 2.6 s, 10 s and 11 s after the components are added; 75 degrees at
        // 1.25 a frame means 60 frames in the first second.
        var output = g.run(cmds("scene lock", "add CoinSpin", "add DELETEME_cinematic_tromb", "add WavySprite",
            "wait 1", look("get_localEulerAngles", 10), "wait 1.6", look("get_localEulerAngles", 10),
            "wait 7.4", look("get_localEulerAngles", 10), "wait 1", look("get_localEulerAngles", 10)));
        var l = looks(output);
        Assert.Equal(90f, at(l[0], "cfront")[1], 1);
        Assert.NotEqual(90f, at(l[1], "cfront")[1]);
        Assert.Equal(75f, at(l[0], "tromb")[2], 1); // 1.25 degrees a frame
        // Adding 360 before the modulo keeps the step positive across the wrap, so 350 to 40 gives
        // (40 - 350 + 360) % 360 = 50.
        Assert.InRange((at(l[3], "tromb")[2] - at(l[2], "tromb")[2] + 360f) % 360f, 50f, 55f); // from 10 s it slows
        Assert.NotEqual(at(l[0], "WavySprite")[2], at(l[1], "WavySprite")[2]);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void the_fail_popup_shows_complete_or_failure_over_moving_waves()
    {
        using var g = new Game();
        // The win texts print first, then the fail texts 3 s later; two looks half a second apart
        // catch the wave holder's x moving.
        var output = g.run(cmds("scene lock", "add FailPopupController", "wait 0.5",
            "call FailPopupController.doWinAnimation", "show", "wait 3", "call FailPopupController.doFailAnimation", "show",
            look("get_position", 4), "wait 0.5", look("get_position", 4)));
        Assert.Contains("textt: COMPLETE\ntextb: COMPLETE\ntextt: FAILURE\ntextb: FAILURE\n", output);
        var l = looks(output);
        Assert.NotEqual(at(l[0], "waveholder")[0], at(l[1], "waveholder")[0]);
        Assert.DoesNotContain("Exception", output);
    }
}
