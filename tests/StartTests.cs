/*
 * Runs a fresh Game with one show command and checks it opens on the saveslot scene, reporting the
 * absent save file without exceptions.
 */
using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void starts_in_saveslot_and_shows_empty_slots()
    {
        using var g = new Game();
        var output = g.run("show");
        Assert.StartsWith("scene: saveslot", output);
        Assert.Contains("No file exists at location: " + g.file("tchamp_savev100_2.dat"), output);
        Assert.DoesNotContain("Exception", output);
        Assert.DoesNotContain("boxes/", output);
    }
}
