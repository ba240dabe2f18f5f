using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the start (Player/) as the user does: a command script on standard input, the log and dumps on standard output.</summary>
public static class Run
{
    public static string NewSaveDir() => Directory.CreateTempSubdirectory("save").FullName;

    public static string Game(string script, int seed = 1, string saveDir = null)
    {
        var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Player.dll")}\" --seed {seed}")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        psi.Environment["GAME_SAVE_DIR"] = saveDir ?? NewSaveDir();
        using var p = Process.Start(psi);
        p.StandardInput.Write(script.Replace("; ", "\n") + "\nquit\n");
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }

    /// <summary>The output from the last run of a command on.</summary>
    public static string After(string output, string command) => output.Substring(output.LastIndexOf("> " + command));

    /// <summary>What each run of a command printed, in order.</summary>
    public static List<string> Outputs(string output, string command) =>
        output.Split("\n> ").Skip(1).Where(s => s == command || s.StartsWith(command + "\n")).Select(s => s.Substring(command.Length)).ToList();

    /// <summary>A game on a seed saved at the dawn of day 2 with this many coins in the purse and this debt (156 as played); Continue brings it back.</summary>
    public static string RichSave(int seed = 1, int coins = 100, int debt = 156)
    {
        string save = NewSaveDir();
        Game(Play + "; wait 245", seed, save);
        string file = Path.Combine(save, "ArchivesData_SO.json");
        string text = Regex.Replace(File.ReadAllText(file), "\"wealth\": \\d+", "\"wealth\": " + coins);
        File.WriteAllText(file, Regex.Replace(text, "\"debt\": \\d+", "\"debt\": " + debt));
        return save;
    }

    /// <summary>Continue a saved game and wait while the purse refills (ten coins a second).</summary>
    public const string Continue = "wait 1; click GameRoot/Canvas/FrontWnd/Continue; wait 11";

    /// <summary>A new game on a seed: the front menu's Play, then the battle map after 5 s.</summary>
    public const string Play = "wait 1; click GameRoot/Canvas/FrontWnd/Play; wait 5";
}
