/*
 * Entering plays the player's Surrender animation and ends the game as a loss through EndWnd;
 * ticking and exiting do nothing.
 */
using UnityEngine;

public class PlayerState_Surrender : PlayerStateBase
{
    public PlayerState_Surrender(PlayerController unit) : base(unit, UnitState.Surrender)
    {
    }

    public override void Enter(UnitState oldId)
    {
        unit.anim.Play("Surrender");
        EndWnd.Finish(GameEnd.Loser);
    }

    public override void Exit()
    {
    }

    public override void In()
    {
    }
}
