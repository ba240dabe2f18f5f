using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class SchoolTests
{
    /// <summary>Seed 1 at the dawn of day 2 with 100 coins (the runs end before the next dawn, so the save stays as made).</summary>
    static readonly Lazy<string> Rich = new(() => Run.RichSave());

    /// <summary>Continue, walk from x 102.2 to the main school (x 150), pay level 1 and let it rise.</summary>
    const string ToLevel1 = Run.Continue + "; down D; wait 11.95; up D; wait 0.5; down S; wait 1.6; up S; wait 1; dump MapRoot/Build; wait 2.5; dump MapRoot/Build";

    static float[] Xs(string dump, string name) => Regex.Matches(dump, Regex.Escape(name) + @" x=([\d.]+)").Select(m => float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

    [Fact]
    public void EachMainSchoolLevelRisesThenPlacesItsShopsPostsWorkshopAndLampAndTakesOnItsWallsAndTowers()
    {
        string output = Run.Game(ToLevel1 + "; down S; wait 2.8; up S; wait 1.5; dump MapRoot/Build; wait 4.25; dump MapRoot/Build; wait 1.25; dump MapRoot/Build"
            + "; down S; wait 3.6; up S; wait 6; dump MapRoot/Build; down S; wait 4.4; up S; wait 6; dump MapRoot/Build"
            + "; down S; wait 5.2; up S; wait 6; dump MapRoot/Build; dump MapRoot/BackGround", 1, Rich.Value);
        var b = Run.Outputs(output, "dump MapRoot/Build");
        // level 1 rises before its Init: the shops come after, the wall foundations within 14 become walls
        Assert.Contains("School_1(Clone) x=150", b[0]);
        Assert.DoesNotContain("Shop_Hunter", b[0]);
        foreach (var s in new[] { "Shop_Hunter(Clone) x=157", "Shop_Engineer(Clone) x=143", "Wall_1(Clone) x=163", "Wall_1(Clone) x=137", "Wall_Base(Clone) x=171" })
            Assert.Contains(s, b[1]);
        // level 1 sinks before level 2 rises; level 2 places shop 16 and makes the tower foundations towers that play their Create clip
        Assert.Contains("School_1(Clone) x=150", b[2]);
        Assert.DoesNotContain("School_2", b[2]);
        Assert.Contains("Shop_Taxer(Clone)", b[3]);
        Assert.Contains("Tower_1(Clone) x=160\n", b[3]);
        Assert.Contains("Tower_1(Clone) x=160 disabled:Animator", b[4]);
        // level 3 hands the level 1 walls and towers to the engineers; no trader without a branch school
        Assert.Matches(@"Wall_1\(Clone\) x=137\n\s+Marker", b[5]);
        Assert.Matches(@"Tower_1\(Clone\) x=140 disabled:Animator\n(.*\n){3}\s+Marker", b[5]);
        Assert.DoesNotContain("Shop_Trader", b[5]);
        Assert.Contains("WarriorPost(Clone) x=147.5", b[6]);
        Assert.Contains("WarriorPost(Clone) x=152.5", b[6]);
        foreach (var s in new[] { "School_5(Clone) x=150", "Workshop(Clone) x=149", "WarriorPost(Clone) x=145.8", "WarriorPost(Clone) x=154.2" })
            Assert.Contains(s, b[7]);
        // one lamp beside each school level and one beside the horn (x 125.16): not one more for the saved horn lamp
        var lamps = Xs(b[7] + Run.After(output, "dump MapRoot/BackGround"), "StreetLamp(Clone)");
        Assert.Equal(5, lamps.Count(x => Math.Abs(x - 150) is >= 4 and <= 5));
        Assert.Equal(1, lamps.Count(x => Math.Abs(x - 125.16) is >= 1.5 and <= 2.5));
        Assert.Equal(6, lamps.Length);
    }

    [Fact]
    public void ABranchSchoolOffersShopsToChooseByHoldingAnOptionWhileTheGuideWaits()
    {
        // main school to level 2, back to the branch school at x 107.7 in a forest (trees there take a coin each first)
        string output = Run.Game(ToLevel1 + "; down S; wait 2.8; up S; down A; wait 10.53; up A; wait 0.5; down S; wait 6; up S; wait 0.5"
            + "; dump GameRoot/Canvas/SelectWnd; dump GameRoot/Canvas/GuideWnd; press GameRoot/Canvas/SelectWnd/Group/Option1; wait 0.5; dump GameRoot/Canvas/SelectWnd"
            + "; wait 0.7; dump GameRoot/Canvas/GuideWnd; dump MapRoot/Build; down S; wait 6; up S; wait 0.5; dump GameRoot/Canvas/SelectWnd; dump GameRoot/Canvas/GuideWnd"
            + "; press GameRoot/Canvas/SelectWnd/Group/Option3; wait 1.2; dump GameRoot/Canvas/SelectWnd; dump GameRoot/Canvas/GuideWnd; dump MapRoot/Build", 1, Rich.Value);
        var select = Run.Outputs(output, "dump GameRoot/Canvas/SelectWnd");
        var guide = Run.Outputs(output, "dump GameRoot/Canvas/GuideWnd");
        var b = Run.Outputs(output, "dump MapRoot/Build");
        // level 10: hunter or engineer; holding the engineer fills its progress and after a second builds it towards the town
        Assert.Contains("Option1", select[0]);
        Assert.DoesNotContain("Option2", select[0]);
        Assert.Contains("Fill x=0 fill=0.47", select[1]);
        Assert.Contains("Shop_Engineer(Clone) x=110.7", b[2]);
        // with the main school at level 2 a trader shop comes with its guide, which shows once the choice is made
        Assert.DoesNotContain("Hint", guide[0]);
        Assert.Contains("Hint0", guide[1]);
        Assert.Contains("Shop_Trader(Clone)", b[2]);
        // a road sign off the school and a wall foundation handed to the engineers
        Assert.True(Math.Abs(Xs(b[2], "RoadSign(Clone)").Single() - 107.7) > 2.25);
        Assert.Single(Regex.Matches(b[2], @"Wall_Base\(Clone\) x=[\d.]+\n\s+Marker"));
        // level 9: four shops; the guide hides while the window is open; the shoe shop goes outwards
        Assert.Contains("Option3", select[2]);
        Assert.DoesNotContain("Hint", guide[2]);
        Assert.DoesNotContain("Option", select[3]);
        Assert.Contains("Hint0", guide[3]);
        Assert.Contains("OtherScool_2(Clone) x=107.7", b[3]);
        Assert.Contains("Shop_Shoe(Clone) x=104.7", b[3]);
    }

    [Fact]
    public void TheHornCostsTwoCoinsAWandererAndGivesTheBranchSchoolsStudentsACoinOnACameraTour()
    {
        // new game: level 1 (the horn needs it), then back to the horn at x 125.16; the branch schools (x 67.9, 107.7, 207.8) have a student each
        string output = Run.Game(Run.Play + "; down D; wait 11.95; up D; wait 0.5; down S; wait 1.6; up S; wait 0.5; down A; wait 6.285; up A; wait 0.5"
            + "; dump BoxManager/MeetFrame; down S; wait 3; up S; wait 2.5; dump Main Camera; wait 3; dump Main Camera; wait 3; dump Main Camera; wait 3; dump Main Camera; dump MapRoot/Student");
        Assert.Contains("更新费用6", output);
        Assert.Equal(6, Regex.Matches(Run.Outputs(output, "dump BoxManager/MeetFrame")[0], "MeetSlot").Count);
        var camera = Run.Outputs(output, "dump Main Camera").Select(d => Xs(d, "Main Camera")[0]).ToArray();
        Assert.True(Math.Abs(camera[0] - 67.9) < 2 && Math.Abs(camera[1] - 107.7) < 2 && Math.Abs(camera[2] - 207.8) < 2 && Math.Abs(camera[3] - 124.75) < 2, string.Join(" ", camera));
        string students = Run.After(output, "dump MapRoot/Student");
        foreach (var n in new[] { 10, 11, 12 })
            Assert.Matches($@"Soldier\(Clone\){n} x=[\d.]+\n.*\n\s+Tie", students);
        Assert.DoesNotMatch(@"Soldier\(Clone\)1 x=[\d.]+\n.*\n\s+Tie", students);
    }

}
