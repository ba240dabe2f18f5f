/*
 * Makes prey wander. Each entry picks a random x within five times the unit's speed of where the
 * state was built and walks there at speed 0.5. On arrival the unit rests once, and a timer of 1
 * to 3 seconds re-enters the state to pick a new spot if it is still active.
 */
using BaseLibrary;
using UnityEngine;

public class PreyState_Move : EnemyStateBase
{
    private float startX;
    private float targetX;
    private bool reach = false;

    public PreyState_Move(EnemyController unit) : base(unit, UnitState.Move)
    {
        startX = unit.Pos.x;
    }

    public override void Enter(UnitState oldId)
    {
        if (unit && unit.anim) unit.anim.Play("Move");
        targetX = startX + Random.Range(-unit.Speed * 5, unit.Speed * 5);
        reach = false;
    }

    public override void Exit()
    {
    }

    public override void In()
    {
        if (Tool.LogicDis(targetX, unit) < 0.1f)
        {
            if (!reach)
            {
                // The reach flag stops each arrival tick from starting another timer.
                reach = true;
                unit.anim.Play("Rest");
                GameRoot.CreateTimer(() => { if (IsAction()) Enter(UnitState.Move); }, Random.Range(1f, 3f));
            }
        }
        else
        {
            unit.Move(targetX, 0.5f);
        }
    }
}
