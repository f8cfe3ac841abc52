using System.Linq;
using Xunit;

public class SaverLoaderTests
{
    [Fact]
    public void createNewSave_writes_a_row_per_track_and_three_distinct_demon_asks()
    {
        using var g = new Game();
        g.run("set SaverLoader.global_saveindex 0", "call SaverLoader.createNewSave");
        var save = g.save(0);
        Assert.Equal(100, save.data_trackscores.Length);
        Assert.Equal(GlobalVariables.data_trackrefs, save.data_trackscores.Take(GlobalVariables.data_trackrefs.Length).Select(r => r[0]));
        Assert.All(save.data_trackscores, r => Assert.Equal(new[] { "-", "0", "0", "0", "0", "0" }, r.Skip(1)));
        Assert.Equal(3, save.demonask.Distinct().Count());
        Assert.All(save.demonask, a => Assert.InRange(a, 0, 49));
    }

    [Fact]
    public void tempLoad_of_a_missing_slot_is_null()
    {
        using var g = new Game();
        var output = g.run("call SaverLoader.tempLoad 2");
        Assert.Contains("No file exists at location: " + g.file("tchamp_savev100_2.dat"), output);
        Assert.Contains("returned: \n", output);
    }

    [Fact]
    public void a_new_score_enters_the_top_five_and_the_better_letter_is_kept()
    {
        using var g = new Game();
        var save = Game.newSave();
        save.data_trackscores[0] = new[] { "warmup", "B", "500", "400", "300", "200", "100" };
        g.write(0, save);
        var output = g.run("set SaverLoader.global_saveindex 0", "call SaverLoader.loadSavedGame",
            "call SaverLoader.checkForUpdatedScore warmup 350 A",
            "call SaverLoader.checkForUpdatedScore warmup 50 C",
            "call SaverLoader.updateSavedGame",
            "call SaverLoader.grabHighestScore warmup",
            "call SaverLoader.grabHighestScore ballgame");
        Assert.Equal(new[] { "warmup", "A", "500", "400", "350", "300", "200" }, g.save(0).data_trackscores[0]);
        Assert.Contains("returned: 500\nFOUND the song: index 1\nreturned: 0", output);
    }
}
