/*
 * Plays whole games from Run.Game scripts of key holds, taps, waits and dumps, then checks the
 * dumped text. One test walks to fill the purse, hires with a thrown coin and pays the main
 * school. The other shows that a tap with an empty purse only plays the upset sound, and that a
 * payment released early leaves the purse count as it was.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class CoinTests
{
    /// <summary>
    /// This counts regex matches, so callers must escape parentheses, as the Coin\\(Clone\\)
    /// pattern does.
    /// </summary>
    static int Count(string output, string pattern) => Regex.Matches(output, pattern).Count;

    [Fact]
    public void WalkTheTrailHireAWandererAndPayTheMainSchool()
    {
        string output = Run.Game(Run.Play + "; down D; wait 11.2; up D; wait 1; dump BoxManager; tap S; wait 4; dump MapRoot/Student"
            + "; down D; wait 0.5; up D; wait 0.5; down S; wait 3; up S; wait 3; dump MapRoot/Build");
        Assert.True(Count(Run.After(output, "dump BoxManager"), "PurseCoin") >= 20);
        Assert.Contains("Tie x=", Run.After(output, "dump MapRoot/Student"));
        Assert.Contains("School_1(Clone) x=150", Run.After(output, "dump MapRoot/Build"));
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void EmptyPurseThrowsNothingAndAnEarlyReleaseGivesTheCoinsBack()
    {
        string output = Run.Game(Run.Play + "; tap S; wait 0.2; dump GameRoot/AudioManager; dump MapRoot/Prop"
            + "; press GameRoot/Canvas/PEInputWnd/Right; wait 11.7; release GameRoot/Canvas/PEInputWnd/Right; wait 0.5; dump BoxManager"
            + "; down S; wait 1; up S; wait 0.1; dump GameRoot/AudioManager; wait 2; dump BoxManager; dump MapRoot/Build");
        // Cuts the output from the first AudioManager dump up to the Prop dump, so only the sound
        // state right after the empty-purse tap is checked.
        Assert.Contains("playing=Upset", output.Substring(output.IndexOf("> dump GameRoot/AudioManager")).Split("> dump MapRoot/Prop")[0]);
        Assert.Equal(22, Count(Run.After(output, "dump MapRoot/Prop").Split("> press")[0], "Coin\\(Clone\\)"));
        // Each piece after a BoxManager dump runs on to the end of the output. The first piece is
        // cut at the next "down S", so its count holds only the purse before the payment.
        string[] purses = Regex.Split(output, "> dump BoxManager").Skip(1).ToArray();
        int before = Count(purses[0].Split("> down S")[0], "PurseCoin");
        Assert.True(before >= 20);
        Assert.Contains("playing=Upset", Run.After(output, "dump GameRoot/AudioManager"));
        Assert.Equal(before, Count(purses[1], "PurseCoin"));
        Assert.Contains("School_0(Clone)", Run.After(output, "dump MapRoot/Build"));
    }
}
