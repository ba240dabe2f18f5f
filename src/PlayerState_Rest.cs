/*
 * Idles the player with the Rest animation until InputManager.GetDown reports Left or Right, then
 * sets the State to Move.
 */
using BaseLibrary;

public class PlayerState_Rest : PlayerStateBase
{
    public PlayerState_Rest(PlayerController unit) : base(unit, UnitState.Rest)
    {
    }

    public override void Enter(UnitState oldId)
    {
        unit.anim.Play("Rest");
    }

    public override void Exit()
    {
    }

    public override void In()
    {
        if (InputManager.GetDown(InputState.Left) || InputManager.GetDown(InputState.Right))
        {
            unit.State = UnitState.Move;
        }
    }
}
