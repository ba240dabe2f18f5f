/*
 * Plays a new game in which the player walks off and waits 480 s with an empty purse. It then
 * checks the ending window, the ending flag written to the save, the menu reached with Back, and
 * the battle started again with Play.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class EndingTests
{
    [Fact]
    public void ThePlayerCaughtWithAnEmptyPurseReachesTheLoserEndingAndPlayAgainGivesOneFreshBattle()
    {
        string save = Run.NewSaveDir();
        string output = Run.Game(Run.Play + "; down A; wait 2; up A; wait 480; dump GameRoot/Canvas/EndWnd; click GameRoot/Canvas/EndWnd/Back; wait 1; dump GameRoot"
            + "; click GameRoot/Canvas/FrontWnd/Play; wait 5; dump", 1, save);
        Assert.Contains("Label x=0 \"DE - 灯火将熄\"", Run.After(output, "dump GameRoot/Canvas/EndWnd"));
        // Only the sixth entry of the save's end list is true after this ending.
        Assert.Matches(@"""end"": \[\s*false,\s*false,\s*false,\s*false,\s*false,\s*true", File.ReadAllText(Path.Combine(save, "ArchivesData_SO.json")));
        string menu = Run.Outputs(output, "dump GameRoot")[0];
        Assert.Contains("FrontWnd x=0", menu);
        Assert.DoesNotContain("EndWnd", menu);
        Assert.DoesNotContain("DayWnd", menu);
        Assert.Contains("playing=Signal of Abydos@Music", menu);
        string battle = Run.Outputs(output, "dump")[0];
        Assert.DoesNotContain("FrontWnd", battle);
        // Fails when the day window's text is anything other than exactly "1", so the fresh battle
        // shows day one.
        Assert.DoesNotMatch(@"DayWnd x=0\n\s+Text x=0 ""(?!1"")", battle);
        // Exactly one BattleManager root and one player show that the earlier battle left nothing
        // behind.
        Assert.Single(Regex.Matches(battle, @"^BattleManager", RegexOptions.Multiline));
        Assert.Single(Regex.Matches(battle, @"Player\(Clone\)\d+ x="));
        Assert.DoesNotContain("Exception", output);
    }
}
