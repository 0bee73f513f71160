/*
 * Runs the start in a fresh process, with its own prefs file and a fixed GAME_SEED, feeds it
 * commands and hands back what it printed and the prefs it saved.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

static class Start
{
    /// <summary>Prefs of a player who has finished both tutorials.</summary>
    public static JObject Done => new JObject { ["MERGE_TUTORIAL_DONE"] = 1, ["BUY_MERGER_TUTORIAL_DONE"] = 1 };

    /// <summary>Done, with these values written over it.</summary>
    public static JObject DoneWith(object values)
    {
        var prefs = Done;
        prefs.Merge(JObject.FromObject(values));
        return prefs;
    }

    public static (string Output, JObject Prefs) Play(string commands, JObject prefs = null, string screen = null)
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, (prefs ?? new JObject()).ToString());
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Path.GetTempPath(),
        };
        start.Environment["GAME_PREFS"] = file;
        start.Environment["GAME_SEED"] = "1";
        if (screen != null) start.Environment["GAME_SCREEN"] = screen;
        using var process = Process.Start(start);
        process.StandardInput.Write(commands);
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        var saved = JObject.Parse(File.ReadAllText(file));
        File.Delete(file);
        return (output, saved);
    }

    /// <summary>What the last `show` that began at root printed.</summary>
    public static string LastShow(this string output, string root) =>
        output.Substring(Math.Max(output.LastIndexOf("\n" + root + " "), output.LastIndexOf("\n" + root + "\n")) + 1);

    /// <summary>The last line that `show` printed for the object at path.</summary>
    public static string Shown(this string output, string path) =>
        output.Split('\n').Select(l => l.TrimEnd('\r')).LastOrDefault(l => l == path || l.StartsWith(path + " "));
}
