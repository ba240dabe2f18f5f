/*
 * Starts the game as a separate process from a new game and checks two night behaviours from its
 * log and object dumps. One test waits for an enemy wave to reach the town. The other mans a
 * tower, sets its shot power with the keys, fires, then leaves the tower.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class NightTests
{
    [Fact]
    public void TheNextNightSendsAWaveToTheTown()
    {
        // Waiting 450 seconds after Play carries the game into the next night, and the log must
        // then report a nonzero enemy count.
        string output = Run.Game(Run.Play + "; wait 450; dump MapRoot/Enemy");
        Assert.Matches(@"敌人数量[1-9]", output);
        // Takes the x of every FlagMan or Enemy_ clone in the last enemy dump. At least one must
        // lie between 120 and 180, around the school at x 150.
        var xs = Regex.Matches(Run.After(output, "dump MapRoot/Enemy"), @"(FlagMan|Enemy_\w+)\(Clone\)\d+ x=([\d.]+)").Select(m => float.Parse(m.Groups[2].Value));
        Assert.Contains(xs, x => x > 120 && x < 180);
    }

    [Fact]
    public void AMannedTowerShootsWithThePowerSetByLeftRightAndIsLeftByPayingAgain()
    {
        // Runs on seed 2. Holding S twice mans the tower, Space fires, holding D raises the power,
        // and S again leaves the tower before the player walks left.
        string output = Run.Game(Run.Play + "; down A; wait 6.9; up A; wait 0.5; down S; wait 2; up S; wait 3; down S; wait 1; up S; wait 2"
            + "; dump GameRoot/Canvas/ShootWnd; down Space; wait 0.3; dump Bullet; up Space; down D; wait 1; up D; dump GameRoot/Canvas/ShootWnd"
            + "; down S; wait 1; up S; wait 1; dump GameRoot/Canvas; down A; wait 1; up A; wait 1; dump MapRoot/Student/Player(Clone)0; dump Main Camera", 2);
        // The first ShootWnd dump is taken before D is held, so the fill there is the starting
        // power.
        Assert.Contains("Fill x=960 fill=0.34", output.Substring(output.IndexOf("> dump GameRoot/Canvas/ShootWnd")));
        Assert.Contains("Bullet x=", output);
        Assert.Contains("Fill x=960 fill=0.59", Run.After(output, "dump GameRoot/Canvas/ShootWnd"));
        // After paying again the shooting window is gone from the canvas.
        Assert.DoesNotContain("ShootWnd", Run.After(output, "dump GameRoot/Canvas"));
        string player = Regex.Match(Run.After(output, "dump MapRoot/Student"), @"x=([\d.]+)").Groups[1].Value;
        Assert.Contains("Main Camera x=" + player, output);
        // The camera follows the player, and the player has walked off rather than staying at x
        // 160.
        Assert.NotEqual("160", player);
    }
}
