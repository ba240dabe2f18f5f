/*
 * Runs the game twice on one save directory: first to the dawn save, then through Continue,
 * comparing the loaded game with the saved file. The second test edits the save file before
 * loading it, then lets a new game overwrite it.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class SaveTests
{
    [Fact]
    public void ContinueBringsBackTheGameSavedAtDawn()
    {
        string save = Run.NewSaveDir();
        // Paying the shops and waiting 200 seconds reaches the dawn of day 2, when
        // ArchivesData_SO.json is written.
        Run.Game(WorkTests.Shops + "; wait 200", 1, save);
        string file = File.ReadAllText(Path.Combine(save, "ArchivesData_SO.json"));
        Assert.Contains("\"day\": 2", file);
        int wealth = int.Parse(Regex.Match(file, "\"wealth\": (\\d+)").Groups[1].Value);
        string output = Run.Game("wait 1; click GameRoot/Canvas/FrontWnd/Continue; wait 3; dump; wait 1; quit", 1, save);
        string dump = Run.After(output, "dump");
        Assert.DoesNotContain("FrontWnd", dump);
        Assert.Contains("Text x=0 \"2\"", dump);
        Assert.Contains("School_1(Clone) x=150", dump);
        Assert.Matches(@"Hunter x=[\d.]+\n(.*\n){2}\s+Weapon x=[\d.]+ mesh=Tool_Hunter", dump);
        // Each coin in the purse appears as one PurseCoin object, so their count must equal the
        // saved wealth.
        Assert.Equal(wealth, Regex.Matches(dump, "PurseCoin").Count);
        Assert.Contains("债务156 156", output);
    }

    [Fact]
    public void ContinueBringsBackTheSavedAlterLevelAndWeekAndANewGameStartsItsAlterAtLevelZero()
    {
        // Starts from a save made at dawn of day 2, with the alter level raised to 3 and the week
        // set to 2.
        string save = BuildingTests.Edit(Run.RichSave(), d => { d["alterLevel"] = 3; d["gameWeek"] = 2; });
        string file = Path.Combine(save, "ArchivesData_SO.json");
        // level 3 comes back; the load's dawn takes one away; the next dawn saves the loaded week again
        string output = Run.Game("wait 1; click GameRoot/Canvas/FrontWnd/Continue; wait 3; dump MapRoot/Build/Alter(Clone); wait 245", 1, save);
        // Two Part children on the alter mean it stands at level 2 once loaded.
        Assert.Equal(2, Regex.Matches(Run.After(output, "dump"), @"Part\d").Count);
        Assert.Matches("\"gameWeek\": 2,\\s+\"day\": 3", File.ReadAllText(file));
        // A new game on the same directory saves over the file at its own dawn, resetting the
        // alter level.
        Run.Game(Run.Play + "; wait 245", 1, save);
        Assert.Contains("\"alterLevel\": 0", File.ReadAllText(file));
    }
}
