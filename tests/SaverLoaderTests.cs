/*
 * Checks SaverLoader's top-five insert, its letter keeping and its lookups in one run. A settings
 * file copied into slot 1 is loaded first and fails with a SerializationException, and then slot 0
 * loads normally.
 */
using System.IO;
using Xunit;

public class SaverLoaderTests
{
    [Fact]
    public void a_new_score_enters_the_top_five_and_the_better_letter_is_kept()
    {
        using var g = new Game();
        var save = Game.newSave();
        save.data_trackscores[0] = new[] { "warmup", "B", "500", "400", "300", "200", "100" };
        g.write(0, save);
        // a settings file put in a save slot is refused before anything in it is built
        g.write(new SavedSettings());
        File.Copy(g.file("tchamp_settingsv100.dat"), g.file("tchamp_savev100_1.dat"));
        var output = g.run("set SaverLoader.global_saveindex 1", "call SaverLoader.loadSavedGame",
            "set SaverLoader.global_saveindex 0", "call SaverLoader.loadSavedGame",
            "call SaverLoader.checkForUpdatedScore warmup 350 A",
            "call SaverLoader.checkForUpdatedScore warmup 50 C",
            "call SaverLoader.checkForUpdatedScore nosuchsong 900 S",
            "call SaverLoader.updateSavedGame",
            "call SaverLoader.grabHighestScore warmup",
            "call SaverLoader.grabHighestScore ballgame");
        // 350 enters third and pushes 100 out, while 50 is below every kept score; A replaces B, C
        // does not replace A, and the unknown song changes nothing.
        Assert.Equal(new[] { "warmup", "A", "500", "400", "350", "300", "200" }, g.save(0).data_trackscores[0]);
        // warmup's best is 500, and ballgame, which is found at index 1, reports 0 because it has
        // no stored score.
        Assert.Contains("returned: 500\nFOUND the song: index 1\nreturned: 0", output);
        Assert.Contains("Exception: SerializationException: unexpected type in file: SavedSettings", output);
    }
}
