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
    public void ADebtPaidOffByDawnReachesTheDawnEnding()
    {
        string save = Run.NewSaveDir();
        Run.Game(Run.Play + "; wait 245", 1, save);
        string file = Path.Combine(save, "ArchivesData_SO.json");
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"debt\": 156", "\"debt\": 0"));
        string output = Run.Game("wait 1; click GameRoot/Canvas/FrontWnd/Continue; wait 250; dump GameRoot/Canvas/EndWnd", 1, save);
        Assert.Contains("Label x=0 \"NE - 黎明将至\"", Run.After(output, "dump GameRoot/Canvas/EndWnd"));
    }
}
