/*
 * Runs the player as a child dotnet process that uses this instance's own temp folder for its
 * data. run feeds the commands to standard input one per line and returns standard output. The
 * test fails if the process runs longer than two minutes or writes anything to standard error.
 * save, settings and write read and write the player's save and settings files through
 * BinaryFormatter, so a test can seed a slot before run and inspect it afterwards. Dispose removes
 * the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

/// <summary>One run of the player with its own save folder: commands in, what it printed out.</summary>
public sealed class Game : IDisposable
{
    /// <summary>
    /// The GUID in "N" form gives each instance a distinct folder, so tests running in parallel
    /// never share save files.
    /// </summary>
    public readonly string data = Path.Combine(Path.GetTempPath(), "tchamp-test-" + Guid.NewGuid().ToString("N"));

    public Game() { Directory.CreateDirectory(data); }

    public string run(params string[] commands)
    {
        var psi = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            UseShellExecute = false,
        };
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        psi.ArgumentList.Add("--data");
        psi.ArgumentList.Add(data);
        psi.ArgumentList.Add("--streaming");
        psi.ArgumentList.Add(Path.Combine(data, "StreamingAssets"));
        using var p = Process.Start(psi);
        p.StandardInput.Write(string.Join("\n", commands) + "\n");
        p.StandardInput.Close();
        // Standard error is drained asynchronously while standard output is read to the end;
        // reading both synchronously could block once either pipe fills.
        var err = p.StandardError.ReadToEndAsync();
        var output = p.StandardOutput.ReadToEnd();
        Assert.True(p.WaitForExit(120000), "the player did not finish");
        Assert.Equal("", err.Result);
        return output;
    }

    public string file(string name) => Path.Combine(data, name);

    public SavedCardCollection save(int slot) => read<SavedCardCollection>("tchamp_savev100_" + slot + ".dat");
    public SavedSettings settings() => read<SavedSettings>("tchamp_settingsv100.dat");

    T read<T>(string name)
    {
        using var f = File.OpenRead(file(name));
        return (T)new BinaryFormatter().Deserialize(f);
    }

    /// <summary>A save as a new game makes it: a score row per track.</summary>
    public static SavedCardCollection newSave()
    {
        var save = new SavedCardCollection();
        for (int i = 0; i < 100; i++)
            save.data_trackscores[i] = new[] { i < GlobalVariables.data_trackrefs.Length ? GlobalVariables.data_trackrefs[i] : "", "-", "0", "0", "0", "0", "0" };
        save.demonask = new[] { 0, 1, 2 };
        return save;
    }

    public void write(int slot, SavedCardCollection save) => write("tchamp_savev100_" + slot + ".dat", save);
    public void write(SavedSettings settings) => write("tchamp_settingsv100.dat", settings);

    void write(string name, object o)
    {
        using var f = File.Create(file(name));
        new BinaryFormatter().Serialize(f, o);
    }

    public void Dispose() { try { Directory.Delete(data, true); } catch (IOException) { } }
}
