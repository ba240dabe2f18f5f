/*
 * Walks a surrendering enemy back to the x where this state was built. Once it is within 1.5 units
 * of a BarrackBuild with belong 2, it plays Surrender, moves any carried player under the student
 * root and disables it, then sets the unit to Dead.
 */
using BaseLibrary;

public class EnemyState_Surrender : EnemyStateBase
{
    private float bornPos;

    public EnemyState_Surrender(EnemyController unit) : base(unit, UnitState.Surrender)
    {
        bornPos = unit.Pos.x;
    }

    public override void Enter(UnitState oldId)
    {
        // Re-entering from Surrender itself does not restart the animation.
        if (unit && unit.anim && oldId != UnitState.Surrender) unit.anim.Play("Surrender");
    }

    public override void Exit()
    {
    }

    public override void In()
    {
        unit.Move(bornPos, 1.5f);
        BarrackBuild barrack = (BarrackBuild)BattleManager.Builds.Find(item => item is BarrackBuild && item.belong == 2 && Tool.LogicDis(unit, item) < 1.5f);
        if (barrack)
        {
            unit.anim.Play("Surrender");
            // The carried player is recognised only as the first child of propRoot.
            if (unit.propRoot.childCount > 0 && unit.propRoot.GetChild(0).gameObject == BattleManager.Player.gameObject)
            {
                BattleManager.Player.transform.parent = BattleManager.Instance.studentRoot;
                BattleManager.Player.gameObject.SetActive(false);
            }
            unit.State = UnitState.Dead;

        }
    }
}
