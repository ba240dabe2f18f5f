/*
 * Walks an enemy in one fixed direction and detours to any prop within 3 units. It switches to
 * Attack once it is blocked or has targets and its attack cooldown has dropped below zero.
 */
using UnityEngine;

public class EnemyState_Move : EnemyStateBase
{
    private float bornX;
    private bool onLeft;

    public EnemyState_Move(EnemyController unit) : base(unit, UnitState.Move)
    {
        bornX = unit.Pos.x;
    }

    public override void Enter(UnitState oldId)
    {
        if (unit && unit.anim) unit.anim.Play("Move");
        // The direction comes from the spawn x rather than the current position, so it stays the
        // same however far the unit walks.
        onLeft = Tool.IsLeft(bornX);
    }

    public override void Exit()
    {
        
    }

    public override void In()
    {
        if (unit.blocked && unit.AttackCool < 0)
        {
            unit.State = UnitState.Attack;
            return;
        }
        Prop prop = BattleManager.Props.Find(item => item != null && Tool.LogicDis(unit, item.transform.position.x) < 3);
        if (prop)
        {
            unit.Move(prop.transform.position.x, 0.9f);
        }
        else if (unit.targets.Count > 0 && unit.AttackCool < 0)
        {
            unit.State = UnitState.Attack;
        }
        else
        {
            unit.Move(!onLeft, 1f);
        }
    }
}
