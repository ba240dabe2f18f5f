/// <summary>
/// Keeps a student idle in place, setting targetPos to its position on entry. Each tick it flees
/// when Flee says so, and attacks when armed, cooled down and facing a target unit or building.
/// Otherwise hunters go to Work only in safety time, while engineers go back to Work once their
/// building is in safety time or inside a safe zone.
/// </summary>
public class StudentState_Rest : StudentStateBase
{
    public StudentState_Rest(StudentController unit) : base(unit, UnitState.Rest)
    {
    }

    public override void Enter(UnitState oldId)
    {
        unit.anim.Play("Rest");
        unit.targetPos = unit.Pos;
    }

    public override void Exit()
    {
    }

    public override void In()
    {
        if (Flee())
        {
            unit.State = UnitState.Flee;
            return;
        }
        else if (unit.weapon && unit.AttackCool < 0)
        {
            if (unit.targets.Count > 0 || unit.targetBuild)
            {
                unit.State = UnitState.Attack;
                return;
            }
        }

        switch (unit.Worker)
        {
            case WorkType.Hunter:
                if (!BattleManager.IsSafetyTime)
                {
                    return;
                }
                unit.State = UnitState.Work;
                break;
            case WorkType.Engineer:
                if (unit.workerBuild && (BattleManager.IsSafetyTime || BattleManager.IsSafetyZone(unit.workerBuild.Pos.x)))
                {
                    unit.State = UnitState.Work;
                }
                break;
        }
    }
}
