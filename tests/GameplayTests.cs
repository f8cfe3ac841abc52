/*
 * Drives gameplay through the player's command stream. Most tests first build a level in the
 * editor and save it as a .tmb file, then load save slot 0, play, and assert on the printed lines
 * and the saved level. chart builds the standard seven-note level, and withSave seeds slot 0 with
 * a new save that play loads after the editor commands. before cuts the output at the first line
 * announcing a scene, so later scenes cannot satisfy the gameplay assertions. Waits are in
 * seconds, so they follow the chart's 1.5 s beat.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

public class GameplayTests
{
    // a chart made in the level editor: six quarter-beat notes on the middle line half a beat apart,
    // a background event at beat 3, a last note at beat 7 or rest quarter-beats after beat 3 (tempo 40: a beat is 1.5 s)
    static List<string> chart(string name, int rest = 16)
    {
        var c = new List<string> { "scene gameplay GameController.leveleditor=true" };
        // Each pass is N, step, N, step: a note from one quarter-beat step to the next, then a
        // one-step gap, so six passes take twelve steps and end at beat 3, where the background
        // event goes.
        for (int i = 0; i < 6; i++) c.AddRange(new[] { "key N", "key RightArrow", "key N", "key RightArrow" });
        c.Add("call GameController.clickBG3");
        // Rest 10, as in the zero-health test, puts the last note at beat 3 + 2.5 = 5.5.
        c.AddRange(Enumerable.Repeat("key RightArrow", rest));
        // The name field gives the file name: warmup is saved as warmup.tmb in the data folder.
        c.AddRange(new[] { "key N", "key RightArrow", "key N", "set GameController.levelnamefield " + name, "press GameController.ui_savebtn" });
        return c;
    }

    static Game withSave()
    {
        var g = new Game();
        g.write(0, Game.newSave());
        return g;
    }

    /// <summary>
    /// Slot 0 is selected and loaded after the chart is saved and before the gameplay commands, so
    /// each play runs with the save that withSave wrote.
    /// </summary>
    static string[] play(List<string> before, params string[] commands) =>
        before.Concat(new[] { "set SaverLoader.global_saveindex 0", "call SaverLoader.loadSavedGame" }).Concat(commands).ToArray();

    /// <summary>
    /// IndexOf returns -1 when the scene never appears, and Substring then throws, which fails the
    /// test.
    /// </summary>
    static string before(string output, string scene) => output.Substring(0, output.IndexOf("scene: " + scene));

    /// <summary>
    /// Split yields one more piece than there are matches: "a x b x" split on "x" gives three
    /// pieces, so the count is 2.
    /// </summary>
    static int count(string output, string text) => output.Split(text).Length - 1;

    static string[] keys(string key, int n) => Enumerable.Repeat("key " + key, n).ToArray();

    [Fact]
    public void level_editor_places_notes_lyrics_and_events_and_saves_and_loads_them()
    {
        using var g = new Game();
        var output = g.run("scene gameplay GameController.leveleditor=true",
            "key UpArrow", "key UpArrow", "key DownArrow", "key N", "key N", "key RightArrow", "key RightArrow", "key N",
            "key L", "key Return", "key H", "key I", "key Return",
            "call GameController.clickBG1", "call GameController.clickBG12", "call GameController.clickBGX",
            "key RightArrow", "call GameController.clickBG5",
            "key LeftArrow", "key LeftArrow", "key LeftArrow", "key H", "key J",
            "key RightArrow", "key RightArrow", "key RightArrow", "key RightArrow", "key K",
            "key RightArrow", "key RightArrow", "key RightArrow", "key RightArrow", "key N", "key RightArrow", "key N", "key X",
            "key L", "key Y", "key O", "key Return", "key Z",
            "hold LeftControl", "key DownArrow", "release LeftControl", "hold LeftShift", "key UpArrow", "key RightArrow", "release LeftShift",
            "show", "press GameController.ui_savebtn",
            "set GameController.levelnamefield warmup", "press GameController.ui_savebtn",
            "scene gameplay GameController.leveleditor=true",
            "set GameController.levelnamefield warmup", "press GameController.ui_loadbtn", "wait 0.1", "show");
        Assert.DoesNotContain("Exception", output);
        // The second N at the same position is refused, so the first note runs from beat 0 to the
        // N after two steps, 0.5 beat later.
        Assert.Contains("note doesn't move forwards", output);
        // L followed straight by Return prints this prompt; the later H, I, Return enters hi at
        // the cursor, which is then at 0.5 beat.
        Assert.Contains("Press L and type a lyric first", output);
        Assert.Contains("ENTERING hi at 0.5 beat, 13.75 position", output);
        Assert.Contains("1 notes.", output);
        Assert.Contains("[!] Found a lyric to delete at 2.25", output);
        Assert.Contains("editorlengthtext: dur: 0.125\neditorspacingtext: spacing: 250\neditortempotext: tempo: 41", output);
        // The first save press comes before any name has been set.
        Assert.Contains("No level name entered", output);
        SavedLevel level;
        using (var f = File.OpenRead(g.file("warmup.tmb"))) level = (SavedLevel)new BinaryFormatter().Deserialize(f);
        // the note placed, its copy pasted a beat later; the note placed at beat 2 is deleted
        Assert.Equal(new[] { 0f, 1f }, level.savedleveldata.Select(n => n[0]));
        // Every field after the start beat matches between the two notes, so the pasted note is an
        // exact copy moved one beat.
        Assert.All(level.savedleveldata, n => Assert.Equal(new[] { 0.5f, 13.75f, 0f, 13.75f }, n.Skip(1)));
        Assert.Equal(new[] { "hi" }, level.lyricstxt);
        Assert.Equal(new[] { 12f, 5f }, level.bgdata.Select(b => b[1]));
        Assert.Equal(41f, level.tempo);
        Assert.Equal(250, level.savednotespacing);
        // Only the editor opened last, the one that loads warmup, is searched, so these lines come
        // from the loaded file and not from the editing session.
        var loaded = output.Substring(output.LastIndexOf("scene: gameplay"));
        Assert.Contains("found level", loaded);
        Assert.Contains("lyricsholder/singlelyric(Clone)/1: hi", loaded);
        Assert.Contains("lyricsholder/singlebg(Clone)/0: 5", loaded);

        // a note at beat 2, one placed before it and deleted, the first copied to beat 1, the spacing widened; each play starts on the right note
        var again = g.run(new[] { "scene gameplay GameController.leveleditor=true" }.Concat(keys("RightArrow", 8))
            .Concat(new[] { "key N", "key RightArrow", "key N" }).Concat(keys("LeftArrow", 5))
            .Concat(new[] { "key N", "key RightArrow", "key N", "key X", "key Return", "key Return", "wait 0.3" }).Concat(keys("RightArrow", 4))
            .Concat(new[] { "key H", "key J" }).Concat(keys("LeftArrow", 4))
            .Concat(new[] { "key K", "wait 0.3", "hold LeftShift", "key RightArrow", "release LeftShift", "wait 0.3", "key Return", "key Return",
                "set GameController.levelnamefield second", "press GameController.ui_savebtn",
                // warmup loaded and its lyric deleted, warmup loaded again, then the second level over it
                "scene gameplay GameController.leveleditor=true", "set GameController.levelnamefield warmup", "press GameController.ui_loadbtn",
                "key RightArrow", "key RightArrow", "key Z", "press GameController.ui_loadbtn",
                "set GameController.levelnamefield second", "press GameController.ui_loadbtn", "wait 0.3", "show", "key Return", "key Return" }).ToArray());
        Assert.DoesNotContain("Exception", again);
        Assert.Contains("editor starts on note: 0\nSTART 480\n", again);
        Assert.Contains("0,500\n0,250\neditor starts on note: 0\nSTART 250\n", again);
        using (var f = File.OpenRead(g.file("second.tmb"))) level = (SavedLevel)new BinaryFormatter().Deserialize(f);
        // Beats 1 and 2 remain: the note placed at beat 1 was deleted with X, and the copy of the
        // beat-2 note took its place.
        Assert.Equal(new[] { 1f, 2f }, level.savedleveldata.Select(n => n[0]));
        Assert.Contains("[!] Found a lyric to delete at 0.5", again);
        // show runs only after second is loaded, so the absence of any lyric or background clone
        // means loading it cleared the ones built for warmup.
        Assert.DoesNotContain("singlelyric", again);
        Assert.DoesNotContain("singlebg", again);
        Assert.Contains("125,500\n125,250\neditor starts on note: 0\nSTART 250\n", again);

        // a file that is not a level is refused before anything in it is built
        File.Copy(g.file("tchamp_settingsv100.dat"), g.file("settings.tmb"));
        var refused = g.run("scene gameplay GameController.leveleditor=true", "set GameController.levelnamefield settings", "press GameController.ui_loadbtn");
        Assert.Contains("Exception: SerializationException: unexpected type in file: SavedSettings", refused);
    }

    [Fact]
    public void blowing_on_the_notes_scores_them_and_hands_the_results_to_points()
    {
        using var g = withSave();
        // the trigger is held from just before the music starts: the breath runs out between notes and comes back before the last one
        var output = g.run(play(chart("warmup"), "scene gameplay GameController.controllermode=true", "show", "wait 2.9", "axis GamepadRT 1", "wait 4", "show", "wait 7.7", "show",
            "call ChampGUIController.healthcounter", "wait 6", "show"));
        var gameplay = before(output, "points");
        Assert.DoesNotContain("Exception", gameplay);
        Assert.Contains("songtitle: Warm-Up", gameplay);
        Assert.Contains("100 / 200 / 6.25", gameplay);
        Assert.Contains("100 / 500 / 6.25", gameplay);
        Assert.Contains("popuptext: PERFECT!", gameplay);
        Assert.Contains("multtext: 5x", gameplay);
        Assert.Contains("WAH!", gameplay);
        // No line between running out of breath and getting it back may mention closest index.
        Assert.Matches(@"OUT OF BREATH\n((?!closest index).*\n)*breath back\n", gameplay);
        Assert.Contains("textt: COMPLETE", gameplay);
        Assert.Contains("returned: 7", gameplay); // every good note lights a segment of the CHAMP meter
        // points reads the hand-over: every note, the total and a perfect play's share (S)
        Assert.Contains("scene: points\n100 / 200\n100 / 250\n100 / 300\n100 / 350\n100 / 400\n100 / 450\n100 / 500\n", output);
        // 2450 is the sum of those seven figures: 200 + 250 + ... + 500 = 7 × 350.
        Assert.Contains("Called checkForUpdatedScore(warmup,2450,S)", output);
        Assert.Contains("txt_perfectos: 7", output);
        Assert.Contains("Would have returned 375 toots", output);
    }

    [Fact]
    public void nobody_blowing_fails_once_and_goes_back_to_levelselect()
    {
        using var g = withSave();
        // With no input at all, every note is missed.
        var output = g.run(play(chart("warmup"), "scene gameplay", "wait 5", "call ChampGUIController.healthcounter", "wait 7.5", "show", "wait 2"));
        var gameplay = before(output, "levelselect");
        // Exactly six results and one game-over line appear before levelselect; a failure goes
        // there instead of to points.
        Assert.Equal(6, count(gameplay, "0 / 0 / -18.75"));
        Assert.Contains("popuptext: Disgusting!", gameplay);
        Assert.Equal(1, count(gameplay, "GAME OVER!!!"));
        Assert.Contains("textt: FAILURE", gameplay);
        Assert.Contains("returned: 0", gameplay); // three missed notes leave the CHAMP meter unlit
        Assert.DoesNotContain("scene: points", output);

        // a single note seven beats (10.5 s) long is scored
        var held = g.run(play(new[] { "scene gameplay GameController.leveleditor=true", "key N" }.Concat(keys("RightArrow", 28))
            .Concat(new[] { "key N", "set GameController.levelnamefield warmup", "press GameController.ui_savebtn" }).ToList(), "scene gameplay", "wait 15"));
        Assert.DoesNotContain("Exception", held);
        Assert.Contains("0 / 0 / -18.75", held);
    }

    [Fact]
    public void a_song_whose_last_note_is_scored_at_zero_health_goes_to_points()
    {
        using var g = withSave();
        // With rest 10 the last note starts 8.25 s in, well before the 12 s wait ends.
        var output = g.run(play(chart("warmup", 10), "scene gameplay", "wait 12", "show", "wait 2"));
        Assert.Contains("textt: COMPLETE", output);
        Assert.DoesNotContain("GAME OVER!!!", output);
        Assert.Contains("scene: points", output);
    }

    [Fact]
    public void pause_stops_the_song_resume_goes_on_retry_restarts_and_quit_goes_to_levelselect()
    {
        using var g = withSave();
        var output = g.run(play(chart("warmup"), "scene gameplay", "wait 3.5", "call GameController.pauseMenu 1", "wait 5",
            "call GameController.pauseMenu 0", "wait 1", "call GameController.pauseMenu 3", "wait 1.5",
            "call GameController.pauseMenu 2", "wait 1.5"));
        // paused holds the output from the pause on, so the checks below split it at the resume.
        var paused = output.Substring(output.IndexOf("doing menu: 1"));
        // One missed-note result is printed in the 3.5 s before the pause.
        Assert.Equal(1, count(output.Substring(0, output.IndexOf("doing menu: 1")), "/ -18.75"));
        Assert.DoesNotContain("/ -18.75", paused.Substring(0, paused.IndexOf("doing menu: 0")));
        Assert.Contains("/ -18.75", paused.Substring(paused.IndexOf("doing menu: 0")));
        // retry plays gameplay again (the song goes on under the closing curtains), quit goes to levelselect
        Assert.Matches(@"doing menu: 3\n(.*\n)*?scene: gameplay\n(.*\n)*?doing menu: 2\nscene: levelselect", output);
    }

    [Fact]
    public void free_play_has_no_song_and_no_score_blowing_plays_notes_and_quit_goes_home()
    {
        using var g = new Game();
        // Free play needs no level or save: holding the button 5.1 s runs the breath out, and the
        // 4.1 s release brings it back.
        var output = g.run("set GlobalVariables.scene_destination freeplay", "mouse 1280 720", "scene gameplay", "button 0 down", "wait 5.1", "button 0 up", "wait 4.1", "show",
            "call GameController.pauseMenu 1", "call GameController.pauseMenu 0", "call GameController.pauseMenu 1", "call GameController.pauseMenu 2", "wait 1.5");
        var gameplay = before(output, "home");
        Assert.DoesNotContain("Exception", gameplay);
        Assert.Contains("closest index: 7", gameplay);
        Assert.Contains("OUT OF BREATH", gameplay);
        Assert.Contains("breath back", gameplay);
        Assert.Contains("songtitle: #TromboneChamp", gameplay);
        // In free play no score object is printed and no level file is mentioned.
        Assert.DoesNotContain("ui_score", gameplay);
        Assert.DoesNotContain("tmb", gameplay);
        Assert.Contains("doing menu: 1\ndoing menu: 0\ndoing menu: 1\ndoing menu: 2\nscene: home", output);
    }

    [Fact]
    public void every_character_loads_its_puppet_dances_and_blows()
    {
        using var g = new Game();
        // Each character index is paired with the puppet controller class whose shaking member is
        // queried.
        var puppets = new[] { (0, "HumanPuppetController"), (8, "puppetcontroller_mk22"), (9, "TrombonePuppetController"), (10, "TrombonePuppetController") };
        var commands = puppets.SelectMany(p => new[] { "set GlobalVariables.chosen_character " + p.Item1,
            "scene gameplay", "mouse 960 540", "button 0 down", "wait 3.5", "call " + p.Item2 + ".shaking", "button 0 up", "wait 0.1" });
        var output = g.run(commands.ToArray());
        Assert.Equal(4, count(output, "scene: gameplay"));
        Assert.Equal(4, count(output, "returned: True")); // each puppet shakes while the button is held
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void the_chosen_track_plays_its_own_chart_and_title_and_the_last_one_ends_in_finallevel_fail()
    {
        using var g = withSave();
        var output = g.run(play(new List<string> { "scene gameplay GameController.leveleditor=true", "key N", "key RightArrow", "key N",
            "set GameController.levelnamefield einefinal", "press GameController.ui_savebtn" },
            "set GlobalVariables.chosen_track_index 29", "scene gameplay GameController.controllermode=true", "show", "axis GamepadRT 1", "wait 6"));
        var gameplay = output.Substring(output.LastIndexOf("scene: gameplay"));
        Assert.Contains(g.file("einefinal.tmb") + "\nfound level", gameplay);
        Assert.Contains("songtitle: Eine Kleine (CHAMP MIX)", gameplay);
        Assert.Contains("100 / 200 / 6.25", gameplay);
        // This track ends in finallevel_fail rather than points.
        Assert.Contains("scene: finallevel_fail", gameplay);
        Assert.DoesNotContain("scene: points", gameplay);
    }
}
