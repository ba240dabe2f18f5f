/*
 * Starts the game process and checks the front menu and the battle map that Play builds, reading
 * its log and dumps.
 */
using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
    [Fact]
    public void PlayMakesABattleMapWithPlayerFlagsSchoolAndOutposts()
    {
        string output = Run.Game(Run.Play + "; dump MapRoot");
        Assert.Contains("玩家已创建", output);
        Assert.Contains("Player(Clone)", output);
        // The pattern counts only dump lines naming exactly Flag(Clone), so FlagMan clones are not
        // counted.
        Assert.Equal(2, Regex.Matches(output, @"^\s+Flag\(Clone\)", RegexOptions.Multiline).Count);
        Assert.Contains("School_0(Clone) x=150", output);
        Assert.Contains("Barrack_Main(Clone)", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void FrontMenuShowsVersionAndGreysContinueWithoutASave()
    {
        string output = Run.Game("wait 1; dump GameRoot");
        Assert.Contains("Version x=0 \"V 1.0\"", output);
        // Run.Game gives each run a new empty save directory, so Continue must show its Button and
        // FrontOption disabled.
        Assert.Contains("Continue x=0 disabled:Button disabled:FrontOption", output);
    }
}
