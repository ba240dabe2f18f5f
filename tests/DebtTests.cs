using System.IO;
using Xunit;

public class DebtTests
{
    [Fact]
    public void CoinsPaidIntoTheCreditorsBoxComeOffTheDebtWhenTheCreditorLeaves()
    {
        string output = Run.Game(Run.Play + "; down D; wait 11.2; up D; wait 290; dump Creditor_Yellow(Clone)"
            + "; down D; wait 4.7; up D; wait 0.5; down S; wait 6; up S; wait 35");
        Assert.Contains("原本债务150偿还0", output);
        Assert.Contains("Box x=165.89", Run.After(output, "dump Creditor_Yellow"));
        Assert.Contains("原本债务156偿还12", output);
        Assert.Contains("变为Blue", Run.After(output, "wait 35"));
    }

    [Fact]
    public void ADebtPaidOffByDawnReachesTheDawnEndingAndTheNextGameStartsWithItsOwnPurseAndDebt()
    {
        string save = Run.RichSave(1, 5, 0);
        string output = Run.Game("wait 1; click GameRoot/Canvas/FrontWnd/Continue; wait 250; dump GameRoot/Canvas/EndWnd"
            + "; click GameRoot/Canvas/EndWnd/Back; " + Run.Play + "; tap S; wait 245", 1, save);
        Assert.Contains("Label x=0 \"NE - 黎明将至\"", Run.After(output, "dump GameRoot/Canvas/EndWnd"));
        // the five coins stay with the first game; one dawn's interest on the new debt
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("\"debt\": 156", File.ReadAllText(Path.Combine(save, "ArchivesData_SO.json")));
    }

    [Fact]
    public void TheBoxAsksNoMoreThanItsFrameHoldsAndKeepsOnlyAFinishedPayment()
    {
        // seed 1, day 2 with a debt of 300 (312 after the dawn): the day's 21 coins are more than the frame's 20
        string save = Run.RichSave(1, 40, 300);
        string output = Run.Game(Run.Continue + "; down D; wait 8.2; up D; wait 50; down S; wait 2.6; up S; wait 1"
            + "; down S; wait 10; up S; wait 30; dump Creditor_Yellow(Clone); wait 40", 1, save);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("原本债务312偿还20", output);
        // paid, the creditor walks back to the outpost it came from (x 0)
        Assert.Matches(@"Creditor_Yellow\(Clone\) x=\d\d\.", Run.Outputs(output, "dump Creditor_Yellow(Clone)")[0]);
    }
}
