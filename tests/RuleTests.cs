using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Save = BaseLibrary.ArchivesDataBase_SO<ArchivesData_SO>;

/// <summary>In-process tests of the rules the game's jobs rest on (they share the stand-in's static state).</summary>
public class RuleTests
{
    class Box : BaseMono { public override void Hit(UnitController origin) { } }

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
        box.Pos = new Vector3(x, 7 * width, width);
        box.width = width;
        return box;
    }

    static void Wait(float seconds)
    {
        for (float t = 0; t < seconds - 0.001f; t += 1 / 30f) Engine.Step(1 / 30f);
    }

    [Fact]
    public void DistancesAreAlongTheMapAndEdgeDistancesTakeOffHalfWidths()
    {
        Box a = NewBox(2, 1), b = NewBox(5, 3);
        Assert.Equal(5, Tool.LoginDis(3f, -2f));
        Assert.Equal(3, Tool.LoginDis(new Vector3(1, 5, 0), new Vector3(4, -3, 9)));
        Assert.Equal(3, Tool.LoginDis(a, b));
        Assert.Equal(1, a.CollisionDis(b));
        Assert.Equal(3.5f, Tool.CollisionDis(Vector3.zero, b));
        Assert.Equal(3.5f, Tool.CollisionDis(b, new Vector3(0, 9, 9)));
        b.Pos = new Vector3(3, 0, 0);
        Assert.Equal(-1, a.CollisionDis(b));
    }

    [Fact]
    public void BoundsAreInclusiveInEitherOrder()
    {
        Assert.True(5f.In(5, 10) && 10f.In(5, 10) && 3.In(1, 3));
        Assert.False(4.9f.In(5, 10) || 4.In(1, 3));
        Vector3 one = new Vector3(1, 0, 0), three = new Vector3(3, 9, 0);
        Assert.True(Tool.In2D(new Vector3(2, 99, 5), three, one) && Tool.In2D(one, one, three) && Tool.In2D(three, three, one));
        Assert.False(Tool.In2D(Vector3.zero, three, one));
    }

    [Fact]
    public void WeightedTakeNeverPicksZeroWeightsAndEmptySafeTakeIsDefault()
    {
        UnityEngine.Random.InitState(1);
        var list = new List<string> { "a", "b", "c", "d" };
        var picked = new HashSet<string>();
        for (int i = 0; i < 1000; i++)
        {
            picked.Add(Tool.RandomTake(list, new List<float> { 0, 1, 0, 2 }, 3, out int index));
            Assert.Equal(list[index], picked.Last());
        }
        Assert.Equal(new[] { "b", "d" }, picked.OrderBy(s => s));
        var kvps = new List<KVP<string, float>> { new KVP<string, float>("x", 0), new KVP<string, float>("y", 1) };
        for (int i = 0; i < 100; i++)
            Assert.Equal("y", Tool.RandomTake(kvps, 1, out _));
        Assert.Null(new List<string>().RandomTake(true));
    }

    [Fact]
    public void TimerFiresItsCountAtItsIntervalAndRemoveStopsIt()
    {
        var fired = new List<float>();
        float start = Time.time;
        GameRoot.CreateTimer(() => fired.Add(Time.time - start), 0.25f, 3);
        int removedFired = 0;
        Action removed = () => removedFired++;
        GameRoot.CreateTimer(removed, 0.25f, 5);
        Wait(0.3f);
        GameRoot.RemoveTimer(removed);
        Wait(2);
        Assert.Equal(3, fired.Count);
        for (int i = 0; i < 3; i++)
            Assert.InRange(fired[i], 0.25f * (i + 1), 0.25f * (i + 1) + 1 / 30f + 0.001f);
        Assert.Equal(1, removedFired);
    }

    [Fact]
    public void MoverGoesAtItsSpeedToTheTargetOrSnapsThereAtItsMaximumTime()
    {
        Transform free = new GameObject("Free").transform, capped = new GameObject("Capped").transform;
        int freeEnds = 0, cappedEnds = 0;
        GameRoot.CreateMover(free, new Vector3(3, 0, 0), 6, callback: t => freeEnds++);
        GameRoot.CreateMover(capped, new Vector3(100, 0, 0), 1, 0.2f, t => cappedEnds++);
        Wait(0.1f);
        Assert.Equal(0.6f, free.position.x, 3);
        Assert.Equal(0.1f, capped.position.x, 3);
        Wait(1);
        Assert.Equal(new Vector3(3, 0, 0), free.position);
        Assert.Equal(new Vector3(100, 0, 0), capped.position);
        Assert.Equal((1, 1), (freeEnds, cappedEnds));
        GameRoot.CreateMover(free, new Vector3(5, 5, 0), 0);
        Assert.Equal(new Vector3(5, 5, 0), free.position);
    }

    [Fact]
    public void SaveRoundTripsThroughItsFile()
    {
        string dir = Run.NewSaveDir();
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", dir);
        var data = Save.Load();
        Assert.True(File.Exists(Path.Combine(dir, "ArchivesData_SO.json")));
        Assert.Equal((0, 6, false, 1f), (data.day, data.end.Length, data.end.Any(e => e), data["V_Music"]));
        data.day = 7;
        data.end[2] = true;
        data.track.Add(new Vector2(1, 2));
        data.buildsPos = new[] { new Save.ArchivesVector3(new Vector3(1.5f, 2, 3)) };
        data["V_Music"] = 0.25f;
        var old = ArchivesData_SO.playArchive;
        ArchivesData_SO.playArchive = data;
        ArchivesData_SO.Save(true);
        ArchivesData_SO.playArchive = old;
        var back = Save.Load();
        Assert.NotSame(data, back);
        Assert.Equal((7, true, 6, 0.25f), (back.day, back.end[2], back.end.Length, back["V_Music"]));
        Assert.Equal(new Vector2(1, 2), Assert.Single(back.track));
        Assert.Equal(new Vector3(1.5f, 2, 3), Assert.Single(back.buildsPos).Value);
    }

    [Fact]
    public void FsmEntersOnlyOnChangeLetsEnterTransitionAndStateWithoutClassDoesNothing()
    {
        var manager = new GameObject("BattleManager").AddComponent<BattleManager>();
        typeof(BattleManager).GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, Resources.Load<MapCfg>("GameData/Map/Abydos"));
        var unit = Object.Instantiate(Resources.Load<StudentController>("Prefab/Unit/Soldier"));
        UnityEngine.Random.InitState(1);
        Time.deltaTime = 1 / 30f;
        try
        {
            unit.Pos = new Vector3(50, 0, 0);
            unit.State = UnitState.Rest;
            unit.Pos = new Vector3(52, 0, 0);
            unit.State = UnitState.Rest;
            Assert.Equal(50, unit.targetPos.x);

            unit.AttackCool = 5;
            unit.State = UnitState.Attack;
            Assert.Equal(UnitState.Rest, unit.State);
            Assert.Equal(52, unit.targetPos.x);
            unit.Pos = new Vector3(54, 0, 0);
            unit.State = UnitState.Rest;
            Assert.Equal(52, unit.targetPos.x);

            unit.State = UnitState.Surrender;
            for (int i = 0; i < 30; i++) unit.TickFrame();
            Assert.Equal(54, unit.Pos.x);
            unit.State = UnitState.Work;
            for (int i = 0; i < 30; i++) unit.TickFrame();
            Assert.NotEqual(54, unit.Pos.x);
        }
        finally
        {
            Object.DestroyImmediate(unit.gameObject);
            Object.DestroyImmediate(manager.gameObject);
        }
    }
}
