/*
 * Calls game helpers directly, inside the test process: map distances, inclusive bounds, weighted
 * random picks, timers, movers and a unit's state machine. A static constructor prepares the game
 * once, and Wait advances the engine in 1/30 s frames, so timing checks are counted in frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Save = BaseLibrary.ArchivesDataBase_SO<ArchivesData_SO>;

/// <summary>In-process tests of the rules the jobs rest on (they share the stand-in's static state).</summary>
public class RuleTests
{
    /// <summary>
    /// A bare BaseMono with a do-nothing Hit, used only to give positions and widths to the
    /// distance helpers.
    /// </summary>
    class Box : BaseMono { public override void Hit(UnitController origin) { } }

    /// <summary>
    /// Runs once before any test in the class. The save directory is set before the initializers
    /// run, a GameRoot is made only if none exists (timers and movers are created through it), and
    /// timeScale is 1 so steps move time at full rate.
    /// </summary>
    static RuleTests()
    {
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Run.NewSaveDir());
        Engine.RunInitializers(typeof(GameRoot).Assembly);
        if (!GameRoot.Instance) new GameObject("GameRoot").AddComponent<GameRoot>();
        Time.timeScale = 1;
    }

    static Box NewBox(float x, float width)
    {
        var box = new GameObject("Box").AddComponent<Box>();
        (box.Pos, box.width) = (new Vector3(x, 7 * width, width), width);
        return box;
    }

    static void Wait(float seconds)
    {
        // Starting at 0.001 makes the frame count exact: Wait(0.1f) steps at t 0.001, 0.034 and
        // 0.068, which is three frames or 0.1 s.
        for (float t = 0.001f; t < seconds; t += 1 / 30f) Engine.Step(1 / 30f);
    }

    [Fact]
    public void DistancesGoAlongTheMapAndEdgeDistancesTakeOffHalfWidths()
    {
        Box a = NewBox(2, 1), b = NewBox(5, 3);
        // Only x is compared: 3 to -2 is 5, x 1 to 4 is 3 whatever y and z are, and boxes at 2 and
        // 5 are 3 apart.
        Assert.Equal((5f, 3f, 3f), (Tool.LogicDis(3f, -2f), Tool.LogicDis(new Vector3(1, 5, 0), new Vector3(4, -3, 9)), Tool.LogicDis(a, b)));
        // Edge distance removes half of each width. For a and b that is 3 - 0.5 - 1.5 = 1, and
        // from the origin to b it is 5 - 1.5 = 3.5.
        Assert.Equal((1f, 3.5f, 3.5f), (a.CollisionDis(b), Tool.CollisionDis(Vector3.zero, b), Tool.CollisionDis(b, new Vector3(0, 9, 9))));
        b.Pos = new Vector3(3, 0, 0);
        // With b moved to x 3 the boxes overlap: 1 - 0.5 - 1.5 = -1.
        Assert.Equal(-1, a.CollisionDis(b));
    }

    [Fact]
    public void BoundsAreInclusiveInEitherOrder()
    {
        Vector3 one = new Vector3(1, 0, 0), three = new Vector3(3, 9, 0);
        // In2D tests only x and accepts its bounds in either order, so (2, 99, 5) lies between x 3
        // and x 1.
        Assert.True(5f.In(5, 10) && 10f.In(5, 10) && 3.In(1, 3) && Tool.In2D(new Vector3(2, 99, 5), three, one) && Tool.In2D(one, one, three) && Tool.In2D(three, three, one));
        Assert.False(4.9f.In(5, 10) || 4.In(1, 3) || Tool.In2D(Vector3.zero, three, one));
    }

    [Fact]
    public void WeightedTakeNeverPicksZeroWeightsAndSafeTakeOfNothingIsDefault()
    {
        UnityEngine.Random.InitState(1);
        var list = new List<string> { "a", "b", "c", "d" };
        var weights = new List<float> { 0, 1, 0, 2 };
        // The weights 0, 1, 0, 2 sum to 3. Over 1000 seeded draws the out index must always name
        // the returned item, and only b and d may ever come out.
        var takes = Enumerable.Range(0, 1000).Select(i => (Tool.RandomTake(list, weights, 3, out int index), index)).ToList();
        Assert.All(takes, t => Assert.Equal(list[t.index], t.Item1));
        Assert.Equal(new[] { "b", "d" }, takes.Select(t => t.Item1).Distinct().OrderBy(s => s));
        Assert.Equal("b", Tool.RandomTake(list, weights, 0, out _)); // a draw of 0 still skips the zero weight
        var pairs = new List<KVP<string, float>> { new KVP<string, float>("x", 0), new KVP<string, float>("y", 1), new KVP<string, float>("z", 0) };
        Assert.All(Enumerable.Range(0, 100), i => Assert.Equal("y", Tool.RandomTake(pairs, 1, out _)));
        // An empty list yields null.
        Assert.Null(new List<string>().RandomTake(true));
    }

    [Fact]
    public void TimerFiresItsCountAtItsIntervalAndRemoveStopsIt()
    {
        // The list starts with the start time, so the first gap measured is the first interval.
        var fired = new List<float> { Time.time };
        int removedFired = 0;
        Action removed = () => removedFired++;
        GameRoot.CreateTimer(() => fired.Add(Time.time), 0.25f, 3);
        GameRoot.CreateTimer(removed, 0.25f, 5);
        Wait(0.3f);
        // Wait(0.3f) is nine frames, so the second timer has fired once, at 0.25 s. Passing the
        // same delegate instance then stops it.
        GameRoot.RemoveTimer(removed);
        Wait(2);
        // Four entries means the start time plus exactly three firings.
        Assert.Equal((4, 1), (fired.Count, removedFired));
        for (int i = 1; i < 4; i++)
            Assert.InRange(fired[i] - fired[i - 1], 0.25f, 0.25f + 1 / 30f + 0.001f);
    }

    [Fact]
    public void MoverGoesAtItsSpeedToTheTargetOrSnapsThereAtItsMaximumTime()
    {
        Transform free = new GameObject("Free").transform, capped = new GameObject("Capped").transform;
        int freeEnds = 0, cappedEnds = 0;
        GameRoot.CreateMover(free, new Vector3(3, 0, 0), 6, callback: t => freeEnds++);
        GameRoot.CreateMover(capped, new Vector3(100, 0, 0), 1, 0.2f, t => cappedEnds++);
        Wait(0.1f);
        // In three frames, speed 6 moves the object 0.6 and speed 1 moves it 0.1.
        Assert.Equal((0.6f, 0.1f), (MathF.Round(free.position.x, 3), MathF.Round(capped.position.x, 3)));
        Wait(1);
        // The capped mover cannot reach x 100 at speed 1, so it snaps there when its 0.2 s runs
        // out. Each callback runs once.
        Assert.Equal((new Vector3(3, 0, 0), new Vector3(100, 0, 0), 1, 1), (free.position, capped.position, freeEnds, cappedEnds));
        GameRoot.CreateMover(free, new Vector3(5, 5, 0), 0);
        // A speed of 0 places the object at once.
        Assert.Equal(new Vector3(5, 5, 0), free.position);
        GameRoot.CreateMover(free, new Vector3(5.05f, 5, 0), 6, callback: t => freeEnds++);
        Wait(0.1f);
        // 0.05 away at speed 6 is covered within the first frame (0.2 per frame). The mover stops
        // exactly on the target instead of overshooting.
        Assert.Equal((new Vector3(5.05f, 5, 0), 2), (free.position, freeEnds));
    }

    [Fact]
    public void FsmEntersOnlyOnChangeLetsEnterTransitionAndAStateWithoutClassDoesNothing()
    {
        var manager = new GameObject("BattleManager").AddComponent<BattleManager>();
        // Units clamp moves to BattleManager.Cfg.mapSize; only BattleManager.Init sets it, and Init needs the UI.
        typeof(BattleManager).GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, Resources.Load<MapCfg>("GameData/Map/Abydos"));
        var unit = Object.Instantiate(Resources.Load<StudentController>("Prefab/Unit/Soldier"));
        UnityEngine.Random.InitState(1);
        // TickFrame is called by hand below, so deltaTime is fixed to one 1/30 s frame.
        Time.deltaTime = 1 / 30f;
        try
        {
            float RestAt(float x) { unit.Pos = new Vector3(x, 0, 0); unit.State = UnitState.Rest; return unit.targetPos.x; }
            RestAt(50);
            // Setting Rest again while already resting does not re-enter the state, so the target
            // stays at the first rest x of 50.
            Assert.Equal(50, RestAt(52));
            unit.AttackCool = 5;
            unit.State = UnitState.Attack;
            // With an attack cooldown pending, entering Attack switches straight back to Rest.
            // That re-entry sets the target to the current x, 52.
            Assert.Equal((UnitState.Rest, 52f), (unit.State, unit.targetPos.x));
            Assert.Equal(52, RestAt(54));
            float XAfterFramesIn(UnitState state) { unit.State = state; for (int i = 0; i < 30; i++) unit.TickFrame(); return unit.Pos.x; }
            // Thirty frames is one second of work, which must move the unit.
            float worked = XAfterFramesIn(UnitState.Work);
            Assert.NotEqual(54, worked);
            // Surrender has no state class, so thirty more frames leave x where Work left it.
            Assert.Equal(worked, XAfterFramesIn(UnitState.Surrender));
        }
        finally
        {
            // The unit and manager are destroyed even if an assert fails, so later tests in the
            // shared process do not see them.
            Object.DestroyImmediate(unit.gameObject);
            Object.DestroyImmediate(manager.gameObject);
        }
    }
}
