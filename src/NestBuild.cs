/*
 * Nest building that spawns units from the weighted produce list, up to maxCount alive at once,
 * using a Harvest timer that reschedules itself and first fires 10 s after Init. total is the sum
 * of the weights and is passed to Tool.RandomTake. When a save is loaded, RetainUnits takes back
 * existing nearby units of the produced types. The nest also listens to OnAnyInit: while belong is
 * 2, any building initialized within collision distance 1 destroys it.
 */
using BaseLibrary;
using System.Collections.Generic;
using UnityEngine;

public class NestBuild : BuildBase
{
    public Vector2 capacity;
    public int maxCount;
    public List<KVP<UnitController, float>> produce = new List<KVP<UnitController, float>>();
    [CustomLabel("需要环境")]
    public AfforestType meetAfforest;
    [SerializeField] private float total;
    
    [DisplayOnlyRun]
    public List<UnitController> list = new List<UnitController>();
    protected override void Init()
    {
        base.Init();
        // Reset before summing, so that calling Init again does not add the weights twice.
        total = 0;
        foreach (var item in produce)
        {
            total += item.value;
        }
        if (ArchivesData_SO.isLoad)
        {
            RetainUnits();
        }
        if(produce != null && produce.Count > 0)
        {
            GameRoot.CreateTimer(Harvest, 10, 1);
        }
        OnAnyInit += AnyInit;
    }

    public override void OnDead()
    {
        OnAnyInit -= AnyInit;
        base.OnDead();
    }
    void Harvest()
    {
        // A pending timer can fire after the nest is destroyed. A destroyed UnityEngine.Object
        // compares as false, so the chain stops here.
        if (!this)
            return;
        // Units that were destroyed or changed sides are dropped, so they no longer count toward
        // maxCount.
        list.RemoveAll((item) => item == null || item.belong != belong);
        if (list.Count < maxCount)
        {
            GameRoot.CreateTimer(() =>
            {
                // Both Random.Range arguments are ints, so the offset is an integer from -3 to 2
                // (the maximum is exclusive).
                list.Add(BattleManager.Instance.CreateUnit(Tool.RandomTake(produce, total, out _), Pos.x + UnityEngine.Random.Range(-3, 3)));
            }, 0.2f, 1);
        }
        AfforestType afforest = AfforestManager.Instance.Get(Pos.x);
        // The next harvest delay is a random value between capacity.x and capacity.y, doubled when
        // the ground at Pos.x is not meetAfforest. For example, capacity (5, 8) on the wrong
        // ground gives 10 to 16 s.
        GameRoot.CreateTimer(Harvest, (afforest == meetAfforest ? 1 : 2) * UnityEngine.Random.Range(capacity.x, capacity.y), 1);
    }
    private void AnyInit(BuildBase build)
    {
        if(belong == 2 && Tool.CollisionDis(build.Pos, this) < 1)
        {
            UnityEngine.Debug.LogWarning(name + Pos + "因为" + build.name + build.Pos + "被摧毁");
            Dead();
        }
    }
    public void RetainUnits()
    {
        list = BattleManager.Units.FindAll((item) =>
        {
            // A unit is kept when some produce entry has the same attribute ID and the unit is
            // within collision distance 1 of the nest.
            return produce.Find((prod) => prod.key.attribute.ID == item.attribute.ID) != null && Tool.CollisionDis(item, this) < 1;
        });
    }
}
