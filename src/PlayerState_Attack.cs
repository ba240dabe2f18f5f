/*
 * Player Attack state whose enter, tick and exit hooks perform no work.
 */
using UnityEngine;

public class PlayerState_Attack : PlayerStateBase
{
    public PlayerState_Attack(PlayerController unit) : base(unit, UnitState.Attack)
    {
    }

    public override void Enter(UnitState oldId)
    {
    }

    public override void Exit()
    {
    }

    public override void In()
    {
    }
}
