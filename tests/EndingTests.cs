using System.Text.RegularExpressions;
using Xunit;

public class EndingTests
{
    [Fact]
    public void AfterAnEndingTheGalleryShowsItAndPlayAgainGivesOneFreshBattle()
    {
        string output = Run.Game(Run.Play + "; down A; wait 2; up A; wait 480; click GameRoot/Canvas/EndWnd/Back; wait 1; dump GameRoot"
            + "; click GameRoot/Canvas/FrontWnd/Gallery; dump GameRoot/Canvas/GalleryWnd/Grid; click GameRoot/Canvas/GalleryWnd/Back"
            + "; click GameRoot/Canvas/FrontWnd/Play; wait 5; dump");
        string menu = Run.Outputs(output, "dump GameRoot")[0];
        Assert.Contains("FrontWnd x=0", menu);
        Assert.DoesNotContain("EndWnd", menu);
        Assert.Contains("playing=Signal of Abydos@Music", menu);
        Assert.Matches(@"End5 x=0\n    Picture x=0$", Run.Outputs(output, "dump GameRoot/Canvas/GalleryWnd/Grid")[0]);
        string battle = Run.Outputs(output, "dump")[0];
        Assert.DoesNotContain("FrontWnd", battle);
        Assert.Single(Regex.Matches(battle, @"^BattleManager", RegexOptions.Multiline));
        Assert.Single(Regex.Matches(battle, @"Player\(Clone\)\d+ x="));
        Assert.Contains("DayWnd x=0\n      Text x=0 \"1\"", battle);
        Assert.DoesNotContain("Exception", output);
    }
}
