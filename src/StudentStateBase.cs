/*
 * Base for student states: holds the StudentController with its StudentCfg and shares three
 * decisions. Flee judges threat from the first non-prey enemy target or a nearby barrack not
 * screened by a friendly wall. GetTarget chooses a pickup prop by the worker's permissions.
 * FindFreeSchool returns the x of a random school in a safe zone.
 */
using System.Linq;
using UnityEngine;

public abstract class StudentStateBase : Unit_State_Base
{
    protected StudentController unit;
    protected StudentCfg attribute;

    protected StudentStateBase(StudentController unit, UnitState id) : base(id)
    {
        this.unit = unit;
        attribute = (StudentCfg)unit.attribute;
    }

    public override bool Verify()
    {
        return unit != null;
    }

    public override bool IsAction()
    {
        return unit.State == _id;
    }

    public bool Flee()
    {
        // 99 stands for no threat, so fleeing from a unit needs a non-prey enemy that is not busy
        // with a building. Example: distance 2 with LockRange 4 gives 0.5, which flees when
        // escapeScale is above 0.5.
        float unitscale = 99;
        UnitController tarunit = unit.targets.Find(item => (item.attribute as EnemyCfg).enemyType != EnemyType.Prey);
        if (tarunit && tarunit.targetBuild == null)
        {
            unitscale = Tool.CollisionDis(unit.Pos, tarunit) / unit.LockRange;
        }
        if (unit.workerCfg.escapeScale > 0 && unitscale < unit.workerCfg.escapeScale)
        {
            return true;
        }
        else if (unit.workerCfg.fearBarrack)
        {
            // The barrack radius shrinks as AlterBuild.Level grows, e.g. LockRange 5 at level 2
            // gives 6.
            BarrackBuild tarbuild = BattleManager.BarrackBuilds.FirstOrDefault(item => item != null && Tool.CollisionDis(unit, item) < unit.LockRange + 3 - AlterBuild.Level);
            // A friendly wall lying between the student and the barrack cancels the threat.
            if (tarbuild && !BattleManager.Builds.FirstOrDefault(item => item != null && item is WallBuild && item.belong == unit.belong && Tool.In2D(item.Pos, unit.Pos, tarbuild.Pos)))
            {
                return true;
            }
        }
        return false;
    }

    public Prop GetTarget()
    {
        Prop prop = null;
        var list = BattleManager.Props.FindAll(item => item != null && item.owner != unit && item.cfg.allowStudent && !item.alreadyPicked);
        if (unit.workerCfg.allowProp)
        { 
            prop = list.Find(item => Tool.LogicDis(unit, item.transform.position.x) < 10 && !item.cfg.equip && item.cfg.workType != WorkType.None && item.cfg.workType != unit.Worker);
        }
        // When both flags are set, this search's result replaces the work-prop result.
        if (unit.workerCfg.allowEquip)
        {
            prop = list.Find(item => Tool.LogicDis(unit, item.transform.position.x) < 10 && item.cfg.equip && unit.skinState[item.cfg.addPoint] == 0);
        }
        if (!prop && unit.workerCfg.allowPyroxene)
        {
            // Pyroxene pickups are plain props with no work type within 3 units; tribute props go
            // only to Taxers.
            prop = list.Find(item => (!item.tribute || unit.Worker == WorkType.Taxer) && (!item.cfg.equip && Tool.LogicDis(unit, item.transform.position.x) < 3 && item.cfg.workType == WorkType.None));
        }
        return prop;
    }

    public float FindFreeSchool(bool haveWeight)
    {
        var schools = BattleManager.Builds.FindAll(item => item is SchoolBuild && item.Cfg.level > 0 && BattleManager.IsSafetyZone(item.Pos))
              .OrderByDescending(item => Tool.LogicDis(item, unit.Pos)).ToList();
        if (haveWeight)
        {
            // Schools are sorted farthest first, so schools[0] sets maxDis. Nearer schools get
            // larger weights, e.g. distances 10 and 4 give maxDis 15 and weights 5 and 11.
            float maxDis = Tool.LogicDis(schools[0], unit.Pos) + 5;
            var disList = schools.ConvertAll(item => maxDis - Tool.LogicDis(item, unit.Pos));
            float sum = Tool.Sum(disList);
            return Tool.RandomTake(schools, disList, sum, out int index, true).Pos.x;
        }
        return Tool.RandomTake(schools, true).Pos.x;
    }
}
