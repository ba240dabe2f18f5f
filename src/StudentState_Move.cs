/*
 * Chooses a destination x on entry and walks a student toward it, with separate rules in and out
 * of safety time. Outside safety time each role aims at an offset from its side's flag or a spot
 * around town, and on arrival the role picks Rest, Work or Move. In safety time most roles hold
 * position, hunters go past the flag, and warriors and entourage gather at it. Ticks may break off
 * to Attack or detour to props.
 */
using UnityEngine;

public class StudentState_Move : StudentStateBase
{
    private float startX;
    private float targetX;

    public StudentState_Move(StudentController unit) : base(unit, UnitState.Move)
    {
        startX = unit.Pos.x;
    }

    public override void Enter(UnitState oldId)
    {
        unit.anim.Play(unit.Worker == WorkType.Wander ? "Wander" : "Move");
        if (!BattleManager.IsSafetyTime)
        {
            // Left-side units aim above Flags[0] x and right-side units below Flags[1] x, at 2 to
            // 3 for warriors, 3 to 5 for entourage, 4 to 7 for hunters and 6 to 8 for engineers.
            switch (unit.Worker)
            {
                case WorkType.Wander:
                    targetX = startX + Random.Range(-1f, 1f);
                    break;
                case WorkType.Warrior:
                    // Setting Work does not return, so the old targetX is still written to
                    // targetPos below and hp is still restored.
                    if (BuildBase.Flags[unit.belongLeft ? 0 : 1].Battle)
                    {
                        unit.State = UnitState.Work;
                        break;
                    }
                    targetX = unit.belongLeft ? BuildBase.Flags[0].Pos.x + Random.Range(2f, 3f) : BuildBase.Flags[1].Pos.x - Random.Range(2f, 3f);
                    break;
                case WorkType.Entourage:
                    if (BuildBase.Flags[unit.belongLeft ? 0 : 1].Battle)
                    {
                        unit.State = UnitState.Work;
                        break;
                    }
                    targetX = unit.belongLeft ? BuildBase.Flags[0].Pos.x + Random.Range(3f, 5f) : BuildBase.Flags[1].Pos.x - Random.Range(3f, 5f);
                    break;
                case WorkType.Hunter:
                    targetX = unit.belongLeft ? BuildBase.Flags[0].Pos.x + Random.Range(4f, 7f) : BuildBase.Flags[1].Pos.x - Random.Range(4f, 7f);
                    break;
                case WorkType.Engineer:
                    targetX = unit.belongLeft ? BuildBase.Flags[0].Pos.x + Random.Range(6f, 8f) : BuildBase.Flags[1].Pos.x - Random.Range(6f, 8f);
                    // An engineer sent to the flag first removes itself from its building's worker
                    // list and drops the building.
                    if (unit.workerBuild != null)
                    {
                        unit.workerBuild.worker.Remove(unit);
                        unit.workerBuild = null;
                    }
                    break;
                default:
                    // Example: townVect 50 with walkRange 4 gives a target between 46 and 54.
                    targetX = BattleManager.Cfg.townVect + Random.Range(-1f, 1f) * unit.workerCfg.walkRange;
                    break;
            }
        }
        else
        {
            switch (unit.Worker)
            {
                case WorkType.Hunter:
                    // Random.Range(-5f, -10f) gives a value between -10 and -5, so a left-side
                    // hunter goes 5 to 10 below Flags[0] x and a right-side hunter 5 to 10 above
                    // Flags[1] x.
                    targetX = unit.belongLeft ? BuildBase.Flags[0].Pos.x + Random.Range(-5f, -10f) : BuildBase.Flags[1].Pos.x - Random.Range(-5f, -10f);
                    break;
                case WorkType.Warrior:
                    if (BuildBase.Flags[unit.belongLeft ? 0 : 1].Battle)
                    {
                        unit.State = UnitState.Work;
                    }
                    else
                    {
                        targetX = unit.belongLeft ? BuildBase.Flags[0].Pos.x : BuildBase.Flags[1].Pos.x;
                    }
                    break;
                case WorkType.Entourage:
                    if (BuildBase.Flags[unit.belongLeft ? 0 : 1].Battle)
                    {
                        unit.State = UnitState.Work;
                    }
                    else
                    {
                        targetX = unit.belongLeft ? BuildBase.Flags[0].Pos.x + Random.Range(1f, 2f) : BuildBase.Flags[1].Pos.x - Random.Range(1f, 2f);
                    }
                    break;
                default:
                    targetX = unit.Pos.x;
                    break;
            }
        }
        unit.targetPos = new Vector3(targetX, unit.Pos.y, unit.Pos.z);
        // Every entry into Move restores full health.
        unit.hp = unit.hpMax;
    }

    public override void Exit()
    {
    }

    public override void In()
    {
        if (!BattleManager.IsSafetyTime)
        {
            // Outside safety time targetPos is rewritten each tick and follows the unit's current
            // y and z.
            unit.targetPos = new Vector3(targetX, unit.Pos.y, unit.Pos.z);

            if (Tool.LogicDis(targetX, unit) < 0.1f)
            {
                // Arrival within 0.1 units: Hunter, Warrior, Entourage and Engineer rest, Wander
                // and Taxer work, and any other role sets Move again.
                switch (unit.Worker)
                {
                    case WorkType.Hunter:
                        unit.State = UnitState.Rest;
                        break;
                    case WorkType.Warrior:
                        unit.State = UnitState.Rest;
                        break;
                    case WorkType.Entourage:
                        unit.State = UnitState.Rest;
                        break;
                    case WorkType.Engineer:
                        unit.State = UnitState.Rest;
                        break;
                    case WorkType.Wander:
                        unit.State = UnitState.Work;
                        break;
                    case WorkType.Taxer:
                        unit.State = UnitState.Work;
                        break;
                    default:
                        unit.State = UnitState.Move;
                        break;
                }
            }
            else
            {
                // Armed students switch to Attack as soon as any target unit is present, before
                // props are considered.
                if (unit.weapon && unit.targets.Count > 0)
                {
                    unit.State = UnitState.Attack;
                    return;
                }

                Prop prop = GetTarget();
                if (prop)
                {
                    unit.Move(prop.transform.position.x, 1.7f);
                }
                else
                {
                    // Example: a wanderer walks at 0.9, but within 12 units of TownVector the
                    // later check lowers any role to 0.5.
                    float speed = 1.5f;

                    if (unit.Worker == WorkType.Wander)
                    {
                        speed = 0.9f;
                    }

                    if (Tool.LogicDis(unit.Pos, BattleManager.TownVector) < 12)
                    {
                        speed = 0.5f;
                    }

                    unit.Move(targetX, speed);
                }
            }
        }
        else
        {
            // In safety time a flee signal or an arrival ends the move: warriors and entourage
            // rest, and every other role works.
            if (Flee() || Tool.LogicDis(targetX, unit) < 0.1f)
            {
                switch (unit.Worker)
                {

                    case WorkType.Warrior:
                        unit.State = UnitState.Rest;
                        break;
                    case WorkType.Entourage:
                        unit.State = UnitState.Rest;
                        break;
                    default:
                        unit.State = UnitState.Work;
                        break;
                }
            }
            else
            {
                if (unit.weapon)
                {
                    // In this branch a target building alone is also enough to trigger Attack.
                    if (unit.targets.Count > 0 || unit.targetBuild != null)
                    {
                        unit.State = UnitState.Attack;
                        return;
                    }
                }

                unit.Move(targetX, 0.5f);
            }
        }
    }
}
