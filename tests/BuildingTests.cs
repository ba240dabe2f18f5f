using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class BuildingTests
{
    /// <summary>Seed 1 at the dawn of day 2 with 100 coins; the saved soldiers 1 and 2 come back as engineers (prop 3).</summary>
    static readonly Lazy<string> Rich = new(() => Edit(Run.RichSave(), d => { d["unitsProp"][1] = 3; d["unitsProp"][2] = 3; }));

    /// <summary>Seed 1 from the rich save: walk from x 102.2 to the main school (x 150) and pay level 1 (then 2).</summary>
    const string ToLevel1 = "wait 1; click GameRoot/Canvas/FrontWnd/Continue; wait 1; down D; wait 11.95; up D; wait 0.5; down S; wait 2; up S; wait 5";
    const string ToLevel2 = ToLevel1 + "; down S; wait 3.5; up S; wait 6";

    /// <summary>A copy of a save with its file edited (a run to a dawn rewrites the save, so each test takes its own copy).</summary>
    internal static string Edit(string save, Action<JsonNode> edit)
    {
        var d = JsonNode.Parse(File.ReadAllText(Path.Combine(save, "ArchivesData_SO.json")));
        edit(d);
        string copy = Run.NewSaveDir();
        File.WriteAllText(Path.Combine(copy, "ArchivesData_SO.json"), d.ToJsonString());
        return copy;
    }

    static float[] Xs(string dump, string name) => Regex.Matches(dump, Regex.Escape(name) + @"\(Clone\)\d* x=([\d.]+)")
        .Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();

    static float X(string dump) => float.Parse(Regex.Match(dump, @"x=([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);

    static int Near(string dump, string name, float x, float range = 5) => Xs(dump, name).Count(v => Math.Abs(v - x) < range);

    [Fact]
    public void TheAlterRisesALevelPerPaymentSpeedsThePlayerLosesALevelAtDawnAndEndsTheGameAtLevelFive()
    {
        // school level 1 opens the alter (x 129.77): 6 coins for level 1, then 6 + 3 a level
        string output = Run.Game(ToLevel1 + "; down A; wait 4.85; up A; wait 0.5; dump MapRoot/Build/Alter(Clone); down S; wait 3; up S; wait 1; dump MapRoot/Build/Alter(Clone)"
            + "; down S; wait 4.5; up S; wait 1; dump MapRoot/Build/Alter(Clone); dump MapRoot/Student/Player(Clone)0; down D; wait 1; up D"
            + "; dump MapRoot/Student/Player(Clone)0; down A; wait 1; up A; wait 205; dump MapRoot/Build/Alter(Clone); dump MapRoot/Student/Player(Clone)0"
            + "; down D; wait 1; up D; dump MapRoot/Student/Player(Clone)0; down A; wait 1; up A; down S; wait 5.5; up S; wait 1; down S; wait 5.5; up S; wait 1"
            + "; down S; wait 6.8; up S; wait 1; dump GameRoot/Canvas/EndWnd; down S; wait 8; up S; wait 1; dump MapRoot/Build/Alter(Clone); dump GameRoot/Canvas/EndWnd",
            1, Edit(Rich.Value, d => { }));
        var alter = Run.Outputs(output, "dump MapRoot/Build/Alter(Clone)").Select(d => Regex.Matches(d, @"Part\d").Count).ToArray();
        var player = Run.Outputs(output, "dump MapRoot/Student/Player(Clone)0").Select(X).ToArray();
        // a part shown per level; the dawn takes one away
        Assert.Equal(new[] { 0, 1, 2, 1, 5 }, alter);
        // each level adds 0.1 to the player's speed 2 (run: twice that): 4.4 a second at level 2, 4.2 back at level 1 (the first frame turns)
        Assert.Equal(4.4 * 29 / 30, player[1] - player[0], 1);
        Assert.Equal(4.2 * 29 / 30, player[3] - player[2], 1);
        // level 5 ends the game (not flawless: the land is far from green)
        Assert.DoesNotContain("Label", Run.Outputs(output, "dump GameRoot/Canvas/EndWnd")[0]);
        Assert.Contains("Label x=0 \"OE - 梦的延续\"", Run.Outputs(output, "dump GameRoot/Canvas/EndWnd")[1]);
    }

    [Fact]
    public void BarracksPatrolWhenApproachedDefendWhenHitAndRetaliateWhenRazed()
    {
        // seed 2: the school's soldiers come back as hunters and, last, one warrior that makes them its entourage
        string save = Edit(Run.RichSave(2), d =>
        {
            foreach (int i in new[] { 1, 2, 3, 13 }) d["unitsProp"][i] = 2;
            d["unitsProp"][31] = 5;
            d["unitsPos"][13]["x"] = 150;
            d["unitsPos"][31]["x"] = 150;
        });
        // pay the right flag (x 162) while the warrior walks to it: the band marches on the outpost at x 213.9;
        // the player walks on to the outpost at x 70.2 and stays within reach
        string output = Run.Game("wait 1; click GameRoot/Canvas/FrontWnd/Continue; wait 1; down A; wait 6.75; up A; wait 0.5; down S; wait 2; up S"
            + "; down A; wait 22.3; up A; wait 6.5; dump MapRoot/Enemy; wait 7.5; dump MapRoot/Enemy; wait 10.5; dump MapRoot/Enemy; dump MapRoot/Student/Player(Clone)0"
            + string.Concat(Enumerable.Repeat("; wait 0.5; dump MapRoot/Enemy", 16)) + "; dump MapRoot/Build", 2, save);
        var enemy = Run.Outputs(output, "dump MapRoot/Enemy");
        Assert.Empty(Xs(enemy[0], "Patrol"));
        // the band's first hit calls two to four defenders out of the outpost
        Assert.InRange(Near(enemy[1], "Patrol", 213.9f), 2, 4);
        // the outpost it razes set the night red and sent a wave at once; the day then ran fast into that night
        string log = output.Substring(0, output.IndexOf("> dump MapRoot/Build"));
        Assert.Matches(@"变为Red\nWarning: 敌人值[^\n]*\n(.*\n)*Log: Barrack_Sub\(Clone\)\(213\.90[^\n]*因为伤害被摧毁", log);
        Assert.DoesNotContain("Barrack_Sub(Clone) x=213.9", Run.After(output, "dump MapRoot/Build"));
        Assert.Equal(2, Regex.Matches(output.Substring(0, output.LastIndexOf("> dump")), "敌人值").Count);
        // the outpost at x 70.2 sends no patrol at the player standing by it (x 72.22) until 60 s (dayTime) from its load
        Assert.Equal(0, Near(enemy[2], "Patrol", 70.2f));
        Assert.Equal(72.22f, X(Run.After(output, "dump MapRoot/Student")), 1);
        Assert.Contains(enemy.Skip(3), d => Near(d, "Patrol", 70.2f) == 1);
    }

    [Fact]
    public void EngineersBuildADrillThatDropsCoinsEveryThirtySecondsAndWorkTheWorkshopForCoins()
    {
        // seed 6: the player (x 191.6) pays the foundation at x 185.24 and stands aside; soldier 1 comes back as the engineer
        string output = Run.Game("wait 1; click GameRoot/Canvas/FrontWnd/Continue; wait 1; down A; wait 1.6; up A; wait 0.5; down S; wait 2.5; up S"
            + "; dump MapRoot/Build/drill_Base(Clone); down D; wait 1; up D" + string.Concat(Enumerable.Repeat("; wait 2; dump MapRoot/Prop; dump MapRoot/Build/Drill(Clone)", 38))
            // then the main school (x 150) to level 5, which places the workshop (x 149), and stand by it
            + "; down A; wait 9.9; up A; wait 0.5; down S; wait 2; up S; wait 4; down S; wait 3.5; up S; wait 6; down S; wait 4.5; up S; wait 6"
            + "; down S; wait 5; up S; wait 6; down S; wait 6; up S; wait 6; dump MapRoot/Build/Workshop(Clone); dump BoxManager; wait 45; dump BoxManager",
            6, Edit(Run.RichSave(6), d => d["unitsProp"][1] = 3));
        Assert.Contains("Marker(Clone) x=185.24", Run.After(output, "dump MapRoot/Build/drill_Base"));
        var drill = Run.Outputs(output, "dump MapRoot/Build/Drill(Clone)");
        var prop = Run.Outputs(output, "dump MapRoot/Prop");
        int built = drill.FindIndex(d => d.Contains("Drill(Clone) x=185.24"));
        Assert.InRange(built, 1, 20);
        // nothing from the drill until 30 s after it stood, then its coins lie by it (2 s between dumps)
        Assert.Equal(built + 15, prop.FindIndex(d => Near(d, "Coin", 185.24f, 2.5f) > 0));
        // the workshop never finishes: every 10 units of the engineers' work drop 3 coins, which reach the purse
        Assert.Contains("Workshop(Clone) x=149", output);
        var purse = Run.Outputs(output, "dump BoxManager").Select(d => Regex.Matches(d, "PurseCoin").Count).ToArray();
        Assert.True(purse[1] - purse[0] >= 9, string.Join(" ", purse));
    }

    [Fact]
    public void NestsMakeTheirUnitsUpToTheirCountMoreSlowlyOffTheirLandAndGoOnAfterALoad()
    {
        // seed 1, a new game: six prey nests on desert (one prey at 10 s, then one every 20-40 s, three at most)
        // and three branch schools that want grass but stand in forest (a soldier at 10 s, the next 60-100 s later)
        string output = Run.Game(Run.Play + "; wait 7; dump MapRoot; wait 55; dump MapRoot; wait 63; dump MapRoot; wait 60; dump MapRoot");
        var map = Run.Outputs(output, "dump MapRoot");
        int Count(string dump, string name) => Regex.Matches(dump, @"^\s+" + name + @"\(Clone\)\d+ ", RegexOptions.Multiline).Count;
        Assert.Equal(6, Count(map[0], "Prey"));
        Assert.Equal(18, Count(map[2], "Prey"));
        Assert.Equal(18, Count(map[3], "Prey"));
        // soldiers 1-3 start at the school; each branch school adds one at 10 s and none more by 62 s, as it would on grass
        Assert.Equal(new[] { 6, 6, 9 }, map.Take(3).Select(d => Count(d, "Soldier")).ToArray());
        // a loaded game: the saved 30 units come back, then the nests and branch schools start again 10 s later
        output = Run.Game("wait 1; click GameRoot/Canvas/FrontWnd/Continue; wait 9; dump MapRoot; wait 3; dump MapRoot", 1, Edit(Rich.Value, d => { }));
        map = Run.Outputs(output, "dump MapRoot");
        Assert.DoesNotMatch(@"\(Clone\)(3\d|[4-9]\d) ", map[0]);
        Assert.Equal(3, Regex.Matches(map[1], @"Soldier\(Clone\)3\d ").Count);
        Assert.Equal(5, Regex.Matches(map[1], @"Prey\(Clone\)3\d ").Count);
    }

    [Fact]
    public void AForestFarmPlantsAndHarvestsGreenTreesItsLandTurnsToGrassAndClearedForestBecomesPlain()
    {
        // seed 1 with a forest farm where the wall foundation at x 129 was (x 128, land cell 28 [125, 130), desert)
        string save = Edit(Rich.Value, d =>
        {
            d["buildsID"][9] = 37;
            d["buildsPos"][9]["x"] = 128;
        });
        // school level 2 opens it: pay 4 coins, then mark the last four forest trees of cell 26 [115, 120) and the next
        string output = Run.Game(ToLevel2 + "; down A; wait 5.5; up A; wait 0.5; down S; wait 2.5; up S; wait 2.5; dump MapRoot/Tree"
            + "; down A; wait 1.9; up A; wait 0.5; down S; wait 3; up S; wait 1; dump MapRoot/Tree" + string.Concat(Enumerable.Repeat("; wait 30; dump MapRoot/Tree", 7)), 1, save);
        var tree = Run.Outputs(output, "dump MapRoot/Tree");
        // two or three green trees at once, one more every 30 s, all on the farm's 8 units
        Assert.Equal(new[] { 2, 2, 3, 4, 5, 6, 7, 8, 9 }, tree.Select(d => Xs(d, "GreenTree").Length).ToArray());
        Assert.All(Xs(tree[8], "GreenTree"), x => Assert.InRange(x, 124, 132));
        // past six trees a harvest marks some for the engineers
        Assert.Matches(@"GreenTree\(Clone\) x=[\d.]+\n\s+Marker", tree[8]);
        Assert.Equal(4, Regex.Matches(tree[1], @"Tree\(Clone\) x=1(19|2[01])\.\d+\n\s+Marker").Count);
        Assert.DoesNotContain(Xs(tree[2], "Tree"), x => x > 119 && x < 122);
        // at dawn the farm's cell has turned to grass and the cleared cell 26 from wreckage to desert (a plain)
        var land = JsonNode.Parse(File.ReadAllText(Path.Combine(save, "ArchivesData_SO.json")))["afforestList"];
        Assert.Equal(new[] { 1, 1, 2 }, new[] { 26, 27, 28 }.Select(i => (int)land[i]["nowtype"]).ToArray());
    }

    [Fact]
    public void TheStationSetsATrackEngineersLayItsRailsAndTheTrainCarriesThePlayerBetweenItsEnds()
    {
        // seed 1, school level 2 opens the station (x 134.39): paying it puts the player on it and opens the track window
        string output = Run.Game(ToLevel2 + "; down A; wait 4.15; up A; wait 0.5; down S; wait 2; up S; wait 1; dump GameRoot/Canvas/StationWnd"
            + "; dump MapRoot/Student/Player(Clone)0; down D; wait 4; up D; dump GameRoot/Canvas/StationWnd; dump Main Camera; tap S; wait 8; dump MapRoot/Build"
            + "; dump Main Camera; down S; wait 1.2; up S; wait 0.5; down S; wait 1.2; up S; wait 0.5; down S; wait 1.2; up S; down A; wait 1; up A; wait 4"
            + "; dump MapRoot/Build; wait 31; dump MapRoot/Build; down D; wait 0.9; up D; wait 0.5; down S; wait 1; up S; wait 1; dump MapRoot/Build/Train(Clone)"
            + "; wait 3; dump MapRoot/Student/Player(Clone)0; down S; wait 1; up S; wait 4; dump MapRoot/Student/Player(Clone)0", 1, Edit(Rich.Value, d => { }));
        var wnd = Run.Outputs(output, "dump GameRoot/Canvas/StationWnd");
        var build = Run.Outputs(output, "dump MapRoot/Build");
        var player = Run.Outputs(output, "dump MapRoot/Student/Player(Clone)0").Select(X).ToArray();
        Assert.Contains("Distance x=0 \"000\" color=RGBA(1.000, 0.000, 0.000, 1.000)", wnd[0]);
        // Right moves the track's end 5 units a second, shown in tenths, green past 15 units; the camera follows it
        Assert.Contains("Distance x=0 \"200\" color=RGBA(0.000, 1.000, 0.000, 1.000)", wnd[1]);
        Assert.Contains("Main Camera x=154.39", Run.Outputs(output, "dump Main Camera")[0]);
        // Down: 20 units make 7 rails; the first 5 come by themselves, the camera goes back to the player
        Assert.Equal(5, Xs(build[0], "Rail").Count(x => x == 136.39f));
        Assert.Contains("Main Camera x=134.39", Run.Outputs(output, "dump Main Camera")[1]);
        // two coins a rail for the other 2, two more lay the 7 along the track, each marked for the engineers
        Assert.Equal(Enumerable.Range(0, 7).Select(i => (135.39m + 3 * i).ToString(CultureInfo.InvariantCulture)),
            Regex.Matches(build[1], @"Rail\(Clone\) x=([\d.]+)").Select(m => m.Groups[1].Value));
        Assert.Equal(7, Regex.Matches(build[1], @"Rail\(Clone\) x=[\d.]+\n\s+Marker").Count);
        Assert.DoesNotContain("Train", build[1]);
        // all built: the train stands at the station and takes the player to the far end and back
        Assert.DoesNotContain("Marker", build[2].Substring(build[2].IndexOf("Rail(Clone)")));
        Assert.Contains("Train(Clone) x=134.39", build[2]);
        Assert.Matches(@"Train\(Clone\) x=1[34]\d\.\d+\n\s+Player\(Clone\)0", Run.After(output, "dump MapRoot/Build/Train(Clone)"));
        Assert.Equal(new[] { 134.39f, 154.39f, 134.39f }, player);
    }

}
