/*
 * Makes a student run from the first non-prey enemy target while it is within LockRange times
 * escapeScale. Failing that, it runs from the barrack chosen on entry while it is within LockRange
 * plus 5. When neither applies, the student returns to its previous state.
 */
using System.Linq;

public class StudentState_Flee : StudentStateBase
{
    private UnitState oldId;
    private UnitController targetUnit;
    private BarrackBuild targetBuild;

    public StudentState_Flee(StudentController unit) : base(unit, UnitState.Flee)
    {
    }

    public override void Enter(UnitState oldId)
    {
        targetUnit = unit.targets.FirstOrDefault(item => (item.attribute as EnemyCfg).enemyType != EnemyType.Prey);
        targetBuild = BattleManager.BarrackBuilds.FirstOrDefault(item => item != null && Tool.CollisionDis(unit, item) < unit.LockRange + 3 - AlterBuild.Level);
        unit?.anim.Play("Move");
        this.oldId = oldId;
    }

    public override void Exit()
    {
    }

    public override void In()
    {
        if (targetUnit && Tool.CollisionDis(unit.Pos, targetUnit) < unit.LockRange * unit.workerCfg.escapeScale)
        {
            // The flag is true when the student stands left of the threat, e.g. x 3 against 8
            // gives 3 - 8 < 0.
            unit.Move(unit.Pos.x - targetUnit.Pos.x < 0, 1.5f);
        }
        else if (targetBuild && Tool.CollisionDis(unit.Pos, targetBuild) < unit.LockRange + 5)
        {
            unit.Move(unit.Pos.x - targetBuild.Pos.x < 0, 1.5f);
        }
        else
        {
            unit.State = oldId;
        }
    }
}
