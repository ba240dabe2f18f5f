/*
 * Runs seed-1 games through the Shops script, which hires two wanderers and pays the main school
 * and two shops. The tests then check that students take the laid tools as jobs, that the engineer
 * clears a marked tree and builds a wall, and that hunters remove prey. SaveTests also uses Shops
 * to reach its dawn save.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class WorkTests
{
    /// <summary>Seed 1: walk the coin trail, hire two wanderers, pay the main school, the hunter shop (x 157) and the engineer shop (x 143).</summary>
    public const string Shops = Run.Play + "; down D; wait 11.2; up D; wait 1; tap S; wait 1; tap S; wait 3; down D; wait 0.5; up D; wait 0.5"
        + "; down S; wait 3; up S; wait 2; down D; wait 2; up D; wait 0.5; down S; wait 2; up S; wait 1"
        + "; down A; wait 3.5; up A; wait 0.5; down S; wait 2; up S; wait 10";

    [Fact]
    public void PaidShopsLayToolsThatHiredStudentsTakeAsTheirJob()
    {
        string students = Run.After(Run.Game(Shops + "; dump MapRoot/Student"), "dump MapRoot/Student");
        // In the student dump the Weapon line sits two lines below the student's own line, so the
        // tool mesh belongs to that student.
        Assert.Matches(@"Soldier\(Clone\)\d+ Hunter x=[\d.]+\n(.*\n){2}\s+Weapon x=[\d.]+ mesh=Tool_Hunter", students);
        Assert.Matches(@"Soldier\(Clone\)\d+ Engineer x=[\d.]+\n(.*\n){2}\s+Weapon x=[\d.]+ mesh=Tool_Engineer", students);
        // Exactly two tools are handed out, one from each paid shop.
        Assert.Equal(2, Regex.Matches(students, "mesh=Tool_").Count);
    }

    [Fact]
    public void TheEngineerClearsAMarkedTreeAndBuildsAPaidWallFoundation()
    {
        // Walks right to the tree at x 163 and pays to mark it, then walks on to the wall
        // foundation at x 171 and pays, then waits 30 seconds for the work.
        string output = Run.Game(Shops + "; down D; wait 5.3; up D; wait 0.5; down S; wait 1; up S; wait 1; dump MapRoot/Tree"
            + "; down D; wait 1.6; up D; wait 0.5; down S; wait 2; up S; wait 30; dump MapRoot/Build; dump MapRoot/Tree");
        // The marker is the tree's direct child in the dump.
        Assert.Contains("Tree(Clone) x=163\n    Marker(Clone)", output);
        Assert.Contains("Wall_1(Clone) x=171", Run.After(output, "dump MapRoot/Build"));
        // The marked tree no longer appears in the last tree dump.
        Assert.DoesNotContain("Tree(Clone) x=163\n", Run.After(output, "dump MapRoot/Tree"));
    }

    [Fact]
    public void HuntersShootPreyFromTheNests()
    {
        // The two enemy dumps are 100 seconds apart.
        string output = Run.Game(Shops + "; wait 200; dump MapRoot/Enemy; wait 100; dump MapRoot/Enemy");
        var dumps = Regex.Split(output, "> dump MapRoot/Enemy").Skip(1).Select(d => Regex.Matches(d, @"Prey\(Clone\)\d+").Select(m => m.Value).ToList()).ToList();
        // Some prey named in the first dump is gone from the second.
        Assert.NotEmpty(dumps[0].Except(dumps[1]));
    }
}
