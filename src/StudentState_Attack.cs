/*
 * Runs one student swing. Entering checks the cooldown, sets a new, slightly randomised one and
 * aims at the target building or the first target unit, remembering which state to return to.
 * While the Attack animation runs, in safety time the student closes in on a target beyond weapon
 * range. Afterwards it flees, moves when caught outside a safe zone, or heads back to the
 * remembered state.
 */
using System.Linq;
using UnityEngine;

public class StudentState_Attack : StudentStateBase
{
    private UnitState oldId;
    private float attackTime;
    private BaseMono target;

    public StudentState_Attack(StudentController unit) : base(unit, UnitState.Attack)
    {
    }

    public override void Enter(UnitState oldId)
    {
        if (unit.AttackCool > 0)
        {
            unit.State = oldId;
            return;
        }
        // Example: attackSpeed 2 gives a cooldown between 1.7 and 2.3.
        unit.AttackCool = unit.weapon.attackSpeed * Random.Range(0.85f, 1.15f);
        attackTime = Tool.GetAnimStateLength(unit.anim, "Attack");
        target = unit.targetBuild;
        if (!target)
        {
            target = unit.targets.FirstOrDefault();
        }
        if (!target)
        {
            // With no target, re-entry from Attack falls back to Rest in safety time for roles
            // other than Warrior and Entourage, and to Work otherwise; any other entry returns to
            // the previous state.
            unit.State = oldId == UnitState.Attack ? (BattleManager.IsSafetyTime && unit.Worker != WorkType.Warrior && unit.Worker != WorkType.Entourage ? UnitState.Rest : UnitState.Work) : oldId;
            return;
        }
        unit.Move(target.Pos.x, 0.01f);
        unit.anim.Play("Attack", 0, Random.Range(0, 0.05f));
        // Only non-Attack states are stored, so chained swings still return to the state before
        // the first swing.
        if (oldId != UnitState.Attack) this.oldId = oldId;
    }

    public override void Exit()
    {
    }

    public override void In()
    {
        if (attackTime > 0)
        {
            attackTime -= Time.deltaTime;
            if (BattleManager.IsSafetyTime && target != null && Tool.LogicDis(target, unit) > unit.weapon.Range)
            {
                unit.Move(target, 0.8f);
            }
        }
        else
        {
            if (Flee())
            {
                unit.State = UnitState.Flee;
            }
            else if (!BattleManager.IsSafetyTime && !BattleManager.IsSafetyZone(unit.Pos))
            {
                unit.State = UnitState.Move;
            }
            else if (unit.AttackCool > 0)
            {
                Enter(oldId);
            }
            else
            {
                unit.State = oldId;
            }
        }
    }
}
