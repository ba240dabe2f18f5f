/*
 * Moves the player while Left or Right input is held, and drops to Rest when neither is held.
 * Speed is 2, because entering always turns running on. Exiting switches the run part off again.
 */
using BaseLibrary;

public class PlayerState_Move : PlayerStateBase
{
    private bool run;

    public PlayerState_Move(PlayerController unit) : base(unit, UnitState.Move)
    {
    }

    public override void Enter(UnitState oldId)
    {
        unit.anim.Play("Move");
        Run(true);
    }

    public override void Exit()
    {
        unit.SetRunPart(false);
    }

    public override void In()
    {
        if (!InputManager.Get(InputState.Left) && !InputManager.Get(InputState.Right))
        {
            unit.State = UnitState.Rest;
            return;
        }
        unit.Move(InputManager.Get(InputState.Left), run ? 2 : 1);
    }

    private void Run(bool state)
    {
        unit.SetRunPart(run = state);
    }
}
